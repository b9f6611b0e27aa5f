/*
 * Fills Data from TowerDetailSerializer rows, mapping each level to a VarStore holding the level
 * text and TowerDes. It adds a detail cell for the row at CurrentLevel. Init records the type and
 * level, calls SetTile, clears Data and requests the serializer. The OnConfigLoadHanlder callback
 * reads the rows, destroys the serializer and dispatches OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TowerBuildDetail : BaseBuildDetail
    {
        public TowerBuildDetail()
        { }

        /// <summary>
        /// The level is set before the request so that the callback can match rows against
        /// CurrentLevel.
        /// </summary>
        public override void Init(int type, int level)
        {
            this.buildType = (BuildType)type;
            CurrentLevel = level;
            this.SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TowerDetailSerializer>(OnConfigLoadHanlder);

        }

        /// <summary>
        /// Data is cleared at entry so that only this load's rows are kept. A null serializer
        /// leaves Data empty and sends no event. A serializer of another type leaves Data empty,
        /// followed by Destroy and the event.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TowerDetailSerializer ser = serializer as TowerDetailSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TowerDetailInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTowerDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TowerDes);
                            // If a level repeats, its first row is kept. Example: Level 8 maps to
                            // key 8 with "8" and its TowerDes.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // Index 1 must exist in mTile before the style check reads it.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Only Single or All style slots get a value cell.
                                    if (DetailStyleType.All == mTile[listLevel].Style ||
                                         DetailStyleType.Single == mTile[listLevel].Style)
                                    {
                                        mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.TowerDes));
                                    }
                                }
                            }

                        }
                    }
                }
                // Destroy comes after the loop, since the rows are read from this object.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
