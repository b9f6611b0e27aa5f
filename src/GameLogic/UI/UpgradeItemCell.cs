/*
 * Renders one upgrade requirement from an UpgradeItemCellData in a scroll list and reports button
 * clicks. SetData picks a building image or a resource sprite by IsBuild, greys the state image
 * unless the requirement is satisfied, and sets the button's visibility and label from the state.
 * OnClickItem bubbles UpgradeItemClick carrying the cell's bound data.
 */
namespace  Civilization.GameLogic.UI
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Core.Interface;
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.GameLogic.Define;
    using Civilization.Logic.InnerCity;
    

    public class UpgradeItemCell : ScrollCellBase
    {
        public const int UpgradeItemClick = 1001;
        private CImage mResIcon;
        private CText mText;
        private CImage mState;
        private Button mButton;
        private CText mButtonText;

        private CRawImage mBuildIcon;

        public UpgradeItemCell()
        {
        }

        public override void Init()
        {
            mResIcon = GetChild<CImage>("ResIcon");
            mBuildIcon = GetChild<CRawImage>("BuildIcon");
            mText = GetChild<CText>("Text");
            mState = GetChild<CImage>("State");
            mButton = GetChild<Button>("CButton");
            // The button, icons and texts are used later without null checks, so the prefab must
            // contain all of them.
            mButton.onClick.AddListener(OnClickItem);
            mButtonText = GetChild<CText>("CButton/Text");
        }

        void OnClickItem()
        {
            // The cell marks itself selected and sends its bound data in a VarStore, so the
            // handler knows which requirement was clicked.
            Selected = true;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(m_data);
            BubbleEvent bEvent = new BubbleEvent(UpgradeItemClick, varStore);
            DispatchEvent(bEvent);
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            UpgradeItemCellData upgradeData = (UpgradeItemCellData)value;
            if (upgradeData != null)
            {
                // Build rows load a raw image from the building path, while resource rows swap a
                // sprite; only the matching icon stays visible.
                if(upgradeData.IsBuild)
                {
                    API.UITools.SetRawImage(mBuildIcon, API.StringHelper.StringBuilder(ResourceDefine.BuildPath, "Building/"), upgradeData.strIconName);

                }
                else
                {
                    mResIcon.ChangeSprite(upgradeData.strIconName);
                }
                

                mResIcon.gameObject.SetActive(!upgradeData.IsBuild);
                mBuildIcon.gameObject.SetActive(upgradeData.IsBuild);

            }
            // These lines are skipped when the data is null, and the cast throws on any type other
            // than UpgradeItemCellData.
            if (upgradeData == null)
            {
                return;
            }
            mText.text = upgradeData.mCondition;
            // Grey for every state except SATISFY.
            mState.SetGray(!(upgradeData.State == UPGRADEITEM_STATE.SATISFY));
            // SPEED_UP and PRE_BUILD show the button with their own labels. GET_MORE sets its
            // label but keeps the button hidden, and any other state hides it.
            switch(upgradeData.State)
            {
                case UPGRADEITEM_STATE.SPEED_UP:
                    mButton.gameObject.SetActive(true);
                    mButtonText.text = API.Text.GetUIString("UISpeedUp");
                    break;
                case UPGRADEITEM_STATE.GET_MORE:
                    mButton.gameObject.SetActive(false);
                    mButtonText.text = API.Text.GetUIString("UIGetMore");
                    break;
                case UPGRADEITEM_STATE.PRE_BUILD:
                    mButton.gameObject.SetActive(true);
                    mButtonText.text = API.Text.GetUIString("UIGoto");
                    break;
                default:
                    mButton.gameObject.SetActive(false);
                    break;
            }

        }

        public override void Destroy()
        {
            mResIcon = null;
            mText = null;
            mState = null;
            mButtonText = null;
            // The click listener is removed before the button is dropped, so the button no longer
            // calls this cell.
            mButton.onClick.RemoveListener(OnClickItem);
            mButton = null;
        }

    }
}
