/*
 * Shows a confirm dialog for declaring or cancelling a city, and sends a map message when the
 * player confirms. OnShow reads the mode, the target x and y, the alliance-order cost and the
 * orders held from a VarStore. It enables the confirm button only when the orders held are at
 * least the cost. OkBtnClick sends a mode code plus the stored coordinates through
 * Helper.Net.SendCustom, then closes the panel through its service, as the cancel and close
 * buttons also do. OnDestroy detaches the button listeners and removes a named timer if one
 * exists.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 城市主城声明界面
    /// </summary>
    public class CityDeclarePanel : Core.Interface.IPanel
    {
        // 界面显示Event
        public const int ShowedEventID = 2000;

        private CButton mCloseBtn;  //关闭按钮
        private CButton mCancelBtn;  //取消按钮
        private CButton mOkBtn;     //确认按钮
        private CText mOkText;      //确认按钮文本

        private CText mTitleTxt;       //标题文本
        private CText mDescTxt;
        private CText mAlliTxt;
        private CText mCDTxt;

        /// <summary>
        /// Target map coordinates, taken from the show payload and echoed back unchanged in the
        /// confirm message.
        /// </summary>
        int mnDatax;
        int mnDatay;

        /// <summary>
        /// Orders the action costs versus orders held; comparing them sets the alliance text color
        /// and whether confirm is clickable.
        /// </summary>
        int mconsumealliOrderCount;
        int mnallOrderCount;

        CityDeclareEnum mdeclareEnum;

        private const string ThrowToneTimeHandler = "ThrowToneTimeHandler";


        public CityDeclarePanel() : base("CityDeclarePanel", true)
        {

        }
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

            mOkBtn = GetChild<CButton>("sure");
            // Unlike cancel and close, the confirm button and the text children are used without
            // null checks, so the prefab is expected to contain them.
            mOkBtn.onClick.AddListener(OkBtnClick);
            mOkText = GetChild<CText>("sure/Lable");

            mDescTxt = GetChild<CText>("Desc");
            mAlliTxt = GetChild<CText>("AllianceOrder");
            mCDTxt = GetChild<CText>("CDTime");
            mTitleTxt = GetChild<CText>("Title");
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Base receives null, so the payload is read only here.
            base.OnShow(null);
            if (varStore != null)
            {
                // Reads are by fixed index 0 to 4, so the sender must add mode, x, y, cost and
                // held in that order.
                mdeclareEnum = (CityDeclareEnum)varStore.GetInt(0);
                mnDatax = varStore.GetInt(1);
                mnDatay = varStore.GetInt(2);

                mconsumealliOrderCount = varStore.GetInt(3);
                mnallOrderCount = varStore.GetInt(4);


                // Only the Cancel mode replaces the title and description; the OK mode keeps the
                // prefab texts. Example: cost 3 with 2 held gives red text and a disabled confirm
                // button, while 3 held gives white text and an enabled one.
                if (mdeclareEnum == CityDeclareEnum.Cancel)//取消
                {
                    mTitleTxt.text = API.Text.GetUIString("UIRedeploy71");
                    mDescTxt.text = API.Text.GetUIString("UI_CityDeclare03");
                    mAlliTxt.text = API.Text.GetUIString("UI_CityDeclare02", mconsumealliOrderCount, mnallOrderCount.ToString());
                    mAlliTxt.color = mnallOrderCount >= mconsumealliOrderCount ? Color.white : Color.red;

                    mOkBtn.interactable = mnallOrderCount >= mconsumealliOrderCount;
                }
                else if (mdeclareEnum == CityDeclareEnum.OK)
                {
                    mAlliTxt.text = API.Text.GetUIString("UI_CityDeclare02", mconsumealliOrderCount, mnallOrderCount.ToString());
                    mAlliTxt.color = mnallOrderCount >= mconsumealliOrderCount ? Color.white : Color.red;

                    mOkBtn.interactable = mnallOrderCount >= mconsumealliOrderCount;
                }
            }
        }

        void CancelBtnClick()
        {
            API.UIService.Close<GameLogic.Service.CityDeclarePanelSvr>();
        }

        void OkBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            // Mode OK sends 23 and any other mode sends 24, followed by x and y.
            store.AddInt(mdeclareEnum == CityDeclareEnum.OK ? 23 : 24);
            store.AddInt(mnDatax);
            store.AddInt(mnDatay);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, store);
            API.UIService.Close<GameLogic.Service.CityDeclarePanelSvr>();
        }

        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// 析构资源
        /// 在这里执行资源释放
        /// </summary>
        public override void OnDestroy()
        {
            // The timer is checked before it is destroyed, so teardown works whether or not it was
            // ever started.
            if (Helper.Timer.IsHaveTimer(ThrowToneTimeHandler))
            {
                Helper.Timer.DestroyTimer(ThrowToneTimeHandler);
            }

            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveAllListeners();
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }
            if (mOkBtn != null)
            {
                mOkBtn.onClick.RemoveListener(OkBtnClick);
            }

            base.OnDestroy();
        }
    }
}
