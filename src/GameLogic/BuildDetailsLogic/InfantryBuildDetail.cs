/*
 * Builds the infantry recruitment detail: per-level time and resource values from
 * InfantryDetailSerializer, plus the current level's rows adjusted by city bonuses. Init sets the
 * type and level, prepares the tiles and requests the config asynchronously. The callback fills
 * Data by level. For CurrentLevel it reads the virtual city object's infantry speed and cost
 * bonuses, which choose between the raw value and a UIBuildBuffAdd formatted string for each row.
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
    public class InfantryBuildDetail : BaseBuildDetail  
    {

        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            Data.Clear();
            // The bonuses are read only when the callback runs, so they reflect the city state at
            // load time, not at Init.
            API.Serial.GetSerializerAsync<InfantryDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                InfantryDetailSerializer cs = serializer as InfantryDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    InfantryDetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetInfantryDetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the recruit time, 2 the resource
                            // cost; Data rows store the raw values without bonuses.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.Time);
                            vars.AddString(info.Res);

                            // A duplicate level keeps its first row.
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
                                // Tile 1 labels the time row. It is skipped when its style is
                                // neither 0 nor Single.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    // A positive speed bonus shows the UIBuildBuffAdd text, with
                                    // the bonus divided by 100 as its second argument; a bonus of
                                    // 2000 passes 20. A zero or negative bonus shows the raw time.
                                    if (MainData.GetVirtualCityObject().InfRecruitSpeedAdd > 0)
                                    {
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, API.Text.GetUIString("UIBuildBuffAdd", info.Time, MainData.GetVirtualCityObject().InfRecruitSpeedAdd / 100)));
                                    }
                                    else
                                    {
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.Time));
                                    }
                                    
                                }
                                // The index advances even when tile 1 was skipped, so the resource
                                // row always uses tile 2.
                                a++;
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                     // The cost reduction uses the same rule for the resource
                                     // value, so a reduction of 300 passes 3.
                                     if (MainData.GetVirtualCityObject().InfRecruitCostRed > 0)
                                    {
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, API.Text.GetUIString("UIBuildBuffAdd", info.Res, MainData.GetVirtualCityObject().InfRecruitCostRed / 100)));
                                    }
                                    else
                                    {
                                        this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.Res));
                                    }
                                    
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
