/*
 * Keeps the top-left portrait area in step with the role's data while the part is visible. OnStart
 * finds the widgets and hooks the portrait click. OnShow binds role properties to the setters and
 * OnHide unbinds them, so updates reach the labels only between a show and its hide. Every setter
 * reads the current value from API.Role itself, not from the binding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The main screen's top-left part. MainPanel starts, shows and hides it with the others; it
    /// shows its world or city node for the current scene. Over both it keeps the role's portrait,
    /// frame, name and level, and a click on the portrait opens the lord panel.
    /// </summary>
    public class LeftTopMainPart : BaseMainPart
    {
        private Button mBtnPortrait;
        private CImage mHeadIcon;
        private CImage mHeadFrame;
        private CText mName;
        private CText mLevel;

        public override void OnStart(Transform fFatherNodeTrans, Canvas _canvas)
        {
            base.OnStart(fFatherNodeTrans, _canvas);
            if (fFatherNodeTrans == null)
            {
                // Without a parent node no widget is found; the setters and OnDestroy check each
                // field for null, so they then do nothing.
                return;
            }

            mBtnPortrait = API.UITools.GetChild<Button>("Portrait/btnPortrait", fFatherNodeTrans.gameObject);
            if (mBtnPortrait != null)
            {
                mBtnPortrait.onClick.AddListener(OnClickPortrait);
            }
            mHeadIcon = API.UITools.GetChild<CImage>("Portrait/btnPortrait/imgHead", fFatherNodeTrans.gameObject);
            mHeadFrame = API.UITools.GetChild<CImage>("Portrait/imgHeadKuang", fFatherNodeTrans.gameObject);
            mName = API.UITools.GetChild<CText>("Portrait/txtName", fFatherNodeTrans.gameObject);
            mLevel = API.UITools.GetChild<CText>("Portrait/txtLevel", fFatherNodeTrans.gameObject);
        }

        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            // Each binding here is undone in OnHide with the same handler.
            API.Role.BindProp("PhotoID", SetHeadIcon, true);
            // SetHeadIcon redraws both the portrait and the frame, so one handler serves both the
            // photo property and the frame property.
            API.Role.BindProp("HeadFrameID", SetHeadIcon, false);
            API.Role.BindProp("Name", SetName, true);
            API.Role.BindProp("Level", SetLevel, true);
        }

        public override void OnHide()
        {
            // Each UnBindProp names the same handler as its BindProp; if one were left out, a
            // hidden part would keep receiving that role update.
            API.Role.UnBindProp("PhotoID", SetHeadIcon);
            API.Role.UnBindProp("HeadFrameID", SetHeadIcon);
            API.Role.UnBindProp("Name", SetName);
            API.Role.UnBindProp("Level", SetLevel);
            base.OnHide();
        }

        private void SetHeadIcon()
        {
            if (mHeadIcon != null)
            {
                API.UITools.SetPortrait(mHeadIcon, API.Role.RoleIconID);
            }
            if (mHeadFrame != null)
            {
                API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame);
            }
        }

        private void SetName()
        {
            if (mName != null)
            {
                mName.text = API.Role.Name;
            }
        }

        private void SetLevel()
        {
            if (mLevel != null)
            {
                mLevel.text = API.Role.Level.ToString();
            }
        }

        private void OnClickPortrait()
        {
            API.UIService.Open<LordPanelService>(null);
        }

        public override void OnDestroy()
        {
            if (mBtnPortrait != null)
            {
                // The listener is removed before the reference is dropped; the other fields are
                // only nulled because they hold no handlers.
                mBtnPortrait.onClick.RemoveListener(OnClickPortrait);
                mBtnPortrait = null;
            }
            mHeadIcon = null;
            mHeadFrame = null;
            mName = null;
            mLevel = null;
            base.OnDestroy();
        }
    }
}
