/*
 * Fetches the FarmlandDetailSubSerializer table asynchronously and converts it into per-level
 * detail data. Init must run first: it stores the type and level, calls SetTile, empties Data and
 * starts the request. The handler then maps each Level to a VarStore of level and Output and adds
 * an Output cell for the current level. Finally it destroys the serializer and signals
 * OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


//功能：内城据点农田详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubFarmlandBuildDetail : BaseBuildDetail
    {
        public SubFarmlandBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<FarmlandDetailSubSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Emptied again so Data holds only rows from this load.
            Data.Clear();
            // A null serializer ends the handler at once, without destroying anything or
            // dispatching OnFinishInit.
            if (serializer != null)
            {
                FarmlandDetailSubSerializer serializer2 = serializer as FarmlandDetailSubSerializer;

                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    FarmlandDetailSubInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetFarmlanddetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.Output);
                            // The first row for each Level wins; duplicates are skipped without
                            // logging.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            // For example, CurrentLevel 2 with one row for each of levels 1 to 10
                            // gives exactly one cell, from the level 2 row, provided mTile[1]
                            // passes the style check.
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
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
