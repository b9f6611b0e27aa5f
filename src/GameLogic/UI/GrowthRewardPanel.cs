/*
 * Shows a growth reward panel of five sections, each with a background card and a go button, plus
 * a close button. Every press only dispatches a BubbleEvent: go and close buttons send ids 10001
 * to 10006 with no data, while all five cards send 10007 with a hero id string. Cards one, four
 * and five use fixed strings; cards two and three use ids that ShowHeroImg derives from reward
 * config on each OnShow, which also fills those sections' hero image and name. Red dots on the
 * army and challenge go buttons are read in OnStart and then follow OnRedPointChange until
 * OnDestroy unsubscribes.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 成长奖励
    /// </summary>
    public class GrowthRewardPanel : IPanel
    {
        /// <summary>
        /// The first six ids map one-to-one to the go buttons and the close button;
        /// OntTaskClickEvent is shared by all five cards, which are told apart only by the hero id
        /// string in the payload.
        /// </summary>
        public const int OnTaskBtnClickEvent = 10001;
        public const int OnArmyCntBtnClickEvent = 10002;
        public const int OnChallengeBtnClickEvent = 10003;
        public const int OnExploitBtnClickEvent = 10004;
        public const int OnBattleArenaBtnClickEvent = 10005;
        public const int OnClickBtnClickEvent = 10006;
        public const int OntTaskClickEvent = 10007;

        /// <summary>
        /// 新手任务
        /// </summary>
        private CButton mTask1;
        /// <summary>
        /// 新手任务
        /// </summary>
        private CButton mTask2;
        /// <summary>
        /// 新手任务 
        /// </summary>
        private CButton mTask3;

        /// <summary>
        /// 新手任务4
        /// </summary>
        private CButton mTask4;

        /// <summary>
        /// 新手任务5
        /// </summary>
        private CButton mTask5;

        /// <summary>
        /// 新手任务
        /// </summary>
        private Button mTaskBtn;
        /// <summary>
        /// 新手任务跳转兵员提升
        /// </summary>
        private Button mArmyCntBtn;
        /// <summary>
        /// Red dot under the army go button, toggled both by the initial GetRedResult in OnStart
        /// and by OnRedPointChange.
        /// </summary>
        private GameObject mArmyRedPointObj;

        /// <summary>
        /// 新手任务跳转城池挑战
        /// </summary>
        private Button mChallengeBtn;
        private GameObject mChallengeRedPointObj;

        /// <summary>
        /// 新手任务跳转跃马边关
        /// </summary>
        private Button mExploitBtn;
        /// <summary>
        /// 新手任务跳转争霸
        /// </summary>
        private Button mBattleArenaBtn;

        private Button mCloseBtn;


        private RawImage mMask;
        private RawImage mBg;

        // 兵员提升接口中奖励到英雄ID
        private string mArmyCntHeroID;
        /// <summary>
        /// Image and name label for the army section, filled by ShowHeroImgByRewardID, which skips
        /// either one if its child was not found.
        /// </summary>
        private CPhotoImage mArmyCntHeroImg;
        private CText mArmyCntHeroNameTxt;

        // 城池挑战奖励到英雄ID
        private string mChallengeHeroID;
        /// <summary>
        /// Same pairing for the challenge section, filled from the general reward lookup in
        /// ShowHeroImg.
        /// </summary>
        private CPhotoImage mChallengeHeroImg;
        private CText mChallengeHeroNameTxt;

        public GrowthRewardPanel() : base("GrowthRewardPanel", true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            // 兵员提升
            this.mArmyCntHeroImg = this.GetChild<CPhotoImage>("UI/ArmyCnt/Mask/Hero");
            this.mArmyCntHeroNameTxt = this.GetChild<CText>("UI/ArmyCnt/SuitName");

            // 城池挑战
            this.mChallengeHeroImg = this.GetChild<CPhotoImage>("UI/Challenge/Mask/Hero");
            this.mChallengeHeroNameTxt = this.GetChild<CText>("UI/Challenge/SuitName");

            // 新手任务
            this.mTask1 = this.GetChild<CButton>("UI/Task/Bg");
            // 兵员提升
            this.mTask2 = this.GetChild<CButton>("UI/ArmyCnt/Bg");
            // 城池挑战
            this.mTask3 = this.GetChild<CButton>("UI/Challenge/Bg");
            // 跃马边关
            this.mTask4 = this.GetChild<CButton>("UI/Exploit/Bg");
            // 争霸群雄
            this.mTask5 = this.GetChild<CButton>("UI/BattleArena/Bg");

            // 新手任务
            this.mTaskBtn = this.GetChild<Button>("UI/Task/BtnGo");
            // 兵员提升
            this.mArmyCntBtn = this.GetChild<Button>("UI/ArmyCnt/BtnGo");
            // The non-generic GetChild returns the GameObject itself, which is what SetActive is
            // called on later.
            this.mArmyRedPointObj = GetChild("UI/ArmyCnt/BtnGo/RedPoint");
            // 城池挑战
            this.mChallengeBtn = this.GetChild<Button>("UI/Challenge/BtnGo");
            this.mChallengeRedPointObj = GetChild("UI/Challenge/BtnGo/RedPoint");
            // 跃马边关
            this.mExploitBtn = this.GetChild<Button>("UI/Exploit/BtnGo");
            // 争霸群雄
            this.mBattleArenaBtn = this.GetChild<Button>("UI/BattleArena/BtnGo");
            // 关闭
            this.mCloseBtn = this.GetChild<Button>("Frame/Close");

            this.mMask = this.GetChild<RawImage>("Mask");
            this.mBg = this.GetChild<RawImage>("Frame/Bg");

            if (null != this.mTaskBtn)
            {
                this.mTaskBtn.onClick.AddListener(this.OnTaskBtnClick);
            }

            if (null != this.mArmyCntBtn)
            {
                this.mArmyCntBtn.onClick.AddListener(this.OnArmyCntBtnClick);
            }

            if (null != this.mChallengeBtn)
            {
                this.mChallengeBtn.onClick.AddListener(this.OnChallengeBtnClick);
            }

            if (null != this.mExploitBtn)
            {
                this.mExploitBtn.onClick.AddListener(this.OnExploitBtnClick);
            }

            if (null != this.mBattleArenaBtn)
            {
                this.mBattleArenaBtn.onClick.AddListener(this.OnBattleArenaBtnClick);
            }

            if (null != this.mCloseBtn)
            {
                this.mCloseBtn.onClick.AddListener(this.OnClickBtnClick);
            }

            if (null != this.mTask1)
            {
                this.mTask1.onClick.AddListener(this.OntTaskClick1);
            }

            if (null != this.mTask2)
            {
                this.mTask2.onClick.AddListener(this.OntTaskClick2);
            }

            if (null != this.mTask3)
            {
                this.mTask3.onClick.AddListener(this.OntTaskClick3);
            }

            if (null != this.mTask4)
            {
                this.mTask4.onClick.AddListener(this.OntTaskClick4);
            }

            if (null != this.mTask5)
            {
                this.mTask5.onClick.AddListener(this.OntTaskClick5);
            }

            // The subscription comes before the reads below, so no change can slip in between
            // reading a state and listening for its updates.
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);

            bool isRedArmy = false;
            // GetRedResult writes into the ref flag; if it leaves the flag untouched, the dot
            // stays hidden because the flag starts false.
            API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_TROOPSREDPOINT, ref isRedArmy);
            if (null != this.mArmyRedPointObj)
            {
                this.mArmyRedPointObj.SetActive(isRedArmy);
            }

            bool isRedChallenge = false;
            API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref isRedChallenge);
            if (null != this.mChallengeRedPointObj)
            {
                this.mChallengeRedPointObj.SetActive(isRedChallenge);
            }

            if (null != this.mMask)
            {
                // Mask and frame background get the same texture path and lookup arguments.
                API.UITools.SetRawImage(this.mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path,"default");
            }

            if (null != this.mBg)
            {
                API.UITools.SetRawImage(this.mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path,"default");
            }
        }
        public override void OnShow(VarStore varStore = null)
        {
            // After the base show, ShowHeroImg runs on every show rather than once in OnStart, so
            // the hero ids and pictures are rebuilt from config each time the panel opens.
            base.OnShow(varStore);
            // 展示图片
            ShowHeroImg();
        }

        public override void OnHide()
        {
            base.OnHide();
        }


        // 展示英雄皮肤信息
        private void ShowHeroImg()
        {
            // 兵员提升
            DCapacityRewardSer capacityRewardSer = API.Serial.GetXmlSerializer<DCapacityRewardSer>(string.Empty);
            if (null != capacityRewardSer)
            {
                // The army section uses the capacity reward with ID 1013; when the serializer or
                // that entry is missing, mArmyCntHeroID keeps whatever it held before, which is
                // null until a lookup succeeds.
                DCapacityRewardInfo capacityRewardInfo = capacityRewardSer.GetByID(1013);
                if (null != capacityRewardInfo)
                {
                    this.mArmyCntHeroID = ShowHeroImgByRewardID(capacityRewardInfo.RewardID, mArmyCntHeroImg, mArmyCntHeroNameTxt);
                }
            }

            // 城池挑战
            DGeneralRewardSer generalRewardSer = API.Serial.GetXmlSerializer<DGeneralRewardSer>(string.Empty);
            if (null != generalRewardSer)
            {
                // The challenge section uses the general reward found by GetByRoundLimit(200); its
                // RewardID goes through ToString because ShowHeroImgByRewardID takes a string.
                DGeneralRewardInfo generalRewardInfo = generalRewardSer.GetByRoundLimit(200);
                if(null != generalRewardInfo)
                {
                    mChallengeHeroID = ShowHeroImgByRewardID(generalRewardInfo.RewardID.ToString(), mChallengeHeroImg, mChallengeHeroNameTxt);
                }
            }
        }

        /// <summary>
        /// 根据奖励ID展示奖励的英雄图片和名称
        /// </summary>
        /// <param name="heroImg"></param>
        private string ShowHeroImgByRewardID(string reardID, CPhotoImage heroImg,CText heroText)
        {
            // Returns the item ID of the first award item built from reardID, after showing it as
            // the hero image and suit name; it returns an empty string when the hero serializer is
            // missing or the reward yields no item, leaving image and label unchanged in that
            // case.
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (null == heroSerializer)
            {
                return string.Empty;
            }

            List<string> itemIDList = new List<string>();
            itemIDList.Add(reardID);
            List<AwardItemData> itemList = new List<AwardItemData>();
            // The single reward ID goes in a one-element list because GetAwardItemCellData works
            // on lists; any items after the first are ignored.
            AwardItemCellDataModel.GetAwardItemCellData(itemIDList, ref itemList);
            if(itemList.Count > 0)
            {
                AwardItemData itemData = itemList[0];
                // A null first entry falls through to the empty-string return.
                if(null != itemData)
                {
                    // 展示图片
                    if(null != heroImg)
                    {
                        // The item ID doubles as the texture key and as the hero ID for the lookup
                        // below, so the reward's first item has to be a hero for both to resolve.
                        heroImg.SetTexture(itemData.ItemID, "Default");
                    }
                    // 展示名称
                    HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(itemData.ItemID);
                    if(null != heroText && null != heroInfo)
                    {
                        // The label shows the name keyed by "HeroSuit_" plus the hero's
                        // CharacterSuitID; a suit ID of 12, for instance, yields the key
                        // HeroSuit_12.
                        heroText.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", heroInfo.CharacterSuitID));
                    }

                    // The ID is returned even when no hero info or name was found, so the
                    // section's card can still send it.
                    return itemData.ItemID;
                }
            }
            return string.Empty;
        }

        public override void OnDestroy()
        {
            // The red-point listener is removed with the same delegate OnStart added; each button
            // listener is removed next and its field cleared.
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);

            if (null != this.mTaskBtn)
            {
                this.mTaskBtn.onClick.RemoveListener(this.OnTaskBtnClick);
                this.mTaskBtn = null;
            }

            if (null != this.mArmyCntBtn)
            {
                this.mArmyCntBtn.onClick.RemoveListener(this.OnArmyCntBtnClick);
                this.mArmyCntBtn = null;
            }

            if (null != this.mChallengeBtn)
            {
                this.mChallengeBtn.onClick.RemoveListener(this.OnChallengeBtnClick);
                this.mChallengeBtn = null;
            }

            if (null != this.mExploitBtn)
            {
                this.mExploitBtn.onClick.RemoveListener(this.OnExploitBtnClick);
                this.mExploitBtn = null;
            }

            if (null != this.mBattleArenaBtn)
            {
                this.mBattleArenaBtn.onClick.RemoveListener(this.OnBattleArenaBtnClick);
                this.mBattleArenaBtn = null;
            }

            if (null != this.mCloseBtn)
            {
                this.mCloseBtn.onClick.RemoveListener(this.OnClickBtnClick);
                this.mCloseBtn = null;
            }

            if (null != this.mTask1)
            {
                this.mTask1.onClick.RemoveListener(this.OntTaskClick1);
                this.mTask1 = null;
            }

            if (null != this.mTask2)
            {
                this.mTask2.onClick.RemoveListener(this.OntTaskClick2);
                this.mTask2 = null;
            }

            if (null != this.mTask3)
            {
                this.mTask3.onClick.RemoveListener(this.OntTaskClick3);
                this.mTask3 = null;
            }

            if (null != this.mTask4)
            {
                this.mTask4.onClick.RemoveListener(this.OntTaskClick4);
                this.mTask4 = null;
            }

            if (null != this.mTask5)
            {
                this.mTask5.onClick.RemoveListener(this.OntTaskClick5);
                this.mTask5 = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Payload layout: index 0 holds the red-point type as an int and index 1 whether the dot
        /// should show. For example, RED_TYPE_CHALLENGEREDPOINT with true turns the challenge dot
        /// on; other types fall through the switch, and a null event or empty payload returns
        /// early.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (null == oEvent || oEvent.data.GetCount() <= 0)
            {
                return;
            }

            RedPoint.RedPointType type = (RedPoint.RedPointType) oEvent.data.GetInt(0);
            bool isRed = oEvent.data.GetBool(1);

            switch (type)
            {
                case RedPoint.RedPointType.RED_TYPE_TROOPSREDPOINT:
                    if (null != mArmyRedPointObj)
                    {
                        mArmyRedPointObj.SetActive(isRed);
                    }
                    break;
                case RedPoint.RedPointType.RED_TYPE_CHALLENGEREDPOINT:
                    if (null != mChallengeRedPointObj)
                    {
                        mChallengeRedPointObj.SetActive(isRed);
                    }
                    break;
            }
        }

        /// <summary>
        /// 新手任务点击
        /// </summary>
        private void OntTaskClick1()
        {
            // Card one sends a fixed hero id string, as do cards four and five, unlike cards two
            // and three whose ids come from config.
            var heroStore = VarStore.CreateVarStore();
            heroStore.AddString("Hero4001");
            BubbleEvent bEvent4 = new BubbleEvent(OntTaskClickEvent, heroStore);
            this.DispatchEvent(bEvent4);
        }

        /// <summary>
        /// 新手任务点击
        /// </summary>
        private void OntTaskClick2()
        {
            var heroStore = VarStore.CreateVarStore();
            // Sends mArmyCntHeroID as it stands: null before any successful ShowHeroImg lookup, or
            // an empty string if the last lookup produced no item.
            heroStore.AddString(mArmyCntHeroID);
            BubbleEvent bEvent4 = new BubbleEvent(OntTaskClickEvent, heroStore);
            this.DispatchEvent(bEvent4);
        }

        /// <summary>
        /// 新手任务点击
        /// </summary>
        private void OntTaskClick3()
        {
            var heroStore = VarStore.CreateVarStore();
            // Like card two, but with mChallengeHeroID, filled from the general reward lookup.
            heroStore.AddString(mChallengeHeroID);
            BubbleEvent bEvent4 = new BubbleEvent(OntTaskClickEvent, heroStore);
            this.DispatchEvent(bEvent4);
        }

        /// <summary>
        /// 新手任务点击
        /// </summary>
        private void OntTaskClick4()
        {
            var heroStore = VarStore.CreateVarStore();
            heroStore.AddString("Hero5012");
            BubbleEvent bEvent4 = new BubbleEvent(OntTaskClickEvent, heroStore);
            this.DispatchEvent(bEvent4);
        }

        /// <summary>
        /// 新手任务点击
        /// </summary>
        private void OntTaskClick5()
        {
            var heroStore = VarStore.CreateVarStore();
            heroStore.AddString("Hero5007");
            BubbleEvent bEvent4 = new BubbleEvent(OntTaskClickEvent, heroStore);
            this.DispatchEvent(bEvent4);
        }

        /// <summary>
        /// 新手任务
        /// </summary>
        private void OnTaskBtnClick()
        {
            // Go buttons send no data; the event id alone says which section was pressed.
            var bEvent = new BubbleEvent(OnTaskBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// 新手任务 - 兵员提升
        /// </summary>
        private void OnArmyCntBtnClick()
        {
            var bEvent = new BubbleEvent(OnArmyCntBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// 新手任务 - 城池挑战
        /// </summary>
        private void OnChallengeBtnClick()
        {
            var bEvent = new BubbleEvent(OnChallengeBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// 新手任务 - 跃马边关
        /// </summary>
        private void OnExploitBtnClick()
        {
            var bEvent = new BubbleEvent(OnExploitBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// 新手任务 - 争霸群雄
        /// </summary>
        private void OnBattleArenaBtnClick()
        {
            var bEvent = new BubbleEvent(OnBattleArenaBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }

        private void OnClickBtnClick()
        {
            // The close button only dispatches OnClickBtnClickEvent; the panel does not hide
            // itself here.
            var bEvent = new BubbleEvent(OnClickBtnClickEvent, null);
            this.DispatchEvent(bEvent);
        }
    }
}
