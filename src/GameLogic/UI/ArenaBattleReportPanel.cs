/*
 * Shows a scrollable list of arena battle reports and passes the player's actions on as bubble
 * events. OnStart sets up the close button, the scroll rect with ReportCell cells, two background
 * images, and a Facebook button that starts hidden. FreshReportList fills the list. A cell event
 * with id 1 is raised again as ChooseReportItemBackEvent carrying the same data, and the close
 * button raises ArenaBattleReportPanelOnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.UI
{
	public class ArenaBattleReportPanel  : IPanel
	{		
		/// <summary>
		/// Event ids sent by this panel; ChooseReportItemBackEvent carries the chosen cell's data,
		/// the others carry none.
		/// </summary>
		public const int ChooseReportItemBackEvent = 10001;
		public const int ArenaBattleReportPanelOnShow = 10002;
		public const int ArenaBattleReportPanelOnClose = 10003;
		
		private LoopVerticalScrollRect mReportScrollRect;
		private CButton mCloseBtn;

        private CRawImage cRawImage;
        private CRawImage cRawImageBG;

        private Button mFaceBookBtn;

		public ArenaBattleReportPanel () : base ( "ArenaBattleReportPanel", true )
		{
		}

		public override void OnStart ()
		{
			mCloseBtn = GetChild<CButton> ( "UIFrame/btnClose" );
			if ( mCloseBtn != null )
			{
				mCloseBtn.onClick.AddListener ( new UnityEngine.Events.UnityAction ( OnCloseBtnClick ) );
			}
			mReportScrollRect = GetChild<LoopVerticalScrollRect> ( "ReportNode/ReportScroll" );
			if ( mReportScrollRect != null )
			{
				mReportScrollRect.SetCellClass<ReportCell>();
				mReportScrollRect.AddEventListener ( 1 , ChooseReportItemBack );
			}

            cRawImage = GetChild<CRawImage>("Mask");
            if (cRawImage != null)
            {
                API.UITools.SetRawImage(cRawImage, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            cRawImageBG = GetChild<CRawImage>("UIFrame/Bg");
            if (cRawImageBG != null)
            {
                API.UITools.SetRawImage(cRawImageBG , ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mFaceBookBtn = GetChild<Button>("btnFacebook");
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                mFaceBookBtn.gameObject.SetActive(false);
            }
			// base.OnStart runs after the local setup here, while the detail panel calls it first.
			base.OnStart ();
		}

        private void OnFaceBookBtnClick()
        { 
            // Takes a screenshot, and its callback passes the returned string to the SDK's
            // Facebook image share.
            API.UITools.ScreenShot(ShareFaceBook);
        }

        private void ShareFaceBook(string url, object[] args)
        {
            Core.Helpers.Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
        }

		public override void OnShow ( VarStore varStore = null )
		{
			base.OnShow ( varStore );
			// The show event is scheduled through API.NextFrame so listeners hear it after OnShow
			// has returned.
			API.NextFrame.Add ( 1 , OnNextFrameShow , null );
		}
		
		private void OnNextFrameShow ( VarStore varStore )
		{
			BubbleEvent e = new BubbleEvent ( ArenaBattleReportPanelOnShow );
			DispatchEvent ( e );
		}
		
		public override void OnHide ()
		{
			base.OnHide ();
		}
		
		public override void OnDestroy ()
		{
			if ( mCloseBtn != null )
			{
				mCloseBtn.onClick.RemoveListener ( new UnityEngine.Events.UnityAction ( OnCloseBtnClick ) );
				mCloseBtn = null;
			}
			if ( mReportScrollRect != null )
			{
				mReportScrollRect.RemoveEventListener ( 1, ChooseReportItemBack );
				mReportScrollRect = null;
			}

            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtnClick);
                mFaceBookBtn = null;
            }
			base.OnDestroy ();
		}

		public void FreshReportList ( ArenaBattleReportData data )
		{
			if ( mReportScrollRect != null )
			{
				// Items are copied into a new ArrayList, so later changes to
				// data.BattleReportItemList appear only on the next call; RefreshCells then
				// redraws the cells.
				mReportScrollRect.SetObjectsToFill ( new System.Collections.ArrayList( data.BattleReportItemList ) );
				mReportScrollRect.RefreshCells ();
			}
		}
		
		private void ChooseReportItemBack ( BubbleEventBase bEvent )
		{
			BubbleEvent e = bEvent as BubbleEvent;
			// Events that are not a BubbleEvent or carry no data are dropped without dispatch.
			if ( e != null && e.data != null )
			{
				DispatchEvent ( new BubbleEvent ( ChooseReportItemBackEvent, e.data ) );
			}
		}
		
		private void OnCloseBtnClick ()
		{
			BubbleEvent e = new BubbleEvent ( ArenaBattleReportPanelOnClose );
			DispatchEvent ( e );
		}
	}
}
