/*
 * Builds detail data from the asynchronously loaded CastleDetailSubSerializer table, where each
 * level has an effect description and a tax addition. Init records the type and level, calls
 * SetTile, clears Data and requests the table. The handler stores a VarStore of level, EffectDes
 * and CastleTaxAdd per Level in Data and adds two cells for the current level. It then destroys
 * the serializer and dispatches OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


//功能：内城据点城镇中心详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubCastleBuildDetail : BaseBuildDetail
    {
        public SubCastleBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<CastleDetailSubSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                CastleDetailSubSerializer serializer2 = serializer as CastleDetailSubSerializer;

                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    CastleDetailSubInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetCastleDetailSubInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            // The order in the VarStore is level, EffectDes, CastleTaxAdd.
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.EffectDes);
                            vs.AddString(config.CastleTaxAdd);
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // Only mTile[1].Style is checked, and it controls both cells. If
                                // it is All or Single, EffectDes goes with mTile[1] and
                                // CastleTaxAdd with mTile[2]; otherwise neither is added, whatever
                                // mTile[2].Style is.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.EffectDes));
                                    // Index moves to 2 inside the check, so mTile needs at least
                                    // three entries.
                                    Index++;
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.CastleTaxAdd));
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
