/*
 * Loads the crop facility's per-level output bonus from CropFacDetailSerializer for the detail
 * display. Init records the type and level, prepares the tiles and requests the config
 * asynchronously. The callback stores a two-entry VarStore per level in Data and adds one row for
 * CurrentLevel from tile 1. Then it releases the serializer and dispatches OnFinishInit.
 */
using UnityEngine;
using Civilization.Logic.InnerCity;
using System;
using Civilization.Launch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.BuildDetailsLogic 
{
    public class CropFacBuildDetail : BaseBuildDetail
    {
        public override void Init(int type, int level)
        {
            buildType = (BuildType)type;
            this.CurrentLevel = level;
            SetTile();
            // Clearing here empties Data while the load is pending, so no rows from an earlier
            // level set remain before the callback refills it.
            Data.Clear();
            API.Serial.GetSerializerAsync<CropFacDetailSerializer>(OnConfigLoadHanlder, null);
        }

        private void OnConfigLoadHanlder(string strSerializerName, Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            Data.Clear();
            if (serializer != null)
            {
                CropFacDetailSerializer cs = serializer as CropFacDetailSerializer;
                if (cs != null)
                {
                    int count = cs.Count;
                    CropFacDetailInfo info = null;
                    for (int i = 0; i < count; ++i)
                    {
                        info = cs.GetCropFacDetailInfo(i);
                        if (info != null)
                        {
                            // Row layout: index 0 is the level text, 1 the crop speed bonus.
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddString(info.Level.ToString());
                            vars.AddString(info.CropSpeedAdd);
                            // A repeated level keeps the first row.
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
                                // The row is added only when tile 1's style is 0 or Single;
                                // otherwise the current level contributes no row at all.
                                if (mTile[a].Style == 0 || mTile[a].Style == DetailStyleType.Single)
                                {
                                    this.mCurrentDetailList.Add(new BuildCurrentDetailsItemCellData(mTile[a].Icon, mTile[a].TileName, info.CropSpeedAdd));
                                }
                            }
                        }
                    }
                }
                // With a null serializer, nothing is released or dispatched.
                serializer.Destroy();
                DispatchEvent(new BubbleEvent(OnFinishInit, null));//通知界面 
            }
        }
    }
}
