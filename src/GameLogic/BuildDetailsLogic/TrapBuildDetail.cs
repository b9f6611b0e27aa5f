/*
 * Reads TrapDetailSerializer rows into Data, one VarStore per level holding the level text and
 * TrapDes. It adds a detail cell for the row at CurrentLevel. Init sets the type and level, calls
 * SetTile, clears Data and requests the serializer. OnConfigLoadHanlder does the reading, then
 * destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TrapBuildDetail : BaseBuildDetail
    {
        public TrapBuildDetail()
        { }

        /// <summary>
        /// The level must be stored before the request because the callback compares row levels
        /// with CurrentLevel.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();
            API.Serial.GetSerializerAsync<TrapDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Clearing Data here keeps only this load's rows. A null serializer leaves Data empty and
        /// no finish event fires. A serializer of the wrong type gives an empty Data but still runs
        /// Destroy and the event.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TrapDetailSerializer ser = serializer as TrapDetailSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TrapDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTrapDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TrapDes);
                            // A repeated level keeps its first row. Example: Level 7 is stored
                            // under key 7 as "7" with its TrapDes.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // Slot 1 of mTile is read below, so this check requires at least
                                // two entries.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Only Single or All style slots take a value.
                                    if (DetailStyleType.All == mTile[listLevel].Style ||
                                         DetailStyleType.Single == mTile[listLevel].Style)
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.TrapDes));
                                    }
                                }
                            }

                        }

                    }
                }
                // Destroy follows the loop because the rows come from this serializer.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
