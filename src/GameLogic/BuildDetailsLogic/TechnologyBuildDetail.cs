/*
 * Reads TechnologyCenterDetialSerializer rows into Data, one VarStore per level holding the level
 * text, TechSpeedUp and TechCostReduce in that order. For the row at CurrentLevel it adds up to
 * two detail cells. Init sets the type and level, calls SetTile, clears Data and requests the
 * serializer. OnConfigLoadHanlder reads the rows, destroys the serializer and dispatches
 * OnFinishInit.
 */
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class TechnologyBuildDetail : BaseBuildDetail
    {
        public TechnologyBuildDetail()
        {}

        /// <summary>
        /// CurrentLevel is assigned before the request because the callback compares every row's
        /// level with it.
        /// </summary>
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            CurrentLevel = level;
            SetTile();

            Data.Clear();

            API.Serial.GetSerializerAsync<TechnologyCenterDetialSerializer>(OnConfigLoadHanlder);
        }

        /// <summary>
        /// Data is emptied again so that it holds only this load. If serializer is null, Data stays
        /// empty and no event is sent. A serializer of another type still leads to Destroy and the
        /// event.
        /// </summary>
        void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (null != serializer)
            {

                TechnologyCenterDetialSerializer ser = serializer as TechnologyCenterDetialSerializer;
                if (null != ser)
                {
                    int MAXCount = ser.Count;
                    TechnologyCenterDetialInfo value = null;
                    for (int i = 0; i < MAXCount; i++)
                    {
                        value = ser.GetTechnologyCenterDetialInfo(i);
                        if (null != value)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(value.Level.ToString());
                            store.AddString(value.TechSpeedUp);
                            store.AddString(value.TechCostReduce);
                            // The first row per level wins. Example: Level 6 is stored under key 6
                            // as "6", its TechSpeedUp and its TechCostReduce.
                            if (!Data.ContainsKey(value.Level))
                            {
                                Data.Add(value.Level, store);
                            }
                            else
                            {

                            }

                            if (value.Level == CurrentLevel)
                            {
                                // Slot 1 of mTile labels TechSpeedUp and slot 2 labels
                                // TechCostReduce. Each slot adds a cell only if its style is
                                // Single or All, so the list can gain zero, one or two cells,
                                // always with speed-up first.
                                int listLevel = 1;
                                if (DetailStyleType.All == mTile[listLevel].Style ||
                                     DetailStyleType.Single == mTile[listLevel].Style)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.TechSpeedUp));
                                }
                                listLevel = 2;
                                if (DetailStyleType.All == mTile[listLevel].Style ||
                                     DetailStyleType.Single == mTile[listLevel].Style)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[listLevel].Icon, mTile[listLevel].TileName, value.TechCostReduce));
                                }

                            }

                        }

                    }
                }
                // The serializer is destroyed only after the rows have been read from it.
                serializer.Destroy();


                DispatchEvent(new BubbleEvent(OnFinishInit));
            }
        }
    }
}
