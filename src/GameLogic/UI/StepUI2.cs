/*
 * Displays a text asset loaded asynchronously from the language folder. Like StepUI1, it bubbles
 * StepUI2Event1 on Next only when the toggle is checked, and shows a system message otherwise.
 * OnStart starts the load only when the content label was found. ContractLoadCallBack then stores
 * the text, unloads the asset and writes the text to the label.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class StepUI2 : ISubUI
    {
        public const int StepUI2Event1 = 20001;

        /// <summary>
        /// Text of the loaded asset; stays null if the load returns no TextAsset.
        /// </summary>
        private string mContactStr = null;

        private CButton mNextBtn = null;

        private CToggle mCToggle = null;

        private CText mContent = null;

        public StepUI2(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            mNextBtn = this.GetChild<CButton>("NextBtn");
            if (mNextBtn != null)
            {
                mNextBtn.onClick.AddListener(NextBtnClick);
            }

            mCToggle = this.GetChild<CToggle>("Privacy/Toggle");
            if (mCToggle != null)
            {
                mCToggle.onValueChanged.AddListener(OnToggleChange);
            }

            mContent = this.GetChild<CText>("ScrollView/Viewport/Content");
            if (mContent != null)
            {
                // The path is the language path followed by "DeactivateAccount"; the label is
                // filled later by ContractLoadCallBack, not here.
                Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.LanguagePath, "DeactivateAccount"), ContractLoadCallBack);
            }
        }

        public override void OnDestroy()
        {
            if (mNextBtn != null)
            {
                // Only the handlers added in OnStart are removed from the button and toggle.
                mNextBtn.onClick.RemoveListener(NextBtnClick);
            }

            if (mCToggle != null)
            {
                mCToggle.onValueChanged.RemoveListener(OnToggleChange);
            }

            base.OnDestroy();
        }

        private void ContractLoadCallBack(UnityEngine.Object oAsset, string strSerializerName, VarStore varStore)
        {
            TextAsset taskAsset = oAsset as TextAsset;
            if (taskAsset != null)
            {
                // The text is copied out before the asset is unloaded, so the string remains
                // usable afterwards.
                mContactStr = taskAsset.text;

                Core.Helpers.Helper.Asset.UnLoadAsset(taskAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found TaskString!");
            }

            // Runs after both branches, so a failed load writes mContactStr, which is null unless
            // an earlier load succeeded.
            if(mContent != null)
            {
                mContent.text = mContactStr;
            }

        }

        private void OnToggleChange(CToggle toggle)
        {

        }

        private void NextBtnClick()
        {
            if (mCToggle.isOn)
            {
                BubbleEvent evLvlChange = new BubbleEvent(StepUI2Event1);
                DispatchEvent(evLvlChange);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel026"));
            }
           
        }
    }
}
