/*
 * Runs the world singularity search panel. OnStart wires the widgets and registers a
 * personal-building server callback. Open fills the seed list from three fixed style IDs and
 * writes the remaining-count tip into mtips, then queries the server through
 * PersonalBuildDataService. A reply whose key is 7 is decoded into a result text, which is written
 * to mtips2. The text is based on the found area's region, terrain or climate name, or on a
 * guarding NPC's name.
 */
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 世界寻宝面板
    /// </summary>
    public class WorldSingularityPart : ISubUI
    {
        private CButton mSearchBtn;        // 搜寻


        // 搜寻结果
        public enum SINGULARITY_SEED_RESULT
        {
            /// <summary>
            /// Server ints are cast straight to this enum, so the member order fixes the wire
            /// values 0 to 3.
            /// </summary>
            SINGULARITY_RESULT_FILED,                      // 没找到 
            SINGULARITY_RESULT_SUCC_SMAILL,                           // 找到了小奇点
            SINGULARITY_RESULT_SUCC_BIG,                             // 找到了大奇点
            SINGULARITY_RESULT_OTHER,
        }

        // 种子使用条件分类
        public enum SINGULARITY_FILTER_TYPE
        {
            /// <summary>
            /// Cast straight from the server int, so the order fixes the values 0 to 2. The
            /// selected member picks which area name fills the result text.
            /// </summary>
            SINGULARITY_FILTER_CLIMATE,	                    // 按气候类型
            SINGULARITY_FILTER_TERRAIN,	                    // 按地形
            SINGULARITY_FILTER_SUPREGION,	                // 按势力圈
        }

        public WorldSingularityPart(GameObject go) : base(go)
        {

        }



        LoopVerticalScrollRect loopVerticalScrollRect;
        /// <summary>
        /// The callback registered here is removed in OnDestroy. The button and the scroll are used
        /// right after lookup, without null checks.
        /// </summary>
        public override void OnStart()
        {
            mSearchBtn = GetChild<CButton>("BtnSearch");
            mSearchBtn.onClick.AddListener(OnClickSearch);
            mtips = GetChild<CText>("imgShadow/TxTScrollView/Viewport/Content");
            mtips2 = GetChild<CText>("Tips2");
            loopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            loopVerticalScrollRect.SetCellClass<SingulairtySeedScrollItem>();
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING, OnReceivePersonalBuild);
        }

        /// <summary>
        /// Only sends the query. The answer arrives later through OnReceivePersonalBuild.
        /// </summary>
        void Ask()
        {
            var ser = API.DataService.Get<PersonalBuildDataService>();
            if (ser != null)
            {
                ser.QueryWorldSingularitySeed();
            }
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            // The list and the count tip are filled locally before the query. mtips2 changes only
            // once the server replies.
            SetItem();
            Ask();
        }


        void OnClickSearch()
        {

        }



        void SetItem()
        {
            var type = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>();
            if (loopVerticalScrollRect != null && type != null )
            {
                List<SingulairtySeedScrollItemData> mAllAwardInfo = new List<SingulairtySeedScrollItemData>();

                // Each ID is a style ID for ResIDMaper. An entry is skipped if it has no resource
                // pair or no atlas material, so the list can end up with fewer than three cells.
                // Each label key is "qiyidian_" followed by the ID.
                var ids = new ushort[] { 61001, 61004,61006 };
                foreach (var one in ids)
                {
                    var combinID = API.MapTools.GetCombinResID(10181, 1, 0);
                    var pair = ResIDMaper.Get().GetResoucePairWithStyleID(combinID, 0,one);
                    if (pair != null)
                    {
                        UIAtlas atlas = WorldMapManager.Instance.TileMap.GetCustomResAtlas(pair.PrefabPath);
                        if(atlas != null && atlas.spriteMaterial != null)
                        {
                            SingulairtySeedScrollItemData data = new SingulairtySeedScrollItemData(API.Text.GetUIString(API.StringHelper.StringBuilder("qiyidian_",one.ToString())), atlas.spriteMaterial.mainTexture);
                            mAllAwardInfo.Add(data);
                        }
                    }
                }
                // Clears the old cells first, so reopening the panel rebuilds the list instead of
                // keeping the previous cells.
                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(mAllAwardInfo));

                loopVerticalScrollRect.RefillCells();
            }

            // The tip gets the remaining count as 3 minus SingularityCount, with 3 as the total. A
            // count of 1 gives "2" and "3". Nothing clamps the result, so a count above 3 gives a
            // negative number.
            var text = API.Text.GetUIString("UI_ExploringSingularityInWorldTips", new object[] { (3 - API.Role.SingularityCount).ToString(), 3.ToString() });
            mtips.text = text;
        }

        /// <summary>
        /// 关闭界面时调用
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
        public override void OnDestroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING, OnReceivePersonalBuild);
            if(mSearchBtn != null)
            {
                mSearchBtn.onClick.RemoveListener(OnClickSearch);
                mSearchBtn = null;
            }
            base.OnDestroy();
        }

        //收到个人建筑信息
        void OnReceivePersonalBuild(VarStore args)
        {
            // Index 2 holds a sub-message key. Only key 7 is handled here, and its fields start at
            // index 3.
            int index = 2;

            int key = args.GetInt(index++);

            if (key == 7)
            {
                OnReceiveSinguSeedInfo(args, index);
            }
        }

        private CText mtips;
        private CText mtips2;
        //世界奇点种子搜寻通知
        void OnReceiveSinguSeedInfo(VarStore args, int p)
        {
            // The fields are read in a fixed wire order by advancing p: result, x, y, filter type,
            // NPC name as a wide string, city type, level and star. Reordering these reads
            // misaligns every field after the change.
            SINGULARITY_SEED_RESULT result = (SINGULARITY_SEED_RESULT)args.GetInt(p++);
            int coordx = args.GetInt(p++);
            int coordy = args.GetInt(p++);
            SINGULARITY_FILTER_TYPE condType = (SINGULARITY_FILTER_TYPE)args.GetInt(p++);    // 使用条件类型
            string npcName = args.GetWideStr(p++);                                              // 名城镇守
            CityType cityType = (CityType)args.GetInt(p++);
            int cityLevel = args.GetInt(p++);                                                    // 城市等级
            int cityStar = args.GetInt(p++);                                                     // 城市星级

            // If there is no area at the coordinates, mtips2 keeps its previous text.
            Area area = WorldMapManager.Instance.GetArea(coordx, coordy);
            if (area != null)
            {
                //按区域（显示对应区域名称比如：东欧区域）
                int areaProid = WorldMapManager.Instance.GetRegionProvinceId(area.index);
                string areaName = API.Text.GetRegionName(areaProid);

                //按地形（显示对应地形名称比如：沼泽地形）
                string terrainName = API.Text.GetUIString(area.layer.ToString());

               
                //按气候区域（显示对应气候区域名称比如：温带雨林气候）
                string climateName = string.Empty;
               
                // The climate name stays empty if the serializer or the buff entry for the area's
                // climate is missing.
                var cimatchSer = API.Serial.GetSerializer<ClimateBuffSerializer>();
                if(cimatchSer != null)
                {
                    ClimateBuffInfo info = cimatchSer.GetClimateBuff((int)area.climate);
                    if (info != null)
                    {
                        climateName = API.Text.GetUIString(info.BuffName);
                    }
                }

                var param = string.Empty;
                // A filter value outside the three members leaves param empty.
                switch (condType)
                {
                    case SINGULARITY_FILTER_TYPE.SINGULARITY_FILTER_CLIMATE:
                        param = climateName;
                        break;
                    case SINGULARITY_FILTER_TYPE.SINGULARITY_FILTER_TERRAIN:
                        param = terrainName;
                        break;
                    case SINGULARITY_FILTER_TYPE.SINGULARITY_FILTER_SUPREGION:
                        param = areaName;
                        break;
                }

                var resultStr = string.Empty;
                #region "提示"
                // Failure writes a single space. Big and other are handled the same way: a
                // non-empty NPC name uses Views3 with that name, and otherwise Views1 with param
                // is used. Small always uses Views1. For example, a big result with no NPC name
                // and the terrain filter shows Views1 with the terrain name. A result outside the
                // four cases writes an empty string.
                switch (result)
                {
                    case SINGULARITY_SEED_RESULT.SINGULARITY_RESULT_FILED:
                        resultStr = " ";
                        break;
                    case SINGULARITY_SEED_RESULT.SINGULARITY_RESULT_SUCC_BIG:
                        if (string.IsNullOrEmpty(npcName))
                        {
                            resultStr = API.Text.GetUIString("UI_ExploringSingularityViews1", new object[] { param});
                        }
                        else
                        {
                            resultStr = API.Text.GetUIString("UI_ExploringSingularityViews3", new object[] { npcName });
                        }
                        break;
                    case SINGULARITY_SEED_RESULT.SINGULARITY_RESULT_OTHER:
                        if (string.IsNullOrEmpty(npcName))
                        {
                            resultStr = API.Text.GetUIString("UI_ExploringSingularityViews1", new object[] { param });
                        }
                        else
                        {
                            resultStr = API.Text.GetUIString("UI_ExploringSingularityViews3", new object[] { npcName });
                        }
                        break;
                    case SINGULARITY_SEED_RESULT.SINGULARITY_RESULT_SUCC_SMAILL:
                        resultStr = API.Text.GetUIString("UI_ExploringSingularityViews1", new object[] { param });
                        break;
                }

                #endregion


                mtips2.text = resultStr;
               
            }
        }
    }
}
