/*
 * Builds the culture center detail: a per-level table of art speed-up and art cost reduction, plus
 * the rows for the current level. Init records the type and level, prepares the tiles and requests
 * CultureCenterDetialSerializer asynchronously. The callback fills Data by level, appends up to
 * two rows for CurrentLevel from tiles 1 and 2, then releases the serializer and dispatches
 * OnFinishInit.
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
    public class CultureBuildDetail : BaseBuildDetail
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            Data.Clear();
            // The serializer type name is spelled Detial and must match exactly for the request to
            // resolve.
            API.Serial.GetSerializerAsync<CultureCenterDetialSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Clearing again means Data reflects only this load's entries.
            Data.Clear();
            if (serializer != null)
            {
                CultureCenterDetialSerializer cs = serializer as CultureCenterDetialSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    CultureCenterDetialInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetCultureCenterDetialInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the art speed-up, 2 the art cost
                            // reduction.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.ArtSpeedUp);
                            vars.AddString(info.ArtCostReduce);
                            // A duplicate level keeps its first row.
                            if (!this.Data.ContainsKey(info.Level))
                            {
                                this.Data.Add(info.Level, vars);

                            }
                            else
                            {

                            }
                            // Each entry equal to CurrentLevel appends rows; if no entry matches,
                            // this load adds nothing to mCurrentDetailList.
                            if (info.Level == CurrentLevel)
                            {
                                int a = 1;
                                // Tile 1 labels the speed row and tile 2 the cost row. Each is
                                // gated by its own style being 0 or Single, so either row can be
                                // absent alone.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.ArtSpeedUp));
                                }
                                a++;
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.ArtCostReduce));
                                }
                            }
                        }
                    }
                }
                // A null serializer skips the dispatch.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
