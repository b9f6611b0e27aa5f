/*
 * Lists the player's buffs in three scroll views, one each for fight, economy and assist. The
 * caller fills the lists with InitListData, which looks up each buff id and sorts the buff by its
 * type, and can set the title with ShowTitleInfo. OnShow then gives each list to its scroll view,
 * whose PlayerBuffCell instances show the source, name and description of one buff. OnStart must
 * have found the controls before ShowTitleInfo or ShowGrid runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;


namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// Cell showing one BufferInfo; data that is not a BufferInfo logs a warning and leaves the
	/// labels as they were.
	/// </summary>
	public class PlayerBuffCell : ScrollCellBase 
	{
		private CText mlbSourceName;
		private CText mlbBuffName;
		private CText mlbBuffDes;

		public override void Init ()
		{
			mlbSourceName = GetChild<CText>("sourceName");
			mlbBuffName = GetChild<CText>("buffName");
			mlbBuffDes = GetChild<CText>("buffDetail");
		}

		public override void Destroy ()
		{
			mlbSourceName = null;
			mlbBuffName = null;
			mlbBuffDes = null;
			base.Destroy ();
		}

		public override void SetData (object value)
		{
			base.SetData (value);
			BufferInfo info = value as BufferInfo;
			if (info != null) 
			{
				// The source name is resolved as a UI string key, while the name and description
				// are shown as given.
				mlbSourceName.text = API.Text.GetUIString (info.BuffSourceTypeName);
				mlbBuffName.text = API.StringHelper.StringBuilder (info.Name);
				mlbBuffDes.text = API.StringHelper.StringBuilder (info.BuffDes);
			}
			else 
			{
				LogHelper.LogWarning ("SetData()  grid data is null!!!");
			}
		}

	}

	public class PlayerBuffPanel:IPanel
	{
		private CText mlbTitle;
		private CButton mbtnClose;

		private LoopVerticalScrollRect mRectFight;
		private LoopVerticalScrollRect mRectEconomy;
		private LoopVerticalScrollRect mRectAssist;

		/// <summary>
		/// Buff lists filled by InitListData and read by ShowGrid; nothing in the panel clears
		/// them.
		/// </summary>
		private List<BufferInfo> mFightList = new List<BufferInfo> ();
		private List<BufferInfo> mEconomyList = new List<BufferInfo> ();
		private List<BufferInfo> mAssistList = new List<BufferInfo> ();
	
		public PlayerBuffPanel():base("PlayerBuffPanel",true)
	    {

	    }

        public override void OnStart()
        {
            base.OnStart();

			mlbTitle =GetChild<CText>("Bg/Title");
			mbtnClose = GetChild<CButton>("Bg/CloseBtn");
			mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

			mRectFight = GetChild<LoopVerticalScrollRect>("node1/Scroll");
			mRectEconomy = GetChild<LoopVerticalScrollRect>("node2/Scroll");
			mRectAssist = GetChild<LoopVerticalScrollRect>("node3/Scroll");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

			ShowGrid ();
			
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
			if (mbtnClose != null)
			{
				mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mbtnClose = null;
			}
			
            base.OnDestroy();
        }

        #region CallBack

        /// <summary>
        /// Stops, closes and destroys this panel's service, in that sequence.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
			API.UIService.Stop<PlayerBuffPanelService> ();
			API.UIService.Close<PlayerBuffPanelService> ();
			API.UIService.Destroy<PlayerBuffPanelService> ();
        }
        #endregion

		//***************public Funcitons*********
		public void InitListData(List<string> fBuffList,BufferSerializer buffSerializer)
		{
			// Looks up each buff id and appends the buff to the list that matches its BuffType;
			// buffs of any other type are logged as errors and not listed.
			for(int i =0;i<fBuffList.Count;i++)
			{
				BufferInfo info =  buffSerializer.GetBufferInfo (fBuffList [i]);
				switch ((PlayerInfoHelper.BuffType)info.BuffType)
				{
				case PlayerInfoHelper.BuffType.Fight:
					mFightList.Add (info);
					break;			
				case PlayerInfoHelper.BuffType.Economy:
					mEconomyList.Add (info);
					break;
				case PlayerInfoHelper.BuffType.Assist:
					mAssistList.Add (info);
					break;
				default:
					LogHelper.LogError ("type is null! InitListData()");
					break;
				}
			} 
		}
			
		public void ShowTitleInfo(string fUistring)
		{
			mlbTitle.text = API.Text.GetUIString (fUistring);
		}

		/// <summary>
		/// Each scroll view gets its cell class, a selection of 0 and empty cells before it is
		/// filled from a copy of its list and refilled from index 0, so every show rebuilds the
		/// cells from the current lists.
		/// </summary>
		public void ShowGrid()
		{
			mRectFight.SetCellClass<PlayerBuffCell>();
			mRectFight.SelectedIndex = 0;
			mRectFight.ClearCells(false);

			mRectEconomy.SetCellClass<PlayerBuffCell>();
			mRectEconomy.SelectedIndex = 0;
			mRectEconomy.ClearCells(false);

			mRectAssist.SetCellClass<PlayerBuffCell>();
			mRectAssist.SelectedIndex = 0;
			mRectAssist.ClearCells(false);

			mRectFight.SetObjectsToFill(new System.Collections.ArrayList(mFightList));
			mRectFight.RefillCells(0);

			mRectEconomy.SetObjectsToFill(new System.Collections.ArrayList(mEconomyList));
			mRectEconomy.RefillCells(0);

			mRectAssist.SetObjectsToFill(new System.Collections.ArrayList(mAssistList));
			mRectAssist.RefillCells(0);
	
		}

	}

}
