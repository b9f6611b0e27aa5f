/*
 * A modal message box driven by a VarStore. ShowMsgPanel packs the text, box type, OK and cancel
 * callbacks with their parameters, button labels, title and two flags in a fixed order.
 * UpdatePanel reads them back in that same order, so the two methods must change together.
 * UpdatePanel shows Yes and No for OK_CANCEL and a single Close button otherwise, fills localized
 * labels, and then calls ExpandControls to enlarge the box for long labels or tall content. Every
 * close path goes through ClosePanel, which restores the default layout and dispatches a
 * ClosePanel event unless the always-show flag is set.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class MessagePanel : IPanel
    {
        /// <summary>
        /// Used for both the OK and the cancel action; it receives the VarStore that was supplied
        /// with it.
        /// </summary>
        public delegate void MsgOkCallBack(VarStore var);

        #region Prop Fields    
        public const string PanelName = "MessagePanel";
        #endregion

        #region Prop Fields
        private RectTransform bgRectTrans;

        private Text okTxt;

        private Text closeTxt;

        private Text cancelTxt;

        private Text titleTxt;

        private Text Content;

        private Button Ensure;

        private Button Cancel;

        private Button Close;

        private Vector3 hideVec3 = new Vector3(0f, 1000f, 0f);

        private CButton mMaskBtn;

        private RectTransform ensureTrans;

        private RectTransform cancelTrans;

        private RectTransform closeTrans;

        private Button mbtnClose;

        // 提示信息
        private CToggle mToggleTip;

        // 根节点 
        private Transform mMessageTrans;

        private MessageBoxType type;

        private VarStore OkParams;

        private MsgOkCallBack OkCallBack;

        private VarStore CancelParams;

        private MsgOkCallBack CancelCallBack;

        /// <summary>
        /// When true, ClosePanel does nothing. Button presses still run their callbacks, but the
        /// box stays open.
        /// </summary>
        private bool mAwaysShow = false;

        #endregion

        #region Ctor    
        public MessagePanel() : base(PanelName, true)
        {

        }
        #endregion

        #region Interface     
        public override void OnStart()
        {
            // Every path expects this child layout under "hideNode/Bg". Yes, No and Close are
            // fetched both as Button and as RectTransform so that ExpandControls can resize them.
            cancelTxt = GetChild(typeof(Text), "hideNode/Bg/No/Text") as Text;
            closeTxt = GetChild(typeof(Text), "hideNode/Bg/Close/Text") as Text;
            okTxt = GetChild(typeof(Text), "hideNode/Bg/Yes/Text") as Text;
            Content = GetChild(typeof(Text), "hideNode/Bg/content") as Text;
            titleTxt = GetChild(typeof(Text), "hideNode/Bg/Title") as Text;
            Ensure = GetChild(typeof(Button), "hideNode/Bg/Yes") as Button;
            Cancel = GetChild(typeof(Button), "hideNode/Bg/No") as Button;
            Close = GetChild(typeof(Button), "hideNode/Bg/Close") as Button;
            mbtnClose = GetChild(typeof(Button), "hideNode/Bg/CloseBtn") as Button;
            mToggleTip = GetChild(typeof(CToggle), "hideNode/Bg/TipToggle") as CToggle;

            bgRectTrans = GetChild(typeof(RectTransform), "hideNode/Bg") as RectTransform;
            ensureTrans = GetChild(typeof(RectTransform), "hideNode/Bg/Yes") as RectTransform;
            cancelTrans = GetChild(typeof(RectTransform), "hideNode/Bg/No") as RectTransform;
            closeTrans = GetChild(typeof(RectTransform), "hideNode/Bg/Close") as RectTransform;

            mMaskBtn = GetChild(typeof(CButton), "hideNode/shade") as CButton;

            mMessageTrans = GetChild("hideNode").transform;

            // All three action buttons start hidden, and UpdatePanel decides which ones to show.
            // The single Close button calls OnClickEnsure, so it runs the OK callback too. The
            // corner close button and the shade mask close the box without any callback.
            Ensure.gameObject.SetActive(false);
            Cancel.gameObject.SetActive(false);
            Close.gameObject.SetActive(false);
            Ensure.onClick.AddListener(OnClickEnsure);
            Cancel.onClick.AddListener(OnClickCancel);
            Close.onClick.AddListener(OnClickEnsure);
            mbtnClose.onClick.AddListener(OnClickClose);
            mMaskBtn.onClick.AddListener(OnClickClose);

            base.OnStart();
        }

        void ClosePanel()
        {
            // ReverseControls runs first, so the next showing starts from the default sizes.
            if (!mAwaysShow)
            {
                ReverseControls();
                this.DispatchEvent(new Core.Event.UIEvent((int)Core.Event.UIEvent.EventType.ClosePanel, null));
            }
        }

        void OnClickEnsure()
        {
            // The close is dispatched before the callback runs. The callback receives OkParams
            // exactly as stored, which may be null.
            ClosePanel();
            if (null != OkCallBack)
            {
                OkCallBack(OkParams);
            }
        }

        void OnClickCancel()
        {
            ClosePanel();
            if (null != CancelCallBack)
            {
                CancelCallBack(CancelParams);
            }
        }

        void OnClickClose()
        {
            ClosePanel();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Without a VarStore the panel keeps its previous texts and callbacks.
            if (null == varStore) return;
            UpdatePanel(varStore);
        }

        void UpdatePanel(VarStore varStore)
        {
            // Rewinds the store so the first read gets the first value. Each Get call consumes the
            // next entry, so the reads below must follow the write order in ShowMsgPanel.
            varStore.Position = 0;
            string content = varStore.GetString();
            Content.text = content;
            type = (MessageBoxType)varStore.GetInt();
            OkCallBack = varStore.GetDelegate() as MsgOkCallBack;
            OkParams = varStore.GetObject() as VarStore;
            CancelCallBack = varStore.GetDelegate() as MsgOkCallBack;
            CancelParams = varStore.GetObject() as VarStore;
            string cnfrContent = varStore.GetString();
            string cancelContent = varStore.GetString();
            string titleContent = varStore.GetString();
            bool bShowTip = varStore.GetBool();
            mAwaysShow = varStore.GetBool();
            // Only OK_CANCEL shows the Yes and No pair; every other type shows the single Close
            // button.
            bool bOk = type == MessageBoxType.OK_CANCEL;

            Ensure.gameObject.SetActive(bOk);
            Cancel.gameObject.SetActive(bOk);
            Close.gameObject.SetActive(!bOk);

            // A custom confirm label goes to whichever button is visible. With no custom label,
            // Yes gets "UIEnsure" and Close gets "UIClose", both resolved through
            // API.Text.GetUIString.
            if (!string.IsNullOrEmpty(cnfrContent))
            {
                if (bOk)
                {
                    okTxt.text = API.Text.GetUIString(cnfrContent);
                }
                else
                {
                    closeTxt.text = API.Text.GetUIString(cnfrContent);
                }
            }
            else
            {
                okTxt.text = API.Text.GetUIString("UIEnsure");
                closeTxt.text = API.Text.GetUIString("UIClose");
            }

            // An empty cancel label falls back to "UICancel". An empty title leaves the previous
            // title text in place.
            if(!string.IsNullOrEmpty(cancelContent))
            {
                cancelTxt.text = API.Text.GetUIString(cancelContent);
            }
            else
            {
                cancelTxt.text = API.Text.GetUIString("UICancel");
            }

            // 设置标题
            if(!string.IsNullOrEmpty(titleContent))
            {
                titleTxt.text = API.Text.GetUIString(titleContent);
            }

            if(null != mToggleTip)
            {
                mToggleTip.gameObject.SetActive(bShowTip);
                mToggleTip.onValueChanged.AddListener(OnToggleValueChange);
                // The toggle state is stored in PlayerPrefs under the message text itself, so the
                // same message comes back with the same state. A stored 1 means checked, and a
                // missing key reads as 0.
                mToggleTip.isOn = PlayerPrefs.GetInt(content) == 1 ? true : false;
            }

            // Runs last because it measures the labels and content set above.
            ExpandControls();
        }

        /// <summary>
        /// Finds the longest of the three button labels, as measured by API.UITools.GetStrLength,
        /// and derives btnScale from it. contentScale is the larger of that value and a scale based
        /// on content height. Both scales then size and place the background and the buttons.
        /// </summary>
        void ExpandControls()
        {
            float contentScale = 1f;
            float btnScale = 1f;

            float maxScStr = 0f;
            int length = API.UITools.GetStrLength(okTxt.text);
            if (length > maxScStr)
            {
                maxScStr = length;
            }

            length = API.UITools.GetStrLength(closeTxt.text);
            if (length > maxScStr)
            {
                maxScStr = length;
            }

            length = API.UITools.GetStrLength(cancelTxt.text);
            if (length > maxScStr)
            {
                maxScStr = length;
            }

            if (maxScStr > 20)
            {
                // maxScStr is a float, so the division keeps fractions. Lengths over 20 add 0.1
                // per unit, capped at 1.5: 23 gives 1.3, and 30 gives 2, which is clamped to 1.5.
                btnScale = contentScale = (maxScStr - 20) / 10 + 1;
                float result = btnScale > 1.5 ? 1.5f : btnScale;
                contentScale = result;
                btnScale = result;
            }

            if (Content.preferredHeight > 170)
            {
                // Content taller than 170 adds a quarter of its relative excess. A height of 340
                // gives 1 + 170/170/4 = 1.25, which is used only if it beats the label scale.
                float tempScale = 1f + (Content.preferredHeight - 170) / (170) / 4f;
                if (tempScale > contentScale)
                {
                    contentScale = tempScale;
                }
            }

            // Capped at 2, so the background ranges from 450x350 up to 900x700.
            contentScale = contentScale > 2 ? 2 : contentScale;

            // Content taller than 25 is left-aligned; shorter content stays centered.
            if (Content.preferredHeight > 25)
            {
                Content.alignment = TextAnchor.MiddleLeft;
            }
            else
            {
                Content.alignment = TextAnchor.MiddleCenter;
            }

            if (null != bgRectTrans)
            {
                bgRectTrans.sizeDelta = new Vector2(450f * contentScale, 350f * contentScale);
            }


            if (null != ensureTrans && null != cancelTrans)
            {
                // At btnScale 1.5, Yes and No each become 270 wide and 102.5 high, and they move
                // from x = ±91 out to ±143.5 so the wider buttons stay apart.
                ensureTrans.sizeDelta = new Vector2(180f * btnScale, (btnScale - 1) * 65 + 70f);
                cancelTrans.sizeDelta = new Vector2(180f * btnScale, (btnScale - 1) * 65 + 70f);
                ensureTrans.anchoredPosition = new Vector2(-91f - (btnScale - 1) * 35 * 3, ensureTrans.anchoredPosition.y);
                cancelTrans.anchoredPosition = new Vector2(91f + (btnScale - 1) * 35 * 3, cancelTrans.anchoredPosition.y);
            }

            if (null != closeTrans)
            {
                // The single Close button only widens; its height stays 70.
                closeTrans.sizeDelta = new Vector2(180f * btnScale, 70f);
            }
        }

        void ReverseControls()
        {
            if (null != bgRectTrans)
            {
                // Base layout: background 450x250, buttons 180x70 at x = ±91, and centered
                // content.
                bgRectTrans.sizeDelta = new Vector2(450f, 250f);
            }


            if (null != ensureTrans && null != cancelTrans)
            {
                ensureTrans.sizeDelta = new Vector2(180, 70f);
                cancelTrans.sizeDelta = new Vector2(180, 70f);
                ensureTrans.anchoredPosition = new Vector2(-91f, ensureTrans.anchoredPosition.y);
                cancelTrans.anchoredPosition = new Vector2(91f, cancelTrans.anchoredPosition.y);
            }

            if (null != closeTrans)
            {
                closeTrans.sizeDelta = new Vector2(180, 70f);                
            }

            if(null != Content)
            {
                Content.alignment = TextAnchor.MiddleCenter;
            }
        }

        void OnToggleValueChange(CToggle toggle)
        {
            if (null == toggle)
                return;
            // Writes under the current message text, which is the same key UpdatePanel reads.
            PlayerPrefs.SetInt(Content.text, toggle.isOn ? 1 : 0);
        }

        public override void OnDestroy()
        {
            // Teardown also destroys the stored OK and cancel parameter stores, so the panel owns
            // the last ones it was given.
            Ensure.onClick.RemoveAllListeners();
            Cancel.onClick.RemoveAllListeners();
            Close.onClick.RemoveAllListeners();
            mbtnClose.onClick.RemoveAllListeners();

            Ensure = null;
            Cancel = null;
            Close = null;
            mbtnClose = null;

            Content.text = string.Empty;
            Content = null;

            okTxt.text = string.Empty;
            closeTxt.text = string.Empty;
            okTxt = null;
            closeTxt = null;

            if(null != mToggleTip)
            {
                mToggleTip.onValueChanged.RemoveListener(OnToggleValueChange);
                mToggleTip = null;
            }

            if (null != OkParams)
            {
                OkParams.Destroy();
                OkParams = null;
            }
           
            if (null != CancelParams)
            {
                CancelParams.Destroy();
                CancelParams = null;
            }
            
            if(null != mMaskBtn)
            {
                mMaskBtn.onClick.RemoveAllListeners();
                mMaskBtn = null;
            }
            
            OkCallBack = null;
            CancelCallBack = null;

            base.OnDestroy();
        }
        #endregion

        #region Helper       
        public void ShowMsgPanel(string text,
            MessageBoxType type = MessageBoxType.OK,
            MsgOkCallBack okCall = null, VarStore okParams = null,
            MsgOkCallBack cancelCall = null, VarStore cancelParams = null,
            string confrContent = "",
            string cancelContent = "",
            string titleContent = "",
            bool showTipToggle = false,
            bool alwaysShow = false)
        {
            // Null or empty text shows nothing. The arguments are packed in the order UpdatePanel
            // reads them and applied directly, without going through OnShow.
            if (string.IsNullOrEmpty(text)) return;
            var varStore = VarStore.CreateVarStore();
            varStore.AddString(text);
            varStore.AddInt((int)type);
            varStore.AddDelegate(okCall);
            varStore.AddObject(okParams);
            varStore.AddDelegate(cancelCall);
            varStore.AddObject(cancelParams);
            varStore.AddString(confrContent);
            varStore.AddString(cancelContent);
            varStore.AddString(titleContent);
            varStore.AddBool(showTipToggle);
            varStore.AddBool(alwaysShow);
            UpdatePanel(varStore);
        }
        #endregion
    }
}
