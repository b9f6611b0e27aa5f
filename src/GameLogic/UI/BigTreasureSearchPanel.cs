/*
 * Confirmation dialog for a big treasure search. OnShow reads both costs from game config and
 * compares them with the AllianceOrder cards and copper the player holds. It shows each cost green
 * or red and enables OK only if both are covered. OK sends CS_BIG_TREASURE_SEARCH with an empty
 * VarStore and closes the dialog through BigTreasureSearchPanelSvr; cancel, close and mask only
 * close it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BigTreasureSearchPanel : IPanel
    {
        public const int ShowedEventID = 2000;
        private CButton mCloseBtn = null;
        protected Button mMaskBtn;
        private CButton mCancelBtn = null;
        private CButton mOkBtn = null;
        private CText mOkText = null;
        private CText mConsumeTxt = null;

        public BigTreasureSearchPanel() : base("BigTreasureSearchPanel", true)
        {
        }

        /// <summary>
        /// Cancel, Close and Mask share CancelBtnClick, so every dismiss path closes through the
        /// service without sending anything.
        /// </summary>
        public override void OnStart()
        {
            mCancelBtn = GetChild<CButton>("cancel");
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.AddListener(CancelBtnClick);
            }
            mCloseBtn = GetChild<CButton>("Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(CancelBtnClick);
            }
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(CancelBtnClick);
            mOkBtn = GetChild<CButton>("sure");
            mOkBtn.onClick.AddListener(OkBtnClick);
            mOkText = GetChild<CText>("sure/Lable");
            mConsumeTxt = GetChild<CText>("Consume");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            var gameConfigService = API.Serial.GetSerializer<GameConfigSerializer>();
            // Without the config serializer it returns after showing the base, leaving the cost
            // text and OK state as they were.
            if (gameConfigService == null)
            {
                return;
            }
            // Costs come from config keys parsed as integers. Copper held is a long, so the gold
            // cost is compared as a long.
            int consumeRelics = API.Tools.IntParse(gameConfigService.GetGameConfigById("BigTreasureSearchAlOderNum"));
            int consumeGold = API.Tools.IntParse(gameConfigService.GetGameConfigById("BigTreasureSearchCopperNum"));
            int relicsNum = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("AllianceOrder");
            long goldNum = API.DataService.Get<CapitalService>().Copprer;
            bool bOK = true;
            string strRelics = "";
            string strGold = "";
            // The comparisons are inclusive, so holding exactly the required amount counts as
            // enough. For example, a cost of 10 with 10 held is shown in green and enables OK.
            if (consumeRelics <= relicsNum)
            {
                strRelics = API.Text.GetUIString("StaticsFontColorGreen", consumeRelics);
            }
            else
            {
                bOK = false;
                strRelics = API.Text.GetUIString("StaticsFontColorRed2", consumeRelics);
            }
            if (consumeGold <= goldNum)
            {
                strGold = API.Text.GetUIString("StaticsFontColorGreen", API.Tools.CurrencyToString(consumeGold));
            }
            else
            {
                bOK = false;
                strGold = API.Text.GetUIString("StaticsFontColorRed2", API.Tools.CurrencyToString(consumeGold));
            }
            // Both coloured cost parts are inserted into one localized format string.
            mConsumeTxt.text = API.Text.GetUIString("BigTreasure_Consume", strRelics, strGold);
            mOkBtn.interactable = bOK;
        }

        private void CancelBtnClick()
        {
            API.UIService.Close<BigTreasureSearchPanelSvr>();
        }

        /// <summary>
        /// The search request carries no fields, and the dialog closes right after sending without
        /// waiting for a reply.
        /// </summary>
        private void OkBtnClick()
        {
            var data = VarStore.CreateVarStore();
            Helper.Net.SendCustom((int)CommandID.CS_BIG_TREASURE_SEARCH, data);
            API.UIService.Close<BigTreasureSearchPanelSvr>();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Clears every listener on each button, not only the ones added in OnStart.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveAllListeners();
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveAllListeners();
                mMaskBtn = null;
            }
            if (mOkBtn != null)
            {
                mOkBtn.onClick.RemoveListener(OkBtnClick);
                mOkBtn = null;
            }
            base.OnDestroy();
        }
    }
}
