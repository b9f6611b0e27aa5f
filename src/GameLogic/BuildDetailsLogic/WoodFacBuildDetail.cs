/*
 * Loads WoodFacDetailSerializer rows into Data, keyed by level, with each VarStore holding the
 * level text and WoodSpeedAdd. It adds a detail cell for the row at CurrentLevel. Init stores the
 * type and level, calls SetTile, clears Data and requests the serializer. OnConfigLoadHanlder
 * fills both, destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class WoodFacBuildDetail : BaseBuildDetail
    {
        public WoodFacBuildDetail()
        {}

        /// <summary>
        /// The level has to be set before the request, since the callback matches each row against
        /// CurrentLevel.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<WoodFacDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared at entry so that it reflects only this load. A null serializer leaves
        /// Data empty and sends no event. A serializer of another type leaves Data empty, but
        /// Destroy and the event still run.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                WoodFacDetailSerializer ser = serializer as WoodFacDetailSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    WoodFacDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetWoodFacDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.WoodSpeedAdd);
                            // Only the first row per level is stored. Example: Level 9 becomes key
                            // 9 with "9" and its WoodSpeedAdd.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // The bonus uses mTile slot 1. A cell is added only for Single or
                                // All style.
                                int listLevel = 1;
                                if (DetailStyleType.All == mTile[listLevel].Style ||
                                     DetailStyleType.Single == mTile[listLevel].Style)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.WoodSpeedAdd));
                                }

                            }

                        }

                    }
                }
                // Destroy waits until all rows have been read from this serializer.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
