/*
 * Turns the asynchronously loaded MetalFacDetailSerializer table into detail data for one building
 * level. Init stores the type and level, calls SetTile, clears Data and requests the table. The
 * handler fills Data with a VarStore of level and MetalSpeedAdd per Level and adds a cell for the
 * row matching CurrentLevel. It then destroys the serializer and dispatches OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class MetalFacBuildDetail : BaseBuildDetail
    {
        public MetalFacBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<MetalFacDetailSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Cleared again so Data holds only rows from this load.
            Data.Clear();
            if (serializer != null)
            {
                MetalFacDetailSerializer serializer2 = serializer as MetalFacDetailSerializer;

                // If the loaded object is not a MetalFacDetailSerializer, the loop is skipped, yet
                // Destroy and OnFinishInit still run.
                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    MetalFacDetailInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetMetalFacDetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.MetalSpeedAdd);
                            // Duplicate levels keep the first row in Data and are skipped
                            // silently, with no warning logged.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // The MetalSpeedAdd cell uses mTile[1] and is added only when that
                                // tile's Style is All or Single.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.MetalSpeedAdd));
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
