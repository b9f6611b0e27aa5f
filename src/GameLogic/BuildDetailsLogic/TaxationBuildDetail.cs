/*
 * Turns TaxationDetailSerializer rows into Data, where each level maps to a VarStore holding the
 * level text and TaxtionRatio. It adds a detail cell for the current level's row. Init stores the
 * type and level, calls SetTile, clears Data and requests the serializer. OnConfigLoadHanlder does
 * all the reading, then destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TaxationBuildDetail : BaseBuildDetail
    {
        public TaxationBuildDetail()
        { }

        /// <summary>
        /// The level must be stored before the request, since the callback picks the cell row by
        /// CurrentLevel.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();
            API.Serial.GetSerializerAsync<TaxationDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Clearing Data here keeps it limited to this load's rows. A null serializer returns with
        /// Data empty and no finish event. A serializer of another type leaves Data empty but is
        /// still destroyed, and the event still fires.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TaxationDetailSerializer taxSer = serializer as TaxationDetailSerializer;
                if (null != taxSer)
                {
                    int MAXCount = taxSer.Count;
                    TaxationDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = taxSer.GetTaxationDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TaxtionRatio);
                            // For duplicate levels only the first row is stored. Example: Level 1
                            // becomes key 1 with "1" and its TaxtionRatio.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // Index 1 of mTile is read below, so at least two entries are
                                // required.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Only Single or All style slots receive a value cell.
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
                // Destroy waits until the loop has read every row from taxSer.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
