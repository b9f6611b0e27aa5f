/*
 * Builds the barracks detail data from the commander house table: hero leadership and manpower for
 * each level, plus summary items for the current level. Init prepares the tiles and starts the
 * async load. The handler rebuilds Data and mCurrentDetailList, destroys the serializer and
 * dispatches OnFinishInit.
 */
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class BarracksBuildDetail : BaseBuildDetail
    {

        public BarracksBuildDetail()
            : base()
        {
        }

        public override void Init(int type, int level)
        {
            buildType = (Logic.InnerCity.BuildType)type;
            CurrentLevel = level;
            SetTile();
            Data.Clear();
            API.Serial.GetSerializerAsync<CommanderHouseDetailSerializer>(OnConfigLoadHanlder);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            mCurrentDetailList.Clear();

            if (serializer != null)
            {
                // Rows are read only when the serializer casts to CommanderHouseDetailSerializer.
                // With any other type Data stays empty, but the serializer is still destroyed and
                // the event still dispatched.
                CommanderHouseDetailSerializer f = serializer as CommanderHouseDetailSerializer;

                if (f != null)
                {
                    int Count = f.Count;

                    CommanderHouseDetailInfo info = null;
                    for (int i = 0; i < Count; i++)
                    {
                        info = f.GetCommanderHouseDetailInfo(i);

                        if (info != null)
                        {
                            // Row layout is level, hero leadership, manpower, all as strings; a
                            // duplicate level keeps its first row.
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString(info.Level.ToString());
                            vs.AddString(info.HeroLeadership.ToString());
                            vs.AddString(info.Manpower.ToString());
                            if (!Data.ContainsKey(info.Level))
                            {
                                Data.Add(info.Level, vs);
                            }

                            if (info.Level == CurrentLevel)
                            {
                                // mTile[1] and mTile[2] label leadership and manpower, so at least
                                // three tiles are needed. A tile styled More is skipped here
                                // because it appears only in the table list.
                                int index = 1;
                                //获取显示给玩家的类型ICON    使用新的组队基础显示
                                TileInfo temp = mTile[index];
                                if (temp.Style == DetailStyleType.All || temp.Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(temp.Icon, temp.TileName, info.HeroLeadership.ToString()));
                                }

                                index = 2;
                                //获取显示给玩家的类型ICON    使用新的出兵基础显示
                                temp = mTile[index];
                                if (temp.Style == DetailStyleType.All || temp.Style == DetailStyleType.Single)
                                {
                                    mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(temp.Icon, temp.TileName, info.Manpower.ToString()));
                                }
                            }
                        }
                    }
                }

                serializer.Destroy();  
                DispatchEvent(new BubbleEvent(OnFinishInit, null));
            }
        }
    }
}
