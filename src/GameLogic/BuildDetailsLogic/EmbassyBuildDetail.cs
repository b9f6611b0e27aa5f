/*
 * Builds the embassy detail from EmbassyDetailSerializer: per-level help time reduction and help
 * count, plus the current level's rows. Init records the type and level, prepares the tiles and
 * requests the config asynchronously. The callback stores a VarStore per level in Data and appends
 * up to two rows for CurrentLevel. It then releases the serializer and dispatches OnFinishInit.
 */
using UnityEngine;
using Civilization.Logic.InnerCity;
using Civilization.Lanuch.Serializer;
using System;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class EmbassyBuildDetail : BaseBuildDetail
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            Data.Clear();
            // The callback reads CurrentLevel, which is set above, so this request must come after
            // that assignment.
            API.Serial.GetSerializerAsync<EmbassyDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                EmbassyDetailSerializer cs = serializer as EmbassyDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    EmbassyDetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetEmbassyDetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level, 1 the help time reduction, 2 the
                            // number of helps.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.HelpTimeReduce);
                            vars.AddString(info.HelpNumbers);
                            // A repeated level keeps the first row in Data.
                            if (!this.Data.ContainsKey(info.Level))
                            {
                                this.Data.Add(info.Level, vars);

                            }
                            else
                            {

                            }
                            if (info.Level == CurrentLevel)
                            {
                                int a = 1;
                                // Tile 1 labels the time reduction row and tile 2 the help count
                                // row. Each is added only when its own style is 0 or Single, and
                                // the index advances regardless.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.HelpTimeReduce));
                                }
                                a++;
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.HelpNumbers));
                                }
                            }
                        }
                    }
                }
                // A null serializer leaves Data empty and skips the dispatch.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
