/*
 * Shows the details of one battle report: a result banner, left and right army frames, a list of
 * text lines, and a statistics block that a switch button swaps with the text. OnStart looks up
 * the child widgets and wires the buttons, and OnShow keeps the report unit from the store and
 * raises the show event later through API.NextFrame. The report itself arrives through
 * FreshUIData. It sets the share button, army frames, banner, text lines and amount bars in that
 * order, then turns on the detail view. Button handlers do no work of their own and pass each
 * click on as a bubble event with one of the ids declared below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
	public class ArenaBattleReportOverViewPanel : IPanel
	{
		/// <summary>
		/// The panel's events as its service listens for them.
		/// </summary>
		public enum PanelEventId
		{
		    /// <summary>
		    /// Close has the value of OnClickCloseBtnEvent, so a listener switching on this enum
		    /// matches the event the close button dispatches.
		    /// </summary>
		    Close = OnClickCloseBtnEvent,
		}

		/// <summary>
		/// Event ids sent through DispatchEvent; CLICK_MOVIE_BTN carries the replay VarStore built
		/// in OnClickReview, and the other three carry no data.
		/// </summary>
		public const int CLICK_MOVIE_BTN = 10001;
		public const int OnArenaBattleReportOverViewPanelShow = 10002;
		public const int OnClickCloseBtnEvent = 10003;
		public const int OnClickShareBtnEvent = 10004;

		private LoopVerticalScrollRect mScroll;
		private CText mText;
		private CRawImage mResult;
		private GameObject mTextParent;
		private GameObject mStatics;
		private Button mBtnReview;
		private Button mBtnSwitch;
		private CText mTextSwitch;
		private GameObject mLeftArmyObj;
		private GameObject mRightArmyObj;
		private Button mBattleShareBtn;

		/// <summary>
		/// Unit taken from the store in OnShow; OnClickReview reads only its mBrrSourceType, and it
		/// stays null when OnShow gets no matching object.
		/// </summary>
		private BattleReportUnit mBattleReportUnit;
		/// <summary>
		/// Report now on screen, set by FreshUIData; the Show methods read it without a null check,
		/// so they are called only after FreshUIData has found it.
		/// </summary>
		private ArenaBattleReportItemDetailData mArenaBattleReportItemDetailData = null;
		private Vector2 mScrollPos;
		private ArmyFrameUI mLeftArmyUI = null;
		private ArmyFrameUI mRightArmyUI = null;
		private HeroSerializer mHser;
		/// <summary>
		/// Backing value for DetailOnShow; true means the text lines are visible and the statistics
		/// block hidden.
		/// </summary>
		private bool mDetailOnShow = false;
		private Button mCloseBtn;
        private CRawImage cRawImage;

        public ArenaBattleReportOverViewPanel () : base ( "ArenaBattleReportOverViewPanel", true )
		{
		}
		
		public override void OnStart ()
		{
			base.OnStart ();
			mText = GetChild<CText> ( "ReportOverView/ScrollRect/Content/Text" );
			mTextParent = GetChild ( "ReportOverView/ScrollRect/Content/TextParent" );
			mStatics = GetChild ( "ReportOverView/ScrollRect/Content/Statics" );
			mResult = GetChild<CRawImage> ( "ReportOverView/ScrollRect/Content/Result" );
			mBtnReview = GetChild<Button> ( "ReportOverView/BtnGroup/BtnReview" );
			mBtnReview.onClick.AddListener ( new UnityEngine.Events.UnityAction ( OnClickReview ) );
			mBtnSwitch = GetChild<Button> ( "ReportOverView/BtnGroup/BtnSwitch" );
			mBtnSwitch.onClick.AddListener ( new UnityEngine.Events.UnityAction ( OnClickSwitch ) );
			mTextSwitch = GetChild<CText> ( "ReportOverView/BtnGroup/BtnSwitch/Text" );

			mLeftArmyObj = GetChild ( "ReportOverView/ScrollRect/Content/LeftArmy" );
			// An ArmyFrameUI wrapper is built only when its node is found; a missing node leaves
			// the wrapper null.
			if ( mLeftArmyObj != null )
			{
				mLeftArmyUI = new ArmyFrameUI ( mLeftArmyObj );
			}
			mRightArmyObj = GetChild ( "ReportOverView/ScrollRect/Content/RightArmy" );
			if ( mRightArmyObj != null )
			{
				mRightArmyUI = new ArmyFrameUI ( mRightArmyObj );
			}

			mScroll = GetChild<LoopVerticalScrollRect> ( "ReportOverView/ScrollRect" );
			if ( mScroll != null )
			{
				// The content's starting anchored position is kept in mScrollPos.
				mScrollPos = mScroll.content.anchoredPosition;
			}
			mCloseBtn = GetChild<Button> ( "UIFrame/btnClose" );
			if ( mCloseBtn != null )
			{
				mCloseBtn.onClick.AddListener ( new UnityEngine.Events.UnityAction ( OnClickCloseBtn ) );
			}
			mHser = API.Serial.GetSerializer<HeroSerializer> ();
			// Without the hero serializer OnStart stops here, so the background image and the
			// share button are not set up; ShowReportTextInfo uses this serializer to look up hero
			// names.
			if ( mHser == null )
			{
				LogHelper.LogWarning ( "OnStart()  HeroSerializer()  cannot GetSerializer" );
				return;
			}

            cRawImage = GetChild<CRawImage>("UIFrame/Bg");
            if (cRawImage != null)
            {
                API.UITools.SetRawImage(cRawImage, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            // The share button starts hidden; FreshUIData decides whether to show it from the
            // report's source type.
            mBattleShareBtn = GetChild<Button>( "ReportOverView/BtnGroup/BattleShare" );
			if ( mBattleShareBtn != null )
			{
				mBattleShareBtn.gameObject.SetActive( false );
				mBattleShareBtn.onClick.AddListener( new UnityEngine.Events.UnityAction( OnClickShareBtn ) );
			}
		}
		
		public override void OnShow ( VarStore varStore=null )
		{
			base.OnShow ( varStore );
			if ( varStore != null )
			{
				// Slot 0 should hold a BattleReportUnit; any other object gives null through the
				// as cast, and a null store keeps the earlier value.
				mBattleReportUnit = varStore.GetObject ( 0 ) as BattleReportUnit;
			}
			// The show event is scheduled through API.NextFrame instead of raised here, so
			// listeners hear it after OnShow has returned.
			API.NextFrame.Add(1 , OnShowNextFrame , null );
		}
		
		private void OnShowNextFrame ( VarStore varStore )
		{
			BubbleEvent e = new BubbleEvent ( OnArenaBattleReportOverViewPanelShow );
			DispatchEvent ( e );
		}
		
		public override void OnHide ()
		{
			base.OnHide ();
		}
		
		public override void OnDestroy ()
		{
			mScroll = null;
			mText = null;
			mResult = null;
			// Text lines cloned by CreateText live under mTextParent and are destroyed here only
			// while the application is playing.
			if ( mTextParent != null )
			{
				int i = 0;
				for ( i = 0; i < mTextParent.transform.childCount; i ++ )
				{
					Transform tran = mTextParent.transform.GetChild ( i );
					if ( null != tran && Application.isPlaying )
					{
						Civilization.Core.Helpers.Helper.Asset.Destroy ( tran.gameObject );
					}
				}
				mTextParent = null;
			}
			mStatics = null;
			mBtnReview = null;
			mBtnSwitch = null;
			mTextSwitch = null;
			mLeftArmyObj = null;
			mRightArmyObj = null;
			// The army frame wrappers are disposed before their references are dropped.
			if ( mLeftArmyUI != null )
			{
				mLeftArmyUI.Dispose ();
				mLeftArmyUI = null;
			}
			if ( mRightArmyUI != null )
			{
				mRightArmyUI.Dispose ();
				mRightArmyUI = null;
			}
			if ( mCloseBtn != null )
			{
				// A new UnityAction over the same method compares equal to the one added in
				// OnStart, so RemoveListener finds it.
				mCloseBtn.onClick.RemoveListener ( new UnityEngine.Events.UnityAction ( OnClickCloseBtn ) );
				mCloseBtn = null;
			}

			if( mBattleShareBtn != null )
			{
				mBattleShareBtn.onClick.RemoveListener( new UnityEngine.Events.UnityAction( OnClickShareBtn ) );
				mBattleShareBtn = null;
			}
			// base.OnDestroy runs last, after every child reference has been released.
			base.OnDestroy ();
		}

		private void ShowHeroPartInfo ()
		{
			if ( mLeftArmyUI != null )
			{
				// Each frame gets its army from the report info, its team's result list, and
				// mBrrColSubType cast to ShowAttack.
				mLeftArmyUI.Refresh ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy, mArenaBattleReportItemDetailData.LeftTeamResultList, (ShowAttack)mArenaBattleReportItemDetailData.BattleReportItem.mBrrColSubType );				
			}
			if ( mRightArmyUI != null )
			{
				mRightArmyUI.Refresh ( mArenaBattleReportItemDetailData.BattleReportInfo.RightArmy, mArenaBattleReportItemDetailData.RightTeamResultList, (ShowAttack)mArenaBattleReportItemDetailData.BattleReportItem.mBrrColSubType );
			}
		}

		private void ShowReportResult ()
		{
			// The banner texture comes from the report item's mBrrColResult, not from the
			// BattleReportInfo.result that ShowReportTextInfo uses. An unlisted value keeps the
			// previous texture, and SetNativeSize then sizes the image to whatever texture it
			// holds.
			if ( mResult != null )
			{
				switch ( (FightResultType)mArenaBattleReportItemDetailData.BattleReportItem.mBrrColResult )
				{
				case FightResultType.Draw:
                    API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "idraw", "default", true);
					break;
				
				case FightResultType.Win:
                    API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "ivictory", "default", true);
					break;
				
				case FightResultType.Failure:
                    API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "idefeat", "default", true);
					break;
				
				case FightResultType.ALL_DIE:
                    API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "alldie", "default", true);
					break;

				case FightResultType.NoFight:
                    API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "inowar", "default", true);
					break;

				default:
					break;
				}
				
				mResult.SetNativeSize();
			}
		}

		private void ShowAmountBar ()
		{
			// For any result other than NoFight, both frames get amount info. With NoFight only
			// one side is filled: left when mBrrColSubType is Attack, right when it is Defend, and
			// neither for any other subtype.
			if ( mArenaBattleReportItemDetailData.BattleReportItem.mBrrColResult != (int)FightResultType.NoFight )
			{
				if ( mLeftArmyUI != null )
				{
					mLeftArmyUI.ShowAmountInfo ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy, mArenaBattleReportItemDetailData.LeftTeamResultList );
				}
				if ( mRightArmyUI != null )
				{
					mRightArmyUI.ShowAmountInfo ( mArenaBattleReportItemDetailData.BattleReportInfo.RightArmy, mArenaBattleReportItemDetailData.RightTeamResultList );
				}
			}
			else
			{
				if ( mArenaBattleReportItemDetailData.BattleReportItem.mBrrColSubType == (int)ShowAttack.Attack )
				{
					mLeftArmyUI.ShowAmountInfo ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy, mArenaBattleReportItemDetailData.LeftTeamResultList );
				}		
				else if ( mArenaBattleReportItemDetailData.BattleReportItem.mBrrColSubType == (int)ShowAttack.Defend )
				{
					mRightArmyUI.ShowAmountInfo ( mArenaBattleReportItemDetailData.BattleReportInfo.RightArmy, mArenaBattleReportItemDetailData.RightTeamResultList );
					
				}
			}


		}

		/// <summary>
		/// Builds the ordered text lines and lays them out. First comes a result line. When the
		/// left team list has entries, it adds one casualty line, one line per dead hero and one
		/// per hero that gained experience. Next come exploit, player and alliance experience lines
		/// when positive. Last is a line chosen by battle type.
		/// </summary>
		private void ShowReportTextInfo ()
		{
			int loseSolidierNum = 0;
			int wounderSolidierNum = 0;
			List<string> list = new List<string> ();
			switch ( (FightResultType)mArenaBattleReportItemDetailData.BattleReportInfo.result )
			{
			case FightResultType.Draw:
				list.Add (API.Text.GetUIString ( "UIBattleReport_Draw" ));
				break;
			
			case FightResultType.Win:
				list.Add (API.Text.GetUIString ( "BattleReportWin" ));
				break;
			
			case FightResultType.Failure:
				list.Add (API.Text.GetUIString ( "BattleReportLose" ));
				break;
			
			case FightResultType.ALL_DIE:
				list.Add (API.Text.GetUIString ( "UIBattleReport_alldie" ));
				break;

			case FightResultType.NoFight:
				list.Add (API.Text.GetUIString ( "UIBattleReport_NoFight" ));
				break;

			default:
				break;
			}
			if ( mArenaBattleReportItemDetailData.LeftTeamResultList != null && mArenaBattleReportItemDetailData.LeftTeamResultList.Count > 0 )
			{
				// Lost and wounded counts are summed over every left-team entry; entries of 3
				// lost/5 wounded and 2 lost/0 wounded give one line with 5 and 5.
				for ( int i = 0 ; i < mArenaBattleReportItemDetailData.LeftTeamResultList.Count ; i ++ )
				{
					loseSolidierNum += mArenaBattleReportItemDetailData.LeftTeamResultList[ i ].loseSoliderCountSum;
					wounderSolidierNum += mArenaBattleReportItemDetailData.LeftTeamResultList[ i ].wounderSoliderCountSum;
				}
				string str = API.Text.GetUIString ( "BattleReportWoundArena" , loseSolidierNum, wounderSolidierNum );
				list.Add ( str );
				for ( int i = 0 ; i < mArenaBattleReportItemDetailData.LeftTeamResultList.Count ; i ++ )
				{
					if (mArenaBattleReportItemDetailData.LeftTeamResultList[ i ].isDead)
					{
						// GetOneHeroInfo is called with true and the entry's armyPos; an entry
						// whose frame or hero info is missing adds no line.
						HeroFrame heroframe = mArenaBattleReportItemDetailData.BattleReportInfo.GetOneHeroInfo (true, mArenaBattleReportItemDetailData.LeftTeamResultList[ i ].armyPos);
						if (heroframe != null)
						{
							HeroInfo heroInfo = mHser.GetHeroInfoByHeroId(heroframe.HeroId);
							if (heroInfo != null)
							{
								list.Add( API.Text.GetUIString ( "BattleReportDieArena" , API.Text.GetNameString(heroInfo.Name) ) );
							}
						}
					}
				}
				for ( int i = 0 ; i < mArenaBattleReportItemDetailData.LeftTeamResultList.Count ; i ++ )
				{
					HeroFrame heroframe = mArenaBattleReportItemDetailData.BattleReportInfo.GetOneHeroInfo (true, mArenaBattleReportItemDetailData.LeftTeamResultList[ i ].armyPos);
					if ( heroframe != null )
					{
						if ( heroframe.Exp > 0 )
						{
							HeroInfo heroInfo = mHser.GetHeroInfoByHeroId(heroframe.HeroId);
							if (heroInfo != null)
							{
								// This name comes from the "HeroSuit_" key built with
								// CharacterSuitID, while the death line above uses heroInfo.Name.
								string heroName = API.Text.GetNameString( API.StringHelper.StringBuilder("HeroSuit_" , heroInfo.CharacterSuitID) );
								string expText = string.Empty;
								// When Level and NewLevel differ, the level-up string is used, and
								// it also shows the new level.
								if ( heroframe.Level == heroframe.NewLevel )
								{
									expText = API.Text.GetUIString ( "BattleReportExp" , heroName, heroframe.Exp );
								}
								else
								{
									expText = API.Text.GetUIString ( "BattleReportExpLvUp" , heroName, heroframe.Exp, heroframe.NewLevel );
								}
								list.Add( expText );
							}
						}
					}
				}
			}
			if ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.exploit > 0 )
			{
				string str = API.Text.GetUIString ( "BattleReportExploit" , mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.exploit );
				list.Add ( str );
			}
			if ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.playerEXP > 0 )
			{
				string str = API.Text.GetUIString ( "BattleReportPlayerEXP" , mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.playerEXP );
				list.Add ( str );
			}
			if ( mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.alliaEXP > 0 )
			{
				string str = API.Text.GetUIString ( "BattleReportAllianceEXP" , mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.alliaEXP );
				list.Add ( str );
				// Contribution is the alliance experience divided by 10 in integer arithmetic, so
				// 25 shows 2 and anything from 1 to 9 shows 0.
				string contributionText = API.Text.GetUIString ( "BattleReportContribution" , mArenaBattleReportItemDetailData.BattleReportInfo.LeftArmy.alliaEXP/10 );
				list.Add ( contributionText );
			}
			if (mArenaBattleReportItemDetailData.BattleReportItem != null)
			{
				// mAdditional_info is split on commas, and the branches below read entries with
				// int.Parse, which throws on text that is not a whole number.
				string[] additionalInfoList = mArenaBattleReportItemDetailData.BattleReportItem.mAdditional_info.Split(',');
				
				switch (mArenaBattleReportItemDetailData.BattleReportItem.mBattleType)
				{
				case BattleType.BT_YANWU:
				{
					string challengeTypeName = string.Empty;
					// Index 1 holds the challenge type; with fewer than two entries or an unlisted
					// type the prefix stays empty, and only the win or failure text is added.
					if ( additionalInfoList.Length > 1 )
					{
						switch ( (Civilization.GameLogic.Service.ChallengeType) int.Parse(additionalInfoList[ 1 ]) )
						{
						case Civilization.GameLogic.Service.ChallengeType.CHALLENGE_GENERAL:
							challengeTypeName = API.Text.GetUIString ( "UIBattleReport_MingJiang" );
							break;
						case Civilization.GameLogic.Service.ChallengeType.CHALLENGE_FORMATION:
							challengeTypeName = API.Text.GetUIString ( "UIBattleReport_ZhenXing" );
							break;
						case Civilization.GameLogic.Service.ChallengeType.CHALLENGE_ELITE:
							challengeTypeName = API.Text.GetUIString ( "UIBattleReport_JingYing" );
							break;
						case Civilization.GameLogic.Service.ChallengeType.CHALLENGE_FORMATION_NEW:
							challengeTypeName = API.Text.GetUIString ( "UIBattleReport_ZhenXing" );
							break;
						case Civilization.GameLogic.Service.ChallengeType.CHALLENGE_FORMATION_RANK:
							challengeTypeName = API.Text.GetUIString ( "Challenge5_Name" );
							break;
						default:
							break;
						}
					}
					// Only a result of 1 picks the win string; any other value picks the failure
					// string.
					if ( mArenaBattleReportItemDetailData.BattleReportInfo.result == 1 )
					{
						list.Add( API.StringHelper.StringBuilder(challengeTypeName , API.Text.GetUIString ( "UIBattleReport_Yanwu_Win") ) );
					}
					else
					{
						list.Add( API.StringHelper.StringBuilder(challengeTypeName , API.Text.GetUIString ( "UIBattleReport_Yanwu_Failure") ) );
					}
				}
					break;
				case BattleType.BT_UNLOCK:
				{
					AreaInfoRecSerializer areaIns = API.Serial.GetSerializer<AreaInfoRecSerializer>();
					string regionName = string.Empty;
					// This branch needs at least two entries and reads index 0 as the region id; a
					// missing serializer or region leaves the name empty in the line.
					if ( areaIns != null && additionalInfoList.Length > 1 )
					{
						AreaInfoRecInfo info = areaIns.GetInnercityRegionInfo(int.Parse(additionalInfoList[ 0 ]));
						if ( info != null )
						{
							regionName = API.Text.GetUIString ( info.ModelPath );
						}
					}
					if ( mArenaBattleReportItemDetailData.BattleReportInfo.result == 1 )
					{
						list.Add( API.Text.GetUIString ( "UIBattleReport_Occupy_Win" , regionName ) );
					}
					else
					{
						list.Add( API.Text.GetUIString ( "UIBattleReport_Occupy_Failure" , regionName ) );
					}
				}
					break;
				case BattleType.BT_ARENA:
				{
					list.Add( API.Text.GetUIString ( "BattleReportArenaScore" , mArenaBattleReportItemDetailData.BattleReportItem.mBattleArenaScore ) );
				}
					break;
				default:
				{
					// Other battle types describe the map tile at the report's coordinates. They
					// add a durability line only when mConstructDestoryValue is positive, and the
					// attack result text unless mOccupyState is BATTLE_REPORT_IGNORE_OCCUPY.
					int posx = mArenaBattleReportItemDetailData.BattleReportItem.mBrrColPosX;
					int posy = mArenaBattleReportItemDetailData.BattleReportItem.mBrrColPosY;
					Tile t = Tile.Get ( posx , posy );
					int constructDestoryValue = mArenaBattleReportItemDetailData.BattleReportItem.mConstructDestoryValue;
					if (constructDestoryValue > 0)
					{
						string str = API.Text.GetUIString( "UIBattleReport_Area" , mArenaBattleReportItemDetailData.BattleReportItem.GetLandType () , mArenaBattleReportItemDetailData.BattleReportItem.mConstructLevel );
						list.Add ( API.StringHelper.StringBuilder( str , API.Text.GetUIString( "UIBattleReport_naiJiu" , constructDestoryValue , posx , posy ) ) );
					}
					if ( mArenaBattleReportItemDetailData.BattleReportItem.mOccupyState != AttackResult.BATTLE_REPORT_IGNORE_OCCUPY )
					{
						list.Add ( mArenaBattleReportItemDetailData.BattleReportItem.GetAttackResultStr () );
					}
				}
					break;
				}
			}
			// Lines are spaced by the template text's height; with a 30-unit rect they sit at y 0,
			// -30, -60 and so on.
			int itemHeight = ( int )mText.rectTransform.rect.height;
			// Old lines are removed back to front and deactivated first, so they stop showing at
			// once, whenever the destroy takes effect.
			for ( int c = mTextParent.transform.childCount - 1 ; c >= 0 ; c -- )
			{
				Transform old = mTextParent.transform.GetChild ( c );
				old.gameObject.SetActive ( false );
				Civilization.Core.Helpers.Helper.Asset.Destroy ( old.gameObject );
			}
			for ( int r = 0 ; r < list.Count ; r ++ )
			{
				CText item = CreateText ( 0 , -itemHeight*r , 20 , list[ r ] );
			}
			// Content height is 400 plus 30 per line, so 5 lines give 550; the width is kept.
			mScroll.content.sizeDelta = new Vector2 (mScroll.content.sizeDelta.x, 400 + 30 * list.Count);
		}

		/// <summary>
		/// Clones mText and puts the clone under mTextParent at the given local position. It sets
		/// font size, text, name and active state, and returns null if the clone or its CText is
		/// missing.
		/// </summary>
		private CText CreateText ( int posX , int posY , int labelSize , string content , string labelName = "TextObj" )
		{
			GameObject o = Civilization.Core.Helpers.Helper.Asset.Instantiate( mText.gameObject ) as GameObject;
			if ( o == null )
			{
				return null;
			}
			
			CText cValue = o.GetComponent< CText >();
			if ( cValue == null )
			{
				return null;
			}
			
			cValue.transform.SetParent ( mTextParent.transform );
			// Scale is reset after reparenting so the clone keeps its size whatever the parent's
			// scale.
			cValue.transform.localScale = Vector3.one;
			Vector2 vPos = cValue.transform.localPosition;
			vPos.x = posX;
			vPos.y = posY;
			cValue.transform.localPosition = vPos;
			cValue.fontSize = labelSize;
			cValue.text = content;
			cValue.name = labelName;
			cValue.gameObject.SetActive( true );
			
			return cValue;
		}
		
		private void OnClickReview ()
		{
			
			// Packs the replay arguments in a fixed order that the CLICK_MOVIE_BTN listener reads
			// back. The order is 3, action info, result, both army infos, result info and the
			// report item. Then comes 1 when the OnShow unit has source type 2 and 6 otherwise,
			// and an empty string last. Nothing is sent before FreshUIData has set the report.
			if ( mArenaBattleReportItemDetailData != null )
			{
				VarStore v = VarStore.CreateVarStore ();
				v.AddInt ( 3 );
				v.AddString ( mArenaBattleReportItemDetailData.StrActionInfo );
				v.AddInt ( mArenaBattleReportItemDetailData.BattleReportItem.mBrrColResult );
				v.AddString ( mArenaBattleReportItemDetailData.LeftArmyInfo );
				v.AddString ( mArenaBattleReportItemDetailData.RightArmyInfo );
				v.AddString ( mArenaBattleReportItemDetailData.ResultInfo );
				v.AddObject ( mArenaBattleReportItemDetailData.BattleReportItem );
				if ( mBattleReportUnit != null && mBattleReportUnit.mBrrSourceType == 2 )
					v.AddInt ( 1 );
				else
					v.AddInt ( 6 );

				v.AddString( string.Empty );
				BubbleEvent e = new BubbleEvent ( CLICK_MOVIE_BTN , v );
				DispatchEvent ( e );
			}
			
		}

		private void OnClickSwitch ()
		{
			// Flips between text lines and statistics; the property setter makes the visual
			// change.
			DetailOnShow = !DetailOnShow;
		}

		private void OnClickCloseBtn ()
		{
			BubbleEvent e = new BubbleEvent ( OnClickCloseBtnEvent );
			DispatchEvent ( e );
		}

		private void OnClickShareBtn()
		{
			BubbleEvent a = new BubbleEvent ( OnClickShareBtnEvent );
			DispatchEvent ( a );
		}

		/// <summary>
		/// Reads the report from slot 0, sets the share button and fills every part. DetailOnShow
		/// becomes true whenever the store is not null, even if slot 0 held no report, so the text
		/// view is where each refresh starts.
		/// </summary>
		public void FreshUIData ( VarStore varStore )
		{
			if ( varStore != null )
			{
				mArenaBattleReportItemDetailData = varStore.GetObject ( 0 ) as ArenaBattleReportItemDetailData;
				if ( mArenaBattleReportItemDetailData != null )
				{
					BattleReportUnit unit = mArenaBattleReportItemDetailData.BattleReportItem;
					if( mBattleShareBtn != null )
					{
						// The share button is shown for every source type except 2.
						if( unit.mBrrSourceType == 2 )
						{
							mBattleShareBtn.gameObject.SetActive( false );
						}
						else
						{
							mBattleShareBtn.gameObject.SetActive( true );
						}
					}

					ShowHeroPartInfo ();
					ShowReportResult ();
					ShowReportTextInfo ();
					ShowAmountBar ();
				}
				DetailOnShow = true;
			}
		}

		/// <summary>
		/// The setter always stores the value but changes the view only once the switch label,
		/// statistics block and text parent are found, so it has no visible effect before OnStart.
		/// </summary>
		private bool DetailOnShow
		{
			get
			{
				return mDetailOnShow;
			}
			set
			{
				mDetailOnShow = value;
				if ( mTextSwitch == null || mStatics == null || mTextParent == null )
				{
					return;
				}
				IsShowDetail ( mDetailOnShow );
			}
		}
		
		private void IsShowDetail ( bool isShow )
		{
			// Text lines and the statistics block show one at a time, and the army frames' result
			// texts follow the statistics side.
			mStatics.SetActive ( !isShow );
			mTextParent.SetActive ( isShow );
			mLeftArmyUI.ActiveAllResultText ( !isShow );
			mRightArmyUI.ActiveAllResultText ( !isShow );
			ShowSwitchText(isShow);
		}
		
		private void ShowSwitchText ( bool isShow )
		{
			
			// The label reads the statistics string while details are shown and the detail string
			// otherwise.
			if ( isShow )
			{
				mTextSwitch.text = API.Text.GetUIString ( "UIBattleReport_Statistic" );
			}
			else
			{
				mTextSwitch.text = API.Text.GetUIString ( "UIBattleReport_Detail" );
			}
		}
	}
}
