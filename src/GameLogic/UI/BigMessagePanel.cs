/*
 * Shows a modal message with either a Yes/No pair or a single close button, and reports the user's
 * choice through optional callbacks. ShowMsgPanel packs the text, type, two callbacks, their
 * parameter stores and three label keys into a VarStore in a fixed order. UpdatePanel, also
 * reached from OnShow, reads them back in that same order, so the write side and the read side
 * must change together. Every button first dispatches a UI close event and then runs the stored OK
 * or cancel callback with its parameter store. The panel keeps those stores and destroys them in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class BigMessagePanel : IPanel
    {
        public const string PanelName = "BigMessagePanel";
        
        /// <summary>
        /// Callback signature for both outcomes; it receives the VarStore supplied alongside it, or
        /// null if none was given.
        /// </summary>
        public delegate void MsgOkCallBack(VarStore var);
        
        private Vector3 hideVec3 = new Vector3(0f, 1000f, 0f);
        
        private CText okTxt;
        private CText closeTxt;
        private CText titleTxt;
        private CText Content;

        private UnityEngine.UI.Button Ensure;
        private UnityEngine.UI.Button Cancel;
        private UnityEngine.UI.Button Close;
        
        private UnityEngine.UI.Button mbtnClose;
        private UnityEngine.UI.Button mbtnShadeClose;

        private Transform mMessageTrans;
        private MessageBoxType type;

        private VarStore OkParams;
        private MsgOkCallBack OkCallBack;
        private VarStore CancelParams;
        private MsgOkCallBack CancelCallBack;

        public BigMessagePanel() : base(PanelName, true)
        {

        }

        /// <summary>
        /// Looks up the children under "hideNode/Bg" and hides all three choice buttons until
        /// UpdatePanel picks a set. Close shares OnClickEnsure, so in single-button mode closing
        /// counts as confirming, while the corner button and the shade take the cancel path.
        /// </summary>
        public override void OnStart()
        {
            closeTxt    = GetChild(typeof(CText), "hideNode/Bg/Close/Text")     as CText;
            okTxt       = GetChild(typeof(CText), "hideNode/Bg/Yes/Text")   as CText;
            Content     = GetChild(typeof(CText), "hideNode/Bg/content")    as CText;
            titleTxt    = GetChild(typeof(CText), "hideNode/Bg/Title")      as CText;

            Ensure      = GetChild(typeof(Button), "hideNode/Bg/Yes")           as Button;
            Cancel      = GetChild(typeof(Button), "hideNode/Bg/No")            as Button;
            Close       = GetChild(typeof(Button), "hideNode/Bg/Close")         as Button;
            mbtnClose   = GetChild(typeof(Button), "hideNode/Bg/CloseBtn")      as Button;

            mbtnShadeClose    = GetChild(typeof(Button), "hideNode/shade")      as Button;

            mMessageTrans = GetChild("hideNode").transform;
            Ensure.gameObject.SetActive(false);
            Cancel.gameObject.SetActive(false);
            Close.gameObject.SetActive(false);

            Ensure.onClick.AddListener(OnClickEnsure);
            Cancel.onClick.AddListener(OnClickCancel);
            Close.onClick.AddListener(OnClickEnsure);
            mbtnClose.onClick.AddListener(OnClickClose);
            mbtnShadeClose.onClick.AddListener(OnClickClose);

            base.OnStart();
        }

        private void ClosePanel()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// The close event goes out before the callback runs; with a null callback the panel only
        /// closes.
        /// </summary>
        private void OnClickEnsure()
        {
            ClosePanel();

            if (OkCallBack != null)
            {
                OkCallBack(OkParams);
            }
        }
        private void OnClickCancel()
        {
            ClosePanel();

            if (CancelCallBack != null)
            {
                CancelCallBack(CancelParams);
            }
        }
        /// <summary>
        /// Same outcome as Cancel, so dismissing through the corner button or the background shade
        /// reports a cancel.
        /// </summary>
        private void OnClickClose()
        {
            ClosePanel();
            if (CancelCallBack != null)
            {
                CancelCallBack(CancelParams);
            }
        }

        /// <summary>
        /// With no store only the base show runs, and the content from the previous update stays on
        /// screen.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            if (varStore == null) return;

            UpdatePanel(varStore);
        }

        private void UpdatePanel(VarStore varStore)
        {
            // Rewinding to 0 makes the reads start at the text even if this store was read before.
            varStore.Position = 0;

            Content.text        = varStore.GetString();
            type                = (MessageBoxType)varStore.GetInt();

            OkCallBack          = varStore.GetDelegate()    as MsgOkCallBack;
            OkParams            = varStore.GetObject()      as VarStore;
            CancelCallBack      = varStore.GetDelegate()    as MsgOkCallBack;
            CancelParams        = varStore.GetObject()      as VarStore;

            string ok_text      = varStore.GetString();
            string close_text   = varStore.GetString();
            string title_text   = varStore.GetString();

            // Only OK_CANCEL shows the Yes/No pair; any other type, including OK, shows only the
            // Close button.
            bool bIsNormalShow  = type == MessageBoxType.OK_CANCEL;

            Ensure.gameObject.SetActive(bIsNormalShow);
            Cancel.gameObject.SetActive(bIsNormalShow);
            Close.gameObject.SetActive(!bIsNormalShow);

            // A custom confirm label goes to the visible button: okTxt for OK_CANCEL, closeTxt
            // otherwise. An empty label resets both texts to the "UIEnsure" and "UIClose"
            // defaults.
            if (!string.IsNullOrEmpty(ok_text))
            {
                if (bIsNormalShow)
                    okTxt.text      = API.Text.GetUIString(ok_text) ;
                else
                    closeTxt.text   = API.Text.GetUIString(ok_text);
            }
            else
            {
                okTxt.text      = API.Text.GetUIString("UIEnsure");
                closeTxt.text   = API.Text.GetUIString("UIClose");
            }
            // The close label is applied after the confirm label. For a single-button type with
            // confirm "A" and close "B", closeTxt ends up showing B's text. An empty title leaves
            // the earlier title in place.
            if (!string.IsNullOrEmpty(close_text))
                closeTxt.text       = API.Text.GetUIString(close_text);
            if (!string.IsNullOrEmpty(title_text))
                titleTxt.text       = API.Text.GetUIString(title_text);
        }

        /// <summary>
        /// Removes the listeners and drops references, and destroys the two parameter stores, so a
        /// caller should not keep using a store it handed in.
        /// </summary>
        public override void OnDestroy()
        {
            Ensure.onClick.RemoveAllListeners();
            Cancel.onClick.RemoveAllListeners();
            Close.onClick.RemoveAllListeners();
            mbtnClose.onClick.RemoveAllListeners();
            if (mbtnShadeClose != null)
            {
                mbtnShadeClose.onClick.RemoveAllListeners();
                mbtnShadeClose = null;
            }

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

            if (OkParams != null)
            {
                OkParams.Destroy();
                OkParams = null;
            }
            if (CancelParams != null)
            {
                CancelParams.Destroy();
                CancelParams = null;
            }

            OkCallBack = null;
            CancelCallBack = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Builds the store layout that OnShow expects and applies it directly without going
        /// through OnShow. Empty text returns without changing the panel. The label arguments are
        /// UI string keys.
        /// </summary>
        public void ShowMsgPanel(string text, MessageBoxType type = MessageBoxType.OK, MsgOkCallBack okCall = null, VarStore okParams = null,
            MsgOkCallBack cancelCall = null, VarStore cancelParams = null, string confrContent = "", string cancelContent = "",string titleContent = "")
        {
            if (string.IsNullOrEmpty(text)) return;
            
            VarStore var = VarStore.CreateVarStore();

            var.AddString(text);
            var.AddInt((int)type);
            var.AddDelegate(okCall);
            var.AddObject(okParams);
            var.AddDelegate(cancelCall);
            var.AddObject(cancelParams);
            var.AddString(confrContent);
            var.AddString(cancelContent);
            var.AddString(titleContent);

            UpdatePanel(var);
        }
    }
}
