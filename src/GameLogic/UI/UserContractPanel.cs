/*
 * Shows the user agreement and the privacy agreement in one text view and switches between them
 * with a toggle group. Every OnShow starts two asynchronous text loads from the language path.
 * Each callback stores its string, unloads the asset and calls FreshUI, so whichever text arrives
 * appears at once if its tab is selected. The close button dispatches ON_PANEL_CLOSE.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class UserContractPanel : IPanel
    {
        CButton mCloseBtn;

        CText contentTxt;

        CToggleGroup mCToggleGroup;

        /// <summary>
        /// 用户协议
        /// </summary>
        string mContactStr;

        /// <summary>
        /// 隐私协议
        /// </summary>
        string mPrivacyStr;

        /// <summary>
        /// Index 0 selects the user agreement, and any other value selects the privacy agreement;
        /// it starts at 0, so the user agreement is shown first.
        /// </summary>
        int mIndex;

        public UserContractPanel() : base("UserContractPanel")
        {
        }

        public override void OnStart()
        {
            contentTxt = GetChild<CText>("ScrollView/Viewport/Content");
            mCloseBtn = GetChild<CButton>("btnClose");
            mCloseBtn.onClick.AddListener(OnClosePanel);
            mCToggleGroup = GetChild<CToggleGroup>("CToggleGroup");
            if(mCToggleGroup!=null)
            {
                mCToggleGroup.OnNotifyToggleOnEvent.AddListener(OnSelectToggle);
            }
        }

        public void OnSelectToggle(CToggle arg0)
        {
            // The index changes only when a toggle turns on with a new index, but FreshUI still
            // redraws the current text in every case.
            if (arg0.isOn&&mIndex!= arg0.ToggleIndex) {
                mIndex = arg0.ToggleIndex;
                
                
            }
            FreshUI();
        }

        private void FreshUI()
        {
            if (contentTxt != null)
            {
                // Until the matching load callback has run, the stored string is null, and that
                // null is what gets assigned.
                if (mIndex == 0)
                {
                    contentTxt.text = mContactStr;
                }
                else {
                    contentTxt.text = mPrivacyStr;
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            ShowContract();
        }

        private void ShowContract()
        {
            // Both loads start together, and neither callback depends on the other finishing
            // first.
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.LanguagePath, "UserContract"), ContractLoadCallBack);
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.LanguagePath, "PrivacyContract"), PrivacyLoadCallBack);
        }

        /// <summary>
        /// 用户协议加载的回调
        /// </summary>
        /// <param name="oAsset"></param>
        /// <param name="varStore"></param>
        private void ContractLoadCallBack(UnityEngine.Object oAsset, string strSerializerName, VarStore varStore)
        {
            TextAsset textAsset = oAsset as TextAsset;
            if (textAsset != null)
            {
                // The text is copied into the field before the asset is unloaded.
                mContactStr = textAsset.text;
                Helper.Asset.UnLoadAsset(textAsset);
            }
            else
            {
                // A missing asset keeps the previously stored string, which is null on first show.
                LogHelper.LogWarning("Config error , not found TaskString!");
            }

            FreshUI();
        }

        /// <summary>
        /// 隐私协议加载的回调
        /// </summary>
        /// <param name="oAsset"></param>
        /// <param name="varStore"></param>
        private void PrivacyLoadCallBack(UnityEngine.Object oAsset, string strSerializerName, VarStore varStore)
        {
            TextAsset textAsset = oAsset as TextAsset;
            if (textAsset != null)
            {
                mPrivacyStr = textAsset.text;
                Helper.Asset.UnLoadAsset(textAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found TaskString!");
            }

            FreshUI();
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        void OnClosePanel()
        {
            DispatchEvent(new UIEvent((int)UIEventID.ON_PANEL_CLOSE, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // contentTxt has no listener, so clearing the reference is enough.
            contentTxt = null;
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClosePanel);
                mCloseBtn = null;
            }

            if (mCToggleGroup != null)
            {
                mCToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnSelectToggle);
                mCToggleGroup = null;
            }

            base.OnDestroy();
        }
    }
}
