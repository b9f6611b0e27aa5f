/*
 * Builds the farmland detail, whose per-level value is an output figure from
 * FarmlandDetailSerializer. Init records the type and level, prepares the tiles and requests the
 * config asynchronously. The callback stores level and output for each entry in Data and adds one
 * current-level row from tile 1. Then it releases the serializer and dispatches OnFinishInit.
 */
using UnityEngine;
using Civilization.Logic.InnerCity;
using Civilization.Lanuch.Serializer;
using System;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class FarmlandBuildDetail : BaseBuildDetail 
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            Data.Clear();
            // The request is asynchronous, so Data stays empty after Init until the callback runs.
            API.Serial.GetSerializerAsync<FarmlandDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                FarmlandDetailSerializer cs = serializer as FarmlandDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    // The info type is spelled FarmlanddetailInfo, and entries come through the
                    // matching GetFarmlanddetailInfo accessor.
                    FarmlanddetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetFarmlanddetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the output.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.Output);
                            // The first row for a level wins when levels repeat.
                            if (!this.Data.ContainsKey(info.Level))
                            {
                                this.Data.Add(info.Level, vars);

                            }
                            else
                            {

                            }
                            if (info.Level == CurrentLevel)
                            {
                                int a = 1;
                                // The output row uses tile 1 and is added only when that tile's
                                // style is 0 or Single.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.Output));
                                }
                            }
                        }
                    }
                }
                // No release or dispatch happens for a null serializer.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
