/*
 * Loads the MetalDetailSerializer table asynchronously and turns it into per-level detail data.
 * Init records the building type and level, calls SetTile, empties Data and requests the table.
 * OnConfigLoadHanlder then stores one VarStore of level and Output per Level in Data, and adds a
 * cell for the current level to mCurrentDetailList. Once OnFinishInit is dispatched, both
 * collections have been filled from this load.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;

//功能：内城铁矿详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class MetalBuildDetail : BaseBuildDetail
    {
        public MetalBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            // CurrentLevel has to be set before the request, since the handler compares every
            // row's Level with it.
            this.buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<MetalDetailSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
        
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                MetalDetailSerializer serializer2 = serializer as MetalDetailSerializer;
                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    MetalDetailInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetMetalDetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.Output);
                            // For a repeated Level, the first row stays in Data and the later one
                            // only logs a warning.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            else
                            {
                                LogHelper.LogWarning(" Areadly contains the key:", config.Level, "ConfigName:", "MetalDetail", ".xml");
                            }
                            // Example: CurrentLevel 3 with rows for levels 1 to 5 adds a cell only
                            // for the level 3 row.
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // Index 1 picks mTile[1]; its Style must be All or Single, or no
                                // cell is added.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.Output));
                                }
                            }
                        }
                    }
                }
                serializer.Destroy();
                DispatchEvent(new Launch.Event.BubbleEvent(OnFinishInit));
                
            }
        }
    }
}
