/*
 * Shows a title and an editable line of text, and on confirm hands the entered text to a callback
 * supplied in the show store. OnShow takes index 0 as the title, index 1 as the starting text and
 * index 2 as the callback. Both buttons close the panel through SystemInputPanelService.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Asks the player for a line of text. Store: the title text, the text to start with, and an
    /// Action&lt;string&gt; that gets the entered text when the player confirms. Confirming or
    /// closing closes the panel's service.
    /// </summary>
    public class SystemInputPanel : IPanel
    {
        private CText mTitle;
        private CInputField mInput;
        private Button mSureBtn;
        private Button mCloseBtn;
        private Action<string> mOnSure;

        public SystemInputPanel() : base("SystemInputPanel", true)
        {
        }

        public override void OnStart()
        {
            mTitle = GetChild<CText>("UIFrame/Title");
            mInput = GetChild<CInputField>("UIFrame/Input");
            mSureBtn = GetChild<Button>("UIFrame/SureBtn");
            mCloseBtn = GetChild<Button>("UIFrame/CloseBtn");
            if (mSureBtn != null)
            {
                mSureBtn.onClick.AddListener(OnClickSure);
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // The callback from an earlier showing is dropped first. A store with fewer than three
            // values therefore shows the panel with no callback and leaves the title and text as
            // they were.
            mOnSure = null;
            if (varStore == null || varStore.GetCount() < 3)
            {
                return;
            }
            if (mTitle != null)
            {
                mTitle.text = varStore.GetString(0);
            }
            if (mInput != null)
            {
                mInput.text = varStore.GetString(1);
            }
            mOnSure = varStore.GetObject(2) as Action<string>;
        }

        private void OnClickSure()
        {
            // The callback and text are taken before Close, so they don't depend on what closing
            // does to the panel (OnDestroy sets mOnSure to null). The callback then runs after the
            // panel is closed, and it gets an empty string when there is no input field.
            Action<string> onSure = mOnSure;
            string text = mInput != null ? mInput.text : string.Empty;
            API.UIService.Close<SystemInputPanelService>();
            if (onSure != null)
            {
                onSure(text);
            }
        }

        private void OnClickClose()
        {
            API.UIService.Close<SystemInputPanelService>();
        }

        public override void OnDestroy()
        {
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(OnClickSure);
                mSureBtn = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            mOnSure = null;
            base.OnDestroy();
        }
    }
}
