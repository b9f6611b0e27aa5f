/*
 * Provides a rename dialog. It finds its close button, name input and confirm button by child
 * path, caps the typed name's length, and validates the name on confirm. It reports the result to
 * listeners as UI events rather than renaming anything itself. OnDestroy detaches the listeners
 * added in OnStart and clears those fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Manager;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class RenameCityPanel : IPanel
    {
        // 保存城池
        public const int CLICK_SURECHANGENAME = 1001;
        //取消
        private Button mBtnClose;
        private CImage mMask;
        private CInputField mInputChangeName;             //重命名输入框
        private Button mBtnChangeName;              //重命名按钮

        public RenameCityPanel() : base("RenameCityPanel",true)
        {

        }

        public override void OnStart()
        {
            // Child paths are relative to the panel, and only the confirm button is null-checked
            // before a listener is attached.
            mBtnClose = GetChild<Button>("ChangeName/BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mMask = this.GetChild<CImage>("ChangeName/Mask");
            mInputChangeName = this.GetChild<CInputField>("ChangeName/name");
            mInputChangeName.onValueChanged.AddListener(OnChangeInputChangeName);
            mBtnChangeName = GetChild<Button>("ChangeName/Sure");
            if (mBtnChangeName != null)
            {
                mBtnChangeName.onClick.AddListener(OnSureChangeName);
            }
        }

        void OnChangeInputChangeName(string arg0)
        {
            // When the length reported by API.UITools.GetStrLength exceeds 10, one trailing
            // character is removed per change. For example, a name measuring 11 loses its last
            // character.
            int length = API.UITools.GetStrLength(mInputChangeName.text);
            if ( length > 10 ) 
            {
                mInputChangeName.text = mInputChangeName.text.Remove(mInputChangeName.text.Length-1);
            }
        }

        void OnSureChangeName()
        {
            // The field is null after OnDestroy, so a confirm that arrives late does nothing.
            if (mInputChangeName == null)
            {
                return;
            }
            if (string.IsNullOrEmpty( mInputChangeName.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy38"),SystemType.Text);
                return;
            }
            // A name the filter marks as Illegality shows an error text and clears the input, so
            // the player must type the name again.
            if(API.mFilterManager.GetFilterType(mInputChangeName.text) == FilterManager.NameFilterType.Illegality)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ErrorCode21109"),SystemType.Text);
                mInputChangeName.text = string.Empty;
                return;
            }
            var store = VarStore.CreateVarStore();
            // Listeners receive the name as a single wide string in the store, under the
            // CLICK_SURECHANGENAME event.
            store.AddWideStr(mInputChangeName.text);
            DispatchEvent(new UIEvent(CLICK_SURECHANGENAME,store));
        }

        public override void OnShow(VarStore varStore = null)
        {
            // base.OnShow is called without the passed store, so any store given here is ignored.
            base.OnShow();
        }
        public override void OnHide()
        {
            base .OnHide();
        }

        public override void OnDestroy()
        {
            // Each listener added in OnStart is removed and its field nulled; mMask never had a
            // listener attached.
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnChangeName != null)
            {
                mBtnChangeName.onClick.RemoveListener(OnSureChangeName);
                mBtnChangeName = null;
            }
            if (mInputChangeName != null)
            {
                mInputChangeName.onValueChanged.RemoveListener(OnChangeInputChangeName);
                mInputChangeName = null;
            }
            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            // Closing is reported to listeners with a null store; the panel does not hide itself
            // here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
