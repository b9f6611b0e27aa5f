/*
 * Reads the StoneDetailSerializer table asynchronously and fills two collections from it. Data
 * maps each Level to a VarStore of its level string and Output, while mCurrentDetailList gets a
 * cell only for the row at CurrentLevel. Init must run first to set the type and level. The
 * handler finishes by destroying the serializer and dispatching OnFinishInit.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;

//功能：内城经济建筑详细信息界面

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class StoneBuildDetail : BaseBuildDetail
    {
        public StoneBuildDetail()
        {
        }

        public override void Init(int type, int level)
        {
            this.buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<StoneDetailSerializer>(new OnSerializerLoaded(this.OnConfigLoadHanlder));
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Emptied again so that only the rows of this load end up in Data.
            Data.Clear();
            if (serializer != null)
            {
                StoneDetailSerializer serializer2 = serializer as StoneDetailSerializer;

                if (serializer2 != null)
                {
                    int num = serializer2.Count;
                    StoneDetailInfo config = null;
                    for (int i = 0; i < num; i++)
                    {
                        config = serializer2.GetStoneDetailInfo(i);

                        if (config != null)
                        {
                            VarStore vs = VarStore.CreateVarStore();
                            // The VarStore keeps two strings in order, the level first and Output
                            // second; for example, level 4 gives "4" followed by that row's
                            // Output.
                            vs.AddString(config.Level.ToString());
                            vs.AddString(config.Output);
                            if (!Data.ContainsKey(config.Level))
                            {
                                this.Data.Add(config.Level, vs);
                            }
                            if (config.Level == CurrentLevel)
                            {
                                int Index = 1;
                                // Only mTile[1] is consulted; a Style other than All or Single
                                // leaves mCurrentDetailList unchanged.
                                if (mTile[Index].Style == DetailStyleType.All || mTile[Index].Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[Index].Icon,
                                            mTile[Index].TileName, config.Output));
                                }
                            }
                        }
                    }
                }
                // The serializer is destroyed only after every row has been copied out, and before
                // listeners are notified.
                serializer.Destroy();
                DispatchEvent(new Launch.Event.BubbleEvent(OnFinishInit));
            }
        }
    }
}
