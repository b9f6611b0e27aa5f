/*
 * Drives the hero-challenge popup. OnStart looks up child widgets, wires their clicks and builds a
 * row of five pooled army items. Each OnShow then passes a VarStore to FreshPanel, which reads its
 * fields in a fixed order and hands them to ShowArmyInfo, ShowAward and ShowGeneralReward. Button
 * presses become UIEvent or BubbleEvent dispatches with the constants below, and handling them is
 * left to listeners. mTenthLevel and mTertainID, set by FreshPanel, feed the background choice and
 * the reward pick. OnDestroy returns the pooled items and unhooks the button and toggle listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.Launch;
using Civilization.Core;
using Civilization.Core.Event;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Pools;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class ChallengePanel : IPanel
    {

        /// <summary>
        /// Dispatched from OnShow only after FreshPanel has applied the data, so a listener sees
        /// the filled panel.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1002;
        /// <summary>
        /// Same value as GernalRewardItemCell.GETREWARD; here it is sent as a BubbleEvent carrying
        /// the reward's AwardID first and Level second.
        /// </summary>
        public const int GETREWARD = 20001;//通用单元格领取按钮点击
        /// <summary>
        /// Used two ways: the panel dispatches it when the attack button is clicked, and it is also
        /// the event ID the panel listens for on each ChooseArmySureItem to learn that a hero was
        /// clicked.
        /// </summary>
        public const int Attack = 10001;                //开始挑战
        public const int ClickFormation = 10002;    //布阵
        /// <summary>
        /// Raised by OnClickHeroHandler with a VarStore holding the clicked General followed by the
        /// integer 3.
        /// </summary>
        public const int ClickHero = 10003;
        public const int ClickSkip = 10004;       //英雄挑战跳过按钮点击事件
        public const int ClickReward = 10005;     //点击英雄挑战金币领取按钮
        public const int ClickRank = 10006; //查看挑战英雄排行
        private CButton mMask;
        private CButton mClose;
        private CText mTile;
        private CText mProcessTile;
        private CText mProcess;
        private CText mFormationName;
        private CText mArmyCount;

        
        private CButton mAttack;
        private CButton mSkip;
        private CText mShowMessage;
        private CButton BtnCountRwd;
        private CButton BtnRank;
        private GameObject EffectRedPoint;

        private CButton mFormationBtn;
        private CText mTips;
        private CPhotoImage mHeroPhoto;
        private CText mHeroNameTxt;
        private LoopScrollRect mLoopHorizontalScrollRect;

        private HorizontalLayoutGroup layoutGroup;

        private CImage mMaskImage;

        private CRawImage Terrian;
        /// <summary>
        /// Filled with five pooled items in OnStart; stays empty if the container or pool is
        /// missing, and OnDestroy pushes their roots back to the same pool.
        /// </summary>
        private List<ChooseArmySureItem> mArmyGeneralInfo = null;
            
        private CToggle mToggle;




        /// <summary>
        /// Terrain ID read by FreshPanel; ShowArmyInfo uses it to build the background config key
        /// in its default case.
        /// </summary>
        private int mTertainID;
        /// <summary>
        /// Current level read by FreshPanel; it selects the CityBattle background on every tenth
        /// level and is the threshold for unreached rewards in ShowGeneralReward.
        /// </summary>
        private int mTenthLevel;
        /// <summary>
        /// Set by FreshPanel; true shows the skip button and hides the count-reward and rank
        /// buttons.
        /// </summary>
        private bool mActiveSkip;
        private Dictionary<int, GernalRewardItemData> mRewardDic;

        private const string NormalStar = "UI_CardInfo_FullStar";                       //普通星星
        private const string RedStar = "UI_CardInfo_UpgradeStar";                        //进阶星星
        protected GridLayoutGroup mStarsLayOut;

        // 英雄挑战奖励
        private PropItemBase mGeneralChallengRewardItem = null;
        private CButton mGeneralChallengGetBtn = null;
        private CText mGeneralChallengGetStateTxt = null;
        /// <summary>
        /// Reward currently shown by ShowGeneralReward, or null; GetGeneralChallengeRewardBtnClick
        /// reads it to build the claim event.
        /// </summary>
        private GernalRewardItemData mGeneralChallengeRewardData = null;

        public ChallengePanel()
            : base("ChallengePanel",true)
        {

        }

        /// <summary>
        /// Binds widgets by their path under the panel root and hooks their clicks; the reward
        /// PropItem node, the army container and pool, and the toggle are optional and checked for
        /// null.
        /// </summary>
        public override void OnStart()
        {
            mMask = GetChild<CButton>("Mask");
            // Mask and close button share one handler, so both raise the close event.
            mMask.onClick.AddListener(OnClickMaskHandler);

            mClose = GetChild<CButton>("btnClose");
            mClose.onClick.AddListener(OnClickMaskHandler);

            mTile = GetChild<CText>("Tile");
            mProcessTile = GetChild<CText>("TopInfo/Process");
            mProcess = GetChild<CText>("TopInfo/Process/Process");
            mFormationName = GetChild<CText>("TopInfo/FormationName/FormationName");
            mArmyCount = GetChild<CText>("TopInfo/ArmyCount/ArmyCount");
            mTips = GetChild<CText>("Tips");
            mShowMessage = GetChild<CText>("Tips2");

            mAttack = GetChild<CButton>("Buttons/Attack");
            mAttack.onClick.AddListener(OnClickAttackHandler);
            mSkip = GetChild<CButton>("Buttons/Skip");
            mSkip.onClick.AddListener(OnSkipChallengeHanlder);
            BtnCountRwd = GetChild<CButton>("BtnCountRwd");
            // Clicks on the counter reward area and on its PropItem icon both raise ClickReward.
            BtnCountRwd.onClick.AddListener(OnGetRewardHandler);
            BtnRank = GetChild<CButton>("BtnRank");
            BtnRank.onClick.AddListener(OnClickRank);
            EffectRedPoint = GetChild("BtnCountRwd/Effect");
            
            GameObject rewardItemNode = GetChild("BtnCountRwd/PropItem");
            if (rewardItemNode != null)
            {
                mGeneralChallengRewardItem = rewardItemNode.AddComponent<PropItemBase>();
                mGeneralChallengRewardItem.Init(OnGetRewardHandler);
            }
            mGeneralChallengGetBtn = GetChild<CButton>("BtnCountRwd/ObtainBtn");
            mGeneralChallengGetBtn.onClick.AddListener(GetGeneralChallengeRewardBtnClick);
            mGeneralChallengGetStateTxt = GetChild<CText>("BtnCountRwd/StateTxt");

            mFormationBtn = GetChild<CButton>("FormationBtn");
            mFormationBtn.onClick.AddListener(OnClickFormationBtnHandler);

            mStarsLayOut = GetChild<GridLayoutGroup>("TopInfo/Head/stars");
            mHeroPhoto = GetChild<CPhotoImage>("TopInfo/Head/HeadBg/HeroHead");
            mHeroNameTxt = GetChild<CText>("TopInfo/HeroName/Name");
            mLoopHorizontalScrollRect = GetChild<LoopScrollRect>("LoopHorizontalScrollRect");
            layoutGroup = GetChild<HorizontalLayoutGroup>("LoopHorizontalScrollRect/Content");
            mMaskImage = GetChild<CImage>("LoopHorizontalScrollRect");
            Terrian = GetChild<CRawImage>("Frame/UpArea");
            GameObject container = GetChild("GeneralList");
            PrefabPools armypool = API.GlobalPool.PopPool("ChooseArmySureItem");
            mArmyGeneralInfo = new List<ChooseArmySureItem>();
            if (container != null && armypool != null)
            {
                // Builds exactly five items, each named by its index from "0" to "4", and
                // subscribes to each one's hero-click event.
                for (int i = 0; i < 5; i++)
                {
                    GameObject go = armypool.PopItem();
                    go.transform.SetParent(container.transform, false);
                    go.transform.localScale = Vector3.one;
                    go.name = i.ToString();
                    ChooseArmySureItem item = new ChooseArmySureItem(go);
                    item.OnStart();
                    item.AddEventListener(Attack, OnClickHeroHandler);
                    mArmyGeneralInfo.Add(item);
                }
            }

            //显示奖励
            mLoopHorizontalScrollRect.SetCellClass<ChallengeAwardItem>();


            mToggle = GetChild<CToggle>("Troggle");
            if (mToggle != null)
            {
                // Kept hidden here; FreshPanel shows or hides it from the bActive flag.
                mToggle.gameObject.SetActive(false);
                // The key joins the account and server ID, so the skip choice is stored per
                // account per server.
                string userDataKey = API.StringHelper.StringBuilder("SkipChallengeMovie" , API.Role.Account , API.Role.ServerID);
                // PlayerPrefs.GetInt returns 0 for a missing key, so a first visit starts with the
                // toggle off.
                int skipMovie = PlayerPrefs.GetInt(userDataKey);
                if (skipMovie == 1 )
                {
                    mToggle.isOn = true;
                }
                else
                {
                    mToggle.isOn = false;
                }
                // Added after isOn is set, so restoring the saved value here does not write it
                // straight back.
                mToggle.onValueChanged.AddListener(OnToggleChange);
            }
        }
        /// <summary>
        /// Persists the toggle as 1 or 0 under the same per-account key that OnStart reads; a null
        /// toggle writes nothing.
        /// </summary>
        private void OnToggleChange(CToggle toggle)
        {
            string userDataKey = API.StringHelper.StringBuilder("SkipChallengeMovie", API.Role.Account, API.Role.ServerID);
            if (toggle != null)
            {
                if (toggle.isOn)
                {
                    PlayerPrefs.SetInt(userDataKey, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(userDataKey, 0);
                }
            }
        }

        private void OnClickRank()
        {
            DispatchEvent(new UIEvent(ClickRank));
        }

        private void OnGetRewardHandler()
        {
            DispatchEvent(new UIEvent(ClickReward));
        }

        private void OnSkipChallengeHanlder()
        {
            DispatchEvent(new UIEvent(ClickSkip));
        }

        /// <summary>
        /// Turns a hero click from a ChooseArmySureItem into a ClickHero event; anything that is
        /// not a UIEvent whose first data object is a General is ignored.
        /// </summary>
        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {

                UIEvent uiEvent = bEvent as UIEvent;
                if (uiEvent != null)
                {
                    General general = uiEvent.data.GetObject(0) as General;
                    if (general != null)
                    {
                        //点击上帗查看将领
                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddObject(general);
                        vs.AddInt(3);   //挑战
                        DispatchEvent(new UIEvent(ClickHero, vs));

                    }

                }
            }
        }
     
        /// <summary>
        /// Reads the VarStore strictly in sequence: name, tip, terrain ID, toggle visibility,
        /// progress text, award string, level, formation, army count, tips, hero list, skip flag,
        /// glory-award flag, reward dictionary. Adding or moving a field on the sending side needs
        /// the same change here. A null store leaves the panel as it was.
        /// </summary>
        public void FreshPanel(VarStore varStore)
        {
            if (varStore != null)
            {
                // Rewinds so reading starts at the first field whatever position the store was
                // left at.
                varStore.Position = 0;
                string name = varStore.GetString();
                string strTip = varStore.GetString();
                mTertainID = varStore.GetInt();
                bool bActive = varStore.GetBool();
                string process = varStore.GetString();
                string strAward = varStore.GetString();
                mTenthLevel = varStore.GetInt();
                DFormationInfo formation = varStore.GetObject() as DFormationInfo;
                long shows = varStore.GetInt64();
                string tips = varStore.GetString();

                mTile.text = API.Text.GetNameString(name);
                mProcessTile.text = process;
                mProcess.text = mTenthLevel.ToString();
                // formation must be non-null here because its Name is read without a check.
                mFormationName.text = API.Text.GetUIString(formation.Name);
                // The count arrives as a 64-bit value and is shown as plain digits.
                mArmyCount.text = shows.ToString();
                if (mTips != null)
                {
                    mTips.text = API.Text.GetUIString(tips);
                }

                mShowMessage.text = API.Text.GetUIString(strTip);

                List<General> list = varStore.GetObject() as List<General>;
                // Runs after mTenthLevel and mTertainID are set, since ShowArmyInfo uses both to
                // choose the background.
                ShowArmyInfo(list, formation);
                mActiveSkip = varStore.GetBool();
                // Skip and the reward/rank buttons are mutually exclusive: true shows only skip,
                // false shows only reward and rank.
                mSkip.gameObject.SetActive(mActiveSkip);
                BtnCountRwd.gameObject.SetActive(!mActiveSkip);
                BtnRank.gameObject.SetActive(!mActiveSkip);
                ShowAward(strAward);
                bool bGloryAward = varStore.GetBool();
                SetAwardEffect(bGloryAward);

                mRewardDic = varStore.GetObject() as Dictionary<int, GernalRewardItemData>;
                // Follows the read of mTenthLevel, which ShowGeneralReward compares reward levels
                // against.
                ShowGeneralReward(mRewardDic);
                if (mToggle != null)
                {
                    mToggle.gameObject.SetActive(bActive);
                }
            }
        }

        /// <summary>
        /// Replaces the raw progress string set by FreshPanel with the formatted UIchallenge005
        /// text for the given value.
        /// </summary>
        public void UpdateProcessText(int process)
        {
            if (mProcessTile != null)
            {
                mProcessTile.text = API.Text.GetUIString("UIchallenge005", process);
            }
        }

        /// <summary>
        /// 显示英雄挑战奖励item：优先显示可领取的奖励，否则显示等级大于当前关卡的未达成奖励
        /// </summary>
        /// <param name="rewardDic"></param>
        private void ShowGeneralReward(Dictionary<int, GernalRewardItemData> rewardDic)
        {
            // Does nothing when any of the three reward widgets was not found in OnStart.
            if (mGeneralChallengRewardItem == null  || mGeneralChallengGetStateTxt == null || mGeneralChallengGetBtn == null)
                return;

            if (rewardDic == null)
            {
                mGeneralChallengRewardItem.gameObject.SetActive(false);
                mGeneralChallengGetStateTxt.gameObject.SetActive(false);
                mGeneralChallengGetBtn.gameObject.SetActive(false);
                return;
            }

            GernalRewardItemData currentRewardData = null;
            // Dictionary order decides the pick: the first entry that is claimable, or the first
            // unreached one with a level above mTenthLevel, wins, so entries are not sorted by
            // level here.
            foreach (KeyValuePair<int, GernalRewardItemData> item in rewardDic)              //找到一个可以领取的奖励
            {
                // Example: with entries in the order level 10 claimed, level 20 not reached, level
                // 30 claimable and mTenthLevel 15, the level-20 entry is picked and shown with its
                // requirement text, not the claimable level-30 one.
                if (item.Value.State == GernaerRewardStatus.GENERAL_REWARD_STATUS_CAN_GET)
                {
                    currentRewardData = item.Value;
                    break;
                }
                else if ((item.Value.State == GernaerRewardStatus.GENERAL_REWARD_STATUS_CANNOT)
                    && (item.Value.Level > mTenthLevel))        //找到"还没挑战"、且"等级大于"当前章节的
                {
                    currentRewardData = item.Value;
                    break;
                }
            }

            // Stored even when null, so the claim button has nothing to send once no reward
            // qualifies.
            mGeneralChallengeRewardData = currentRewardData;
            if (currentRewardData != null)
            {
                mGeneralChallengRewardItem.gameObject.SetActive(true);
                mGeneralChallengRewardItem.SetData(currentRewardData);
                // Claimable shows the claim button and hides the state text; not reached hides the
                // button and shows UI_HeroChallenge_03 with the reward level.
                switch (currentRewardData.State)
                {
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CAN_GET:                 //可领取
                        {
                            mGeneralChallengGetStateTxt.gameObject.SetActive(false);
                            mGeneralChallengGetBtn.gameObject.SetActive(true);
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CANNOT:                  //未达成
                        {
                            mGeneralChallengGetStateTxt.gameObject.SetActive(true);
                            mGeneralChallengGetStateTxt.text = API.Text.GetUIString("UI_HeroChallenge_03", currentRewardData.Level);
                            mGeneralChallengGetBtn.gameObject.SetActive(false);
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_DONE:                    //已领取
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_NONE:                    //未知状态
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
        /// Sends AwardID first and Level second; listeners must read them in that order.
        /// </summary>
        private void GetGeneralChallengeRewardBtnClick()
        {
            if (mGeneralChallengeRewardData != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mGeneralChallengeRewardData.AwardID);
                varStore.AddInt(mGeneralChallengeRewardData.Level);
                DispatchEvent(new BubbleEvent(GETREWARD, varStore));
            }
        }

        /// <summary>
        /// Shows or hides the red-point effect on the counter reward button; FreshPanel drives it
        /// from the glory-award flag.
        /// </summary>
        public void SetAwardEffect(bool active)
        {
            if (EffectRedPoint != null)
            {
                EffectRedPoint.SetActive(active);
            }
        }


        /// <summary>
        /// varStore defaults to null, in which case FreshPanel changes nothing but AFTER_SHOW_PANEL
        /// is still dispatched.
        /// </summary>
        public override void OnShow(VarStore varStore=null)
        {
            base.OnShow();
            FreshPanel(varStore);
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
           
        }


        /// <summary>
        /// Displays only the first General in the list: head texture, stars from colour and stage,
        /// evolved card name plus level, then a background texture. An empty list or a missing
        /// serializer leaves the previous display untouched.
        /// </summary>
        private void ShowArmyInfo(List<General> list, DFormationInfo formation)
        {
            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer info = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty);
            if (list == null || list.Count < 1 || info == null || serializer == null)
            {
                return;
            }
            General general = list[0];

            mHeroPhoto.SetTexture(API.UITools.GetHeroPath(general.strID));     //初始化武将头像

            HeroManager.Instance.SetHereStar(mStarsLayOut, general.nColor, general.nStage, HeroManager.Card_Type.HeroCard);       //初始化星星

            string _name = string.Empty;
            HeroManager.Instance.GetEvoCardName(general.strID, ref _name);
            mHeroNameTxt.text = API.StringHelper.StringBuilder(_name, " ", API.Text.GetUIString("Global_Level", general.nLevel.ToString()));   //初始化武将名字

            // The soldier type starts from nSoldier and is replaced by the sub-type's main type
            // when the level-type table has an entry for nSoldierLvType.
            General.SoldierType type = (General.SoldierType)general.nSoldier;
            SoldierLvTypeInfo lvInfo = serializer.GetSoldierInfoByType(general.nSoldierLvType);
            if (lvInfo != null)
            {
                type = (General.SoldierType)info.GetSoldierType(lvInfo.SubType);
            }
            string res = string.Empty;
            // Any level divisible by 10, including 0, uses CityBattle regardless of soldier type.
            // Example: level 20 gives CityBattle, level 23 with SoldierType1 gives Calvary, and
            // level 23 with an unlisted type reads the config string "background_" plus the
            // terrain ID.
            if (mTenthLevel % 10 == 0)
            {
                res = "CityBattle";
            }
            else
            {
                switch (type)
                {
                    case General.SoldierType.SoldierType0:
                    case General.SoldierType.SoldierType2:
                        res = "Footman";
                        break;
                    case General.SoldierType.SoldierType1:
                        res = "Calvary";
                        break;
                    default:
                        res = API.Text.GetGameConfigString("background_" + mTertainID);
                        break;
                    }

            }

            // An empty resource name leaves the current terrain texture in place.
            if (!string.IsNullOrEmpty(res))
                API.UITools.SetRawImage(Terrian, ResourceDefine.BattleTexture, res, "default");
        }

        //显示奖励
        private void ShowAward(string strArard)
        {
           
            // Old cells are cleared first, and RefillCells below rebuilds the strip from whatever
            // data was set.
            mLoopHorizontalScrollRect.ClearCells(false);
            int nLenght = 0;
            RectTransform rt = mLoopHorizontalScrollRect.GetComponent<RectTransform>();
            int nCellCount = (int)(rt.sizeDelta.x / 100f);

            if (!string.IsNullOrEmpty(strArard))
            {
                List<string> auwardlist = new List<string>();
                // The single award string is wrapped in a list and expanded by
                // API.CommonUI.GetAward into cell data for the scroll rect.
                auwardlist.Add(strArard);
                List<AwardItemCellData> awardCellList = new List<AwardItemCellData>();
                API.CommonUI.GetAward(auwardlist, ref awardCellList);
                if (awardCellList != null)
                {
                    nLenght = awardCellList.Count;

                    mLoopHorizontalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(awardCellList));
                }
            }
            // Runs even when no award string was given, after the old cells were cleared.
            mLoopHorizontalScrollRect.RefillCells();

            float mask_left = 0;

           
                mask_left = 0;

            
            mMaskImage.raycastTarget = true;
            layoutGroup.padding.left = (int)mask_left;
        }



        public override void OnHide()
        {
            base.OnHide();
        }


        /// <summary>
        /// Reverses OnStart: each army item loses its hero listener, is destroyed and has its root
        /// returned to the ChooseArmySureItem pool. Then the widget listeners are removed and
        /// references cleared before base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            if (mArmyGeneralInfo != null && mArmyGeneralInfo.Count > 0)
            {
                PrefabPools armypool = API.GlobalPool.PopPool("ChooseArmySureItem");
                ChooseArmySureItem temp = null;
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    temp = mArmyGeneralInfo[i];
                    if (temp != null)
                    {
                        temp.RemoveEventListener(Attack, OnClickHeroHandler);
                        temp.OnDestroy();
                        if (armypool != null)
                        {
                            armypool.PushItem(temp.mRoot);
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

            if (mLoopHorizontalScrollRect != null)
            {
               mLoopHorizontalScrollRect.ClearCells(false);
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickMaskHandler);
                mClose = null;
            }

            // Unity's implicit bool test on an Object is false for null or destroyed objects.
            if (mSkip)
            {
                mSkip.onClick.RemoveListener(OnSkipChallengeHanlder);
                mSkip = null;
            }

            if (BtnCountRwd != null)
            {
                BtnCountRwd.onClick.RemoveListener(OnGetRewardHandler);
                BtnCountRwd = null;
            }

            if (BtnRank != null)
            {
                BtnRank.onClick.RemoveListener(OnClickRank);
                BtnRank = null;
            }

            if (mToggle != null)
            {
                mToggle.onValueChanged.RemoveListener(OnToggleChange);
                mToggle = null;
            }

            if (mGeneralChallengGetBtn != null)                                         //将领挑战奖励领取
            {
                mGeneralChallengGetBtn.onClick.RemoveListener(GetGeneralChallengeRewardBtnClick);
                mGeneralChallengGetBtn = null;
            }

            mRewardDic = null;
            base.OnDestroy();
        }


        #region 处理按钮事件
        /// <summary>
        /// Closing is left to listeners of UIEVENT_CLOSE; the panel does not hide itself here.
        /// </summary>
        private void OnClickMaskHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        private void OnClickAttackHandler()
        {
            DispatchEvent(new UIEvent(Attack));
        }

        private void OnClickFormationBtnHandler()
        {
            DispatchEvent(new UIEvent(ClickFormation));
        }

        #endregion
    }
}
