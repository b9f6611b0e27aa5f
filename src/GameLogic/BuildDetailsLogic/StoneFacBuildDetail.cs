/*
 * Converts the asynchronously loaded StoneFacDetailSerializer table into level-indexed detail
 * data. Init records the type and level, calls SetTile, clears Data and issues the request.
 * OnConfigLoadHanlder then stores a VarStore of level and StoneSpeedAdd under each Level and adds
 * a StoneSpeedAdd cell for the current level. It then destroys the serializer and raises
 * OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


//功能：内城石砖厂详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class StoneFacBuildDetail : BaseBuildDetail
    {
        public StoneFacBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            // Set before the request because the callback compares each row's Level with
            // CurrentLevel.
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<StoneFacDetailSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                StoneFacDetailSerializer serializer2 = serializer as StoneFacDetailSerializer;

                // An object of another serializer type skips the loop, but it is still destroyed
                // and OnFinishInit still fires.
                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    StoneFacDetailInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetStoneFacDetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.StoneSpeedAdd);
                            // The first row per Level wins; later rows with the same Level are
                            // dropped without a log.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // The cell is added only when mTile[1].Style is All or Single.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.StoneSpeedAdd));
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
