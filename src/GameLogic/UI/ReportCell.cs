/*
 * Drives one row of a battle-report scroll list. Init caches child widgets, wires the background,
 * arrow and location buttons, and instantiates one hero-item prefab under each side's frame.
 * SetData takes a BattleReportUnit, keeps it in mBattleUnit and fills the fight type, location,
 * time, both hero frames, result image, occupation text and the father or sub-item layout. Clicks
 * bubble ClickItem or ClickArrow events carrying the unit. The location button moves the world map
 * to the report's position, loading the world scene first when outside the main scene. Destroy
 * removes the listeners and clears mBattleUnit, so the handlers return early afterwards.
 */
using System;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Var;
using Civilization.Core;
using Civilization.Core.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
	public class ReportCell : ScrollCellBase
	{
		private RectTransform mItemRect = null;
		private Button mLocationBtn = null;
		private Button mButton = null;
		private CText mType = null;
		private GameObject mFatherShowObj = null;
		private CText mLocation = null;
		private CText mTime = null;
		private CRawImage mResult = null;
		private GameObject mMeFather = null;
		private GameObject mMeFrameObj = null;
		private GameObject mOtherFather = null;
		private GameObject mOtherFrameObj = null;
		private BattleReportHeroItem mMeFrame = null;
		private BattleReportHeroItem mOtherFrame = null;
		private CText mOrderText = null;

		private SoldierSubTypeLvSerializer mSoldierSubTypeSerializer = null;
		/// <summary>
		/// Scale given to rows that are not father items: 90% width, 95% height.
		/// </summary>
		private Vector3 mSubScaleVec3 = new Vector3(0.9f, 0.95f, 1);
		private CButton mbtnSubArrow = null;
		private CText mlbSubItemNums = null;
        private GameObject mlbSubItem = null;
	    
		private CText mlbAttackCityResult = null;
		
		/// <summary>
		/// Report currently shown, set by SetData and cleared in Destroy; each click handler
		/// returns at once while it is null.
		/// </summary>
		public BattleReportUnit mBattleUnit {
			get;
			private set;
		}
		
		// override base methods
		public override void Init()
		{
			// The rect fetched with an empty path is the one SetItemSize rescales for father and
			// sub rows.
			mItemRect = GetChild<RectTransform>(string.Empty);

			mButton = GetChild<Button>("Bg");
			if (mButton != null)
				mButton.onClick.AddListener(OnClick);

			mType = GetChild<CText>("fathershow/type");
			mFatherShowObj = GetChild("fathershow");
			mLocation 	= GetChild<CText>("location");
			mTime = GetChild<CText>("time");
			
			mOrderText = GetChild<CText>("lbread");
			
			mResult = GetChild<CRawImage>("Result");
			
			// These InstanceFather nodes parent the two hero-item instances created at the end of
			// Init.
			mMeFather = GetChild("MeFrame/InstanceFather");
			mOtherFather = GetChild("OtherFrame/InstanceFather");

			mSoldierSubTypeSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            mbtnSubArrow = GetChild<CButton>("subItem/subItemNum/button");
		    if (mbtnSubArrow != null)
		    {
		        mbtnSubArrow.onClick.AddListener(ClickArrow);
		    }
            mlbSubItemNums = GetChild<CText>("subItem/subItemNum");
		    mlbSubItem = GetChild("subItem");
		    
		    mlbAttackCityResult = GetChild<CText>("zhanlingcity");
		    
		    mLocationBtn = GetChild<Button>("location");
		    mLocationBtn.onClick.AddListener(OnClickLocation);
		    
			// One ReportItem prefab is loaded from HeroItemPath and instantiated twice, once under
			// the own-side parent and once under the enemy parent; ShowIconInfo fills both on
			// every SetData.
			GameObject heroFrameObj = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "ReportItem"), null) as GameObject;
			mMeFrameObj = UnityEngine.GameObject.Instantiate(heroFrameObj, mMeFather.transform);
			mOtherFrameObj = UnityEngine.GameObject.Instantiate(heroFrameObj, mOtherFather.transform);
		}
		
		private void OnClickLocation()
		{
			if (mBattleUnit == null)
			{
				return;
			}

			// Outside the main scene, the report and alliance battle panels are closed if running,
			// the world scene is opened at the position, and the map jump waits for
			// OnEffectPlayCompleteReverse.
			if (API.Scene.CurSceneType != Manager.SceneManager.SceneType.MainScene)
			{
				if (API.UIService.StateRunning<BattleReportPanelService>())
				{
					API.UIService.Close<BattleReportPanelService>();
				}

				if (API.UIService.StateRunning<AllianceBattlePanelService>())
				{
					API.UIService.Close<AllianceBattlePanelService>();
				}
				
				API.CommonUI.GotoWorldScene(mBattleUnit.mBrrColPosX, mBattleUnit.mBrrColPosY, null);
				
				API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
			}
			else
			{
				// Inside the main scene, WorldMap_GotoPos is sent at once with X, Y and true in
				// that slot order, and then the panels are closed.
				VarStore v = VarStore.CreateVarStore();
				v.AddInt(mBattleUnit.mBrrColPosX);
				v.AddInt(mBattleUnit.mBrrColPosY);
				v.AddBool(true);
				API.Event.Send(EventDefine.WorldMap_GotoPos, v);
				
				if (API.UIService.StateRunning<BattleReportPanelService>())
				{
					API.UIService.Close<BattleReportPanelService>();
				}
				
				if (API.UIService.StateRunning<AllianceBattlePanelService>())
				{
					API.UIService.Close<AllianceBattlePanelService>();
				}
			}
		}
		
		private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
		{
			if (mBattleUnit == null)
			{
				return;
			}
			
			// The handler unregisters itself after moving the map, so one location click produces
			// one jump.
			WorldMapManager.Instance.OnWorldMapGotoPos(mBattleUnit.mBrrColPosX, mBattleUnit.mBrrColPosY, true);
            
			API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
		}
		
		public override void Destroy()
		{
			if (mButton != null)
				mButton.onClick.RemoveListener(OnClick);
			
			if (mbtnSubArrow != null)
			{
				mbtnSubArrow.onClick.RemoveListener(ClickArrow);
			    mbtnSubArrow = null;
            }

			if (mLocationBtn != null)
			{
				mLocationBtn.onClick.RemoveListener(OnClickLocation);
				mLocationBtn = null;
			}
			// Clearing the unit makes any click or effect callback still arriving return before
			// acting.
			mBattleUnit = null;
			
			base.Destroy();	
		}
		
		public override void SetData(object value)
		{
			base.SetData(value);
			
			// m_data is filled by base.SetData; a value that is not a BattleReportUnit leaves
			// every widget as it was.
			BattleReportUnit unit = m_data as BattleReportUnit;
			if (unit != null)
			{
				mBattleUnit = unit;
				
				ShowFightType(unit);
				
				ShowFightArea(unit, mLocation);
				
				ShowTime(unit);
				
				ShowIconInfo(unit);
				
				// mBrrColIsRead equal to 1 counts as read; any other value counts as unread.
				ShowReadState((unit.mBrrColIsRead == 1));
				
				ShowFightResult(unit.mBrrColResult);
				
				ShowCityResult(unit);
				
				// SetFatherOrSubItem clears mOrderText first, so the sub-item tip below must come
				// after it. For example, subItemIndex 2 ends with the tip built from "3".
				SetFatherOrSubItem(unit);
				
				// The object name joins the row index and report uid, e.g. index 4 and uid "u"
				// give "4__u".
				gameObject.name = API.StringHelper.StringBuilder(index, "__", unit.mstrBrrColUid);
				
				if (unit.subItemIndex >= 0 && mOrderText != null)
				{
					mOrderText.text = API.Text.GetUIString("BattleContinusReportTip", (unit.subItemIndex+1).ToString());
				}
			}
		}
		
		private void ClickExtendEvent(VarStore varStore)
		{
			ClickArrow();
		}
		
		private void OnClick()
		{
			if (mBattleUnit == null)
			{
				return;
			}

            // When API.ButtonCool.Click rejects this object, the click is dropped and no event is
            // sent.
            if (!API.ButtonCool.Click(gameObject))
            {
                return;
            }

            VarStore clickItemStore = VarStore.CreateVarStore();
			clickItemStore.AddObject(mBattleUnit);
			// ClickItem carries the unit in slot 0 and bubbles up through DispatchEvent to the
			// list's handler.
			BubbleEvent bubbleEvent = new BubbleEvent((int)UiEventType.ClickItem, clickItemStore);
			DispatchEvent(bubbleEvent);
		}

		private void ClickArrow()
		{
			ClickArrowFunc();
		}

		private void ClickClickArrow()
		{
			ClickArrowFunc();
		}

		private void ClickArrowFunc()
		{
			if (mBattleUnit == null)
			{
				return;
			}

			// ClickArrow carries the unit in slot 0 and this cell in slot 1, so the receiver can
			// act on the exact row.
			VarStore varStore = VarStore.CreateVarStore();
		    varStore.AddObject(mBattleUnit);
		    varStore.AddObject(this);
			BubbleEvent bubbleEvent = new BubbleEvent((int)UiEventType.ClickArrow, varStore);
			DispatchEvent(bubbleEvent);
		}

		private void SetFatherOrSubItem(BattleReportUnit unit)
		{
			mOrderText.text = String.Empty;
			// A father row is shown at full scale with its type node visible. Its sub-item block
			// and tip appear only when mSubItemNums > 0; 3 sub reports give count text "3" and a
			// tip built from "4". Other rows hide both and use the reduced scale.
			if (unit.mIsFatherItem)
		    {
                mFatherShowObj.SetActive(true);
                if (unit.mSubItemNums == 0)
		        {
		            if (mlbSubItem != null)
		            {
		                mlbSubItem.gameObject.SetActive(false);
		            }
		        }
		        else
		        {
		            if (mlbSubItem != null)
		            {
		                mlbSubItem.gameObject.SetActive(true);
		            }
                    
                    if (mlbSubItemNums != null)
                    {
                        mlbSubItemNums.text = unit.mSubItemNums.ToString();
                    }
                    if (mOrderText != null)
					{
						mOrderText.text = API.Text.GetUIString("BattleContinusReportTip", (unit.mSubItemNums + 1).ToString());
					}
                    
                }
                SetItemSize(true);
            }
		    else
		    {
		        mFatherShowObj.SetActive(false);
                if (mlbSubItem != null)
                {
                    mlbSubItem.gameObject.SetActive(false);
                }
                
                SetItemSize(false);
            }
        }

        private void SetItemSize(bool isFather)
		{
			if (isFather)
			{
				mItemRect.localScale = Vector3.one;
			}
			else
			{
				mItemRect.localScale = mSubScaleVec3;
			}
		}

		public void SetArrowRotate(bool isNormal)
		{
		}

		/// <summary>
		/// 刷新是否占领了矿
		/// </summary>
		/// <param name="unit"></param>
		private void ShowCityResult(BattleReportUnit unit)
		{
		    // BATTLE_REPORT_IGNORE_OCCUPY empties the label; any other state shows the text from
		    // GetOccupyState.
		    if (unit.mOccupyState != AttackResult.BATTLE_REPORT_IGNORE_OCCUPY)
		    {
		        if (mlbAttackCityResult != null)
		        {
		            mlbAttackCityResult.text = unit.GetOccupyState();
		        }
		    }
		    else
		    {
			    if (mlbAttackCityResult != null)
			    {
				    mlbAttackCityResult.text = String.Empty;
			    }
		    }
		}

		private void ShowFightType(BattleReportUnit unit)
		{
			if (unit != null && mType != null)
			{
				string showText = string.Empty;

				// Only the Attack and Defend subtypes get a label; any other value sets empty
				// text.
				switch (unit.mBrrColSubType)
				{
				    case (int)ShowAttack.Attack:
                        showText = API.Text.GetUIString("UIBattleReport_Attack");
				        break;
				    case (int)ShowAttack.Defend:
                        showText = API.Text.GetUIString("UIBattleReport_Defend");
				        break;
				    default:
				        break;
				}

				mType.text = showText;
			}
		}

		/// <summary>
		/// Uses no cell state and writes to the label it is given. When RuinsBattleDataService is
		/// running and reports the position as invisible, both coordinates become question-mark
		/// text. Otherwise the area text is followed by "(x,y)", e.g. x 120 and y 45 append
		/// "(120,45)".
		/// </summary>
		public static void ShowFightArea(BattleReportUnit unit, CText fLocation)
		{
			if (unit != null && fLocation != null)
			{
				string cityLvName = API.Text.GetUIString("UIBattleReport_Area", unit.GetLandType(), unit.mConstructLevel);

			    string tLocation = String.Empty;
			    if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(unit.mBrrColPosX, unit.mBrrColPosY))
			    {
			        tLocation = API.Text.GetUIString("UICollect1", API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask"));
			    }
			    else
			    {
			        tLocation = API.StringHelper.StringBuilder(cityLvName, "(", unit.mBrrColPosX, ",", unit.mBrrColPosY, ")");
			    }

				fLocation.text = tLocation;
			}
		}

		private void ShowTime(BattleReportUnit unit)
		{
			if (unit != null && mTime != null)
			{
				// mBrrColDate is cast to int seconds and converted to server time, then printed as
				// year-month-day hour:minute:second. Every part except the year is zero-padded, so
				// month 3 prints "03".
				DateTime date = API.GameTime.ConvertSecsToServerDataTime((int)unit.mBrrColDate);
				mTime.text = API.StringHelper.StringBuilder(date.Year, "-", date.Month.ToString("D2"), "-", date.Day.ToString("D2"), " ",
				                          date.Hour.ToString("D2"), ":", date.Minute.ToString("D2"), ":", date.Second.ToString("D2"));
			}
		}

		private void ShowIconInfo(BattleReportUnit unit)
		{
			if (unit != null)
			{
				// An invisible position hides only the enemy's name and guild; the own side is
				// always shown in full.
				bool mIsInvisiblePos = false;
				
				RuinsBattleDataService service = API.DataService.Get<RuinsBattleDataService>();
				if (service != null && service.InvisiblePosInfo(unit.mBrrColPosX, unit.mBrrColPosY))
				{
					mIsInvisiblePos = true;
				}
				
				General general = new General();
				general.strID = unit.mstrBrrColRoleCmdr;
				general.nLevel = unit.mBrrColRoleCmdrLevel;
				general.nColor = unit.mBrrColRoleCmdrRankLevel;
			    general.nStage = unit.mBrrColRoleRedRankLevel;
				general.nCharacterSuitID = unit.mstrBrrColRoleSuitID;
				general.nSoldierLvType = unit.mRoleSoldierLvType;
			
				// Both stores use one slot order: soldier sum, name, guild name, whether the name
				// equals the player's role name, side flag (true for own, false for enemy), result
				// sum, NPC flag, battle type, challenge type, challenge level.
				VarStore mineHeroStore = VarStore.CreateVarStore();
				mineHeroStore.AddInt(unit.mBrrColRoleSolidersSum);
				mineHeroStore.AddString(unit.mstrBrrColRoleName);
				mineHeroStore.AddString(unit.mstrBrrColRoleGuildName);
                mineHeroStore.AddBool(unit.mstrBrrColRoleName == API.Role.Name);
				mineHeroStore.AddBool(true);
				mineHeroStore.AddInt(unit.mBrrRoleResultSum);
				// The NPC flag goes to the own side for Defend reports and to the enemy side for
				// Attack reports, and only when unit.isNPC is set.
				mineHeroStore.AddBool((unit.mBrrColSubType == (int)ShowAttack.Defend) && (unit.isNPC));
				mineHeroStore.AddInt((int)unit.mBattleType);
				mineHeroStore.AddInt((int)unit.challengeType);
				mineHeroStore.AddInt(unit.challengeLevel);

				General otherGeneral = new General();
				otherGeneral.strID = unit.mstrBrrColEnemyCmdr;
				otherGeneral.nLevel = unit.mBrrColEnemyCmdrLevel;
				otherGeneral.nColor = unit.mBrrColEnemyCmdrRankLevel;
			    otherGeneral.nStage = unit.mBrrColEnemyRedRankLevel;
				otherGeneral.nCharacterSuitID = unit.mstrBrrColEnemySuitID;
				otherGeneral.nSoldierLvType = unit.mEnemySoliderLvType;

				VarStore enemyHeroStore = VarStore.CreateVarStore();
				enemyHeroStore.AddInt(unit.mBrrColEnemySolidersSum);

				if (mIsInvisiblePos)
				{
					enemyHeroStore.AddString(API.Text.GetUIString("UI_QuestionMask"));
					enemyHeroStore.AddString(API.Text.GetUIString("UI_QuestionMask"));
					
				}
				else
				{
					enemyHeroStore.AddString(unit.mstrBrrColEnemyName);
					enemyHeroStore.AddString(unit.mstrBrrColEnemyGuildName);
				}
				enemyHeroStore.AddBool(unit.mstrBrrColEnemyName == API.Role.Name);
				enemyHeroStore.AddBool(false);
				enemyHeroStore.AddInt(unit.mBrrEnemyResultSum);
				enemyHeroStore.AddBool((unit.mBrrColSubType == (int)ShowAttack.Attack) && (unit.isNPC));
				enemyHeroStore.AddInt((int)unit.mBattleType);
				enemyHeroStore.AddInt((int)unit.challengeType);
				enemyHeroStore.AddInt(unit.challengeLevel);
			    
				// Each SetData wraps the same two instantiated objects in new BattleReportHeroItem
				// instances and runs OnStart before OnShow.
				if (mMeFrameObj != null && mOtherFrameObj != null)
				{
					mMeFrame = new BattleReportHeroItem(mMeFrameObj);
					mMeFrame.OnStart();
					mMeFrame.OnShow(general, mineHeroStore);
					
					mOtherFrame = new BattleReportHeroItem(mOtherFrameObj);
					mOtherFrame.OnStart();
					mOtherFrame.OnShow(otherGeneral, enemyHeroStore);
				}
			}
		}

		private void ShowFightResult(int resultType)
		{
			if (mResult != null)
			{
				// Each known result picks a texture name under LanguageTexPath; an unknown value
				// leaves the image as it was.
				switch (resultType)
				{
				    case (int)FightResultType.Draw:
						API.UITools.SetRawImage(mResult,  ResourceDefine.LanguageTexPath, "idraw");
				        break;
				    case (int)FightResultType.Win:
						API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "ivictory");
				        break;
				    case (int)FightResultType.Failure:
						API.UITools.SetRawImage(mResult,  ResourceDefine.LanguageTexPath, "idefeat");
				        break;
						
					case (int)FightResultType.ALL_DIE:
						API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "alldie");
						break;
						
					case (int)FightResultType.NoFight:
						API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "inowar");
						break;
						
				    default:
				        break;
				}

			}
		}

		private void ShowReadState(bool isRead)
		{
		}
	}
}
