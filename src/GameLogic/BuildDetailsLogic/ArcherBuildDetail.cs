/*
 * Builds the archer building's detail data: the time and resource text of every level for the
 * table, and two summary items for the current level that include the city's recruit bonuses. Init
 * prepares the tiles and starts an async load of the archer table. The handler rebuilds Data and
 * mCurrentDetailList, destroys the serializer and dispatches OnFinishInit.
 */
using System;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using Civilization.Logic.InnerCity;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class ArcherBuildDetail:BaseBuildDetail
    {
        public ArcherBuildDetail()
            : base()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<ArcherDetailSerializer>(OnConfigLoadHanlder);         
        }

        private void OnConfigLoadHanlder(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            // Both collections are cleared on each load, so a reload replaces the summary items
            // instead of appending to them.
            mCurrentDetailList.Clear();

            if (serializer != null)
            {
                ArcherDetailSerializer f = serializer as ArcherDetailSerializer;

                if (f != null)
                {
                    int Count = f.Count;

                    ArcherDetailInfo info = null;
                    for (int i = 0; i < Count; i++)
                    {
                        info = f.GetArcherDetailInfo(i);

                        if (info != null)
                        {
                            // Row layout is level, time, resources, all as strings; the first row
                            // seen for a level wins.
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(info.Level.ToString());
                            vs.AddString(info.Time);
                            vs.AddString(info.Res);
                            if (!Data.ContainsKey(info.Level))
                            {
                                Data.Add(info.Level, vs);
                            }

                            if (info.Level == CurrentLevel)
                            {
                                int index = 1;
                                // mTile[1] labels the time value and mTile[2] the resource value.
                                // The tile config for this building type therefore needs at least
                                // three entries, or the indexer throws.
                                TileInfo temp = mTile[index];
                                if (temp.Style == DetailStyleType.All || temp.Style == DetailStyleType.Single)
                                {
                                    // MainData is used here without a null check; it is non-null
                                    // only while MainCityDataService is running. When the speed
                                    // bonus is positive, the time is shown through the
                                    // UIBuildBuffAdd text with the bonus divided by 100, so a
                                    // bonus of 1500 is passed as 15. Otherwise the raw time text
                                    // is used.
                                    if (MainData.GetVirtualCityObject().ArcRecruitSpeedAdd > 0)
                                    {
                                        mCurrentDetailList.Add(
                                            new BuildCurrentDetailsItemCellData(
                                                temp.Icon, 
                                                temp.TileName, 
                                                API.Text.GetUIString("UIBuildBuffAdd",info.Time,
                                                MainData.GetVirtualCityObject().ArcRecruitSpeedAdd/100)));
                                    }
                                    else
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(temp.Icon, temp.TileName, info.Time));
                                    }                                    
                                }

                                index = 2;
                                temp = mTile[index];
                                if (temp.Style == DetailStyleType.All || temp.Style == DetailStyleType.Single)
                                {
                                    // Same pattern for the resource value, using the recruit cost
                                    // reduction bonus.
                                    if (MainData.GetVirtualCityObject().ArcRecruitCostRed > 0)
                                    {
                                        mCurrentDetailList.Add(
                                            new BuildCurrentDetailsItemCellData(
                                                temp.Icon,
                                                temp.TileName,
                                                API.Text.GetUIString(
                                                    "UIBuildBuffAdd",
                                                    info.Res,
                                                    MainData.GetVirtualCityObject().ArcRecruitCostRed / 100)));
                                    }
                                    else
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(temp.Icon, temp.TileName, info.Res));
                                    }
                                }
                            }
                        }
                    }
                }

                serializer.Destroy();  
                // No event is dispatched when the serializer is null, so listeners waiting on
                // OnFinishInit hear nothing about a failed load.
                DispatchEvent(new BubbleEvent(OnFinishInit, null));
            }
        }
    }
}
