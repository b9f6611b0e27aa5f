/*
 * Loads the alliance barracks level table and turns it into one row per level plus a summary line
 * for the current level. Init sets the building type and level, builds the tiles from MainData,
 * then starts an async load of the table. The handler fills Data and, when a serializer arrived,
 * destroys it and dispatches OnFinishInit.
 */
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class AllianceBarracksBuildDetail : BaseBuildDetail
    {
        public AllianceBarracksBuildDetail()
            : base()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<AllianceBarracksDetialSerializer>(OnConfigLoadHanlder);
           
        }

        private void OnConfigLoadHanlder(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // Data is rebuilt from scratch each time the table arrives.
            Data.Clear();

            if (serializer != null)
            {
                AllianceBarracksDetialSerializer f = serializer as AllianceBarracksDetialSerializer;

                if (f != null)
                {
                    int Count = f.Count;

                    AllianceBarracksDetialInfo info = null;
                    for (int i = 0; i < Count; i++)
                    {
                        info = f.GetAllianceBarracksDetialInfo(i);

                        if (info != null)
                        {
                            // Each row holds the level, then the reinforcement count, both as
                            // strings. Only the first row for a level is kept, so a later
                            // duplicate level is dropped.
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(info.Level.ToString());
                            vs.AddString(info.ReinforcementsCount.ToString());
                            if (!Data.ContainsKey(info.Level))
                            {
                                Data.Add(info.Level, vs);
                            }

                            if (info.Level == CurrentLevel)
                            {
                                int index = 1;
                                // At least two tiles are required: mTile[1] gives the icon and
                                // caption, and an index past the end of the list throws.
                                TileInfo temp = mTile[index];
                                // Only All or Single style tiles appear in the current list; More
                                // style tiles are listed by GetTileList instead.
                                if (temp.Style == DetailStyleType.All || temp.Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(temp.Icon, temp.TileName, info.ReinforcementsCount.ToString()));
                                }
                            }
                        }
                    }
                }

                serializer.Destroy();  
                // OnFinishInit is dispatched only when a serializer arrived; a null serializer
                // leaves Data empty and raises no event.
                DispatchEvent(new BubbleEvent(OnFinishInit, null));
            }
        }
    }
}
