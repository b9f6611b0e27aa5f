/*
 * Fills Data from TowerDetailSubSerializer rows, one VarStore per level holding the level text and
 * then TowerDes. It adds a detail cell for the row whose level matches CurrentLevel. Init sets the
 * type and level, calls SetTile and clears Data before requesting the serializer. The
 * OnConfigLoadHanlder callback does the reading, destroys the serializer and dispatches
 * OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class SubTowerBuildDetail : BaseBuildDetail
    {
        public SubTowerBuildDetail()
        { }

        /// <summary>
        /// The level is stored before the request because the callback matches rows against
        /// CurrentLevel.
        /// </summary>
        public override void Init(int type, int level)
        {
            this.buildType = (BuildType)type;
            CurrentLevel = level;
            this.SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TowerDetailSubSerializer>(OnConfigLoadHanlder);

        }

        /// <summary>
        /// Data is cleared again so that only this load's rows remain. If serializer is null,
        /// nothing is filled and no event is dispatched. If it is not a TowerDetailSubSerializer,
        /// Data stays empty but Destroy and the event still run.
        /// </summary>
        private void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TowerDetailSubSerializer ser = serializer as TowerDetailSubSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TowerDetailSubInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTowerDetailInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TowerDes);
                            // A repeated level keeps its first row. For example, two rows with
                            // Level 5 leave only the first one's TowerDes under key 5.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // The check keeps the index-1 lookup inside mTile.
                                if (mTile.Count > 1)
                                {
                                    int listLevel = 1;
                                    // Only Single or All style slots take a value cell.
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
                // The serializer is released only after every row has been read through ser.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
