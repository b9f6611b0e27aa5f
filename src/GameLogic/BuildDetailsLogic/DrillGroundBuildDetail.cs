/*
 * Builds the drill ground detail, whose per-level value is an army count from
 * DrillGroundDetialSerializer. Init records the type and level, prepares the tiles and requests
 * the config asynchronously. The callback fills Data with one row per level and adds a single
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
    public class DrillGroundBuildDetail : BaseBuildDetail
    {

        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            // Data is emptied before the asynchronous request, so it has no rows until the
            // callback runs.
            Data.Clear();
            API.Serial.GetSerializerAsync<DrillGroundDetialSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                DrillGroundDetialSerializer cs = serializer as DrillGroundDetialSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    DrillGroundDetialInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetDrillGroundDetialInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the army count; the count is
                            // converted to text because VarStore rows hold strings here.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.ArmyCount.ToString());
                            // When a level appears twice, the first row is kept.
                            if (!this.Data.ContainsKey(info.Level))
                            {
                                this.Data.Add(info.Level, vars);
                            }
                            else
                            {
                            }
                            if (info.Level == CurrentLevel)
                            {
                                // Tile 1 supplies the icon and name for the army count row. A
                                // style other than 0 or Single adds no row.
                                int b = 1;
                                if (mTile[b].Style == 0 || mTile[b].Style == DetailStyleType.Single)
                                {
                                    // The displayed value is the same ToString text that is stored
                                    // in Data.
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[b].Icon, mTile[b].TileName, info.ArmyCount.ToString()));
                                }
                            }
                        }
                    }
                }
                // Nothing is released or dispatched when serializer is null.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
