/*
 * Runs a paged challenge ranking screen. OnStart binds widgets and creates a ChallengeRankData
 * that fetches rows QUERY_AMOUNT at a time. OnReciveRank appends each batch and refills the
 * looping scroll, and ending a drag past the loaded pages asks for the next one. OnShow also
 * requests the player's own global rank and score, and ShowMySelfRank parses such records into the
 * MyInfo row. Selecting a row re-dispatches that player's name as a CLICK_SHOWPERSONAL event, and
 * the close button dispatches the generic close event.
 */
using UnityEngine;
using Civilization.Core.Interface;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Rank;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class ChallengeRankPanel : IPanel
	{
		public const int CLICK_SHOWPERSONAL = 1002;
		private Button mBtnClose;
		private LoopScrollRect mScroll;
		private ChallengeRankData mChallengeRankData;
		private CRawImage mBgTex;
		private CRawImage mMask;

        private CText mTextRankID;
        private CText mTextName;

        private CText mTextGrade;
        private CText mTextLevel;
        private CText mTextNobility;

        private CText mTextNumber;

		private const string RANKNAME = @"general_rank_list";
		private const int QUERY_AMOUNT = 10;
		private List<object> mRankDataList;
		private int page;
		private NobilityConfSerializer _mNobilitySer;
		private NobilityConfSerializer mNobilitySer
		{
			get
			{
				if (_mNobilitySer == null)
				{
					_mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();
				}
				return _mNobilitySer;
			}
		}

		public ChallengeRankPanel()
			: base("ChallengeRankPanel", true)
		{

		}

		/// <summary>
		/// Must run before OnShow, which calls Init on the ChallengeRankData created here, and
		/// before any rank records reach ShowMySelfRank, which writes to the MyInfo texts bound
		/// here.
		/// </summary>
		public override void OnStart()
		{
			mBgTex = GetChild<CRawImage>("UI/Image");
			if (mBgTex != null)
			{
				API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath,
					ViewData.Background_Path, "default");
			}
			mMask = GetChild<CRawImage>("Mask");
			if (mMask != null)
			{
				API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, 
					ViewData.Background_Path, "default");
			}

			mBtnClose = GetChild<Button>("UI/BtnClose"); ;
			mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
			mScroll = GetChild<LoopScrollRect>("UI/Rank/Scroll");
			mScroll.SetCellClass<ChanllengeRankLoopScrollItem>();
			mScroll.AddEventListener(ChanllengeRankLoopScrollItem.ChanllengeRankLoopScrollItem_ChoosePersonal, OnSelectedPersonal);
			mScroll.SelectedIndex = 0;
			mScroll.OnEndDragEvent.AddListener(DragNewEndItem);
			mChallengeRankData = new ChallengeRankData(RANKNAME, OnReciveRank,QUERY_AMOUNT);
            mRankDataList = new List<object>();
            mTextRankID = GetChild<CText>("UI/MyInfo/RankID");
            mTextName = GetChild<CText>("UI/MyInfo/imgPlayer/txt");

            mTextGrade = GetChild<CText>("UI/MyInfo/txtAlliance");
            mTextLevel = GetChild<CText>("UI/MyInfo/level");
            mTextNobility = GetChild<CText>("UI/MyInfo/nobility");

            mTextNumber = GetChild<CText>("UI/MyInfo/number");
		}

		/// <summary>
		/// Only ChallengeRankInfo rows are forwarded; the outgoing VarStore holds the int 3
		/// followed by the selected player's name.
		/// </summary>
		private void OnSelectedPersonal(BubbleEventBase bEvent)
		{
			BubbleEvent bEvent2 = bEvent as BubbleEvent;
			if (bEvent2 != null)
			{
				var data = bEvent2.data.GetObject(0) as ChallengeRankInfo;
				if (data != null)
				{
					VarStore var = VarStore.CreateVarStore();
					var.AddInt(3);
					var.AddString(data.strName);
					DispatchEvent(new UIEvent(CLICK_SHOWPERSONAL, var));
				}
			}
		}

		/// <summary>
		/// page counts the extra pages already requested, and one drag advances it by at most one.
		/// With page 0, ending on index 10 moves to page 1 and requests it; the next request needs
		/// index 20, and ending on index 35 from page 0 still moves only to page 1.
		/// </summary>
		private void DragNewEndItem(int newItemIndex)
		{
			if (newItemIndex >= QUERY_AMOUNT * (page + 1))
			{
				page++;
				mChallengeRankData.CheckRequest(page, QUERY_AMOUNT);
			}
		}

		/// <summary>
		/// Batches accumulate in mRankDataList, and the scroll receives a fresh ArrayList copy of
		/// every row loaded so far before redrawing.
		/// </summary>
		private void OnReciveRank(List<object> item)
		{
			if (mScroll != null)
			{
				for (int i = 0; i < item.Count; i++)
				{
					mRankDataList.Add(item[i]);
				}
				mScroll.SetObjectsToFill(new ArrayList(mRankDataList));
				mScroll.RefreshCells();
			}
		}

		/// <summary>
		/// Reads from position 1: an int record type, then a rank list name, and records for any
		/// other list are ignored. Type 4 carries the player's rank and type 2 the player's info;
		/// every other type does nothing.
		/// </summary>
		public void ShowMySelfRank(VarStore data)
		{
			data.Position = 1;
			int recordType = data.GetInt();
			ChallengeRankInfo info = new ChallengeRankInfo();
			if (recordType == 4)
			{
				string name = data.GetString();
				if (RANKNAME.Equals(name) == true)
				{
					SetMySelfRank(mTextRankID, ref data, ref info);
				}
			}
			else if (recordType == 2)
			{
				string name = data.GetString();
				if (RANKNAME.Equals(name) == true)
				{
					SetMySelfInfo(ref data, ref info);
				}
			}
		}

		/// <summary>
		/// Skips one entry after the name, then reads a success flag. On 1 the next string is
		/// parsed into info; otherwise info is rebuilt from the local role's nobility rank, level,
		/// city count, guild name, grid amount and name.
		/// </summary>
		private void SetMySelfInfo(ref VarStore data, ref ChallengeRankInfo info)
		{
			data.Position++;
			int iSuccess = data.GetInt();
			if (iSuccess == 1)
			{
				string strData = data.GetString();
				info.info(strData);
			}
			else
			{
				info = new ChallengeRankInfo(API.Role.Nobility_Rank,
					API.Role.Level,
					API.Role.PlayerCityCounts,
					API.Role.GuildName,
					API.Role.GridAmount,
					API.Role.Name);
			}
			ShowPersonalInfo(info);
		}

		/// <summary>
		/// Also skips one entry before the success flag; on success the next int is the rank, and
		/// otherwise the localized UIRankPanel9 text is shown.
		/// </summary>
		private void SetMySelfRank(CText text, ref VarStore data, ref ChallengeRankInfo info)
		{
			data.Position++;
			int iSuccess = data.GetInt();
			if (iSuccess == 1)
			{
				int nRank = data.GetInt();
				info.nRankID = nRank;
				text.text = nRank.ToString();
			}
			else
			{
				text.text = API.Text.GetUIString("UIRankPanel9");
			}
		}

		private void ShowPersonalInfo(ChallengeRankInfo info)
		{
			if (mTextName != null)
			{
				mTextName.text = info.strName;
			}
            if (mTextNobility != null)
			{
                // Stored nobility packs two values per config id: even n shows the Name of id n/2,
                // and odd n shows the HonourName of id (n+1)/2, so 3 and 4 both map to id 2. If
                // the id is not found, the text keeps its previous value.
                int nNobility = 0;
				if (info.nNobility%2 == 0)
				{
					nNobility = info.nNobility / 2;
					NobilityConfInfo nbi = mNobilitySer.GetNobilityInfoById(nNobility);
					if (nbi != null)
					{
                        mTextNobility.text = API.Text.GetUIString(nbi.Name);
					}
				}
				else
				{
                    nNobility = (info.nNobility + 1) / 2;
					NobilityConfInfo nbi = mNobilitySer.GetNobilityInfoById(nNobility);
					if (nbi != null)
					{
						mTextNobility.text = API.Text.GetUIString(nbi.HonourName);
					}
				}
			}
			if (mTextLevel != null)
			{
				mTextLevel.text = info.nLevel.ToString();
			}
			if (mTextGrade != null)
			{
				mTextGrade.text = info.strAlliance;
			}
			if (mTextNumber != null)
			{
                mTextNumber.text = info.nCount.ToString();
			}
		}

		/// <summary>
		/// Ignores the passed VarStore; Init is called on the data source first, then the player's
		/// own rank and score are requested by unique id.
		/// </summary>
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow(null);
			mChallengeRankData.Init();
			API.Rank.GetGlobalRank(mChallengeRankData.RECORDNAME, API.Role.UniqueId);
			API.Rank.GetGlobalScore(mChallengeRankData.RECORDNAME, API.Role.UniqueId);
		}
		public override void OnHide()
		{
			base.OnHide();
		}
		/// <summary>
		/// Removes the close listener and destroys the data source before base.OnDestroy runs.
		/// </summary>
		public override void OnDestroy()
		{
			if (mBtnClose != null)
			{
				mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mBtnClose = null;
			}
			if (mChallengeRankData != null)
			{
				mChallengeRankData.Destroy();
				mChallengeRankData = null;
			}
			base.OnDestroy();
		}
		private void OnClickBtnCloseHandler()
		{
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}
	}
}
