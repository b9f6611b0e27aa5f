/*
 * Builds the cavalry recruitment detail: per-level time and resource values from
 * CavalryDetailSerializer, plus the current level's rows adjusted by city bonuses. Init sets the
 * type and level, prepares the tiles and requests the config asynchronously. The callback fills
 * Data by level. For CurrentLevel it reads the virtual city object's cavalry speed and cost
 * bonuses, which decide whether each row shows the raw value or a UIBuildBuffAdd formatted string.
 * Then it releases the serializer and dispatches OnFinishInit.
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
    public class CavalryBuildDetail : BaseBuildDetail
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<CavalryDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                CavalryDetailSerializer cs = serializer as CavalryDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    CavalryDetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        // Entries come through GetCastleDetailInfo on the cavalry serializer,
                        // which returns CavalryDetailInfo.
                        info = cs.GetCastleDetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the recruit time, 2 the resource
                            // cost.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.Time);
                            vars.AddString(info.Res);

                            // When a level repeats, Data keeps the first row.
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
                                // Tile 1 labels the time row and tile 2 the resource row, and each
                                // is added only when its own style is 0 or Single. The index
                                // advances either way, so tile 2 is checked even when tile 1 is
                                // skipped.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    // A positive speed bonus switches the row to the
                                    // UIBuildBuffAdd text, with the bonus divided by 100 as the
                                    // second argument; a bonus of 1500 passes 15. A zero or
                                    // negative bonus shows the raw time.
                                    if (MainData.GetVirtualCityObject().CavRecruitSpeedAdd > 0)
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, API.Text.GetUIString("UIBuildBuffAdd", info.Time, MainData.GetVirtualCityObject().CavRecruitSpeedAdd / 100)));
                                    else
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.Time));
                                }
                                a++;
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    // The cost reduction follows the same rule for the resource
                                    // value, so a reduction of 500 passes 5.
                                    if (MainData.GetVirtualCityObject().CavRecruitCostRed > 0)
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, API.Text.GetUIString("UIBuildBuffAdd", info.Res, MainData.GetVirtualCityObject().CavRecruitCostRed / 100)));
                                    else
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.Res));
                                }
                            }
                        }
                    }
                }
                // A null serializer leaves Data empty and dispatches no OnFinishInit.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
