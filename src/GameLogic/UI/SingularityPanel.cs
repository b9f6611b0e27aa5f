/*
 * Shows a study panel for one point on the world map. OnShow reads a WorldBuildInfo from the
 * passed VarStore and sets the favourite icon from CollectPosService. If SingularityDataService
 * has an entry for the tile's server coordinates, it fills progress, player count, study
 * conditions, name, head icon and drop rewards. UpdateUI passes the info to ShowReward, which
 * finds a drop ID in the base config and calls GetReward to split item-group entries into scroll
 * cells and a text block. The study, collect and share buttons open other panels with parameters
 * keyed by the tile's coordinates and the name and level cached by UpdateUI. Army-management
 * replies arrive through a callback registered in OnStart and removed in OnDestroy, and they fill
 * ArmyDataManager's hero lists.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch;
using Civilization.Lanuch.Utils;
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Net;
using System.Text;
using System;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class SingularityPanel : IPanel
    {
        /// <summary>
        /// Sent as the troop count in the army-chooser parameters that SureStudy builds; it starts
        /// at 0.
        /// </summary>
        int mnTroops = 0;
        /// <summary>
        /// Tile being shown, taken from the VarStore in OnShow. Its ServerX and ServerY key every
        /// lookup and every message this panel sends. Most methods read it without a null check, so
        /// they need OnShow to have run with a WorldBuildInfo first.
        /// </summary>
        WorldBuildInfo mWorldBuildInfo = null;
        private const string FreshTimerEvent = "OnRefreshContent";
        private const string SoldierFreshTimerEvent = "OnSoldierRefresh";
        MarchType marchTyep;

        private CImage mImageCollect;
        private Button mShareBtn;
        private Button mCollectBtn;
        private Button mMaskBtn;
        private Button mBtnClose;
        private Button mBtnStudy;

        private CText mTitleText;
        private CText mNPCNameText;
        private CText mOccupyText;
        private CText mRewardDescText;
        private CText mRewardText;
        private CText mAttackTipText;
        private CText mStudyProgressText;
        private CText mPlayerAmountText;
        private CText mStudyCondText;
        private CRawImage headIcon;

        private LoopScrollRect rewardScroll;
        /// <summary>
        /// Whether this tile is in the favourites list, recomputed on every OnShow. OnClickCollect
        /// uses it to choose between sending a delete request and opening the add sub-panel.
        /// </summary>
        private bool mbCollected = false;

        int mPropLimit = 0;
        /// <summary>
        /// Passed to the army chooser after the logic object in SureStudy's parameter store.
        /// </summary>
        string mPropLimitType = null;
        /// <summary>
        /// Name key and level text of the point, cached by UpdateUI so the collect and share
        /// buttons can hand them to their sub-panels; both are null until UpdateUI has run.
        /// </summary>
        string mShareTileName;
        string mShareTileLv;

        public SingularityPanel()
            : base("SingularityPanel", true)
        {
        }

        /// <summary>
        /// Looks up child widgets by hierarchy path and wires the button listeners once. The paths
        /// must match the panel's prefab layout. OnDestroy removes the same listeners.
        /// </summary>
        public override void OnStart()
        {
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnClose = GetChild<Button>("Area/Close");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnStudy = GetChild<Button>("Area/StudyBtn");
            mBtnStudy.onClick.AddListener(SureStudy);

            mTitleText = GetChild<CText>("Area/CText");
            mOccupyText = GetChild<CText>("Area/NpcInfo/NpcDesc");
            mRewardDescText = GetChild<CText>("Area/NpcInfo/RewardDesc");
           
            mRewardText = GetChild<CText>("Area/RewartPart/PropReward/Text");
            mNPCNameText = GetChild<CText>("Area/NpcInfo/Name");

            rewardScroll = GetChild<LoopScrollRect>("Area/RewartPart/ItemRewardScroll");
            // Cells are built as TreasureRewardCell, and ShowReward fills them with
            // TreasureRewardCellData objects from GetReward.
            rewardScroll.SetCellClass<TreasureRewardCell>();
            headIcon = GetChild<CRawImage>("Area/NpcInfo/HeadIcon");

            mCollectBtn = GetChild<Button>("Area/Collect");
            mCollectBtn.onClick.AddListener(OnClickCollect);
            mImageCollect = GetChild<CImage>("Area/Collect/img");

            mShareBtn = GetChild<Button>("Area/BtnShare");
            mShareBtn.onClick.AddListener(OnClickShare);

            mAttackTipText = GetChild<CText>("Area/AttackTip");

            mStudyCondText = GetChild<CText>("Area/NpcInfo/StudyCond/Value");

            //玩家数量
            mPlayerAmountText = GetChild<CText>("Area/NpcInfo/PlayerAmount/Value");

            //研究进度
            mStudyProgressText = GetChild<CText>("Area/NpcInfo/StudyProgress/Value");

            // Because registration happens here and removal in OnDestroy, OnArmyHandler receives
            // army-management messages for the panel's whole lifetime, not only while it is
            // visible.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
        }

        /// <summary>
        /// varStore must be non-null and hold a WorldBuildInfo as its first object: the null
        /// default would throw on the Position assignment below.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // A running redeploy panel is closed before this panel fills itself.
            if (API.UIService.StateRunning<RedeployPanelService>())
            {
                API.UIService.Close<RedeployPanelService>();
            }

            // Rewinds the read position so the object is read from the start, even if the caller
            // already read from this store. A wrong type gives null from the as-cast, and the
            // coordinate reads below would then throw.
            varStore.Position = 0;
            mWorldBuildInfo = varStore.GetObject() as WorldBuildInfo;

            // Reset first, so a stale true from an earlier show does not survive when
            // CollectPosService is not running.
            mbCollected = false;
            if (API.DataService.StateRunning<CollectPosService>())
                mbCollected = API.DataService.Get<CollectPosService>().Contains(mWorldBuildInfo.ServerX, mWorldBuildInfo.ServerY);

            if (mbCollected)
                mImageCollect.ChangeSprite("UI_Main_Map_CancleFav");
            else
                mImageCollect.ChangeSprite("UI_Main_Map_Fav");


            // If there is no service or no info for these coordinates, the widgets keep whatever
            // the previous show wrote into them.
            SingularityDataService singularityDataService = API.DataService.Get<SingularityDataService>();
            if (null != singularityDataService)
            {
                SingularityDataService.SingularityInfo singularityInfo = singularityDataService.GetSingularityInfo(mWorldBuildInfo.ServerX, mWorldBuildInfo.ServerY);
                if (null != singularityInfo)
                    UpdateUI(singularityInfo);
            }
        }

        /// <summary>
        /// Clears the cached hero lists and sends one query per army in ArmyInfoService. The study
        /// button stays disabled until a reply reaches OnArmyGeneralInfo, which enables it again.
        /// If the service is not running or there are no armies, it returns early and leaves the
        /// cache and the button untouched.
        /// </summary>
        private void QueryAllArmyInfo()
        {
            if (!API.DataService.StateRunning<ArmyInfoService>())
            {
                return;
            }

            DictionaryEx<int, ArmyInfo> armyInfos = API.DataService.Get<ArmyInfoService>().ArmyList;

            if (armyInfos == null || armyInfos.Count < 1)
            {
                return;
            }

            ArmyDataManager.Instance.Clear();

            mBtnStudy.interactable = false;
            foreach (var kv in armyInfos)
            {
                QueryArmyInfo(kv.Value.strUID);
            }
        }

        /// <summary>
        /// Request layout is the formation category, then the army UID string; any answer is
        /// handled through OnArmyHandler.
        /// </summary>
        private void QueryArmyInfo(string strArmyId)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)ARMY_FORMATION_CATEGORY.ARMY_FORMATION_CATEGORY_GENERAL);//查询武将
            vs.AddString(strArmyId);

            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, vs);
        }


        /// <summary>
        /// Reads from index p: a timestamp, an army int and a hero count. Then, for each hero, it
        /// reads a UID, recruit time, current soldiers, army index and one more value that is
        /// skipped. Every field is read by position, so this order must match the message layout
        /// exactly.
        /// </summary>
        void OnArmyGeneralInfo(int p, VarStore args)
        {
            int nTimestamp = args.GetInt(p++);
            int strArmy = args.GetInt(p++);


            int nArmyNum = args.GetInt(p++);

            List<General> list = new List<General>();
            for (int i = 0; i < nArmyNum; ++i)
            {
                string strHeroId = args.GetString(p++);
                long lRecruitTime = args.GetInt64(p++);
                int nCurSoldiers = args.GetInt(p++);

                int nArmyIndex = args.GetInt(p++);

                // Skips a per-hero value that is not used here. Without this increment, every
                // later read in the loop would shift by one slot.
                p++;

                // Heroes that GeneralInfoService does not know, or every hero if that service is
                // not running, are dropped, so the list can be shorter than nArmyNum.
                General general = GetGeneralByUID(strHeroId);
                if (general != null)
                {
                    // The per-army soldier count, index and recruit time go onto the clone, not
                    // onto the General object returned by the service.
                    General generalClone = general.Clone();
                    generalClone.nCurSoldiers = nCurSoldiers;
                    generalClone.nArmyIndex = nArmyIndex;
                    generalClone.lRecruitTime = lRecruitTime;
                    list.Add(generalClone);
                }
            }


            // The list is stored under its first hero's strUID and replaces any earlier entry; an
            // empty list stores nothing. Example: two replies listing heroes A,B and then A,C both
            // land under key A, and the second replaces the first.
            if (list.Count > 0)
            {
                if (ArmyDataManager.Instance.armyGeneralInfo.ContainsKey(list[0].strUID))
                {
                    ArmyDataManager.Instance.armyGeneralInfo[list[0].strUID] = list;
                }
                else
                {
                    ArmyDataManager.Instance.armyGeneralInfo.Add(list[0].strUID, list);
                }
            }

            // The button is enabled again after every reply, even one that yields an empty list.
            if (mBtnStudy != null)
            {
                mBtnStudy.interactable = true;
            }
        }

        /// <summary>
        /// The sub-command is read at index 2, so the first two values are skipped; p then points
        /// at the payload handed on. Other sub-commands are ignored.
        /// </summary>
        void OnArmyHandler(VarStore args)
        {
            int p = 2;

            FormationService.SC_SUB_MSG nSubCmd = (FormationService.SC_SUB_MSG)args.GetInt(p++);
            switch (nSubCmd)
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    {
                        OnArmyGeneralInfo(p, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when GeneralInfoService is not running.
        /// </summary>
        General GetGeneralByUID(string strUID)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                return API.DataService.Get<GeneralInfoService>().GetGeneralByUID(strUID);
            }
            return null;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Undoes OnStart's wiring. Each field is set to null after its listener is removed, so a
        /// repeated call skips it. The server callback is unregistered before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mBtnStudy != null)
            {
                mBtnStudy.onClick.RemoveListener(SureStudy);
                mBtnStudy = null;
            }

            if (rewardScroll != null)
            {
                rewardScroll.ClearCells(false);
                rewardScroll = null;
            }

            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }

            if (mCollectBtn != null)
            {
                mCollectBtn.onClick.RemoveListener(OnClickCollect);
                mCollectBtn = null;
            }

            if (mShareBtn != null)
            {
                mShareBtn.onClick.RemoveListener(OnClickShare);
                mShareBtn = null;
            }

            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);

            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            // Closing goes through a UI event dispatched by the panel, not through a direct
            // UIService call.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// When the tile is collected, this sends a delete request with the entry index and the
        /// coordinates. Otherwise it opens the add sub-panel with the coordinates, name and level.
        /// In both cases this panel then closes. mbCollected is not changed here; the next OnShow
        /// recomputes it.
        /// </summary>
        public void OnClickCollect()
        {
            if (mbCollected)
            {
                VarStore varStore = VarStore.CreateVarStore();

                // If CollectPosService is not running, index 0 is sent with the delete request.
                int nIndex = 0;
                if (API.DataService.StateRunning<CollectPosService>())
                    nIndex = API.DataService.Get<CollectPosService>().GetIndex(mWorldBuildInfo.ServerX, mWorldBuildInfo.ServerY);

                // Request order is operation, index, X, Y; the values are read back by position.
                varStore.AddInt((int)CollectPosService.COLLECT_POSINFO_TYPE.COLLECT_POSINFO_TYPE_DEL);//操作
                varStore.AddInt(nIndex);//idx
                varStore.AddInt(mWorldBuildInfo.ServerX);//X坐标
                varStore.AddInt(mWorldBuildInfo.ServerY);//Y坐标

                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REGION, varStore);
            }
            else
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mWorldBuildInfo.ServerX);//X坐标
                varStore.AddInt(mWorldBuildInfo.ServerY);//Y坐标
                varStore.AddString(mShareTileName);
                varStore.AddString(mShareTileLv);

                API.UIService.Open<CollectPosSubPanelService>(varStore);
            }

            API.UIService.Close<SingularityPanelService>();
        }

        /// <summary>
        /// Positions that RuinsBattleDataService reports as invisible cannot be shared, and a
        /// system text is shown instead. Otherwise it opens the share sub-panel with a leading 0,
        /// the coordinates, name and level. Unlike collect, this leaves the panel open.
        /// </summary>
        public void OnClickShare()
        {
            RuinsBattleDataService ruinsBattleDataService = API.DataService.Get<RuinsBattleDataService>();
            if (ruinsBattleDataService.InvisiblePosInfo((int)mWorldBuildInfo.ServerX, (int)mWorldBuildInfo.ServerY))
            {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            varStore.AddInt(mWorldBuildInfo.ServerX);
            varStore.AddInt(mWorldBuildInfo.ServerY);
            varStore.AddString(mShareTileName);
            varStore.AddString(mShareTileLv);

            API.UIService.Open<SharePosSubPanelService>(varStore);
        }

        /// <summary>
        /// Sends a fresh query for this point and then opens the army chooser with a world-map
        /// choose logic. The chooser opens only if it is not already running. Afterwards the main
        /// panel's left-middle part is shown and this panel closes. Nothing happens without a tile.
        /// </summary>
        void SureStudy()
        {
            if (null == mWorldBuildInfo)
                return;

            SingularityDataService singularityDataService = API.DataService.Get<SingularityDataService>();
            if (null != singularityDataService)
            {
                singularityDataService.SendQuerySingularity(mWorldBuildInfo.ServerX, mWorldBuildInfo.ServerY);
            }

            // paramStore carries the logic object and the prop-limit type. varStore holds the
            // logic's own inputs: type, two flags, coordinates, troop count, level and an
            // ArmyForbidden built from nulls. VarStore values are read back by position, so their
            // order matters.
            VarStore paramStore = VarStore.CreateVarStore();
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)ChooseArmyPanelService.ChooseArmyForType.CAFT_NPC);//类型
            varStore.AddBool(false);
            varStore.AddBool(true);
            varStore.AddInt(mWorldBuildInfo.ServerX);//X坐标
            varStore.AddInt(mWorldBuildInfo.ServerY);//Y坐标
            varStore.AddInt(mnTroops);//部队士兵
            varStore.AddInt(mWorldBuildInfo.Level);//势力等级
            varStore.AddObject(new ArmyForbidden(null, null));


            ChooseArmyLogicWorldMap chooseArmyLogic = new ChooseArmyLogicWorldMap(varStore);
            paramStore.AddObject(chooseArmyLogic);
            paramStore.AddString(mPropLimitType);
            if (!API.UIService.StateRunning<ChooseArmyPanelService>())
                API.UIService.Open<ChooseArmyPanelService>(paramStore);

            if (API.UIService.StateRunning<MainPanelService>())
                API.UIService.Get<MainPanelService>().ShowMainLeftMidPart();

            if (API.UIService.StateRunning<SingularityPanelService>())
                API.UIService.Close<SingularityPanelService>();
        }

        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null || tileDetailInfo.ServerX != mWorldBuildInfo.ServerX || tileDetailInfo.ServerY != mWorldBuildInfo.ServerY)
            {
                return;
            }
        }

        /// <summary>
        /// Returns without changing anything if the info is null or the DAJSkillSer serializer is
        /// not loaded. Each text widget is filled only when it exists.
        /// </summary>
        public void UpdateUI(SingularityDataService.SingularityInfo singularityInfo)
        {
            DAJSkillSer skillSerializer = API.Serial.GetXmlSerializer<DAJSkillSer>();
            if (null == singularityInfo  || null == skillSerializer)
                return;

            if (null != mStudyProgressText)
            {
                // Current and maximum study values are cast to long and formatted as currency
                // strings before going into the two-argument format.
                mStudyProgressText.text = API.Text.GetUIString("HeroTalentTree015",
                    new object[] { API.Tools.CurrencyToString((long)singularityInfo.curStudyValue, false), API.Tools.CurrencyToString((long)singularityInfo.maxStudyValue, false) });
            }

            if (null != mPlayerAmountText)
            {
                // The player count is capped at the maximum for display; for example, 12 current
                // with 10 maximum is shown as 10 and 10.
                mPlayerAmountText.text = API.Text.GetUIString("HeroTalentTree015",
                    new object[] { (singularityInfo.curPeople > singularityInfo.maxPeople) ? singularityInfo.maxPeople.ToString() : singularityInfo.curPeople.ToString(), singularityInfo.maxPeople.ToString() });
            }

            if (null != mStudyCondText)
            {
                // Starts with the policy value followed by the PolicyAdd text. For each skill ID
                // with an explorer-type DAJSkillInfo, it appends a "、" separator, the skill name
                // and the paired value through UI_Research_09. IDs with no config are skipped.
                string result = API.StringHelper.StringBuilder(singularityInfo.policy.ToString(), API.Text.GetUIString("PolicyAdd"));
                if (null != singularityInfo.skillIDList)
                {
                    foreach (var item in singularityInfo.skillIDList)
                    {
                        DAJSkillInfo skillInfo = skillSerializer.Get(item.Key.ToString(), HeroAssistDef.AssistJobType.AJT_EXPLORER);
                        if (null != skillInfo)
                        {
                            result = API.StringHelper.StringBuilder(result, "、", API.Text.GetNameString(skillInfo.Name), API.Text.GetUIString("UI_Research_09", new object[] {item.Value }));
                        }
                    }
                }
                mStudyCondText.text = result;
            }

            
            // Cached before the widget checks, so collect and share have the name and level even
            // when the name widgets are missing.
            mShareTileName = singularityInfo.nickName;
            mShareTileLv = singularityInfo.lv.ToString();
            if (null != mNPCNameText)
            {
                mNPCNameText.text = API.Text.GetUIString(singularityInfo.nickName);
            }
            if (null != mTitleText)
            {
                mTitleText.text = API.Text.GetUIString(singularityInfo.nickName);
            }

            // The head icon's sub-resource ID is 10000 plus the city type; for example, CityType 3
            // gives 10003. That ID is combined with BUILD_CENTER and mapped to a prefab path
            // through nSubType. If no pair or atlas is found, the icon keeps its previous texture.
            uint i_SubResID = 10000 + (uint)mWorldBuildInfo.CityType;
            uint i_resCombineID = API.MapTools.GetCombinResID(i_SubResID, (int)MapResType.BUILD_CENTER, 0);
            ResIDMaperPair pair = ResIDMaper.Get().GetResoucePairWithSubReginID(i_resCombineID, 0, mWorldBuildInfo.nSubType);
            if (null != pair)
            {
                UIAtlas iconAtlas = Civilization.Core.Helpers.Helper.Asset.LoadAsset<UIAtlas>(pair.PrefabPath);
                if (null != iconAtlas && null != headIcon)
                {
                    headIcon.texture = iconAtlas.texture;
                }
            }

            ShowReward(singularityInfo);
        }

        /// <summary>
        /// Finds the drop ID in the base config by the info's sub-type and level. A missing config
        /// or a Drop of 0 returns early, which leaves the scroll and text from the previous fill.
        /// </summary>
        void ShowReward(SingularityDataService.SingularityInfo singularityInfo)
        {
            if (rewardScroll == null || mRewardDescText == null || mRewardText == null || mWorldBuildInfo == null || null == singularityInfo)
            {
                return;
            }

            var monsterDropSer = API.Serial.GetXmlSerializer<DDropGroupSerializer>();
            var dbaseConfigSer = API.Serial.GetXmlSerializer<Dbase_configSer>();
            var dItemSer = API.Serial.GetXmlSerializer<DItemGroupSerializer>();
            var dItemSubSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>();
            if (dbaseConfigSer == null || monsterDropSer == null || dItemSer == null || dItemSer == null)
            {
                return;
            }

            Dbase_configInfo bCInfo = dbaseConfigSer.GetByType(singularityInfo.subType, singularityInfo.lv);
            if (bCInfo == null || bCInfo.Drop == 0)
            {
                return;
            }

            List<TreasureRewardCellData> listReward = null;
            string outContent = null;
            GetReward(bCInfo.Drop, false, ref listReward, ref outContent);
            // Any hero-exp or stamina entry shows the text block below the item scroll, which is
            // refilled either way.
            if (!string.IsNullOrEmpty(outContent))
            {
                mRewardText.transform.parent.gameObject.SetActive(true);
                mRewardText.text = API.StringHelper.StringBuilder(outContent);
            }
            else
            {
                mRewardText.transform.parent.gameObject.SetActive(false);
            }
            // GetReward always assigns a new list before it can return, so a drop with nothing
            // found fills the scroll with an empty list.
            rewardScroll.SetObjectsToFill(new ArrayList(listReward));
        }

        /// <summary>
        /// 获取item信息
        /// </summary>
        ///<param name="dropID">drop表ID</param>
        ///<param name="rewardDataList">返回的item名称，和数量</param>
        ///<param name="rewardContent">返回的item描述，直接用于显示</param>
        void GetReward(int dropID,bool special,ref List<TreasureRewardCellData> rewardDataList,ref string rewardContent)
        {
            // Both outputs are reset first, so every early return hands back an empty list and an
            // empty string, never null.
            rewardDataList = new List<TreasureRewardCellData>();
            rewardContent = string.Empty;

            var monsterDropSer = API.Serial.GetXmlSerializer<DDropGroupSerializer>();
            var dbaseConfigSer = API.Serial.GetXmlSerializer<Dbase_configSer>();
            var dItemSer = API.Serial.GetXmlSerializer<DItemGroupSerializer>();
            var dItemSubSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>();
            if (dbaseConfigSer == null || monsterDropSer == null || dItemSer == null || dItemSer == null)
            {
                return;
            }


            DDropGroupInfo monserInfo = null;
            // The drop ID selects a drop group whose ItemGroupList names the item groups to
            // expand.
            monserInfo = monsterDropSer.GetByItemGroupID(dropID);
            if (monserInfo == null || monserInfo.ItemGroupList == null)
            {
                return;
            }

            List<string> rewardDescList = new List<string>();
            bool bHaveStemina = false;



            List<DItemGroupInfo.SubItem> tempSubItemList = new List<DItemGroupInfo.SubItem>();

            // Gathers the primary, affiliate and random sub-items of every item group into one
            // list, in that order. Groups with no config are skipped.
            for (int i = 0; i < monserInfo.ItemGroupList.Count; i++)
            {
                DItemGroupInfo item = null;
                item = dItemSer.GetByItemGroupID(monserInfo.ItemGroupList[i].ItemName);
                if (item == null)
                    continue;
                List<DItemGroupInfo.SubItem> primaryItemList = item.PrimaryItemsList;
                List<DItemGroupInfo.SubItem> affiliateItemList = item.AffilateItemsList;
                List<DItemGroupInfo.SubItem> randomItemList = item.RandomItemsList;
                tempSubItemList.AddRange(primaryItemList);
                tempSubItemList.AddRange(affiliateItemList);
                tempSubItemList.AddRange(randomItemList);
            }

            // Hero experience and stamina entries become text lines. Every other type becomes a
            // scroll cell with its icon string and amount. The cell flag is true when special is
            // set; otherwise it is true unless rewardAmountPercent is -1. For example, a percent
            // of 50 gives true and -1 gives false.
            for (int itemIndex = 0; itemIndex < tempSubItemList.Count; itemIndex++)
            {
                string iconString = tempSubItemList[itemIndex].itemSubTypeStr;
                switch (tempSubItemList[itemIndex].itemType)
                {
                    case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_HERO_EXP:
                        rewardDescList.Add(API.Text.GetUIString("UI_WorldTreasure_08", new object[] { tempSubItemList[itemIndex].rewardAmount.ToString() }));
                        break;
                    case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_STAMINA:
                        rewardDescList.Add(API.Text.GetUIString("UI_WorldTreasure_05", new object[] { tempSubItemList[itemIndex].rewardAmount.ToString() }));
                        bHaveStemina = true;
                        break;
                    default:
                        rewardDataList.Add(new TreasureRewardCellData(iconString, tempSubItemList[itemIndex].rewardAmount,
                        special == true ? true : tempSubItemList[itemIndex].rewardAmountPercent == -1 ? false : true));
                        break;
                }
            }

            //特殊情况:英雄经验描述放在其他奖励下面
            if (rewardDescList != null && rewardDescList.Count > 0)
            {
                StringBuilder result = new StringBuilder(256);
                result.Remove(0, result.Length);
                for (int i = 0; i < rewardDescList.Count; i++)
                {
                    result.Append(rewardDescList[i]);
                    result.Append("\r\n");
                }

                rewardContent = result.ToString();
            }

        }
    }
}
