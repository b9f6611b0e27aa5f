/*
 * Reads TaxationDetailSubSerializer rows into a per-level table and builds the detail cell for the
 * building's current level. Init stores the type and level, calls SetTile, empties Data and
 * requests the serializer with OnConfigLoadHanlder as the callback. All filling happens in that
 * callback, which then dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubTaxationBuildDetail : BaseBuildDetail
    {
        public SubTaxationBuildDetail()
        { }

        /// <summary>
        /// CurrentLevel must be set before the request, because the callback compares each row's
        /// Level with it to pick the cell row.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TaxationDetailSubSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared again here so that it holds only the rows from this load. A null
        /// serializer leaves Data empty, and no finish event is sent. A serializer of another type
        /// also leaves Data empty, but it is still destroyed and the event still fires.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TaxationDetailSubSerializer ser = serializer as TaxationDetailSubSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TaxationDetailSubInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTaxationDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TaxtionRatio);
                            // The first row seen for a level is kept, and later rows with the same
                            // level are not stored. Example: a row with Level 3 is stored under
                            // key 3 as a store holding "3" and then its TaxtionRatio.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                int listLevel = 1;
                                // Slot 1 of mTile is read below, so mTile needs at least two
                                // entries. Otherwise no cell is added.
                                if (mTile.Count > listLevel)
                                {
                                    // Only slots in Single or All style get a value cell.
                                    if (DetailStyleType.All == mTile[listLevel].Style ||
                                         DetailStyleType.Single == mTile[listLevel].Style)
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.TaxtionRatio));
                                    }
                                }
                            }
                        }

                    }
                }
                // Destroy comes after the loop, because ser reads its rows from this same object.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }

        }
    }
}
