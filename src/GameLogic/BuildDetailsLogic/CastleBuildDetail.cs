/*
 * Builds the level table and the current-level display rows for the castle detail. Init records
 * the type and level, prepares the tiles, then requests CastleDetailSerializer asynchronously. The
 * callback turns each config entry into a VarStore row in Data, keyed by level. For the entry
 * matching CurrentLevel it appends effect and tax rows to mCurrentDetailList, then releases the
 * serializer and dispatches OnFinishInit.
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
    public class CastleBuildDetail : BaseBuildDetail
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            // CurrentLevel must be set before the request, because the callback compares every
            // entry against it.
            this.CurrentLevel = level;    
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<CastleDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Clearing again at callback time means Data holds only the rows from this load.
            Data.Clear();
            if (serializer != null)
            {
                CastleDetailSerializer cs = serializer as CastleDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    CastleDetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetCastleDetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level text, 1 the effect description, 2
                            // the tax bonus.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.EffectDes);
                            vars.AddString(info.CastleTaxAdd);
                            // A repeated level keeps its first row in Data, but the current-level
                            // rows below are still appended for each repeat.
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
                                // Tile 1 labels the effect row and tile 2 the tax row. The tax row
                                // is added only when tile 1 has Style 0 or Single, and tile 2's
                                // own style is never checked.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.EffectDes));
                                    a++;
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.CastleTaxAdd));
                                }
                            }

                        }
                    }
                }
                // The release and the dispatch sit inside the non-null branch, so a null
                // serializer sends no OnFinishInit.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
