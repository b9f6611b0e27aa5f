/*
 * Shows the current formation challenge: the enemy army's progress, the remaining challenge
 * attempts, the kill-count reward row, the enemy's lead general and the clearance reward. OnStart
 * binds child widgets, adds five pooled general items and sets the reward list's cell class.
 * OnShow renders the first record held by ChallengeDataService and registers a callback, so any
 * later change to a record row re-renders through ShowByRecordData. The attack, formation, close
 * and hero clicks only dispatch UIEvents with the panel's ids for its service to act on. OnDestroy
 * removes listeners, returns pooled items and unregisters the record callback.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using General = Civilization.GameLogic.ServerData.General;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel for one formation challenge; ChallAwardItem below supplies the cells of its reward
    /// scroll list.
    /// </summary>
    public class NewChallengePanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// Event ids this panel dispatches; BUTTON_CALLBACK_EVENT maps each one to a name.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1002;
        public const int Attack = 10001;
        public const int ClickFormation = 10002;
        public const int ClickHero = 10003;
        public const int ClickReward = 10005;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum BUTTON_CALLBACK_EVENT
        {
            AFTER_SHOW = AFTER_SHOW_PANEL,
            START_ATTACK = Attack,
            CLICK_FORMATION = ClickFormation,
            MORE_HERO = ClickHero,
            OPEN_REWARD_PANEL = ClickReward,
        }

        private const string NormalStar = "UI_CardInfo_FullStar";
        private const string RedStar = "UI_CardInfo_UpgradeStar";

        private CButton mMask;
        private CButton mClose;
        private CText mTile;
        private CText mProcessTxtTile;
        private CText mProcessTxt;
        private CText mArmyCountTxt;
        private CText mSoldierCountTxt;
        private CText mFormationName;

        private CText mChallengeCountTxt;

        private CText mRewardTipTxt;
        private CButton mAttack;

        /// <summary>
        /// Button that shows the clearance reward; EffectRedPoint is its child effect, switched by
        /// SetAwardEffect.
        /// </summary>
        private CButton BtnCountRwd;
        private GameObject EffectRedPoint;

        private CButton mFormationBtn;
        private CButton mTestShowBtn;

        private CText mTips;
        private CPhotoImage mHeroPhoto;
        private CText mHeroNameTxt;
        private LoopScrollRect mLoopHorizontalScrollRect;
        HorizontalLayoutGroup layoutGroup;
        private CImage mMaskImage;
        private CRawImage Terrian;
        /// <summary>
        /// The five pooled general items made in OnStart; OnDestroy pushes them back to the same
        /// named pool.
        /// </summary>
        List<ChooseArmySureItem> mArmyGeneralInfo;

        protected GridLayoutGroup mStarsLayOut;
        /// <summary>
        /// Added at runtime to BtnCountRwd/PropItem, and stays null if that child is missing; it
        /// displays the clearance reward set in ShowByRecordData.
        /// </summary>
        private PropItemBase mGeneralChallengRewardItem;
        private CText mGeneralChallengGetStateTxt;

        #region TEST数值
        /// <summary>
        /// Read only by OnClickTestShowHandler, which lowers testRestArmy by one on each call.
        /// </summary>
        int testTotalArmyCount = 20;
        int testRestArmy = 20;
        int testDiffcult = 20;
        #endregion
        public NewChallengePanel() : base("NewChallengePanel", true)
        {
        }

        /// <summary>
        /// Looks up every widget by child path and hooks its click handlers; the pooled items and
        /// the cell class are set here, so this must run before OnShow renders data.
        /// </summary>
        public override void OnStart()
        {
            mMask = GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnClickMaskHandler);

            mClose = GetChild<CButton>("btnClose");
            mClose.onClick.AddListener(OnClickMaskHandler);

            mTile = GetChild<CText>("Tile");
            mProcessTxtTile = GetChild<CText>("TopInfo/Process");

            mProcessTxt = GetChild<CText>("TopInfo/Process");
            mFormationName = GetChild<CText>("TopInfo/FormationName/FormationName");

            mRewardTipTxt = GetChild<CText>("imgRewardBg/CText");
            mChallengeCountTxt = GetChild<CText>("ChallengeCount/CText");
            mArmyCountTxt = GetChild<CText>("TopInfo/ArmyCount");
            mSoldierCountTxt = GetChild<CText>("TopInfo/SoldierCount/Value");

            mTips = GetChild<CText>("Tips");

            mAttack = GetChild<CButton>("Buttons/Attack");
            mAttack.onClick.AddListener(OnClickAttackHandler);

            BtnCountRwd = GetChild<CButton>("BtnCountRwd");
            BtnCountRwd.onClick.AddListener(OnGetRewardHandler);
            EffectRedPoint = GetChild("BtnCountRwd/Effect");
            // The prop item is initialised with OnGetRewardHandler, so a click on it opens the
            // same detail view as a click on the button itself.
            GameObject callRewardPropItem = GetChild("BtnCountRwd/PropItem");
            if (callRewardPropItem != null)
            {
                mGeneralChallengRewardItem = callRewardPropItem.AddComponent<PropItemBase>();
                mGeneralChallengRewardItem.Init(OnGetRewardHandler);
            }
            mGeneralChallengGetStateTxt = GetChild<CText>("BtnCountRwd/StateTxt");

            mFormationBtn = GetChild<CButton>("FormationBtn");
            mFormationBtn.onClick.AddListener(OnClickFormationBtnHandler);

            mTestShowBtn = GetChild<CButton>("Test/Show");
            if (mTestShowBtn != null)
            {
            }

            mStarsLayOut = GetChild<GridLayoutGroup>("TopInfo/Head/stars");
            mHeroPhoto = GetChild<CPhotoImage>("TopInfo/Head/HeadBg/HeroHead");
            mHeroNameTxt = GetChild<CText>("TopInfo/HeroName/Name");

            mLoopHorizontalScrollRect = GetChild<LoopScrollRect>("LoopHorizontalScrollRect");
            layoutGroup = GetChild<HorizontalLayoutGroup>("LoopHorizontalScrollRect/Content");
            mMaskImage = GetChild<CImage>("LoopHorizontalScrollRect");

            Terrian = GetChild<CRawImage>("Frame/UpArea");

            GameObject generalItemList = GetChild("GeneralList");
            // If either the GeneralList child or the pool is missing, no items are made and
            // mArmyGeneralInfo stays empty, which OnDestroy handles.
            PrefabPools pools = API.GlobalPool.PopPool("ChooseArmySureItem");
            mArmyGeneralInfo = new List<ChooseArmySureItem>();
            if (generalItemList != null && pools != null)
            {


                // Items are named "0" to "4" after their index.
                for (int i = 0; i < 5; i++)
                {
                    GameObject item = pools.PopItem();

                    // Passing false keeps the prefab's local layout rather than its world
                    // position; the scale is reset to one after parenting.
                    item.transform.SetParent(generalItemList.transform, false);
                    item.transform.localScale = Vector3.one;

                    item.name = i.ToString();
                    ChooseArmySureItem chooseArmyItem = new ChooseArmySureItem(item);
                    chooseArmyItem.OnStart();
                    // Each item raises the Attack id when its general is clicked;
                    // OnClickHeroHandler turns that into a ClickHero event from this panel.
                    chooseArmyItem.AddEventListener(Attack, OnClickHeroHandler);
                    mArmyGeneralInfo.Add(chooseArmyItem);
                }
            }
            // Makes RefillCells in ShowAward build ChallAwardItem cells.
            mLoopHorizontalScrollRect.SetCellClass<ChallAwardItem>();
        }
        /// <summary>
        /// Stores the skip-movie choice as 1 or 0 under a key built from the prefix, the account
        /// and the server id, so each account on each server keeps its own setting; a null toggle
        /// changes nothing.
        /// </summary>
        void OnToggleChange(CToggle toggle)
        {
            string SKIP_KEY = API.StringHelper.StringBuilder(new object[] { "SkipChallengeMovie", API.Role.Account, API.Role.ServerID });
            if (toggle != null)
            {
                if (toggle.isOn == true)
                {
                    PlayerPrefs.SetInt(SKIP_KEY, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(SKIP_KEY, 0);
                }

            }
        }

        /// <summary>
        /// Opens the detail view of the clearance reward; does nothing if the prop item child was
        /// not found in OnStart.
        /// </summary>
        private void OnGetRewardHandler()
        {
            if (mGeneralChallengRewardItem != null)
            {
                mGeneralChallengRewardItem.OnShowPropDetail();
            }
        }

        /// <summary>
        /// Accepts only a UIEvent whose first data slot is a General; any other event is dropped
        /// without dispatching.
        /// </summary>
        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uievent = bEvent as UIEvent;
                if (uievent != null)
                {
                    General general = uievent.data.GetObject(0) as General;
                    if (general != null)
                    {
                        // The event carries the general first and then the card view kind, in the
                        // order the receiver reads them, as the other challenge panels send it.
                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddObject(general);
                        vs.AddInt((int)HeroCardPhoto.Type.NPCCARD);
                        DispatchEvent(new UIEvent(ClickHero, vs));
                    }
                }
            }
        }

        /// <summary>
        /// Public so the panel's owner can switch the red point effect on the reward button; does
        /// nothing if that child is missing.
        /// </summary>
        public void SetAwardEffect(bool active)
        {
            if(EffectRedPoint!=null)
            {
                EffectRedPoint.SetActive(active);
            }
            
        }
        /// <summary>
        /// AFTER_SHOW is dispatched before the data is rendered. Only the first entry of
        /// newFormationChallengeData is shown; later updates arrive through OnNewChaRecordChange.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
            ChallengeDataService dataService = API.DataService.Get<ChallengeDataService>();
            if (dataService != null)
            {
                List<NewFormationChallengeData> newDatas = dataService.newFormationChallengeData;
                if (newDatas != null && newDatas.Count > 0)
                {
                    ShowByRecordData(newDatas[0]);
                }
                if (dataService.newFormationChallengeRecord != null)
                {
                    // Registered on each show and removed only in OnDestroy.
                    dataService.newFormationChallengeRecord.RegistCallback(OnNewChaRecordChange);
                }
            }

        }
        /// <summary>
        /// Re-renders with the changed row whatever the mode; a call with a null item leaves the
        /// panel as it is.
        /// </summary>
        private void OnNewChaRecordChange(RecordMode mode, Record<NewFormationChallengeData> record, NewFormationChallengeData item, int row)
        {
            if (item != null)
            {

                ShowByRecordData(item);
            }
        }
        /// <summary>
        /// Fills the leader card and the terrain picture from the first general of the NPC army. If
        /// either serializer is missing or there is no general, it returns before touching any
        /// text.
        /// </summary>
        private void ShowArmyInfo(HeroManager.NpcArmyGeneralInfo armyGeneralInfo, float soldierCountMulti)
        {
            SoldierSubTypeLvSerializer soldierLvSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer dSoldierSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty);
            if (armyGeneralInfo == null || armyGeneralInfo.generals == null || armyGeneralInfo.generals.Count < 1 || dSoldierSer == null || soldierLvSer == null)
            {
                return;
            }

            // Scaled by the difficulty bonus; for example 1000 soldiers with a multiplier of 1.5
            // show "1500".
            mSoldierCountTxt.text = (armyGeneralInfo.soldierCount * soldierCountMulti).ToString();

            if (armyGeneralInfo.formation != null)
            {
                mFormationName.text = API.Text.GetUIString(armyGeneralInfo.formation.Name);
            }
            ServerData.General general = armyGeneralInfo.generals[0];
            mHeroPhoto.SetTexture(API.UITools.GetHeroPath(general.strID));
            HeroManager.Instance.SetHereStar(mStarsLayOut, general.nColor, general.nStage, general.nCardType);
            string cardLanguage = string.Empty;
            // GetEvoCardName fills cardLanguage by ref, and that string, plus the localised level,
            // forms the displayed name.
            string name = HeroManager.Instance.GetEvoCardName(general.strID,ref cardLanguage);
            mHeroNameTxt.text = API.StringHelper.StringBuilder(new object[] { cardLanguage, " ", API.Text.GetUIString("Global_Level", general.nLevel.ToString()) });
            // Starts from the general's own soldier type; if the level-type table has an entry,
            // the subtype's type from the XML table replaces it.
            ServerData.General.SoldierType soldierType = (General.SoldierType)general.nSoldier;
            SoldierLvTypeInfo soldierInfo = soldierLvSer.GetSoldierInfoByType(general.nSoldierLvType);
            if (soldierInfo != null)
            {
                soldierType = (General.SoldierType)dSoldierSer.GetSoldierType(soldierInfo.SubType);
            }
            string strSoldierPath = string.Empty;
            // Types 0 and 2 use the footman background and type 1 the cavalry one; any other type
            // leaves strSoldierPath empty, so the terrain image is not changed.
            switch (soldierType)
            {
                case General.SoldierType.SoldierType0:
                case General.SoldierType.SoldierType2:
                    {

                        strSoldierPath = "Footman";
                        break;
                    }
                case General.SoldierType.SoldierType1:
                    {
                        strSoldierPath = "Calvary";
                        break;
                    }

            }
            if (!string.IsNullOrEmpty(strSoldierPath))
            {
                API.UITools.SetRawImage(Terrian, ResourceDefine.BattleTexture, strSoldierPath);
            }

        }

        /// <summary>
        /// Renders one challenge record. It needs the record, all three XML serializers and a
        /// config for the record's difficulty; otherwise it returns and the panel keeps its
        /// previous contents.
        /// </summary>
        private void ShowByRecordData(NewFormationChallengeData recordData)
        {
            DFormationChallengeNewSer dNewChallengeSer = API.Serial.GetXmlSerializer<DFormationChallengeNewSer>(string.Empty);
            DFormationChallengeRewardSer dRewardSer = API.Serial.GetXmlSerializer<DFormationChallengeRewardSer>(string.Empty);
            DFormationChallengeConfSer dConfSer = API.Serial.GetXmlSerializer<DFormationChallengeConfSer>(string.Empty);
            if (recordData == null || dRewardSer == null || dNewChallengeSer == null || dConfSer == null)
            {
                return;
            }
            DFormationChallengeConfInfo conf = dConfSer.GetByDifficultID(recordData.Difficult);
            if (conf == null)
            {
                return;
            }
            // Enemies already defeated; for example 20 in total with 15 left gives 5.
            int killCount = recordData.TotalArmyCount - recordData.ArmyCount;
            mProcessTxtTile.text = API.Text.GetUIString("UI_ChallengeLevel", API.Text.GetUIString(API.StringHelper.StringBuilder(new object[] { "UI_NewFormationArmyType", recordData.ArmyType.ToString() })), recordData.Difficult.ToString());
            mArmyCountTxt.text = API.Text.GetUIString("UI_TroopsOfEnemy", recordData.ArmyCount, recordData.TotalArmyCount);
            // Shows the attempts left against the total; for example 5 total with 3 used passes 2
            // and 5.
            mChallengeCountTxt.text = API.Text.GetUIString("UIChallenge004", recordData.TotalChallengeCount - recordData.ChallengeCount, recordData.TotalChallengeCount);
            // Finds the reward tier reached for this kill count at this difficulty; its first
            // reward id fills the scroll list, and a tier with no reward ids leaves the list as it
            // was.
            DFormationChallengeRewardInfo conqueRwdInfo = dRewardSer.GetConqueArmyInfo(recordData.Difficult, killCount);
            if (conqueRwdInfo != null)
            {
                mRewardTipTxt.text = API.Text.GetUIString("UI_DefeatTheEnemyToGetRewards", dRewardSer.GetMinConditionNum(recordData.Difficult, killCount), conqueRwdInfo.ConditionNum);
                if (conqueRwdInfo.RewardID.Count >0)
                {
                    ShowAward(conqueRwdInfo.RewardID[0]);
                }
                
            }
            //部队信息
            HeroManager.NpcArmyGeneralInfo armyInfo = HeroManager.Instance.GetGeneralsByNpcArmyId(recordData.NPCArmyID);
            if (armyInfo != null && armyInfo.generals != null && armyInfo.generals.Count > 0)
            {
                // Uses float division, so a SoldierAddPercent of 25 gives a multiplier of 1.25
                // rather than an integer 1.
                ShowArmyInfo(armyInfo, 1 + conf.SoldierAddPercent / 100.0f);
            }

            //底奖
            DFormationChallengeRewardInfo clearRewardInfo = dRewardSer.GetClearanceReward(recordData.Difficult);
            // ArmyType is used as a 1-based index into RewardID; for example ArmyType 2 reads
            // RewardID[1], and the Count check keeps that index within the list.
            if(clearRewardInfo != null && clearRewardInfo.RewardID.Count>= recordData.ArmyType)
            {
                List<AwardItemCellData> tempList = GetRewardList(clearRewardInfo.RewardID[recordData.ArmyType - 1]);
                if (tempList != null && tempList.Count > 0)
                {
                    // Only the first item of the clearance reward is shown on the button.
                    mGeneralChallengRewardItem.SetData(tempList[0].strID,tempList[0].ItemCount);
                }
            }
        }
        /// <summary>
        /// Wraps one reward string in a list for CommonUI.GetAward, which fills the cell data by
        /// ref; a null or empty string returns null rather than an empty list.
        /// </summary>
        private List<AwardItemCellData> GetRewardList(string strAward)
        {
            if (!string.IsNullOrEmpty(strAward))
            {
                List<string> awards = new List<string>();
                awards.Add(strAward);
                List<AwardItemCellData> reports = new List<AwardItemCellData>();
                API.CommonUI.GetAward(awards, ref reports);

                return reports;
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the reward scroll list from one reward string: it clears the old cells, fills
        /// the list with the new cell data and refills from index 0. When the string yields no
        /// data, the list is refilled with no new objects.
        /// </summary>
        private void ShowAward(string strArard)
        {
            mLoopHorizontalScrollRect.ClearCells(false);
            int count = 0;
            RectTransform listrect = mLoopHorizontalScrollRect.GetComponent<RectTransform>();
            int showCount = (int)(listrect.sizeDelta.x / 100);
            List<AwardItemCellData> reports = GetRewardList(strArard);
            if (reports != null)
            {
                count = reports.Count;
                mLoopHorizontalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(reports));
            }
            mLoopHorizontalScrollRect.RefillCells(0);
            float j = 0;
            j = 0;
            // The list's image is made a raycast target and the content's left padding is reset to
            // zero on every call.
            mMaskImage.raycastTarget = true;
            layoutGroup.padding.left = (int)j;
        }

        /// <summary>
        /// The record callback is left registered while the panel is hidden, so record changes
        /// still reach ShowByRecordData until OnDestroy.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

        }

        /// <summary>
        /// Tears down in this order: it unhooks the pooled items and returns them, then removes the
        /// button listeners and clears the reward cells, then unregisters the record callback, and
        /// base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy()
        {
            if (mArmyGeneralInfo != null && mArmyGeneralInfo.Count > 0)
            {
                PrefabPools pools = API.GlobalPool.PopPool("ChooseArmySureItem");
                ChooseArmySureItem item = null;
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    item = mArmyGeneralInfo[i];
                    if (item != null)
                    {
                        // The listener is removed before the item is destroyed and pushed back, so
                        // a reused pool item cannot call into this panel.
                        item.RemoveEventListener(Attack, OnClickHeroHandler);
                        item.OnDestroy();
                        // Items are pushed back only if the pool is still found; the list is
                        // cleared either way.
                        if (pools != null)
                        {
                            pools.PushItem(item.mRoot);
                        }
                    }
                }
                mArmyGeneralInfo.Clear();
            }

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
            if (mTestShowBtn != null)
            {
            }
            if (mLoopHorizontalScrollRect != null)
            {
                mLoopHorizontalScrollRect.ClearCells(false);
            }
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickMaskHandler);
                mClose = null;
            }
            if (BtnCountRwd != null)
            {
                BtnCountRwd.onClick.RemoveListener(OnGetRewardHandler);
                BtnCountRwd = null;
            }
            ChallengeDataService dataService = API.DataService.Get<ChallengeDataService>();
            if (dataService != null && dataService.newFormationChallengeRecord != null)
            {
                dataService.newFormationChallengeRecord.UnRegistCallback(OnNewChaRecordChange);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Both the mask and the close button send the generic close event.
        /// </summary>
        private void OnClickMaskHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// Only raises the Attack event; the panel's listener decides what an attack does.
        /// </summary>
        private void OnClickAttackHandler()
        {
            DispatchEvent(new UIEvent(Attack));
        }

        /// <summary>
        /// Renders the headline texts from the test fields instead of server data. Each call lowers
        /// testRestArmy, so the kill count rises by one per call: 0 on the first call, then 1, and
        /// so on.
        /// </summary>
        private void OnClickTestShowHandler()
        {
            DFormationChallengeNewSer dNewChallengeSer = API.Serial.GetXmlSerializer<DFormationChallengeNewSer>(string.Empty);
            DFormationChallengeRewardSer dRewardSer = API.Serial.GetXmlSerializer<DFormationChallengeRewardSer>(string.Empty);
            DFormationChallengeConfSer dConfSer = API.Serial.GetXmlSerializer<DFormationChallengeConfSer>(string.Empty);
            if (dRewardSer == null || dNewChallengeSer == null || dConfSer == null)
            {
                return;
            }
            int killCount = testTotalArmyCount - testRestArmy;
            mProcessTxtTile.text = API.Text.GetUIString("UI_ChallengeLevel", API.Text.GetUIString(API.StringHelper.StringBuilder(new object[] { "UI_NewFormationArmyType", 1.ToString() })), testDiffcult.ToString());
            mArmyCountTxt.text = API.Text.GetUIString("UI_TroopsOfEnemy", testRestArmy, testTotalArmyCount);
           
            DFormationChallengeRewardInfo conqueRwdInfo = dRewardSer.GetConqueArmyInfo(testDiffcult, killCount);
            if (conqueRwdInfo != null)
            {
                mRewardTipTxt.text = API.Text.GetUIString("UI_DefeatTheEnemyToGetRewards", dRewardSer.GetMinConditionNum(testDiffcult, killCount), conqueRwdInfo.ConditionNum);
                ShowAward(conqueRwdInfo.RewardID.ToString());
            }
            testRestArmy--;
        }

        /// <summary>
        /// Only raises the ClickFormation event for the panel's listener.
        /// </summary>
        private void OnClickFormationBtnHandler()
        {
            DispatchEvent(new UIEvent(ClickFormation));
        }

    }
    /// <summary>
    /// One cell of the reward scroll list. It loads a prop item view into its own game object and
    /// keeps it so that it can be destroyed along with the cell.
    /// </summary>
    public class ChallAwardItem : ScrollCellBase
    {
        PropItemBase mPropItem;

        public ChallAwardItem()
            : base()
        {

        }
        public override void Init()
        {

        }
        /// <summary>
        /// Values that are not AwardItemCellData pass only to the base class and load nothing.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            AwardItemCellData newData = value as AwardItemCellData;
            if (newData != null)
            {
                 // The prop item is loaded asynchronously; OnLoadedPropItem receives it when the
                 // load finishes.
                 API.CommonUI.DynamicLoadPropItem(gameObject, newData.strID, newData.ItemCount, null, OnLoadedPropItem);
            }
        }
        /// <summary>
        /// Keeps the loaded PropItemBase for Destroy; a null game object means nothing was loaded.
        /// </summary>
        private void OnLoadedPropItem(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            GameConfigSerializer gameConfSer = API.Serial.GetSerializer<GameConfigSerializer>();
            mPropItem = go.GetComponent<PropItemBase>();
        }

        /// <summary>
        /// The prop item is destroyed and cleared before the base cell tears down, so a finished
        /// load is not left behind.
        /// </summary>
        public override void Destroy()
        {
            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            base.Destroy();
        }
    }
}
