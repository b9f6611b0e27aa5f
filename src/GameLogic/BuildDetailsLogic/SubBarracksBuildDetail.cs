/*
 * Loads the CommanderHouseDetailSubSerializer table asynchronously and builds detail data from it
 * for the given building type and level. Init stores the type and level, calls SetTile, clears
 * Data and requests the table. The handler maps each Level to a VarStore of level and Manpower and
 * adds a Manpower cell for the current level. It then destroys the serializer and dispatches
 * OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


//功能：内城据点兵营详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubBarracksBuildDetail : BaseBuildDetail
    {
        public SubBarracksBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<CommanderHouseDetailSubSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                CommanderHouseDetailSubSerializer serializer2 = serializer as CommanderHouseDetailSubSerializer;

                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    CommanderHouseDetailSubInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetCommanderHouseDetailSubInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(config.Level.ToString());
                            // Manpower is converted with ToString before it is stored, because
                            // AddString and the cell both take text; for example, 500 becomes
                            // "500".
                            vs.AddString(config.Manpower.ToString());
                            // A duplicate Level keeps the first VarStore; later rows are dropped
                            // silently.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // Only mTile[1] is used; its Style must be All or Single for the
                                // Manpower cell to appear.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.Manpower.ToString()));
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
