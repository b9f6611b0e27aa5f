/*
 * Builds a level-keyed table from TrapDetailSubSerializer rows, each VarStore holding the level as
 * text followed by TrapDes. It also adds a detail cell for the current level. Init records the
 * type and level, calls SetTile, clears Data and requests the serializer. OnConfigLoadHanlder
 * receives it, fills Data and mCurrentDetailList, destroys it and then dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubTrapBuildDetail : BaseBuildDetail
    {
        public SubTrapBuildDetail()
        { }

        /// <summary>
        /// CurrentLevel has to be assigned before the request, since the callback uses it to choose
        /// which row becomes a cell.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();
            API.Serial.GetSerializerAsync<TrapDetailSubSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared at entry so that it reflects this load only. A null serializer ends the
        /// method with Data empty and no event. A serializer of the wrong type gives an empty Data,
        /// followed by Destroy and the event.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TrapDetailSubSerializer ser = serializer as TrapDetailSubSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TrapDetailSubInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTrapDetailSubInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TrapDes);
                            // Only the first row per level is stored. Example: Level 2 yields key
                            // 2 with a store holding "2" and that row's TrapDes.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // This guard makes sure index 1 exists before mTile is read.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Cells are added only for Single or All style slots.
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
                // Destroy follows the loop because the rows are read from this object.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
