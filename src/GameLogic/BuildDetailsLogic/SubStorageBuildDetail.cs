/*
 * Fills detail data for this building from the StorageDetailSubSerializer table, loaded
 * asynchronously, where each level lists four capacities: MaxCrop, MaxWood, MaxMetal and MaxStone.
 * Init records the type and level, calls SetTile, clears Data and sends the request. The handler
 * stores a VarStore of five strings per Level in Data. For the row at CurrentLevel, it adds up to
 * four cells tied to mTile[1] through mTile[4], then destroys the serializer and dispatches
 * OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;

//功能：内城据点仓库详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubStorageBuildDetail : BaseBuildDetail
    {

        public SubStorageBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<StorageDetailSubSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }
         
        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Emptied again so Data holds only rows from this load.
            Data.Clear();
            if (serializer != null)
            {
                StorageDetailSubSerializer serializer2 = serializer as StorageDetailSubSerializer;

                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    StorageDetailSubInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetStorageDetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            // Strings are added in the order level, MaxCrop, MaxWood, MaxMetal,
                            // MaxStone.
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.MaxCrop);
                            vs.AddString(config.MaxWood);
                            vs.AddString(config.MaxMetal);
                            vs.AddString(config.MaxStone);
                            // A repeated Level keeps the first row's VarStore.
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                // Each of the four tiles has its own Style check, so any subset of
                                // the capacities can appear. Because indexing goes up to mTile[4],
                                // mTile needs at least five entries.
                                int Index = 1;
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.MaxCrop));
                                }
                                // Index is incremented outside each check, so every value stays
                                // with its own tile. For example, with mTile[1] failing the check,
                                // MaxCrop is skipped and MaxWood still pairs with mTile[2].
                                Index++;
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.MaxWood));
                                }
                                Index++;
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.MaxMetal));
                                }
                                Index++;
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.MaxStone));
                                }
                            }
                        }
                    }
                }
                // Reached only for a non-null serializer; the event is dispatched after Destroy.
                serializer.Destroy();
                DispatchEvent(new Launch.Event.BubbleEvent(OnFinishInit));

            }
        }
    }
}
