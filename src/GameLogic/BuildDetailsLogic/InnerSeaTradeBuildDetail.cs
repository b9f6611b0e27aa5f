/*
 * Builds the shipyard trade detail from an XML config loaded synchronously, unlike the other
 * details, which wait on an asynchronous callback. Init records the type and level, prepares the
 * tiles and calls LoadCfg. LoadCfg fills Data with a level and description row for each entry and
 * adds one current-level row from tile 1. It dispatches no OnFinishInit event.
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
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.BuildDetailsLogic
{
    /// <summary>
    /// 商船详细
    /// </summary>
    public class InnerSeaTradeBuildDetail : BaseBuildDetail  
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;           
            CurrentLevel = level;
            SetTile();
            LoadCfg();
        }

        private void LoadCfg()
        {
            if(null!=Data)
            {
                Data.Clear();
            }

            // The serializer comes back directly, so the whole load finishes before Init returns.
            // A null serializer or a null Datas array leaves Data empty and adds no rows.
            DInnerSeaTradeSer serialize = API.Serial.GetXmlSerializer<DInnerSeaTradeSer>(string.Empty);
            if(null==serialize)
            {
                return;
            }

            DInnerSeaTradeInfo[] datas = serialize.Datas;
            if(null==datas)
            {
                return;
            }

            DInnerSeaTradeInfo info = null;
            for(int i=0;i<datas.Length;i++)
            {
                info = datas[i];
                if(null!=info)
                {
                    // Row layout: index 0 is the level, 1 the description text.
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddString(info.Level.ToString());
                    vars.AddString(info.Des.ToString());

                    // A repeated level keeps its first row.
                    if (!Data.ContainsKey(info.Level))
                    {
                        Data.Add(info.Level, vars);
                    }
                    else
                    {

                    }

                    // The mTile.Count > 1 test protects the index 1 access below; with fewer than
                    // two tiles, no current-level row is added.
                    if (info.Level==CurrentLevel && mTile.Count>1)
                    {
                        int menuIndex =1;
                        // Tile 1 labels the description row, which is added only when that tile's
                        // style is 0 or Single.
                        if (mTile[menuIndex].Style == 0 || mTile[menuIndex].Style == DetailStyleType.Single)
                        {
                            BuildCurrentDetailsItemCellData cellData = new BuildCurrentDetailsItemCellData(
                                mTile[menuIndex].Icon, 
                                mTile[menuIndex].TileName, 
                                info.Des);
                            mCurrentDetailList.Add(cellData);
                        }
                    }
                }
            }
        }
    }
}
