/*
 * Shows a panel where the player saves a map position under a name they can edit. OnStart wires
 * the buttons and the input field. OnShow reads the position, tile name, level and owner from the
 * VarStore and builds a default name. It hides the name and coordinates when
 * RuinsBattleDataService reports the position invisible. Confirm rejects names the filter marks
 * illegal; otherwise it sends the coordinates and both names as a CLICK_COLLECT event.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Civilization.Core.Interface;
using UnityEngine.EventSystems;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Lanuch;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;


namespace Civilization.GameLogic.UI
{
	public class CollectPosSubPanel : IPanel
	{
		private Button mbtnClose;
		private Button mBtnEnsure;
		private CInputField mInputField;
		private CText mPos;
		
		private int mPosX;
		private int mPosY;
		private string mShareTileName;
		private string mShareTileOwnerName;
		private string mShareTileLv;
		private string mCombinedName;
		
		/// <summary>
		/// Event id of the UIEvent dispatched by the confirm button, carrying the collect payload.
		/// </summary>
		public const int CLICK_COLLECT = 1007;
		
		public CollectPosSubPanel() : base("CollectPosSubPanel", true) { }
		
		public override void OnStart()
		{
			mbtnClose = GetChild<Button>("UIFrame/btnClose");
			mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
			
			mBtnEnsure = GetChild<Button>("BtnEnsure");
			mBtnEnsure.onClick.AddListener(OnClickBtnEnsureHandler);
		
			mInputField = GetChild<CInputField>("Notice/InputField");
			if(mInputField != null)
			{
				mInputField.onValueChanged.AddListener(OnChangeCollectName);
			}
			
			mPos = GetChild<CText>("Pos");
		}
		
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
			int tIndex = 0;
			// Values are read by index in a fixed order (X, Y, tile name, level, owner), so
			// callers must add them in exactly that order and must pass a store.
			mPosX = varStore.GetInt(tIndex++);
			mPosY = varStore.GetInt(tIndex++);
			mShareTileName = API.ChatDataTool.ProcessBuildName(varStore.GetString(tIndex++));
			mShareTileLv = varStore.GetString(tIndex++);
			mShareTileOwnerName = varStore.GetString(tIndex++);
			mShareTileName = API.Text.GetStringPlus(mShareTileName);
			
			// An empty or null owner picks the template without an owner; otherwise UICollectName2
			// puts the owner before tile name and level.
			if(string.IsNullOrEmpty(mShareTileOwnerName))
			{
				mCombinedName = API.Text.GetUIString("UICollectName1", mShareTileName, mShareTileLv);
			}
			else
			{
				mCombinedName = API.Text.GetUIString("UICollectName2", mShareTileOwnerName, mShareTileName, mShareTileLv);
			}
			//判断是否足迹不可见
			RuinsBattleDataService service = API.DataService.Get<RuinsBattleDataService>();
			// For an invisible position the default name is cleared, so the field starts empty and
			// the payload carries an empty combined name.
			if(service != null && service.InvisiblePosInfo(mPosX, mPosY))
			{
				mShareTileName = string.Empty;
				mCombinedName = string.Empty;
			}
			
			mInputField.text = mCombinedName;

			RuinsBattleDataService service2 = API.DataService.Get<RuinsBattleDataService>();
			if(service2 != null && service2.InvisiblePosInfo(mPosX, mPosY))
			{
				// Both coordinates are replaced by the question-mark string so an invisible
				// position is not revealed.
				mPos.text = API.Text.GetUIString("UICollect1", API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask"));
			}
			else
			{
				mPos.text = API.Text.GetUIString("UICollect1", mPosX, mPosY);
			}
		}
		
		private void OnChangeCollectName(string arg0)
		{
			if(mInputField == null)
			{
				return;
			}
			
			// Length comes from GetStrLength rather than string.Length; past 40, only the last
			// character is removed on each change.
			var nLength = API.UITools.GetStrLength(mInputField.text);
			if (nLength > 40)
			{
				mInputField.text = mInputField.text.Remove(mInputField.text.Length - 1);
			}		
		}
		
		public override void OnHide()
		{
			base.OnHide();				
		}
		
		public override void OnDestroy()
		{			
			if(mbtnClose != null)
			{
				mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mbtnClose = null;
			}
			
			if(mBtnEnsure != null)
			{
				mBtnEnsure.onClick.RemoveListener(OnClickBtnEnsureHandler);
				mBtnEnsure = null;
			}
			
			if(mInputField != null)
			{
				mInputField.onValueChanged.RemoveListener(OnChangeCollectName);
				mInputField = null;
			}
			
			mPos = null;	
			mInputField = null;
			base.OnDestroy();
		}
		
		private void OnClickBtnCloseHandler()
		{
			// Close asks the owner to destroy the panel, not merely hide it.
			DispatchEvent(new UIEvent((int)UIEvent.BASE_EVENT.PANEL_DESTROY, null));
		}
		
		private void OnClickBtnEnsureHandler()
		{	
			if(mInputField != null)
			{
				// An illegal name clears the field and returns without dispatching anything.
				if (API.mFilterManager.GetFilterType(mInputField.text) == FilterManager.NameFilterType.Illegality)
				{
					API.CommonUI.ShowSystemText(API.Text.GetSysString("ErrorCode21109"), Civilization.Lanuch.SystemText.SystemType.Text, false);//用户名中包含非法词汇。
					mInputField.text = string.Empty;
					return;
				}
			
				VarStore beginStore = VarStore.CreateVarStore();
				
				// Payload order is a leading 2, X, Y, the typed name with filtered words replaced
				// by asterisks, then the default combined name.
				beginStore.AddInt(2);
				beginStore.AddInt(mPosX);
				beginStore.AddInt(mPosY);
				beginStore.AddWideStr(API.mFilterManager.FilterWords(mInputField.text, "*", false));
				
				beginStore.AddWideStr(mCombinedName);
				DispatchEvent(new UIEvent(CLICK_COLLECT, beginStore));
			}			
		}
	}
}
