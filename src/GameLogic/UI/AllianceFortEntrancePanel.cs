/*
 * Entrance panel for an alliance fort, with a close button and an "Extend" sub-panel that starts
 * hidden. OnStart resolves the children and wires the buttons, so it must run before
 * ShowExtendInfo or SetTitle can affect anything. OnShow stores the map coordinates from the
 * VarStore. ShowExtendInfo reveals the sub-panel when given a tile. Its confirm button raises
 * CLICK_QUERYEXTEND for the panel's listener, and its close button only hides the sub-panel again.
 */
using Civilization.Core.Interface;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Utils;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// Alliance Fort Entrance UI Panel.
	/// Inherits IPanel.
	/// </summary>
    public class AllianceFortEntrancePanel : IPanel
    {
        /// <summary>
        /// Event id raised when the extend confirm button is clicked; it carries no payload.
        /// </summary>
        public const int CLICK_QUERYEXTEND = 1002;

        /// <summary>
        /// Coordinates taken from VarStore indices 0 and 1 each time the panel is shown.
        /// </summary>
        private int nDatax;
        private int nDatay;

        //Panel内物品
        private GameObject mObjBtns;
		private Button mBtnClose;
        private CText mTextTitle;
        private GameObject mObjExtend;
        private Button mBtnSureExtend;
        private Button mBtnExtendClose;

		public AllianceFortEntrancePanel() : base("AllianceFortEntrancePanel", true) {
		}

		/// <summary>
		/// Child paths must match the prefab hierarchy. The Extend group is hidden here, so it
		/// stays hidden until ShowExtendInfo is called.
		/// </summary>
		public override void OnStart ()
		{
            mTextTitle = GetChild<CText>("Frame/Title");
			mBtnClose = GetChild<Button>("UI/btnClose");
			mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mObjBtns = GetChild("UI/btns");

            mObjExtend = GetChild("UI/Extend");
            mObjExtend.SetActive(false);
            mBtnSureExtend = GetChild<Button>("UI/Extend/btnEnter");
            mBtnSureExtend.onClick.AddListener(OnClickBtnSureExtendHandler);
            mBtnExtendClose = GetChild<Button>("UI/Extend/btnClose");
            mBtnExtendClose.onClick.AddListener(OnClickCloseExtendHandler);
        }
		
		public override void OnShow (VarStore varStore)
        {
            base.OnShow(varStore);
            // The caller must put the x and y integers at positions 0 and 1.
            nDatax = varStore.GetInt(0);
            nDatay = varStore.GetInt(1);
        }

		public override void OnHide ()
        {
            base.OnHide();
        }
		
		/// <summary>
		/// Removes each listener added in OnStart and clears the references before base teardown.
		/// </summary>
		public override void OnDestroy ()
		{
			if (mBtnClose != null) {
				mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mBtnClose = null;
			}
            if (mBtnSureExtend != null)
            {
                mBtnSureExtend.onClick.RemoveListener(OnClickBtnSureExtendHandler);
                mBtnSureExtend = null;
            }
            if (mBtnExtendClose != null)
            {
                mBtnExtendClose.onClick.RemoveListener(OnClickCloseExtendHandler);
                mBtnExtendClose = null;
            }
            
            base.OnDestroy();
		}

		private void OnClickBtnCloseHandler ()
		{
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

        /// <summary>
        /// Only hides the sub-panel; no event is raised, so listeners are not told the extend was
        /// dismissed.
        /// </summary>
        private void OnClickCloseExtendHandler()
        {
            mObjExtend.SetActive(false);
        }

        /// <summary>
        /// Raises the query event but leaves the sub-panel open; closing it is left to the close
        /// button or the listener.
        /// </summary>
        private void OnClickBtnSureExtendHandler()
        {
            DispatchEvent(new UIEvent(CLICK_QUERYEXTEND, null));
        }

        /// <summary>
        /// A null tile is logged as an error and the sub-panel keeps its current visibility. The
        /// tile is only checked for null; its contents are not shown here.
        /// </summary>
        public void ShowExtendInfo(Tile info)
        {
            if (info == null)
            {
                LogHelper.LogError("Tile is NULL at AllianceFortEntrancePanel.ShowExtendInfo()");
                return;
            }
            mObjExtend.SetActive(true);
        }

        public void SetTitle(string p)
        {
            // Null-checked so a title set before OnStart resolves the text does not throw.
            if (mTextTitle != null)
            {
                mTextTitle.text = p;
            }
        }
    }
}
