/*
 * Drives one row of a taxation list. OnShow fills it from a config entry, either as already
 * collected (button hidden, greyed) or as available with an estimated yield and a silver cost. A
 * click is refused if collected, and bubbles LessMenoy when the player lacks silver. Otherwise it
 * asks for confirmation, and OnSure bubbles OnClickTaxation with the row's Index. OnShow must run
 * before clicks, since it sets the cost and state that the click checks.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;


namespace Civilization.GameLogic.UI
{
    public class TaxationItem : EventDispatcher
    {
        /// <summary>
        /// Bubbled after confirmation; the VarStore carries the row Index as an int.
        /// </summary>
        public const int OnClickTaxation = 20001;

        /// <summary>
        /// Bubbled with no data when the player's silver is below the row's cost.
        /// </summary>
        public const int LessMenoy = 20002;

        private CText mDesc;

        private CText mGetLess;

        private CText mGetTile, mTexTile;

        private Button mTaxationBtn;
        /// <summary>
        /// Same "CButton" object as mTaxationBtn, used to grey the button out.
        /// </summary>
        private CImage cImageGray;

        private CText HasPub;
        /// <summary>
        /// The button's own GameObject, hidden once the tax is collected.
        /// </summary>
        private GameObject NonePub;

        private CText mCost;
        private CImage mMoneyIcon;

        private int mCostMoney;

        /// <summary>
        /// True when this tax is already collected, copied from the config in OnShow.
        /// </summary>
        private bool State = false;

        public TaxationItem(GameObject go, int index)
        {
            mRoot = go;
            Index = index;
        }

        public int Index { get; private set; }

        public GameObject mRoot { get; private set; }

        public void OnStart()
        {
            mDesc = API.UITools.GetChild<CText>("desc", mRoot);
            mGetTile = API.UITools.GetChild<CText>("Get/CText", mRoot);
            mGetLess = API.UITools.GetChild<CText>("Get/LessCText", mRoot);
            cImageGray = API.UITools.GetChild<CImage>("CButton", mRoot);
            mTaxationBtn = API.UITools.GetChild<Button>("CButton", mRoot);
            mTaxationBtn.onClick.AddListener(OnClickTaxationHandler);

            HasPub = API.UITools.GetChild<CText>("Text", mRoot);
            NonePub = mTaxationBtn.gameObject;
            mCost = API.UITools.GetChild<CText>("CButton/Cost/CText", mRoot);
            mTexTile = API.UITools.GetChild<CText>("Title/txtTitle", mRoot);
            mMoneyIcon = API.UITools.GetChild<CImage>("CImage", mRoot);
        }

        /// <summary>
        /// World position of the money icon, or Vector3.zero when no icon was found.
        /// </summary>
        public Vector3 MoneyItemPosition()
        {
            if (mMoneyIcon != null)
            {
                return mMoneyIcon.transform.position;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Fails only when CapitalService is running and its silver is below mCostMoney. If the
        /// service is not running, the check passes.
        /// </summary>
        private bool CheckMoney()
        {
            if (API.DataService.StateRunning<CapitalService>() && API.DataService.Get<CapitalService>().Silver < mCostMoney)
            {
                DispatchEvent(new BubbleEvent(LessMenoy));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collected rows show a message instead of proceeding; affordable rows ask for
        /// confirmation with the cost.
        /// </summary>
        void OnClickTaxationHandler()
        {
            if (State)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UITaxation019"), MessageBoxType.OK);
                return;
            }
            if (!CheckMoney())
            {
                return;
            }

            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UITaxation018", mCostMoney), MessageBoxType.OK_CANCEL, OnSure);
        }
        /// <summary>
        /// Runs from the confirmation box's callback; its argument is unused.
        /// </summary>
        void OnSure(VarStore var)
        {
            var param = VarStore.CreateVarStore();
            param.AddInt(Index);
            DispatchEvent(new BubbleEvent(OnClickTaxation, param));
        }

        /// <summary>
        /// A null config leaves the row unchanged.
        /// </summary>
        public void OnShow(CCostTaxationConfigInfo ConfigInfo, float BaseMinVaule)
        {
            if (ConfigInfo != null)
            {
                mCostMoney = ConfigInfo.Cost;
                mDesc.text = API.Text.GetUIString(ConfigInfo.Desc);
                mTexTile.text = API.Text.GetUIString(ConfigInfo.TaxTile);
                State = ConfigInfo.State;
                // Collected rows show the amount received and the collected label, and hide and
                // grey the button.
                if (ConfigInfo.State)
                {
                    mGetTile.text = API.Text.GetUIString("UITaxHasGet");
                    mGetLess.text = ConfigInfo.Money.ToString();
                    HasPub.gameObject.SetActive(true);
                    HasPub.text = API.Text.GetUIString("UITaxation011");
                    NonePub.SetActive(false);
                    cImageGray.SetGray(true);
                }
                else
                {
                    mGetTile.text = API.Text.GetUIString("UITaxLessGet");
                    // Estimated yield = CPolicyRatio × BaseMinVaule truncated to int: ratio 1.5
                    // and base 1000 give 1500.
                    mGetLess.text = ((int)(ConfigInfo.CPolicyRatio * BaseMinVaule)).ToString();
                    HasPub.gameObject.SetActive(false);
                    NonePub.SetActive(true);
                    mCost.text = ConfigInfo.Cost.ToString();
                    cImageGray.SetGray(false);
                }
            }
        }

        /// <summary>
        /// Unhooks the button listener and drops references; the row should not be clicked after
        /// this.
        /// </summary>
        public void OnDestroy()
        {
            mCostMoney = 0;
            if (mDesc != null)
            {
                mDesc = null;
            }
            if (mGetLess != null)
            {
                mGetLess = null;
            }
            if (mTaxationBtn != null)
            {
                mTaxationBtn.onClick.RemoveListener(OnClickTaxationHandler);
                mTaxationBtn = null;
            }
            if (NonePub != null)
            {
                NonePub = null;
            }
            if(mCost != null)
            {
                mCost = null;
            }
            if(HasPub != null)
            {
                HasPub = null;
            }
            if (mRoot != null)
            {
                mRoot = null;
            }
                State = false;
        }

    }
}
