/*
 * Builds Data from TradeDetailSerializer rows, with each level mapped to a VarStore holding the
 * level text and GroupCount. It adds one detail cell for the current level. Init saves the type
 * and level, calls SetTile, clears Data and requests the serializer. The OnConfigLoadHanlder
 * callback fills the table and cell list, destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TradeBuildDetail : BaseBuildDetail
    {
        public TradeBuildDetail()
        { }

        /// <summary>
        /// CurrentLevel must be stored before requesting, because the callback uses it to choose
        /// the cell row.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TradeDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared again so that it reflects only this load. A null serializer leaves Data
        /// empty and no event is dispatched. A serializer of another type still runs Destroy and
        /// the event.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TradeDetailSerializer tradeSer = serializer as TradeDetailSerializer;
                if (null != tradeSer)
                {
                    int MAXCount = tradeSer.Count;
                    TradeDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = tradeSer.GetTradeDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.GroupCount);
                            // Only the first row for a given level is stored. Example: Level 2
                            // becomes key 2 with "2" and that row's GroupCount.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // This guard ensures mTile has a slot at index 1 before it is
                                // read.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Cells are added only for Single or All style.
                                    if (DetailStyleType.All == mTile[listLevel].Style ||
                                         DetailStyleType.Single == mTile[listLevel].Style)
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.GroupCount));
                                    }
                                }
                            }

                        }

                    }
                }
                // The serializer is released only after tradeSer has finished reading every row.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }

        }

    }
}
