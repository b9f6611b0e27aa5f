/*
 * Loads TavernDetailSerializer rows into Data, keyed by level, with each VarStore holding the
 * level text and WorldRecruitCD as text. It adds a detail cell for the row at CurrentLevel. Init
 * saves the type and level, calls SetTile, clears Data and starts the request. The
 * OnConfigLoadHanlder callback reads the rows, destroys the serializer and dispatches
 * OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TavernBuildDetail : BaseBuildDetail
    {
        public TavernBuildDetail()
        { }
        /// <summary>
        /// Init sets CurrentLevel before requesting, because the callback matches rows against it.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TavernDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared again here so that it contains only this load. With a null serializer
        /// Data stays empty and no event fires. With a serializer of another type Data is empty,
        /// but Destroy and the event still run.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {
                TavernDetailSerializer ser = serializer as TavernDetailSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TavernDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTavernDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            // WorldRecruitCD is converted with ToString, so the store holds only
                            // strings. A row with Level 4 gives key 4 with "4" and that text.
                            store.AddString(value.WorldRecruitCD.ToString());
                            // A later row repeating a level is not stored, so the first one wins.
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
                                // Slot 1 of mTile supplies the cooldown's icon and title. Only
                                // Single or All style gets a cell.
                                if (DetailStyleType.All == mTile[listLevel].Style ||
                                     DetailStyleType.Single == mTile[listLevel].Style)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.WorldRecruitCD.ToString()));
                                }
                            }
                        }

                    }
                }
                // The serializer is destroyed once all rows have been read from it.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }

        }
    }
}
