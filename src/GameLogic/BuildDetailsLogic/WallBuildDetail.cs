/*
 * Turns WallDetailSerializer rows into Data, where each level maps to a VarStore holding the level
 * text and Durability. It adds a detail cell for the current level. Init records the type and
 * level, calls SetTile, clears Data and starts the request. The OnConfigLoadHanlder callback reads
 * the rows, destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class WallBuildDetail : BaseBuildDetail
    {
        public WallBuildDetail()
        { }

        /// <summary>
        /// CurrentLevel is set before requesting because the callback uses it to pick the cell row.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<WallDetailSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is cleared again so that it contains only this load. With a null serializer Data
        /// stays empty and no event is sent. A serializer of another type leaves Data empty but is
        /// still destroyed, and the event still fires.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                WallDetailSerializer wallSer = serializer as WallDetailSerializer;
                if (null != wallSer)
                {
                    int MAXCount = wallSer.Count;
                    WallDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = wallSer.GetWallDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.Durability);
                            // The first row for a level is kept and later duplicates are not
                            // stored. Example: Level 10 gives key 10 with "10" and that row's
                            // Durability.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // Slot 1 of mTile supplies durability's icon and title. Only
                                // Single or All style gets a cell.
                                int listLevel = 1;
                                if (DetailStyleType.All == mTile[listLevel].Style ||
                                     DetailStyleType.Single == mTile[listLevel].Style)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.Durability));
                                }
                            }

                        }

                    }
                }
                // The serializer is destroyed once every row has been read from wallSer.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
