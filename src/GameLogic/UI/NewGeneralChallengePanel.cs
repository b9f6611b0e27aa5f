/*
 * Drives a panel for a staged general challenge. OnStart looks up child widgets, wires their click
 * handlers and registers for a screen-change event and a role property binding, all of which
 * OnDestroy undoes. OnShow passes a VarStore to FreshPanel, which reads fields in a fixed order
 * and fills the title, progress, army, hero, terrain, stage award and milestone reward views.
 * Button handlers mostly raise UIEvent or BubbleEvent ids declared at the bottom for a listener to
 * act on. FlyRewardItems spawns copies of a template item in a three-column grid, and a scheduled
 * callback then flies them toward a target kept beside the gua reward button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// An IPanel whose widgets exist only after OnStart, so every other method assumes OnStart has
    /// already run.
    /// </summary>
    public class NewGeneralChallengePanel : IPanel
    {
        public NewGeneralChallengePanel() : base("NewGeneralChallengePanel", true) { }

        /// <summary>
        /// Event id raised by OnShow once the panel's content has been filled.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1002;

        #region adjust to the screen

        /// <summary>
        /// Listener for the screen-change event registered in OnStart; it reruns the layout fit for
        /// the new screen size.
        /// </summary>
        void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Resizes the background to cover the screen relative to a 1280x720 reference, then moves
        /// the fly target next to the gua reward button. Example, wide 2400x1080: rate 2.222 is
        /// above 1.778, so width is 1280*2.222/1.778 = 1600 and height is 800. Narrow 1024x768:
        /// rate 1.333 gives height 1280/1.333 = 960 and width 960*1.778 = 1707.
        /// </summary>
        void ScreenAdaption()
        {
            float rate = (float)Screen.width / Screen.height;
            float normalRate = 1280.0f / 720.0f;

            if (mFightBGImg != null)
            {
                // should adjust, algin bottom
                float widthFightBG = 1280.0f;;
                float heightFightBG = 720.0f;
                if (rate > normalRate)    // wider
                {
                    widthFightBG = 1280.0f * rate / normalRate;
                    heightFightBG = 1280.0f * rate / normalRate / 2;
                }
                else
                {
                    heightFightBG = 1280.0f / rate;
                    widthFightBG = heightFightBG * normalRate;
                }

                // Height is never allowed below the 720 reference, whichever branch computed it.
                if (heightFightBG < 720.0f)
                {
                    heightFightBG = 720.0f;
                }

                mFightBGImg.rectTransform.sizeDelta = new Vector2(widthFightBG, heightFightBG);
                // The image is placed half its own width and height from its anchor.
                mFightBGImg.rectTransform.anchoredPosition = new Vector2(widthFightBG / 2, heightFightBG / 2);
            }

            // udpate flyTargetTrans
            if (mFlyTargetTrans != null && mBtnGuaFightRwd != null)
            {
                // Copies the button's world position and then nudges it in anchored space, so the
                // target follows the button after any layout change. GetFlyTarget reads this
                // anchored position.
                mFlyTargetTrans.position = mBtnGuaFightRwd.transform.position;
                mFlyTargetTrans.anchoredPosition += new Vector2(10, 30);
            }
        }
        #endregion adjust to the screen

        #region UI control
        /// <summary>
        /// Looks up every widget by hierarchy path and attaches its listener. Several lookups are
        /// null-checked and the rest are used directly, so those paths must exist in the prefab.
        /// </summary>
        public override void OnStart()
        {
            mFlyItem = GetChild("UI/FlyItem");
            mFightBGImg = this.GetChild<CRawImage>("Bg");
            if (mFightBGImg != null)
            {
                // Role style 1 selects the Asian battle background; any other value selects the
                // European one.
                if (API.Role.InnerCityStyle == 1)
                {
                    API.UITools.SetRawImage(mFightBGImg, ResourceDefine.BackgroundPath, "DemoGuideBattleAsia45D");
                }
                else
                {
                    API.UITools.SetRawImage(mFightBGImg, ResourceDefine.BackgroundPath, "DemoGuideBattleEuro45D");
                }
            }

            mRectUI = this.GetChild<RectTransform>("UI");
            mMask = this.GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnClickMaskHandler);
            mCloseBtn = this.GetChild<CButton>("UI/btnClose");
            mCloseBtn.onClick.AddListener(OnClickMaskHandler);

            mTile = this.GetChild<CText>("UI/Tile");
            mProcessTile = this.GetChild<CText>("UI/ChallengeArea/TopInfo/Process");
            mProcess = this.GetChild<CText>("UI/ChallengeArea/TopInfo/Process/Process");
            mFormationName = this.GetChild<CText>("UI/ChallengeArea/TopInfo/FormationName/FormationName");
            mArmyCount = this.GetChild<CText>("UI/ChallengeArea/TopInfo/ArmyCount/ArmyCount");
            mTips = this.GetChild<CText>("UI/ChallengeArea/Tips");
            mShowMessage = this.GetChild<CText>("UI/ChallengeArea/Tips2");
            mAttack = this.GetChild<CButton>("UI/ChallengeArea/Buttons/Attack");
            mAttack.onClick.AddListener(OnClickAttackHandler);
            mBtnBattleReport = this.GetChild<CButton>("UI/Gift/ReportButton");
            if (mBtnBattleReport != null)
            {
                mBtnBattleReport.onClick.AddListener(OnClickBattleReportHandler);
            }
            mBtnCountRwd = this.GetChild<CButton>("UI/Gift/BtnCountRwd");
            mBtnCountRwd.onClick.AddListener(OnGetRewardHandler);
            mBtnRank = this.GetChild<CButton>("UI/Gift/BtnRank");
            mBtnRank.onClick.AddListener(OnClickRank);
            mImgGuaFightRwd = this.GetChild<CImage>("UI/Gift/BtnFightReward/Img");
            mBtnGuaFightRwd = this.GetChild<CButton>("UI/Gift/BtnFightReward");
            mBtnGuaFightRwd.onClick.AddListener(OnClickGuaFightRwardHandler);
            mFlyTargetTrans = this.GetChild<RectTransform>("UI/FlyTarget");
            // Red-point effect on the count reward button, switched by SetAwardEffect.
            EffectRedPoint = this.GetChild("UI/Gift/BtnCountRwd/Effect");

            GameObject go = this.GetChild("UI/Gift/BtnCountItem/PropItem");
            if (go != null)
            {
                // The reward item is added at run time and given OnGetRewardHandler as its
                // callback, so clicking it raises the same ClickReward event as the count reward
                // button.
                mGeneralChallengRewardItem = go.AddComponent<PropItemBase>();
                mGeneralChallengRewardItem.Init(this.OnGetRewardHandler);
            }
            mGeneralChallengGetBtn = this.GetChild<CButton>("UI/Gift/BtnCountItem/ObtainBtn");
            mGeneralChallengGetBtn.onClick.AddListener(this.GetGeneralChallengeRewardBtnClick);
            mGeneralChallengGetStateTxt = this.GetChild<CText>("UI/Gift/BtnCountItem/StateTxt");

            mFormationBtn = this.GetChild<CButton>("UI/ChallengeArea/FormationBtn");
            if (mFormationBtn != null)
            {
                mFormationBtn.onClick.AddListener(OnClickFormationBtnHandler);
            }

            mStarsLayOut = this.GetChild<GridLayoutGroup>("UI/ChallengeArea/TopInfo/Head/stars");
            mHeroIcon = this.GetChild<CPhotoImage>("UI/ChallengeArea/TopInfo/Head/Items/Mask/General");
            mHeroNameTxt = this.GetChild<CText>("UI/ChallengeArea/TopInfo/HeroName/Name");
            mLoopHorizontalScrollRect = this.GetChild<LoopScrollRect>("UI/ChallengeArea/RewardScroll");
            layoutGroup = this.GetChild<HorizontalLayoutGroup>("UI/ChallengeArea/RewardScroll/Content");
            mMaskImage = this.GetChild<CImage>("UI/ChallengeArea/RewardScroll");
            Terrian = this.GetChild<CRawImage>("Frame/UpArea");

            // The scroll view must know its cell type before ShowGeneralStageAward fills it.
            mLoopHorizontalScrollRect.SetCellClass<ChallengeAwardItem>();
            mToggle = this.GetChild<CToggle>("UI/ChallengeArea/Troggle");
            if (mToggle != null)
            {
                // The toggle starts hidden; FreshPanel shows it only when the incoming data says
                // so.
                mToggle.gameObject.SetActive(false);
                // The preference key combines account and server ID, so each account on each
                // server keeps its own choice. PlayerPrefs.GetInt returns 0 for a missing key, so
                // the toggle is off until the player has switched it on.
                string key = API.StringHelper.StringBuilder("SkipChallengeMovie", API.Role.Account, API.Role.ServerID);
                int isOn = PlayerPrefs.GetInt(key);
                if (isOn == 1)
                {
                    mToggle.isOn = true;
                }
                else
                {
                    mToggle.isOn = false;
                }
                mToggle.onValueChanged.AddListener(OnToggleChange);
            }
            
            mChallengeAreaTweenTrans = this.GetChild<TweenTransform>("UI/ChallengeArea");
            mGiftTweenTrans = this.GetChild<TweenTransform>("UI/Gift");
            mBoxEffectParent = this.GetChild<RectTransform>("UI/Gift/BtnFightReward/Effect");

            // register
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            // Rebuilds the reward box image whenever the role's BattleField_TotalOnlineTime
            // changes.
            API.Role.BindProp("BattleField_TotalOnlineTime", RefreshUI);
        }

        /// <summary>
        /// Saves the toggle state under the same key OnStart reads: 1 for on, 0 for off.
        /// </summary>
        void OnToggleChange(CToggle toggle)
        {
            string key = API.StringHelper.StringBuilder("SkipChallengeMovie", API.Role.Account, API.Role.ServerID);
            if (toggle != null)
            {
                if (toggle.isOn)
                {
                    PlayerPrefs.SetInt(key, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(key, 0);
                }
            }
        }

        void OnClickRank()
        {
            DispatchEvent(new UIEvent(ClickRank, null));
        }

        void OnGetRewardHandler()
        {
            DispatchEvent(new UIEvent(ClickReward, null));
        }

        /// <summary>
        /// Opens the battle report panel for this challenge, packing a FightTurnSceneData built
        /// with the current city UID into a VarStore.
        /// </summary>
        void OnClickBattleReportHandler()
        {
            FightTurnSceneData data = new FightTurnSceneData(FightTurnSceneData.OpenType.GeneralChallenge, ReportFrom.GeneralChallenge, GetCityUID());
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(data);
            API.UIService.Open<BattleReportPanelService>(var);
        }

        /// <summary>
        /// Uses the running main city data service's city UID when that service is active, and
        /// otherwise falls back to the role's main city UID.
        /// </summary>
        string GetCityUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
                return API.DataService.Get<MainCityDataService>().strCityUID;

            return API.Role.MainCityUID;
        }

        void OnClickGuaFightRwardHandler()
        {
            API.UIService.Open<GuaRewardPreviewPanelService>(null);
        }

        /// <summary>
        /// Re-raises a hero click as ClickHero only when the bubble event is a UIEvent whose first
        /// object is a General. The outgoing VarStore holds that General followed by the int 3.
        /// </summary>
        void OnClickHeroHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent data = bEvent as UIEvent;
                if (data != null)
                {
                    General general = data.data.GetObject(0) as General;
                    if (general != null)
                    {
                        VarStore var = VarStore.CreateVarStore();
                        var.AddObject(general);
                        var.AddInt(3);
                        DispatchEvent(new UIEvent(ClickHero, var));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the VarStore from position 0 in this exact order: name, short intro, terrain id,
        /// toggle flag, process text, stage award, tenth level, formation, army count (Int64),
        /// tips, hero list, skip flag, effect flag and reward dictionary. The sender must write
        /// fields in the same order and types. With a null store, only the reward box refresh and
        /// the screen fit run.
        /// </summary>
        public void FreshPanel(VarStore varStore)
        {
            if (varStore != null)
            {
                varStore.Position = 0;
                string name = varStore.GetString();
                string shortIntroduce = varStore.GetString();
                mTertainID = varStore.GetInt();
                bool isShowToggle = varStore.GetBool();
                string process = varStore.GetString();
                string stageaward = varStore.GetString();
                // Stored before ShowArmyInfo and ShowGeneralReward run, because both compare
                // against it.
                mTenthLevel = varStore.GetInt();

                DFormationInfo formation = varStore.GetObject() as DFormationInfo;
                long MechanicalArmy = varStore.GetInt64();
                string tips = varStore.GetString();

                // 标题
                mTile.text = API.Text.GetNameString(name);
                mProcessTile.text = process;
                mProcess.text = mTenthLevel.ToString();

                if (mFormationName != null && formation != null)
                {
                    mFormationName.text = API.Text.GetUIString(formation.Name);
                }

                mArmyCount.text = MechanicalArmy.ToString();
                if (mTips != null)
                {
                    mTips.text = API.Text.GetUIString(tips);
                }
                
                mShowMessage.text = API.Text.GetUIString(shortIntroduce);

                // 武将信息
                List<General> heroList = varStore.GetObject() as List<General>;
                // Must follow the reads of mTenthLevel and mTertainID, since the terrain choice
                // uses both.
                ShowArmyInfo(heroList, formation);
                // 是否开启跳过动画
                mActiveSkip = varStore.GetBool();
                // Reward
                ShowGeneralStageAward(stageaward);
                // Effect
                bool active = varStore.GetBool();
                SetAwardEffect(active);
                // Kept in a field so OnDestroy can release it.
                mRewardDic = varStore.GetObject() as Dictionary<int, GernalRewardItemData>;
                ShowGeneralReward(mRewardDic);
                // Toggle
                if (mToggle != null)
                {
                    mToggle.gameObject.SetActive(isShowToggle);
                }
            }

            this.RefreshUI();
            this.ScreenAdaption();
        }

        /// <summary>
        /// Picks a reward box sprite from BattleField_TotalOnlineTime using thresholds 72000,
        /// 10800, 1800 and 300; for example, 2000 is above 1800 but not 10800, so Box3 is chosen.
        /// It then shows only the effect child under mBoxEffectParent whose name matches that
        /// sprite name.
        /// </summary>
        void RefreshUI()
        {
            if (mImgGuaFightRwd != null)
            {
                string lastImg = string.Empty;
                string strImageName = "UI_Welfare_Box1";
                if (API.Role.BattleField_TotalOnlineTime > 72000)
                {
                    lastImg = strImageName = "UI_Welfare_Box5";
                }
                else if (API.Role.BattleField_TotalOnlineTime > 10800)
                {
                    lastImg = strImageName = "UI_Welfare_Box4";
                }
                else if (API.Role.BattleField_TotalOnlineTime > 1800)
                {
                    lastImg = strImageName = "UI_Welfare_Box3";
                }
                else if (API.Role.BattleField_TotalOnlineTime > 300)
                {
                    lastImg = strImageName = "UI_Welfare_Box2";
                }
                else
                {
                    lastImg = strImageName = "UI_Welfare_Box1";
                }

                mImgGuaFightRwd.ChangeSprite(strImageName);
                mImgGuaFightRwd.SetNativeSize();

                Transform target = null;
                for (int i = 0; i < mBoxEffectParent.childCount; ++i)
                {
                    target = mBoxEffectParent.GetChild(i);
                    if (target.name == lastImg)
                    {
                        target.gameObject.SetActive(true);
                    }
                    else
                    {
                        target.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the raw process text set by FreshPanel with the localized "UIchallenge005"
        /// string formatted with the given number.
        /// </summary>
        public void UpdateProcessText(int process)
        {
            if (mProcessTile != null)
            {
                mProcessTile.text = API.Text.GetUIString("UIchallenge005", process);
            }
        }

        /// <summary>
        /// Picks one milestone reward to show: the first entry in the dictionary's enumeration
        /// order that is claimable, or that is unclaimable with a level above mTenthLevel. Example
        /// with mTenthLevel 25 and entries at 10 done, 20 unclaimable and 30 unclaimable: 20 is
        /// skipped because 20 is not above 25, so 30 is shown with its "UI_HeroChallenge_03" text.
        /// </summary>
        void ShowGeneralReward(Dictionary<int, GernalRewardItemData> rewardDic)
        {
            // Silently does nothing if any of the three reward widgets was missing in OnStart.
            if (mGeneralChallengRewardItem == null || mGeneralChallengGetStateTxt == null || mGeneralChallengGetBtn == null)
                return;

            if (rewardDic == null)
            {
                mGeneralChallengRewardItem.gameObject.SetActive(false);
                mGeneralChallengGetStateTxt.gameObject.SetActive(false);
                mGeneralChallengGetBtn.gameObject.SetActive(false);
                return;
            }

            // 通关数从小到大遍历, 找到第一个能领取的或者, 第一个未通关的 (需进度数达到这个数)
            GernalRewardItemData rd = null;
            foreach(var kv in rewardDic)
            {
                if (kv.Value.State == GernaerRewardStatus.GENERAL_REWARD_STATUS_CAN_GET)
                {
                    rd = kv.Value;
                    break;
                }
                else if (kv.Value.State == GernaerRewardStatus.GENERAL_REWARD_STATUS_CANNOT && kv.Value.Level > mTenthLevel)
                {
                    rd = kv.Value;
                    break;
                }
            }
            // Remembered so that the get button claims exactly the reward on display.
            mGeneralChallengeRewardData = rd;

            if (rd != null)
            {
                mGeneralChallengRewardItem.gameObject.SetActive(true);
                mGeneralChallengRewardItem.SetData(rd);

                // Claimable shows the get button; unclaimable shows the level text instead. The
                // selection loop only picks these two states, so the other cases leave visibility
                // unchanged.
                switch(rd.State)
                {
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CAN_GET:
                        {
                            mGeneralChallengGetStateTxt.gameObject.SetActive(false);
                            mGeneralChallengGetBtn.gameObject.SetActive(true);
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CANNOT:
                        {
                            mGeneralChallengGetStateTxt.gameObject.SetActive(true);
                            mGeneralChallengGetStateTxt.text = API.Text.GetUIString("UI_HeroChallenge_03", rd.Level);
                            mGeneralChallengGetBtn.gameObject.SetActive(false);
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_NONE:
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_DONE:
                        break;
                }
            }
            else
            {
                mGeneralChallengRewardItem.gameObject.SetActive(false);
                mGeneralChallengGetStateTxt.gameObject.SetActive(false);
                mGeneralChallengGetBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Bubbles GETREWARD with the shown reward's AwardID followed by its Level; it does nothing
        /// if no reward was selected.
        /// </summary>
        void GetGeneralChallengeRewardBtnClick()
        {
            if (mGeneralChallengeRewardData != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mGeneralChallengeRewardData.AwardID);
                varStore.AddInt(mGeneralChallengeRewardData.Level);
                DispatchEvent(new BubbleEvent(GETREWARD, varStore));
            }

        }

        public void SetAwardEffect(bool active)
        {
            if (null != EffectRedPoint)
            {
                EffectRedPoint.SetActive(active);
            }
        }

        /// <summary>
        /// Fills the panel before announcing AFTER_SHOW_PANEL, so listeners see the new content.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            FreshPanel(varStore);

            // send message to unfold UI
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));
        }

        /// <summary>
        /// Shows only the first general of the list: icon, stars, evolved name with level, and a
        /// terrain backdrop. It returns early on an empty list or a missing serializer, leaving the
        /// previous terrain in place.
        /// </summary>
        void ShowArmyInfo(List<General> list, DFormationInfo formation)
        {
            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer subSoldierInfoSer = (API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>());

            if (list == null || list.Count < 1 || subSoldierInfoSer == null || serializer == null)
            {
                return;
            }

            General card = list[0];
            mHeroIcon.SetTexture(API.UITools.GetHeroPath(card.strID), "Recruit");

            HeroManager.Instance.SetHereStar(mStarsLayOut, card.nColor, card.nStage);

            string strname = String.Empty;
            String strID = HeroManager.Instance.GetEvoCardName(card.strID, ref strname);

            mHeroNameTxt.text = API.StringHelper.StringBuilder(strname, " ", API.Text.GetUIString("Global_Level", card.nLevel.ToString()));
            // Starts from the card's own soldier type and replaces it with the sub-type mapping
            // when the level-type lookup finds an entry.
            var soldierType = (General.SoldierType)card.nSoldier;

            SoldierLvTypeInfo typeInfo = serializer.GetSoldierInfoByType(card.nSoldierLvType);
            if (typeInfo != null)
            {
                soldierType = (General.SoldierType)subSoldierInfoSer.GetSoldierType(typeInfo.SubType);
            }
            string terrian = String.Empty;

            // Every tenth level, 0 included, uses the city battle backdrop regardless of soldier
            // type. Example: level 20 gives "CityBattle", while level 23 with SoldierType1 gives
            // "Calvary".
            if (mTenthLevel % 10 == 0)
            {
                terrian = "CityBattle";
            }
            else
            {
                switch (soldierType)
                {
                    case General.SoldierType.SoldierType0:
                    case General.SoldierType.SoldierType2:
                        terrian = "Footman";
                        break;
                    case General.SoldierType.SoldierType1:
                        terrian = "Calvary";
                        break;
                    default:
                        // Any other soldier type falls back to a game config string keyed by
                        // "background_" plus the terrain id.
                        terrian = API.Text.GetGameConfigString(API.StringHelper.StringBuilder("background_", mTertainID));
                        break;
                }
            }

            // An empty name, such as a missing config string, leaves the backdrop unchanged.
            if (!string.IsNullOrEmpty(terrian))
                API.UITools.SetRawImage(Terrian, ResourceDefine.BattleTexture, terrian);

        }

        /// <summary>
        /// Rebuilds the stage award scroll from one award string: it clears old cells, wraps the
        /// string in a one-item list for GetAward, fills the cells, and refills from index 0. The
        /// content's left padding ends up as 0.
        /// </summary>
        void ShowGeneralStageAward(string strArard)
        {
            mLoopHorizontalScrollRect.ClearCells();
            int count = 0;
            RectTransform contentSizeFitter = mLoopHorizontalScrollRect.GetComponent<RectTransform>();
            int maxcoumn = (int)(contentSizeFitter.sizeDelta.x/100.0f);
            if (!String.IsNullOrEmpty(strArard))
            {
                List<string> list = new List<string>();
                list.Add(strArard);
                List<AwardItemCellData> awradlist = new List<AwardItemCellData>();
                API.CommonUI.GetAward(list, ref awradlist);
                if (awradlist != null)
                {
                    count = awradlist.Count;
                    mLoopHorizontalScrollRect.SetObjectsToFill(new ArrayList(awradlist));
                }
            }
            mLoopHorizontalScrollRect.RefillCells(0);
            float horizontalPadding = 0;
            horizontalPadding = 0;
            mMaskImage.raycastTarget = true;
            layoutGroup.padding.left = (int)horizontalPadding;
        }

        /// <summary>
        /// Showing plays both area tweens in reverse and hiding plays them forward, so the tweens'
        /// forward direction moves the areas away. The title and close button are switched
        /// directly.
        /// </summary>
        public void SetUIControlsShowState(bool bShow)
        {
            if (mChallengeAreaTweenTrans != null)
            {
                if (bShow)
                {
                    mChallengeAreaTweenTrans.PlayReverse();
                }
                else
                {
                    mChallengeAreaTweenTrans.PlayForward();
                }
            }

            if (mGiftTweenTrans != null)
            {
                if (bShow)
                {
                    mGiftTweenTrans.PlayReverse();
                }
                else
                {
                    mGiftTweenTrans.PlayForward();
                }
            }

            if (mTile != null)
            {
                mTile.gameObject.SetActive(bShow);
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.gameObject.SetActive(bShow);
            }
        }

        public override void OnHide()
        {
            base.OnHide();

        }

        /// <summary>
        /// Removes the listeners added in OnStart and clears the references, unregisters the screen
        /// event and property binding, and calls the base method last.
        /// </summary>
        public override void OnDestroy()
        {
            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnClickMaskHandler);
                mMask = null;
            }

            if (mAttack != null)
            {
                mAttack.onClick.RemoveListener(OnClickAttackHandler);
                mAttack = null;
            }

            if (mFormationBtn != null)
            {
                mFormationBtn.onClick.RemoveListener(OnClickFormationBtnHandler);
                mFormationBtn = null;
            }

            if (mLoopHorizontalScrollRect != null)
            {
                mLoopHorizontalScrollRect.ClearCells();
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickMaskHandler);
                mCloseBtn = null;
            }

            if (mBtnCountRwd != null)
            {
                mBtnCountRwd.onClick.RemoveListener(OnGetRewardHandler);
                mBtnCountRwd = null;
            }

            if (mBtnRank != null)
            {
                mBtnRank.onClick.RemoveListener(OnClickRank);
                mBtnRank = null;
            }

            if (mBtnGuaFightRwd != null)
            {
                mBtnGuaFightRwd.onClick.RemoveListener(OnClickGuaFightRwardHandler);
                mBtnGuaFightRwd = null;
            }

            if (mBtnBattleReport != null)
            {
                mBtnBattleReport.onClick.RemoveListener(OnClickBattleReportHandler);
                mBtnBattleReport = null;
            }

            if (mToggle != null)
            {
                mToggle.onValueChanged.RemoveListener(OnToggleChange);
                mToggle = null;
            }


            if (mGeneralChallengGetBtn != null)
            {
                mGeneralChallengGetBtn.onClick.RemoveListener(this.GetGeneralChallengeRewardBtnClick);
                mGeneralChallengGetBtn = null;
            }

            mRewardDic = null;

            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Role.UnBindProp("BattleField_TotalOnlineTime", RefreshUI);
            base.OnDestroy();
        }

        /// <summary>
        /// Both the mask and the close button send the generic Back action.
        /// </summary>
        void OnClickMaskHandler()
        {
            DispatchEvent(new UIEvent((int)UIAction.Back, null));
        }

        void OnClickAttackHandler()
        {
            DispatchEvent(new UIEvent(Attack, null));
        }

        void OnClickFormationBtnHandler()
        {
            DispatchEvent(new UIEvent(ClickFormation, null));
        }
        #endregion UI control

        /// <summary>
        /// Resets the finished count, then handles each award. Hero and evolve cards open the card
        /// reveal panel. Other awards with hero info become flying items laid out three per row,
        /// while awards without hero info, or all awards when the serializer is missing, are
        /// skipped. The fly starts through API.NextFrame with an argument of 8, and only when the
        /// list is non-empty.
        /// </summary>
        public void FlyRewardItems(List<AwardItemCellData> awardCelllist)
        {
            mfliedCount = 0;
            if (awardCelllist != null && awardCelllist.Count > 0)
            {
                HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
                int cout = 0;
                for (var i = 0; i < awardCelllist.Count; i++)
                {
                    if (serializer != null)
                    {
                        HeroInfo heroInfo = null;
                        if (string.IsNullOrEmpty(awardCelllist[i].strID))
                        {
                            // An award without a strID is looked up by its ItemName instead.
                            heroInfo = serializer.GetHeroInfoByHeroId(awardCelllist[i].ItemName);
                        }
                        else
                        {
                            heroInfo = serializer.GetHeroInfoByHeroId(awardCelllist[i].strID);
                        }

                        if (heroInfo != null)
                        {
                            switch ((HeroManager.Card_Type)heroInfo.ItemType)
                            {
                                case HeroManager.Card_Type.HeroCard:
                                case HeroManager.Card_Type.EvolveCard:
                                    {
                                        General general = API.DataService.Get<GeneralInfoService>().GetCard(heroInfo.ID);
                                        VarStore var2 = VarStore.CreateVarStore();
                                        var2.AddInt((int)GetHeroCradPanel.CardSourceType.NewHeroCard);
                                        var2.AddObject(general);
                                        API.UIService.Open<GetHeroCradPanelService>(var2);
                                    }
                                    break;
                                default:
                                    {
                                        // Only grid items advance cout, so revealed cards leave no
                                        // gap. Example: the fifth grid item has cout 4, giving row
                                        // 1 and column 1.
                                        int row1 = cout / MaxCol;
                                        int col1 = cout % MaxCol;
                                        CreatItem(row1, col1, awardCelllist[i]);
                                        cout++;
                                    }
                                    break;
                            }
                        }
                    }
                }

                API.NextFrame.Add(8, NextFly, null);
            }
        }

        /// <summary>
        /// Unregisters itself first so it runs once per schedule, then starts every item in the fly
        /// list.
        /// </summary>
        void NextFly(VarStore varStore)
        {
            API.NextFrame.Remove(NextFly);
            if (mFlyRewardItemList.Count > 0)
            {
                for (int i = 0; i < mFlyRewardItemList.Count; i++)
                {
                    mFlyRewardItemList[i].Fly();
                }
            }
        }

        /// <summary>
        /// Clones the hidden template under the UI root, with columns 170 apart starting at -170
        /// and rows 110 apart going down. Column 0, 1 and 2 land at x -170, 0 and 170, and row 1
        /// lands at y -110. Each item flies toward the current fly target and reports back through
        /// OnFinishFly.
        /// </summary>
        void CreatItem(int row, int col, AwardItemCellData data)
        {
            if (mFlyItem == null)
            {
                return;
            }

            GameObject itemnew = GameObject.Instantiate(mFlyItem);
            itemnew.SetActive(true);
            itemnew.transform.SetParent(mRectUI);
            itemnew.transform.localPosition = new Vector3(-170 + col * 170, -110 * row, 0);
            itemnew.transform.rotation = Quaternion.identity;
            itemnew.transform.localScale = Vector3.one;

            GenChaFlyRewardItem item = new GenChaFlyRewardItem(itemnew, data, row, col);
            item.flyTarget = GetFlyTarget();
            item.Init();
            item.AddEventListener(RewardItem.OnFinishFly, OnFinishFly);
            mFlyRewardItemList.Add(item);
        }

        /// <summary>
        /// A RewardItem whose destination is the position assigned by the panel rather than one it
        /// computes.
        /// </summary>
        public class GenChaFlyRewardItem : RewardItem
        {
            public GenChaFlyRewardItem(GameObject go, AwardItemCellData data, int row, int col) : base(go, data, row, col)
            { }

            public Vector3 flyTarget { get; set; }

            public override Vector3 GetTargetPos()
            {
                return flyTarget;
            }
        }

        /// <summary>
        /// Counts completed flights against the number of items in the fly list.
        /// </summary>
        void OnFinishFly(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            mfliedCount++;
            if(mfliedCount == mFlyRewardItemList.Count)
            {
            }
        }

        /// <summary>
        /// Returns the fly target's anchored position, with z of 0, or the origin when the
        /// transform is missing.
        /// </summary>
        public Vector3 GetFlyTarget()
        {
            if (mFlyTargetTrans != null)
            {
                return mFlyTargetTrans.anchoredPosition;
            }
            return Vector3.zero;
        }

        #region Member

        /// <summary>
        /// Bubble event id carrying AwardID and Level for a milestone reward claim.
        /// </summary>
        public const int GETREWARD = 20001;
        /// <summary>
        /// 挑战
        /// </summary>
        public const int Attack = 10001;
        /// <summary>
        /// 编辑阵型
        /// </summary>
        public const int ClickFormation = 10002;
        /// <summary>
        /// 详情
        /// </summary>
        public const int ClickHero = 10003;
        /// <summary>
        /// 点击跳过
        /// </summary>
        public const int ClickSkip = 10004;
        /// <summary>
        /// 点击成就奖励
        /// </summary>
        public const int ClickReward = 10005;
        /// <summary>
        /// 点击排行榜
        /// </summary>
        public const int ClickRank = 10006;

        const string NormalStar = "UI_CardInfo_FullStar";
        const string RedStar = "UI_CardInfo_UpgradeStar";

        CButton mMask;
        CButton mCloseBtn;
        CRawImage mFightBGImg;
        RectTransform mRectUI;
        CText mTile = null;

        CText mProcessTile = null;
        CText mProcess = null;
        CText mFormationName = null;
        CText mArmyCount = null;
        CButton mAttack = null;
        CText mShowMessage = null;

        CImage mImgGuaFightRwd;
        CButton mBtnGuaFightRwd;

        CButton mBtnCountRwd;
        CButton mBtnBattleReport;
        CButton mBtnRank;
        GameObject EffectRedPoint;
        RectTransform mFlyTargetTrans;

        CButton mFormationBtn;
        CText mTips;
        CPhotoImage mHeroIcon;
        CText mHeroNameTxt;
        LoopScrollRect mLoopHorizontalScrollRect;
        HorizontalLayoutGroup layoutGroup;
        CImage mMaskImage = null;
        CRawImage Terrian = null;
        CToggle mToggle = null;
        protected GridLayoutGroup mStarsLayOut;
        PropItemBase mGeneralChallengRewardItem;
        CButton mGeneralChallengGetBtn;
        CText mGeneralChallengGetStateTxt;

        TweenTransform mChallengeAreaTweenTrans;
        TweenTransform mGiftTweenTrans;

        RectTransform mBoxEffectParent;

        /// <summary>
        /// The terrain id selects the fallback backdrop, and the tenth level is shown as progress
        /// and compared against reward levels.
        /// </summary>
        int mTertainID, mTenthLevel;
        bool mActiveSkip;

        private Dictionary<int, GernalRewardItemData> mRewardDic;

        private GernalRewardItemData mGeneralChallengeRewardData;

        /// <summary>
        /// Column count of the fly-item grid.
        /// </summary>
        const int MaxCol = 3;
        int mfliedCount = 0;
        GameObject mFlyItem;
        /// <summary>
        /// Items spawned by CreatItem and started by NextFly; mfliedCount counts how many have
        /// finished.
        /// </summary>
        List<RewardItem> mFlyRewardItemList = new List<RewardItem>();

        #endregion Member
    }
}
