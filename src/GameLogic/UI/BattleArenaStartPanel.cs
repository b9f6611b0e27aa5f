/*
 * Drives the arena pre-battle screen, where one enemy and one of the user's own armies are picked
 * before a fight starts. OnStart finds the widgets, sets the cell class of both scroll lists and
 * subscribes to their cell clicks. FreshUIData is fed results from outside and either shows a
 * result message box or fills both lists, the grade, rank, score and challenge counters, keeping
 * the BattleArenaArmyInfo for later checks. The selection handlers move each list's SelectedIndex,
 * refresh the detail cards and pass the cell event on, and a null event clears a selection.
 * Buttons only bubble the event ids declared here, leaving the action to listeners.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using System.Collections;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{

	public class BattleArenaStartPanel:Civilization.Core.Interface.IPanel
	{
		public const int BattleArenaStartBtnClick = 10001;
		public const int BattleArenaStartPanelShow = 10002;
		
		public const int OnStageDesBtnClickEvent = 10003;
		
		public const int OnReportBtnClickEvent = 10004;
		
		/// <summary>
		/// Army info from the last successful FreshUIData; while it is null, picking a soldier-type
		/// enemy does nothing past the button label.
		/// </summary>
		private BattleArenaArmyInfo mBattleArenaArmyInfo;
		
		private GameObject mSelectObj;
		
		private LoopHorizontalScrollRect mEnemyScroll;
		private GameObject mEnemyArmy;
		
		private GameObject mSelfArmy;
		private LoopHorizontalScrollRect mSelfScroll;
		
		
		private CImage mImgStage;
		private CText mStageNameTxt;
		private CText mRankTxt;
		private CButton mStageDesBtn;
		
		private CButton mReportBtn;
		
		private CText mNowScore;
		private CText mMinScore;
		
		private CButton mStartBtn;
		
		private CButton mCloseBtn;
		
		private GameObject mBaseHeroObj;
		private GameObject mSpecialCardObj;
		private BattleAreaSelectItem mEnermyArmyItem;

		private SpecialCard mSpecialCard;

		private BattleAreaSelectItem mSelfArmyItem;
		
		
		private CText mRoundTxt;
		private CText mProgressTxt;
		private CText mTips;
		private CText mRecoverCountTxt;

		private CText mStartBtnTxt;
		private UnityEngine.UI.RawImage mBgTex;
		private UnityEngine.UI.RawImage mBgMask;
		private CToggle mSkipMovie;
		
		public BattleArenaStartPanel() : base("BattleArenaStartPanel",true)
		{
		}
		
		public override void OnStart()
		{
			base.OnStart();
			
			mBgTex = GetChild<UnityEngine.UI.RawImage>("Frame/BG");
			if(mBgTex != null)
			{
				API.UITools.SetRawImage(mBgTex,Civilization.GameLogic.Define.ResourceDefine.BackgroundPath,ViewData.Background_Path,"default");
			}
			mBgMask = GetChild<UnityEngine.UI.RawImage>("Frame/Mask");
			if(mBgMask != null)
			{
				API.UITools.SetRawImage(mBgMask,Civilization.GameLogic.Define.ResourceDefine.BackgroundPath,ViewData.Background_Path,"default");
			}
			
			mEnemyScroll = GetChild<LoopHorizontalScrollRect>("AemySelect/EnemyScroll");
			if(mEnemyScroll!=null)
			{
				mEnemyScroll.SetCellClass<ArenaEnemyArmyItemCell>();
				mEnemyScroll.AddEventListener(ArenaEnemyArmyItemCell.ARMYCLICKEVENT,OnChooseEnemyArmy);
			}
			
			mEnemyArmy = GetChild("AemySelect/EnemyArmy");
			if(mEnemyArmy!=null)
			{
				mEnermyArmyItem = new BattleAreaSelectItem(mEnemyArmy);
				mEnermyArmyItem.OnStart();
				mSpecialCard = new SpecialCard(mEnemyArmy);
			}
			
			mBaseHeroObj = GetChild("AemySelect/EnemyArmy/BaseHero");
			mSpecialCardObj = GetChild("AemySelect/EnemyArmy/SpecialCard");
			
			mSelfArmy = GetChild("AemySelect/SelfArmy");
			if(mSelfArmy!=null)
			{
				mSelfArmyItem = new BattleAreaSelectItem(mSelfArmy);
				mSelfArmyItem.OnStart();
			}
			
			
			mSelfScroll = GetChild<LoopHorizontalScrollRect>("AemySelect/SelfScroll");
			if(mSelfScroll!=null)
			{
				mSelfScroll.SetCellClass<ArenaSelfArmyItemCell>();
				mSelfScroll.AddEventListener(ArenaSelfArmyItemCell.ARMYCLICKEVENT,OnChooseSelfArmy);
			}
			
			
			mImgStage = GetChild<CImage>("Info/imgStage");
			mStageNameTxt = GetChild<CText>("Info/txtStageName");
			mRankTxt = GetChild<CText>("Info/txtRank");
			mStageDesBtn = GetChild<CButton>("Info/btnStageDes");
			if(mStageDesBtn!=null)
			{
				mStageDesBtn.onClick.AddListener(OnStageDesBtnClick);
			}
			
			
			mReportBtn = GetChild<CButton>("Info/btnReport");
			if(mReportBtn!=null)
			{
				mReportBtn.onClick.AddListener(OnReportBtnClick);
			}
			
			
			mNowScore = GetChild<CText>("Info/txtNowScore");
			mMinScore = GetChild<CText>("Info/txtMinScore");
			
			mStartBtn = GetChild<CButton>("Info/btnStartBattle");
			if(mStartBtn!=null)
			{
				mStartBtn.onClick.AddListener(OnStartBtnClick);
			}
			
			mCloseBtn = GetChild<CButton>("Frame/Close");
			if(mCloseBtn!=null)
			{
				mCloseBtn.onClick.AddListener(OnCloseBtnClick);
			}
			
			mRoundTxt = GetChild<CText>("AemySelect/imgBattle/txtRound");
			mProgressTxt = GetChild<CText>("AemySelect/imgBattle/txtProgress");
			
			mTips = GetChild<CText>("AemySelect/imgBattle/tips");
			
			mStartBtnTxt = GetChild<CText>("Info/btnStartBattle/Text");
			
			mRecoverCountTxt = GetChild<CText>("AemySelect/txtLastSoliderCnt");
			
			// The skip-movie toggle is shown at arena grade above 1 or role level 50 and up; its
			// state lives in PlayerPrefs under "SkipMovieOn" as 1 or 0, and an unset key reads as
			// 0, so it starts off.
			mSkipMovie = GetChild<CToggle>("Info/Troggle");
			if(mSkipMovie != null)
			{
				int grade = API.Role.ArenaGrade;
				if(grade > 1 || API.Role.Level>=50)
				{
					mSkipMovie.gameObject.SetActive(true);
				}
				else
				{
					mSkipMovie.gameObject.SetActive(false);
				}
				
				mSkipMovie.onValueChanged.AddListener(SkipMoiveChange);
				int skipValue = UnityEngine.PlayerPrefs.GetInt("SkipMovieOn");
				if(skipValue == 1)
				{
					mSkipMovie.isOn = true;
				}
				else{
					mSkipMovie.isOn = false;
				}
			}
			// The selection area starts hidden; FreshUIData shows it only when the enemy list has
			// at least one entry.
			mSelectObj = GetChild("AemySelect");
			if(mSelectObj!=null)
			{
				mSelectObj.SetActive(false);
			}
		}
		
		/// <summary>
		/// Bubbles the show event, then clears both selections through the null path so the panel
		/// always opens with nothing chosen.
		/// </summary>
		public override void OnShow(VarStore varStore=null)
		{
			base.OnShow(varStore);
			
			BubbleEvent evt = new BubbleEvent(BattleArenaStartPanelShow,null);
			DispatchEvent(evt);
			
			OnChooseEnemyArmy(null);
			OnChooseSelfArmy(null);
			
		}
		
		public override void OnHide()
		{
			base.OnHide();
		}
		
		
		public override void Destroy(){
			if(mEnemyScroll!=null)
			{
				mEnemyScroll.RemoveEventListener(ArenaEnemyArmyItemCell.ARMYCLICKEVENT,OnChooseEnemyArmy);
				mEnemyScroll = null;
			}
			
			mEnemyArmy = null;
			mSelfArmy = null;
			if(mSelfScroll!=null)
			{
				mSelfScroll.RemoveEventListener(ArenaSelfArmyItemCell.ARMYCLICKEVENT,OnChooseSelfArmy);
				mSelfScroll = null;
			}
			
			mImgStage = null;
			mStageNameTxt = null;
			mRankTxt = null;
			
			if(mStageDesBtn!=null)
			{
				mStageDesBtn.onClick.RemoveListener(OnStageDesBtnClick);
				mStageDesBtn = null;
			}
			
			if(mReportBtn!=null)
			{
				mReportBtn.onClick.RemoveListener(OnReportBtnClick);
				mReportBtn = null;
			}
			
			
			mNowScore = null;
			mMinScore = null;
			
			if(mStartBtn!=null)
			{
				mStartBtn.onClick.RemoveListener(OnStartBtnClick);
				mStartBtn = null;
			}
			
			if(mSelfArmyItem!=null)
			{
				mSelfArmyItem.OnDestroy();
				mSelfArmyItem = null;
			}
			
			
			if(mEnermyArmyItem!=null)
			{
				mEnermyArmyItem.OnDestroy();
				mEnermyArmyItem = null;
			}
			
			if(mSpecialCard!=null)
			{
				mSpecialCard.OnDestroy();
				mSpecialCard = null;
			}


			
			mCloseBtn = null;
			mBaseHeroObj = null;
			mSpecialCardObj = null;
			mRoundTxt = null;
			mProgressTxt = null;
			mTips = null;
			mRecoverCountTxt = null;
			mBattleArenaArmyInfo = null;

			base.Destroy();
		}
		
		
		/// <summary>
		/// The toggle argument is not used; the saved value is read from mSkipMovie itself.
		/// </summary>
		private void SkipMoiveChange(CToggle toggle)
		{
			if(mSkipMovie!=null)
			{
				if(mSkipMovie.isOn)
				{
					UnityEngine.PlayerPrefs.SetInt("SkipMovieOn",1);
				}
				else
				{
					UnityEngine.PlayerPrefs.SetInt("SkipMovieOn",0);
				}
			}
		}
		
		private void OnStageDesBtnClick()
		{
			BubbleEvent evt = new BubbleEvent(OnStageDesBtnClickEvent,null);
			DispatchEvent(evt);
		}
		
		private void OnReportBtnClick()
		{
			BubbleEvent evt = new BubbleEvent(OnReportBtnClickEvent,null);
			DispatchEvent(evt);
		}
		
		
		private void OnStartBtnClick()
		{
			BubbleEvent evt = new BubbleEvent(BattleArenaStartBtnClick,null);
			DispatchEvent(evt);
		}
		
		/// <summary>
		/// Soldier-type enemies can only be chosen while RecoverCount is below RecoverTotalCount:
		/// with 2 of 3 used the pick goes through, with 3 of 3 the BattleArenaPanel020 text is
		/// shown instead. Picking a new index refills the cells and passes the same event on so the
		/// parent learns of the choice; clicking the already selected cell skips both but still
		/// refreshes the detail card.
		/// </summary>
		private void OnChooseEnemyArmy(BubbleEventBase bEvent)
		{
			BubbleEvent evt = bEvent as BubbleEvent;
			if(evt!=null && evt.data!=null)
			{
				EnemyBaseInfo item = evt.data.GetObject(0) as EnemyBaseInfo;
				if(item != null )
				{
					// The start button label changes before the recover check, so it changes even
					// when the soldier pick is refused.
					if(item.Type == EnemyType.SOLDIER)
					{
						if(mStartBtnTxt != null)
						{
							mStartBtnTxt.text = API.Text.GetUIString("BattleArenaPanel008");
						}
						
						EnemySoldierInfo soldierItem = item as EnemySoldierInfo;
						if(soldierItem!=null && mBattleArenaArmyInfo!=null)
						{
							if(mBattleArenaArmyInfo.RecoverCount < mBattleArenaArmyInfo.RecoverTotalCount)
							{
								if(mEnemyScroll!=null && mEnemyScroll.SelectedIndex != soldierItem.Index)
								{
									mEnemyScroll.SelectedIndex = soldierItem.Index;
									mEnemyScroll.RefillCells();
									
									DispatchEvent(bEvent);
								}
								
								// The special card and the base hero share one spot; the swap
								// happens only when both objects were found.
								if(mSpecialCardObj != null & mBaseHeroObj!=null)
								{
									mSpecialCardObj.SetActive(true);
									mBaseHeroObj.SetActive(false);
								}
								
								if(mSpecialCard!=null)
								{
									// SpecialCard.Open receives the enemy info followed by true in
									// the VarStore.
									VarStore store = VarStore.CreateVarStore();
									store.AddObject(item);
									store.AddBool(true);
									mSpecialCard.Open(store);
								}
							}
							else
							{
								string strContent = API.Text.GetUIString("BattleArenaPanel020");
								API.CommonUI.ShowSystemText(strContent,Civilization.Lanuch.SystemText.SystemType.Text,false);
							}
						}
					}
					else
					{
						if(mStartBtnTxt != null)
						{
							mStartBtnTxt.text = API.Text.GetUIString("UI_BattleArena_34");
						}
						if(mSpecialCardObj != null & mBaseHeroObj!=null)
						{
							mSpecialCardObj.SetActive(false);
							mBaseHeroObj.SetActive(true);
						}
						
						EnemyArmyInfo armyItem = item as EnemyArmyInfo;
						if(armyItem!=null)
						{
							if(mEnemyScroll!=null && mEnemyScroll.SelectedIndex != armyItem.Index)
							{
								mEnemyScroll.SelectedIndex = armyItem.Index;
								mEnemyScroll.RefillCells();
								
								DispatchEvent(bEvent);
							}
							
							if(mEnermyArmyItem != null)
							{
								VarStore  store = VarStore.CreateVarStore();
								string name = string.Empty;
								// NPC enemy names are localisation keys, other names are shown as
								// given.
								if(armyItem.Type == EnemyType.NPC)
								{
									name = API.Text.GetUIString(armyItem.Name);
								}
								else
								{
									name = armyItem.Name;
								}
								store.AddString(name);
								mEnermyArmyItem.OnShow(armyItem.EnemyGeneral,store);
							}
							

						}
					}
				}
			}
			else
			{
				// Null event or event without data: resets the enemy side to an empty general and
				// SelectedIndex -1, then forwards the same argument. All of this needs both the
				// hero and card objects; if either is missing, nothing is cleared.
				if(mSpecialCardObj != null & mBaseHeroObj!=null)
				{
					mSpecialCardObj.SetActive(false);
					mBaseHeroObj.SetActive(true);
				
					if(mEnermyArmyItem != null)
					{
						General general = new General();
						general.strID = string.Empty;
						mEnermyArmyItem.OnShow(general,null);
					}
					
					if(mEnemyScroll!=null)
					{
						mEnemyScroll.SelectedIndex = -1;
						mEnemyScroll.RefillCells();
						DispatchEvent(bEvent);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Only armies whose CanUse equals CAN_USE can be picked; others show the
		/// BattleArenaPanel010 text and leave the selection unchanged. The name shown with the
		/// chosen army is always the role's own name. A null event resets the side to an empty
		/// general and SelectedIndex -1.
		/// </summary>
		private void OnChooseSelfArmy(BubbleEventBase bEvent)
		{
			BubbleEvent evt = bEvent as BubbleEvent;
			if(evt!=null && evt.data!=null)
			{
				SelfArmyInfo item = evt.data.GetObject(0) as SelfArmyInfo;
				if(item!=null)
				{
					if(item.CanUse == (int)CanUseState.CAN_USE)
					{
						if(mSelfScroll!=null && mSelfScroll.SelectedIndex != item.Index)
						{
							mSelfScroll.SelectedIndex = item.Index;
							mSelfScroll.RefillCells();
						
							DispatchEvent(bEvent);
						}
						
						if(mSelfArmyItem != null)
						{
							VarStore  store = VarStore.CreateVarStore();
							string name = API.Role.Name;
							store.AddString(name);
							mSelfArmyItem.OnShow(item.SelfGeneral,store);
						}
					}
					else
					{
						string strContent = API.Text.GetUIString("BattleArenaPanel010");
						API.CommonUI.ShowSystemText(strContent,Civilization.Lanuch.SystemText.SystemType.Text,false);
					}
				}
			}
			else
			{
				if(mSelfArmyItem != null)
				{
					General general = new General();
					general.strID = string.Empty;
					mSelfArmyItem.OnShow(general,null);
				}
				
				if(mSelfScroll!=null)
				{
					mSelfScroll.SelectedIndex = -1;
					mSelfScroll.RefillCells();
					DispatchEvent(bEvent);
				}
			}
		}
		
		private void OnCloseBtnClick()
		{
			BubbleEvent evt = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE,null);
			DispatchEvent(evt);
		}
		
		/// <summary>
		/// Int 0 of the store chooses the layout. Nonzero means ints 1 to 5 hold a message value,
		/// grade, rank, score and minimum score, and a message box follows whose OK closes the
		/// panel's service. Zero means object 1 is the BattleArenaArmyInfo used to fill the lists.
		/// </summary>
		public void FreshUIData(VarStore varStore)
		{
			if(varStore!=null)
			{

				int index = varStore.GetInt(0);
				
				if(index!=0)
				{
					int index1 = varStore.GetInt(1);
					int grade =  varStore.GetInt(2);
                    int rank = varStore.GetInt(3);
					int score = varStore.GetInt(4);
                    int minScore = varStore.GetInt(5);

					// Sprite name and text key both come from the prefix plus grade minus one, so
					// grade 3 gives UI_BattleArena_Rank_2.
					string gradeImageName = API.StringHelper.StringBuilder("UI_BattleArena_Rank_",grade-1);
                    if (mImgStage != null)
						mImgStage.ChangeSprite(gradeImageName);

                    if (mStageNameTxt != null)
                        mStageNameTxt.text = API.Text.GetUIString(gradeImageName);

                    if (mRankTxt != null)
                        mRankTxt.text = API.Text.GetUIString("UI_BattleArena_30", rank);
					
					if(mNowScore!=null)
					{
						mNowScore.text =  API.Text.GetUIString("UI_BattleArena_32", score);
					}
					
					if(mMinScore!=null)
					{
						mMinScore.text =  API.Text.GetUIString("UI_BattleArena_33", minScore);
					}					
					API.CommonUI.ShowMsgBox(API.Text.GetSysString("sys_anera_success_no_data",index1),MessageBoxType.OK,(VarStore temp)=>
					{
						API.UIService.Close<BattleArenaStartPanelService>();
					});
				}
				else
				{
					mBattleArenaArmyInfo = varStore.GetObject(1) as BattleArenaArmyInfo;
					if(mBattleArenaArmyInfo!=null)
					{
						if(mSelectObj!=null)
						{
							if(mBattleArenaArmyInfo.EnemyArmyList.Count == 0)
							{
								mSelectObj.SetActive(false);
							}
							else
							{
								mSelectObj.SetActive(true);
							}
						}
						
						if(mEnemyScroll!=null)
						{
							// Both lists are copied into new ArrayLists before being handed to the
							// scroll views.
							mEnemyScroll.SetObjectsToFill(new System.Collections.ArrayList(mBattleArenaArmyInfo.EnemyArmyList));
							mEnemyScroll.RefreshCells();
						}
						
						if(mSelfScroll!=null)
						{
							mSelfScroll.SetObjectsToFill(new System.Collections.ArrayList(mBattleArenaArmyInfo.SelfArmyList));
							mSelfScroll.RefreshCells();
						}
						
						string gradeImageName = API.StringHelper.StringBuilder("UI_BattleArena_Rank_",(mBattleArenaArmyInfo.CurGrade-1));
		                
						if(mImgStage != null)
							mImgStage.ChangeSprite(gradeImageName);
		
		                if (mStageNameTxt != null)
		                    mStageNameTxt.text = API.Text.GetUIString(gradeImageName);
		
		                if (mRankTxt != null)
		                    mRankTxt.text = API.Text.GetUIString("UI_BattleArena_30", mBattleArenaArmyInfo.Rank);
						
						if(mNowScore!=null)
						{
							mNowScore.text =  API.Text.GetUIString("UI_BattleArena_32",mBattleArenaArmyInfo.CurScore);
						}
						
						if(mMinScore!=null)
						{
							mMinScore.text =  API.Text.GetUIString("UI_BattleArena_33",mBattleArenaArmyInfo.MinScore);
						}
						
						if(mRoundTxt!=null)
						{
							mRoundTxt.text =  API.Text.GetUIString("UI_BattleArena_26",mBattleArenaArmyInfo.ChallengCount);
						}
						
						if(mProgressTxt!=null)
						{
							// Losses are derived as challenges minus wins minus draws: 10
							// challenges, 6 wins and 1 draw show 6, 3 and 1.
							mProgressTxt.text =  API.Text.GetUIString("UI_BattleArena_27", mBattleArenaArmyInfo.VictoryCount,mBattleArenaArmyInfo.ChallengCount - mBattleArenaArmyInfo.VictoryCount - mBattleArenaArmyInfo.DrawToday,mBattleArenaArmyInfo.DrawToday);
						}
						
						if(mRecoverCountTxt!=null)
						{
							mRecoverCountTxt.text =  API.Text.GetUIString("BattleArenaPanel014",mBattleArenaArmyInfo.RecoverCount,mBattleArenaArmyInfo.RecoverTotalCount);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Clears both selections through the same null path that OnShow uses.
		/// </summary>
		public void ResetChoosedUI()
		{	
		   		

			OnChooseEnemyArmy(null);
			OnChooseSelfArmy(null);
		}
		
		public void EnableStartBtn(bool enable)
		{
			if(mStartBtn != null)
			{
				mStartBtn.interactable = enable;
			}
		}
		
		/// <summary>
		/// Both zero shows UI_BattleArena_45, and self at least enemy shows UI_BattleArena_46 with
		/// enemy. Otherwise the weight is 0.2 plus (enemy - self) / self, capped at 0.6, and temp
		/// is enemy times weight, truncated. Self 10 and enemy 12 give 0.4, so temp is 4; self 5
		/// and enemy 20 give 3.2, capped to 0.6, so temp is 12. Self 0 with enemy above 0 leaves
		/// the text unchanged.
		/// </summary>
		public void EnableTips(int self, int enemy)
		{
			if(mTips!=null)
			{
				if(self == 0 && enemy == 0)
				{
					mTips.text = API.Text.GetUIString("UI_BattleArena_45");
				}
				else if(self >=enemy)
				{
					mTips.text = API.Text.GetUIString("UI_BattleArena_46", enemy);
				}
				else
				{
					if(self != 0)
					{
						float weightValue = 0.2f + ((float)(enemy - self) / (float)(self));
						if (weightValue > 0.6)
						{
							weightValue = 0.6f;
						}
						int temp = (int)(enemy * weightValue);
						
						mTips.text = API.Text.GetUIString("UI_BattleArena_47", enemy,temp);
					}
				}
			}
		}
	}
}
