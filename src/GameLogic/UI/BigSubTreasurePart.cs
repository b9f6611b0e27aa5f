/*
 * Fills the big treasure tab with three things: a scroll list of the treasure types marked for
 * display, a tip with the player's remaining reward counts, and a line saying whether a given
 * treasure type has refreshed. OnStart builds the list from the treasure type table, registers
 * handlers for server messages 415 and 313, and asks the server for the count. It also binds four
 * role properties so the reward tip redraws when any of them changes. The 313 handler turns a
 * reported map position into a message box, and OnDestroy undoes every registration and binding
 * made in OnStart.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class BigSubTreasurePart : ISubUI
    {
        private CButton mSearchBtn;
        private LoopVerticalScrollRect loopVerticalScrollRect;
        private CText mtips2;
        private CText mtips;
        public BigSubTreasurePart(GameObject go) : base(go)
        {
        }
        public override void OnStart()
        {
            mSearchBtn = GetChild<CButton>("BtnSearch");
            mSearchBtn.onClick.AddListener(OnClickSearch);
            mtips = GetChild<CText>("imgShadow/TxTScrollView/Viewport/Content");
            mtips2 = GetChild<CText>("Tips2");
            loopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            loopVerticalScrollRect.SetCellClass<SubTrasureScoll>();
            SetItem();
            // Both handlers are registered before Ask sends its request, so the count reply cannot
            // arrive with no handler in place.
            API.Recived.RegistCustomCallback(415, OnBigCount);
            API.Recived.RegistCustomCallback(313, OnBigTreasureSearchHandler);
            Ask();
            API.Role.BindProp("TreasureRewardCount", UpdateTip);
            API.Role.BindProp("GTRewardCount", UpdateTip);
            API.Role.BindProp("PTRewardCount", UpdateTip);
            API.Role.BindProp("TribeRewardCount", UpdateTip);
        }
        private void Ask()
        {
            VarStore varStore = VarStore.CreateVarStore();
            Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_BIGT_COUNT, varStore);
        }
        public override void Open(VarStore store)
        {
            base.Open(store);
            // Repaints the reward tip on every open, not only when a bound property changes.
            UpdateTip();
        }
        private void OnClickSearch()
        {
            API.UIService.Open<Service.BigTreasureSearchPanelSvr>();
        }
        private void SetItem()
        {
            DBigTreasureTypeSer xmlSerializer = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>();

            if (loopVerticalScrollRect != null && xmlSerializer != null)
            {
                List<SubTrasureScollData> list = new List<SubTrasureScollData>();
                DBigTreasureTypeInfo[] all = xmlSerializer.GetAll();
                if (all != null)
                {
                    for (int i = 0; i < all.Length; i++)
                    {
                        // Types with ShowInAct of 0 are left out; for example, a table of three
                        // types flagged 1, 0 and 1 gives two cells.
                        if (all[i].ShowInAct == 0)
                        {
                            continue;
                        }

                        // The icon path is WorldResNPCPath followed by the type's Icon value.
                        SubTrasureScollData data = new SubTrasureScollData(all[i].Name, string.Concat(Define.ResourceDefine.WorldResNPCPath, all[i].Icon), 0);
                        list.Add(data);
                    }
                }
                // Old cells are cleared before the new list is handed over, and then the cells are
                // rebuilt from it.
                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(list));
                loopVerticalScrollRect.RefillCells();
            }
        }
        private void OnBigCount(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0) return;
            // Values start at index 2: index 2 holds the treasure type and index 3 its count. A
            // null or empty store is ignored.
            int index = 2;
            int type = varStore.GetInt(index++);
            int count = varStore.GetInt(index++);
            UpdateTreaCountUI(type, count);
        }
        private void UpdateTreaCountUI(int treasureType, int treasureCount)
        {
            DBigTreasureTypeSer xmlSerializer = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>();
            if (xmlSerializer == null)
            {
                return;
            }

            DBigTreasureTypeInfo typeInfo = xmlSerializer.GetInfoByTreasureType(treasureType);

            // An unknown type leaves the refresh line unchanged.
            if (typeInfo == null)
            {
                return;
            }

            // 更新大秘宝寻宝的刷新信息
            string searchStr = API.Text.GetUIString("BigTreasure_Tips");
            // A count above zero selects UI_Refreshed, and zero or less selects UI_Unrefreshed2.
            // Either one is filled with the type's localized name and combined with the
            // BigTreasure_Tips text, so a count of 0 shows the UI_Unrefreshed2 wording.
            searchStr = API.StringHelper.StringBuilder(searchStr,
                API.Text.GetUIString(0 < treasureCount ? "UI_Refreshed" : "UI_Unrefreshed2",
                    API.Text.GetUIString(typeInfo.Name)));

            mtips2.text = searchStr;
        }
        private void UpdateTip()
        {
            // The arguments go in the order TreasureRewardCount, GTRewardCount, TribeRewardCount,
            // PTRewardCount, which differs from the binding order in OnStart; the placeholders of
            // UI_DailyActivity_17 are filled in this argument order.
            string tips = API.Text.GetUIString("UI_DailyActivity_17", API.Role.TreasureRewardCount, API.Role.GTRewardCount, API.Role.TribeRewardCount, API.Role.PTRewardCount);
            mtips.text = tips;
        }
        public override void Close()
        {
            base.Close();
        }
        public override void OnDestroy()
        {
            API.Role.UnBindProp("TreasureRewardCount", UpdateTip);
            API.Role.UnBindProp("GTRewardCount", UpdateTip);
            API.Role.UnBindProp("PTRewardCount", UpdateTip);
            API.Role.UnBindProp("TribeRewardCount", UpdateTip);
            API.Recived.UnRegistCustomCallback(313, OnBigTreasureSearchHandler);
            API.Recived.UnRegistCustomCallback(415, OnBigCount);
            if (mSearchBtn != null)
            {
                mSearchBtn.onClick.RemoveListener(OnClickSearch);
                mSearchBtn = null;
            }
            base.OnDestroy();
        }
        private void OnBigTreasureSearchHandler(Core.Var.VarStore args)
        {
            // The message carries x and y at indices 2 and 3 and the treasure type at index 4.
            int index = 2;
            int x = args.GetInt( index++);
            int y = args.GetInt( index++);
            int treasureType = args.GetInt( index++);

            Area area = Scene.World.WorldMapManager.Instance.GetArea(x, y);

            // A message box naming the region and the treasure appears only when the map has an
            // area at those coordinates; the treasure's text key is BigTreasure_ followed by the
            // type number.
            if (area != null)
            {
                string placeName = API.Text.GetRegionString(Scene.World.WorldMapManager.Instance.GetRegionCityName2(x, y));
                string treasureName = API.Text.GetUIString(API.StringHelper.StringBuilder("BigTreasure_", treasureType));
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("BigTreasure_SearchResult01", placeName, treasureName), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty);
            }

        }
    }
}
