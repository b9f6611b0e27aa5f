/*
 * Runs a world-map panel for one big-treasure tile. It shows the tile's configured rewards,
 * defender counts, refresh countdown and claim limits, and lets the player attack, auto-attack,
 * group-attack, bookmark or share the tile. OnShow reads the tile coordinates, treasure ID and
 * treasure type, fills the static parts from config serializers, then either applies cached tile
 * details or requests them; UpdateTileDetail fills the live parts once matching details exist.
 * While rewards are shown, every army's heroes are queried, and the attack button stays disabled
 * until the first reply arrives through the custom callback registered in OnStart. Most actions
 * pack coordinates and tile name or level into a VarStore, open another panel and close this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Random = System.Random;


namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel state lives in fields set by OnShow, ShowReward and UpdateTileDetail and read later by
    /// the button handlers. The handlers therefore send whatever values the most recent show and
    /// tile update left behind.
    /// </summary>
    public class BigTreasurePanel : IPanel
    {
        /// <summary>
        /// Tile coordinates taken from the show payload. They key the tile cache, building lookup,
        /// bookmarks, sharing and every attack payload, and are cast to ushort for world lookups.
        /// </summary>
        int mnDatax, mnDatay;
        /// <summary>
        /// Defender soldier count from the NPC army config. It is only overwritten when that config
        /// lookup succeeds, so otherwise it keeps its previous value.
        /// </summary>
        int mnTroops;

        /// <summary>
        /// Treasure config ID and treasure type from the show payload. ShowReward and
        /// UpdateTileDetail use them to look up reward and type config.
        /// </summary>
        private int mnTreasureID;
        private int mnTreasureType;

        /// <summary>
        /// Defender level taken from the last tile detail applied; passed into both attack
        /// payloads.
        /// </summary>
        private int mLevel;
        private const string FreshTimerEvent = "OnRefreshContent";
        /// <summary>
        /// Timer name for the defender refresh countdown. UpdateTileDetail destroys any timer with
        /// this name before creating a new one, so only one countdown runs at a time.
        /// </summary>
        private const string SoldierFreshTimerEvent = "OnSoldierRefresh";
        private MarchType marchTyep;

        private CImage mImageCollect;
        private Button mShareBtn;
        private Button mCollectBtn;
        private Button mMaskBtn;
        private Button mBtnClose;
        private Button mBtnAttack;
        private Button mBtnAutoAttack;
        private Button mBtnGroupAttack;
        private CText mTitleTxt;
        private CText mDurTxt;
        private CText mArmyTxt;
        private CText mRestArmyTxt;
        private CText mNpcInfoTitleTxt;
        private CText mOccupyText;
        private CText mRewardDescText;
        private CText mRewardText;
        private CText mRefreshTimeText;
        private CText mAttackTipText;
        private CRawImage headIcon;
        private LoopScrollRect rewardScroll;
        /// <summary>
        /// Whether the tile is already bookmarked. It decides both the collect icon sprite and
        /// whether OnClickCollect deletes the bookmark or opens the bookmark panel.
        /// </summary>
        private Boolean mbCollected;
        private int mPropLimit;

        /// <summary>
        /// When false, both attack handlers only show a message and return.
        /// </summary>
        private bool mbChuzheng = true;

        private string mPropLimitType;

        /// <summary>
        /// Tile display name key and level text, set in ShowReward and reused by the bookmark and
        /// share payloads.
        /// </summary>
        private string mShareTileName;
        private string mShareTileLv;
        
        /// <summary>
        /// Passes the panel name and a flag to the IPanel base constructor.
        /// </summary>
        public BigTreasurePanel() : base("BigTreasurePanel", true)
        {
  
        }

        /// <summary>
        /// Looks up child widgets by hierarchy path and wires their click listeners. OnDestroy
        /// removes each listener that is added here.
        /// </summary>
        public override void OnStart()
        {
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnClose = GetChild<Button>("Area/Close");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnAttack = GetChild<Button>("Area/AtkLayout/Attack");
            mBtnAttack.onClick.AddListener(SureChuZheng);

            // The auto-attack and group-attack buttons are null-checked, so the panel still works
            // without them. The attack button and the other buttons have no null check.
            mBtnAutoAttack = GetChild<Button>("Area/AtkLayout/AutoAttack");
            if (mBtnAutoAttack != null)
                mBtnAutoAttack.onClick.AddListener(SureAutoChuZheng);
            mBtnGroupAttack = GetChild<Button>("Area/AtkLayout/GroupAttack");
            if (mBtnGroupAttack != null)
            {
                mBtnGroupAttack.onClick.AddListener(OnClickGroupAttackHandler);
                // Group attack is visible only to players holding the guild-build management
                // right.
                mBtnGroupAttack.gameObject.SetActive(
                    API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD));
            }
            mTitleTxt = GetChild<CText>("Area/CText");
            mDurTxt = GetChild<CText>("Area/NpcInfo/Dur/Value");
            mArmyTxt = GetChild<CText>("Area/NpcInfo/Army/Level");
            mRestArmyTxt = GetChild<CText>("Area/NpcInfo/RestArmy/Level");
            mRefreshTimeText = GetChild<CText>("Area/NpcInfo/RefreshTimeTitle/RefreshTime");
            mOccupyText = GetChild<CText>("Area/NpcInfo/NpcDesc");
            mRewardDescText = GetChild<CText>("Area/NpcInfo/RewardDesc");
            mRewardText = GetChild<CText>("Area/RewartPart/PropReward/Text");
            mNpcInfoTitleTxt = GetChild<CText>("Area/NpcInfo/Name");
            rewardScroll = GetChild<LoopScrollRect>("Area/RewartPart/ItemRewardScroll");
            rewardScroll.SetCellClass<TreasureRewardCell>();
            headIcon = GetChild<CRawImage>("Area/NpcInfo/HeadIcon");
            mCollectBtn = GetChild<Button>("Area/Collect");
            mCollectBtn.onClick.AddListener(OnClickCollect);
            mImageCollect = GetChild<CImage>("Area/Collect/img");
            mShareBtn = GetChild<Button>("Area/BtnShare");
            mShareBtn.onClick.AddListener(OnClickShare);

            mAttackTipText = GetChild<CText>("Area/AttackTip");

            // Routes custom message 301 to OnArmyHandler. This is how the army hero replies
            // requested in QueryArmyInfo come back; OnDestroy unregisters it.
            API.Recived.RegistCustomCallback(301, OnArmyHandler);
        }

        /// <summary>
        /// Expects a VarStore holding four ints in this order: x, y, treasure ID, treasure type.
        /// The base is shown without the payload.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            // Closes the redeploy panel if it is open, so the two panels are not shown together.
            if (API.UIService.StateRunning<Service.RedeployPanelService>())
            {
                API.UIService.Close<Service.RedeployPanelService>();
            }

            // Rewinds the store's read cursor so the four GetInt calls start at the first value.
            varStore.Position = 0;
            mnDatax = varStore.GetInt();
            mnDatay = varStore.GetInt();
            mnTreasureID = varStore.GetInt();
            mnTreasureType = varStore.GetInt();
            // ShowReward runs before tile details are applied. It fills config-based text first,
            // and UpdateTileDetail later overwrites the reward-description text with live claimant
            // counts.
            ShowReward();

            mArmyTxt.text = string.Empty;
            // The trailing true is passed to the cache lookup. When nothing is cached, a request
            // is sent and the live fields keep their current contents until UpdateTileDetail gets
            // details for these coordinates.
            TileDetailInfo tileDetailInfo = Helper.worldTileCache.GetTileDetailInfo((ushort) mnDatax, (ushort) mnDatay, true);
            if (tileDetailInfo == null)
            {
                Helper.worldTileCache.RequestTileDedailInfo(mnDatax, mnDatay);
            }
            else
            {
                UpdateTileDetail(tileDetailInfo);
            }

            // Defaults to not bookmarked when the bookmark service is not running.
            mbCollected = false;
            if (API.DataService.StateRunning<Service.CollectPosService>())
            {
                mbCollected = API.DataService.Get<Service.CollectPosService>().Contains(mnDatax, mnDatay);
            }
            if (mbCollected)
            {
                mImageCollect.ChangeSprite("UI_Main_Map_CancleFav");
            }
            else
            {
                mImageCollect.ChangeSprite("UI_Main_Map_Fav");
            }
        }

        /// <summary>
        /// Tries to use the first sprite of the building's resource atlas as the head icon. It
        /// returns false when there is no building at the tile, no resource mapping, an empty atlas
        /// or no extracted sprite, so the caller can fall back to the type icon.
        /// </summary>
        private bool ShowIcon()
        {
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort) mnDatax, (ushort) mnDatay);
            if (buildInfo == null)
                return false;
            var resModelID = (UInt32) ERESOURCEID.FUNCTION;
            ResIDMaperPair pair = ResIDMaper.Get().GetResoucePairWithStyleID(resModelID, buildInfo.Style, buildInfo.nSubType);
            if (null != pair)
            {
                string name = pair.PrefabPath;
                var atlas = Helper.Asset.LoadAsset<UIAtlas>(name, null);
                if (null != atlas && null != atlas.spriteList && atlas.spriteList.Count > 0)
                {
                    var entry = NGUIAtlasSpriteExtractor.ExtractSprite(atlas, 0,false);

                    if (null != entry)
                    {
                        headIcon.texture = entry.tex;
                        // Scales the texture to fit a 300×300 box while keeping its aspect ratio,
                        // using the smaller of the two ratios. For a 600×400 texture, wr=0.5 and
                        // hr=0.75, so r=0.5 and the size becomes 300×200. A 100×150 texture gets
                        // r=2 and is enlarged to 200×300.
                        float wr = 300.0f / entry.tex.width;
                        float hr = 300.0f / entry.tex.height;
                        float r = wr > hr ? hr : wr;
                        headIcon.rectTransform.sizeDelta = new Vector2(entry.tex.width * r, entry.tex.height * r);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the config-driven part of the panel: title, name, description, icon, the reward
        /// grid and text list, the defender troop count and the claim-limit tip. Each early return
        /// leaves every later part untouched.
        /// </summary>
        private void ShowReward()
        {
            if (mOccupyText == null || mNpcInfoTitleTxt == null || headIcon == null || rewardScroll == null)
            {
                return;
            }

            //dropdata
            DDropGroupSerializer dropSerializer = API.Serial.GetXmlSerializer<DDropGroupSerializer>(string.Empty);
            DItemGroupSerializer itemGroupSerializer = API.Serial.GetXmlSerializer<DItemGroupSerializer>(string.Empty);
            DItemPropInfoSer propInfoSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>();
            PropTopLimitSerializer propTopLimitSerializer = API.Serial.GetSerializer<PropTopLimitSerializer>();
            DBigTreasureSerializer bigTreasureSerializer = API.Serial.GetXmlSerializer<DBigTreasureSerializer>();
            DBigTreasureTypeSer bigTreasureTypeSer = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>();

            // The drop serializer is not part of this check. It is only dereferenced when the
            // treasure has a drop ID.
            if (bigTreasureSerializer == null || propInfoSer == null || propTopLimitSerializer == null || itemGroupSerializer == null || bigTreasureTypeSer == null)
            {
                return;
            }

            DBigTreasureInfo bigTreasureInfo = bigTreasureSerializer.GetBigTreasureInfo(mnTreasureID);
            DBigTreasureTypeInfo _bigTreasureTypeInfo = bigTreasureTypeSer.GetInfoByTreasureType(mnTreasureType);
            if (bigTreasureInfo == null || _bigTreasureTypeInfo == null)
            {
                return;
            }


            if (mTitleTxt != null)
            {
                mTitleTxt.text = API.Text.GetUIString(_bigTreasureTypeInfo.TypeName);
            }

            // These are stored for the bookmark and share actions, which send the untranslated
            // name key and the level as text.
            mShareTileName = _bigTreasureTypeInfo.Name;
            mShareTileLv  = bigTreasureInfo.Level.ToString();

            mNpcInfoTitleTxt.text = API.Text.GetUIString(mShareTileName);
            mOccupyText.text = API.Text.GetUIString(bigTreasureInfo.Desc(mnTreasureType));
            mRewardDescText.text = API.Text.GetUIString("UI_BigTreasure_02", API.Text.GetUIString(mShareTileName), bigTreasureInfo.AwardCount);

            // The building-atlas icon takes priority; the configured type icon is loaded from the
            // NPC resource path only if that fails and an icon name is set.
            if (!ShowIcon())
            {
                if (!string.IsNullOrEmpty(_bigTreasureTypeInfo.Icon))
                    API.UITools.SetRawImage(headIcon,ResourceDefine.WorldResNPCPath,_bigTreasureTypeInfo.Icon);
            }
           
            // Army queries start here, before reward processing, so they are sent even if the drop
            // lookup below returns early.
            QueryAllArmyInfo();

            List<TreasureRewardCellData> rewardDatas = new List<TreasureRewardCellData>();
            List<string> rewardList = new List<string>();
            bool hasRewardStamina = false;
            if (bigTreasureInfo.DropID != 0) //有普通掉落道具
            {
                DDropGroupInfo _dropGroupInfo = null;
                _dropGroupInfo = dropSerializer.GetByItemGroupID(bigTreasureInfo.DropID);
                if (_dropGroupInfo == null || _dropGroupInfo.ItemGroupList == null)
                {
                    // Returning here skips filling the reward grid, the text list, the troop count
                    // and the attack tip.
                    return;
                }
                
                // Collects every item from every item group in the drop, in order: primary, then
                // affiliate, then random items for each group. Groups missing from config are
                // skipped. Duplicates are not merged, so an item in two groups gets two cells.
                List<DItemGroupInfo.SubItem> propList = new List<DItemGroupInfo.SubItem>();
                for (int i = 0; i < _dropGroupInfo.ItemGroupList.Count; i++)
                {
                    DItemGroupInfo _itemGroupInfo = null;
                    _itemGroupInfo = itemGroupSerializer.GetByItemGroupID(_dropGroupInfo.ItemGroupList[i].ItemName);
                    if (_itemGroupInfo == null)
                        continue;
                    List<DItemGroupInfo.SubItem> primaryItemsList = _itemGroupInfo.PrimaryItemsList;
                    List<DItemGroupInfo.SubItem> affilateItemsList = _itemGroupInfo.AffilateItemsList;
                    List<DItemGroupInfo.SubItem> randomItemsList = _itemGroupInfo.RandomItemsList;
                    propList.AddRange(primaryItemsList);
                    propList.AddRange(affilateItemsList);
                    propList.AddRange(randomItemsList);
                }

                //对道具进行处理
                for (int i = 0; i < propList.Count; i++)
                {
                    //先获取道具的数据
                    DItemPropInfo item = propInfoSer.GetItemConfigInfo(propList[i].itemSubTypeStr);
                    // An item without config is logged and left out of both the grid and the text
                    // list.
                    if (item == null)
                    {
                        LogHelper.LogError(string.Format("Coundt GetItemConfigInfo: {0}", propList[i].itemSubTypeStr));
                        continue;
                    }

                    switch (propList[i].itemType)
                    {
                        // Hero experience and stamina rewards become text lines instead of grid
                        // cells. The continue skips the cell add below for them.
                        case Service.DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_HERO_EXP:
                        {
                            //武将经验不显示icon 
                            rewardList.Add(API.Text.GetUIString("UI_WorldTreasure_08",
                                propList[i].rewardAmount.ToString()));
                            continue;
                        }
                        case Service.DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_STAMINA:
                        {
                            //体力不显示icon 
                            rewardList.Add(API.Text.GetUIString("UI_WorldTreasure_05",
                                propList[i].rewardAmount.ToString()));
                            hasRewardStamina = true;
                            continue;
                        }
                    }
                    //添加到集合中
                    rewardDatas.Add(new TreasureRewardCellData(item.ID, propList[i].rewardAmount,
                        propList[i].rewardAmountPercent != -1));
                }
            }


            // The grid is always refilled, with an empty list when the treasure has no drop. This
            // clears cells from a previous show.
            rewardScroll.SetObjectsToFill(new ArrayList(rewardDatas));

            if (rewardList != null && rewardList.Count > 0)
            {
                StringBuilder reward = new StringBuilder(256);
                reward.Remove(0, reward.Length);
                // Each text reward is followed by a CRLF, so two rewards give "A\r\nB\r\n". The
                // whole text block is hidden when there are none.
                for (int i = 0; i < rewardList.Count; ++i)
                {
                    reward.Append(rewardList[i]);
                    reward.Append("\r\n");
                }
                string propdesc = reward.ToString();

                mRewardText.text =propdesc;
                mRewardText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
               mRewardText.transform.parent.gameObject.SetActive(false);
            }

            //资源地部队信息
            if (bigTreasureInfo != null)
            {
                // Picks the NPC army config from the big-treasure city type and the treasure
                // level, and takes its soldier count as the troop count sent with attacks.
                int nRandID = DSerMgr.Ins.GetCityNpcRandConfigId((int) CityType.CONF_CITY_TYPE_BIG_TREASURE,
                    bigTreasureInfo.Level);
                npc_army_confSerializer confSer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(nRandID);
                if (confSer != null)
                {
                    npc_army_confInfo armyInfo = confSer.GetNpcArmy(nRandID);
                    if (armyInfo != null)
                    {
                        mnTroops = armyInfo.Soliders;
                    }
                }
            }

            if (mAttackTipText != null)
            {
                var tipText = string.Empty;
                // The CD type selects which per-player reward counter to compare with a fixed
                // limit: types 1, 2 and 4 allow 3 and type 3 allows 5. For example, a
                // TreasureRewardCount of 2 shows the available text with (2, 3), and 3 shows the
                // no-available text. Any type not handled here leaves the tip empty.
                switch (bigTreasureInfo.CDType)
                {
                    case 1:
                        var limitAmount = 3;
                        if (API.Role.TreasureRewardCount < limitAmount)
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureAvailable1", API.Role.TreasureRewardCount, limitAmount);
                        }
                        else
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureNoAvailable1");
                        }
                        break;

                    case 2:
                        var limitAmount1 = 3;
                        if (API.Role.GTRewardCount < limitAmount1)
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureAvailable2", API.Role.GTRewardCount, limitAmount1);
                        }
                        else
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureNoAvailable2");
                        }
                        break;

                    case 3:
                        var limitAmount3 = 5;
                        if (API.Role.TribeRewardCount < limitAmount3)
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureAvailable3", API.Role.TribeRewardCount, limitAmount3);
                        }
                        else
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureNoAvailable3");
                        }
                        break;
                    case 4:
                        var limitAmount4 = 3;
                        if (API.Role.PTRewardCount < limitAmount4)
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureAvailable4", API.Role.PTRewardCount, limitAmount4);
                        }
                        else
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureNoAvailable4");
                        }
                        break;
                    case 5:
                        // Type 5 is available when the role position is (0, 0) or equal to this
                        // tile's coordinates. Otherwise it shows a migration error string.
                        if ((API.Role.fltPosX == 0 && API.Role.fltPosZ == 0) || (API.Role.fltPosX == mnDatax && API.Role.fltPosZ == mnDatay))
                        {
                            tipText = API.Text.GetUIString("UI_BigTreasureAvailable5");
                        }
                        else
                        {
                            tipText = API.Text.GetStringPlus("city_migration_error_70");
                        }
                        break;
                }
                mAttackTipText.text = tipText;
            }
        }

        /// <summary>
        /// Clears the shared ArmyDataManager and sends one hero query per army. The attack button
        /// is disabled until OnArmyGeneralInfo handles a reply. If the army service is not running
        /// or has no armies, nothing is cleared and the button keeps its state.
        /// </summary>
        private void QueryAllArmyInfo()
        {
            if (!API.DataService.StateRunning<Service.ArmyInfoService>())
                return;

            var armyInfoList = API.DataService.Get<Service.ArmyInfoService>().ArmyList;
            if (armyInfoList == null || armyInfoList.Count < 1)
            {
                return;
            }
            ArmyDataManager.Instance.Clear();
            mBtnAttack.interactable = false;
            foreach (KeyValuePair<int, ArmyInfo> _kvp in armyInfoList)
            {
                QueryArmyInfo(_kvp.Value.strUID);
            }
        }

        /// <summary>
        /// Request layout: the combined army query sub-type, then the army UID, sent as a city-hero
        /// query.
        /// </summary>
        private void QueryArmyInfo(string strArmyId)
        {
            VarStore sendData = VarStore.CreateVarStore();
            sendData.AddInt((int) SC_ARMY_INFO_QUERY.ENM_AI_QUERY_ARMY_COMBINE);
            sendData.AddString(strArmyId);
            Helper.Net.SendCustom(CustomType.e_Custom_City_Hero_Query, sendData);
        }

        /// <summary>
        /// Reads one army's hero list starting at cursor p: army index, total soldiers, hero count,
        /// then five values per hero. The fifth hero value is skipped with the bare p++. Every
        /// field is consumed even for heroes not found locally, so the cursor stays aligned for the
        /// next hero.
        /// </summary>
        private void OnArmyGeneralInfo(int p, VarStore args)
        {
            int nArmyIndex = args.GetInt(p++);
            int nHerosTotalSoldiers = args.GetInt(p++);
            int nHeroCount = args.GetInt(p++);
            List<General> heroInfos = new List<General>();
            for (int i = 0; i < nHeroCount; i++)
            {
                string strHeroUID = args.GetString(p++); //将领UID
                long heroRecruitTime = args.GetInt64(p++); //将领上次征兵时间
                int heroCurSoldiers = args.GetInt(p++);
                int index = args.GetInt(p++);
                p++;
                General general = GetGeneralByUID(strHeroUID);
                if (general != null)
                {
                    // A clone receives the reply's soldier count, army slot and recruit time, so
                    // the General object held by the general service is not modified.
                    var newGeneral = general.Clone();
                    newGeneral.nCurSoldiers = heroCurSoldiers;
                    newGeneral.nArmyIndex = index;
                    newGeneral.lRecruitTime = heroRecruitTime;
                    heroInfos.Add(newGeneral);
                }
            }

            if (heroInfos.Count > 0)
            {
                // The list is keyed by the first hero's UID, and a repeat reply for that key
                // replaces the old list. An army with no known heroes stores nothing.
                if (ArmyDataManager.Instance.armyGeneralInfo.ContainsKey(heroInfos[0].strUID))
                    ArmyDataManager.Instance.armyGeneralInfo[heroInfos[0].strUID] = heroInfos;
                else
                    ArmyDataManager.Instance.armyGeneralInfo.Add(heroInfos[0].strUID, heroInfos);
            }
            // The button is re-enabled after the first reply of any kind, not after all queried
            // armies have answered.
            if (mBtnAttack != null) mBtnAttack.interactable = true;
        }
        /// <summary>
        /// The sub-message type is read from index 2, and the remaining values go to
        /// OnArmyGeneralInfo starting just after it. Sub-messages other than the army-heroes one
        /// are ignored.
        /// </summary>
        private void OnArmyHandler(VarStore args)
        {
            int p = 2;
            FormationService.SC_SUB_MSG subMsg = (FormationService.SC_SUB_MSG) args.GetInt(p++);
            switch (subMsg)
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                {
                    OnArmyGeneralInfo(p, args);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when the general service is not running, and the caller then skips that
        /// hero.
        /// </summary>
        private General GetGeneralByUID(string strUID)
        {
            if (API.DataService.StateRunning<Service.GeneralInfoService>())
            {
                return API.DataService.Get<Service.GeneralInfoService>().GetGeneralByUID(strUID);
            }
            return null;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes every listener added in OnStart, clears the reward cells and unregisters the
        /// message-301 callback before the base teardown, so replies arriving after destruction are
        /// not routed here.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnAttack!=null)
            {
                mBtnAttack.onClick.RemoveListener(SureChuZheng);
                mBtnAttack = null;
            }
            if (mBtnAutoAttack != null)
            {
                mBtnAutoAttack.onClick.RemoveListener(SureAutoChuZheng);
                mBtnAutoAttack = null;
            }
            if (mBtnGroupAttack != null)
            {
                mBtnGroupAttack.onClick.RemoveListener(OnClickGroupAttackHandler);
                mBtnGroupAttack = null;
            }
            if (rewardScroll != null)
            {
                rewardScroll.ClearCells();
                rewardScroll = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }
            if (mCollectBtn!=null)
            {
                mCollectBtn.onClick.RemoveListener(OnClickCollect);
                mCollectBtn = null;
            }
            if (mShareBtn!=null)
            {
                mShareBtn.onClick.RemoveListener(OnClickShare);
                mShareBtn = null;
            }
            API.Recived.UnRegistCustomCallback(301, OnArmyHandler);
            base.OnDestroy();
        }
        

        /// <summary>
        /// The close button and the background mask both raise the same close event instead of
        /// closing the panel directly.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(UIEventType.BIG_TREASURE_CLOSE));
        }

        /// <summary>
        /// Toggles the bookmark. If the tile is already bookmarked, a delete request is sent with
        /// the bookmark index, which is 0 when the bookmark service is not running, followed by x
        /// and y. If not, the bookmark sub-panel is opened with x, y, name key and level. The panel
        /// closes in both cases, so the icon is not updated in place.
        /// </summary>
        public void OnClickCollect()
        {
            if (mbCollected)
            {
                VarStore var = VarStore.CreateVarStore();
                int nCustomIndex = 0;
                if (API.DataService.StateRunning<Service.CollectPosService>())
                {
                    nCustomIndex = API.DataService.Get<Service.CollectPosService>().GetIndex(mnDatax, mnDatay);
                }
                var.AddInt(CustomType.e_Custom_Collect_Pos_Del);
                var.AddInt(nCustomIndex);
                var.AddInt(mnDatax);
                var.AddInt(mnDatay);
                Helper.Net.SendCustom(CustomType.e_Custom_Collect_Index, var);
            }
            else
            {
                //打开收藏界面
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mnDatax);
                varStore.AddInt(mnDatay);
                varStore.AddString(mShareTileName);
                varStore.AddString(mShareTileLv);
                API.UIService.Open<Service.CollectPosSubPanelService>(varStore);

            }
            API.UIService.Close<Service.BigTreasurePanelService>();
        }

        /// <summary>
        /// Sharing is refused with a message when the ruins-battle service reports the position as
        /// invisible. Otherwise the share panel gets the share type, x, y, name key and level in
        /// that order. The service is fetched without a running check.
        /// </summary>
        public void OnClickShare()
        {
            var ruinsBattleDataService = API.DataService.Get<Service.RuinsBattleDataService>();
            if (ruinsBattleDataService.InvisiblePosInfo(mnDatax, mnDatay))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text);
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)E_FriendShare.E_FriendShare_Tree);
            varStore.AddInt(mnDatax);
            varStore.AddInt(mnDatay);
            varStore.AddString(mShareTileName);
            varStore.AddString(mShareTileLv);

            API.UIService.Open<Service.SharePosSubPanelService>(varStore);

        }
        /// <summary>
        /// Before building the payload, checks that auto-assist time remains on the server clock.
        /// If it has run out, a message is shown and the welfare panel is opened with type 10
        /// instead of choosing an army.
        /// </summary>
        private void SureAutoChuZheng()
        {
            if (!mbChuzheng)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_12"), SystemType.Text);
                return;
            }

            long lLeftTime = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            if (lLeftTime <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_auto_defend_4"), SystemType.Text);
                const int nType = 10;
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(nType);
                API.UIService.Open<Service.WelfarePanelService>(vs);
                return;
            }


            // Same army-choice payload as SureChuZheng, except the first int is 30 instead of 0.
            // The order is: int, two bools, x, y, troop count, defender level, then an
            // ArmyForbidden built from two nulls. The logic object is wrapped with the limit-type
            // string.
            VarStore varStore = VarStore.CreateVarStore();
            VarStore armyLogicStore = VarStore.CreateVarStore();

            //兵力最大值
            var maxPower = 30;
            armyLogicStore.AddInt(maxPower);
            armyLogicStore.AddBool(false);
            armyLogicStore.AddBool(true);
            armyLogicStore.AddInt(mnDatax);
            armyLogicStore.AddInt(mnDatay);
            armyLogicStore.AddInt(mnTroops);
            armyLogicStore.AddInt(mLevel);
            armyLogicStore.AddObject(new ArmyForbidden(null, null));

            ChooseArmyLogicWorldMap chooseArmyLogicWorldMap = new ChooseArmyLogicWorldMap(armyLogicStore);
            varStore.AddObject(chooseArmyLogicWorldMap);
            varStore.AddString(mPropLimitType);
            // The army chooser is only opened if it is not already running, but the main panel's
            // left-middle part is shown and this panel is closed either way.
            if (!API.UIService.StateRunning<Service.ChooseArmyPanelService>())
            {
                API.UIService.Open<Service.ChooseArmyPanelService>(varStore);
            }

            if (API.UIService.StateRunning<Service.MainPanelService>())
            {
                API.UIService.Get<Service.MainPanelService>().ShowMainLeftMidPart();
            }

            if (API.UIService.StateRunning<Service.BigTreasurePanelService>())
            {
                API.UIService.Close<Service.BigTreasurePanelService>();
            }
        }

        /// <summary>
        /// Opens the fort chooser with x, y, a 0, and the displayed tile name. The name falls back
        /// to a fixed text key if the title widget is missing. The redeploy panel and this panel
        /// are then closed.
        /// </summary>
        private void OnClickGroupAttackHandler()
        {
            var varStore = VarStore.CreateVarStore();
            varStore.AddInt(mnDatax);
            varStore.AddInt(mnDatay);
            varStore.AddInt(0);
            varStore.AddString(mNpcInfoTitleTxt == null
                ? API.Text.GetUIString("BigTreasure_01")
                : mNpcInfoTitleTxt.text);
            API.UIService.Open<Service.ChooseFortPanelService>(varStore);
            API.UIService.Close<Service.RedeployPanelService>();
            if (API.UIService.StateRunning<Service.BigTreasurePanelService>())
            {
                API.UIService.Close<Service.BigTreasurePanelService>();
            }
        }

        /// <summary>
        /// Builds the plain-attack payload: first int 0, then the same fields in the same order as
        /// SureAutoChuZheng. The level and troop values are whatever UpdateTileDetail and
        /// ShowReward last stored.
        /// </summary>
        private void SureChuZheng()
        {
            if(!mbChuzheng)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_12"), SystemType.Text);
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            VarStore armyLogicStore = VarStore.CreateVarStore();
            armyLogicStore.AddInt(0);
            armyLogicStore.AddBool(false);
            armyLogicStore.AddBool(true);
            armyLogicStore.AddInt(mnDatax);
            armyLogicStore.AddInt(mnDatay);
            armyLogicStore.AddInt(mnTroops);
            armyLogicStore.AddInt(mLevel);
            armyLogicStore.AddObject(new ArmyForbidden(null, null));

            ChooseArmyLogicWorldMap chooseArmyLogicWorldMap = new ChooseArmyLogicWorldMap(armyLogicStore);
            varStore.AddObject(chooseArmyLogicWorldMap);
            varStore.AddString(mPropLimitType);
            if (!API.UIService.StateRunning<Service.ChooseArmyPanelService>())
            {
                API.UIService.Open<Service.ChooseArmyPanelService>(varStore);
            }
            if (API.UIService.StateRunning<Service.MainPanelService>())
            {
                API.UIService.Get<Service.MainPanelService>().ShowMainLeftMidPart();
            }
            if (API.UIService.StateRunning<Service.BigTreasurePanelService>())
            {
                API.UIService.Close<Service.BigTreasurePanelService>();
            }
        }


        /// <summary>
        /// Applies live tile details. Details for any other coordinates are ignored, so this can be
        /// called with any tile's info. If the tile now holds a building of another city type, the
        /// panel closes instead. A tile with no building still passes.
        /// </summary>
        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null || tileDetailInfo.ServerX != mnDatax || tileDetailInfo.ServerY != mnDatay)
            {
                return;
            }

            var buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort) this.mnDatax,
                (ushort) this.mnDatay);
            
            if (buildInfo != null && buildInfo.CityType != CityType.CONF_CITY_TYPE_BIG_TREASURE)
            {
                API.UIService.Close<Service.BigTreasurePanelService>();
                return;
            }

            // The durability row is hidden first and shown again only when the treasure type's
            // ShowDur is 1, so it does not stay visible from a previous tile.
            if (mDurTxt != null)
            {
                mDurTxt.transform.parent.gameObject.SetActive(false);
            }
            DBigTreasureTypeSer bigTreasureTypeSer = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>(string.Empty);
            if(bigTreasureTypeSer!=null && mDurTxt!=null)
            {
                 DBigTreasureTypeInfo info = bigTreasureTypeSer.GetInfoByTreasureType(mnTreasureType);
                 if(info!=null && info.ShowDur == 1)
                 {
                     mDurTxt.text = API.Text.GetUIString("UIFacility3", tileDetailInfo.nBuildCurValue, tileDetailInfo.nBuildTotalValue);
                     mDurTxt.transform.parent.gameObject.SetActive(true);
                 }
            }
            
            if (mArmyTxt != null)
            {
                // Stores the defender level for the attack payloads. The level header key depends
                // on whether extra defense is active, and the count is appended after an 'x'.
                mLevel = tileDetailInfo.nDefendersLevel;

                var levelHead = string.Empty;
                if (tileDetailInfo.bAddDefend)
                {
                    levelHead = API.Text.GetUIString("UIUnLockRegion016",mLevel);
                    
                }
                else
                {
                    levelHead = API.Text.GetUIString("UIUnLockRegion007",mLevel);
                }
                mArmyTxt.text = API.StringHelper.StringBuilder(levelHead, 'x',
                    tileDetailInfo.nDefendersCount.ToString());
            }

            if (mRestArmyTxt != null)
            {

                // The remaining-defenders row is shown when some defenders are gone, meaning the
                // leave count differs from the total, or when a refresh time is set.
                mRestArmyTxt.transform.parent.gameObject.SetActive(tileDetailInfo.nGuardLeaveCount != tileDetailInfo.nDefendersCount || tileDetailInfo.nDefendersTime > 0);

                var levelHead = string.Empty;
                if (tileDetailInfo.bAddDefend)
                {
                    levelHead = API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel.ToString());

                }
                else
                {
                    levelHead = API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel.ToString());
                }
                var showStr = API.StringHelper.StringBuilder(levelHead, 'x', 
                    tileDetailInfo.nGuardLeaveCount.ToString());

                mRestArmyTxt.text = showStr;
            }

            // A refresh time that is set but already in the past leaves the countdown text and row
            // as they are, and no timer is created.
            if (tileDetailInfo.nDefendersTime > 0)
            {
                long lLeftTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (lLeftTime>0)
                {
                    mRefreshTimeText.text = API.Tools.ConvertSecondToDate(lLeftTime);

                    // The timer payload carries the absolute refresh time, so each tick can
                    // recompute the remaining seconds from the server clock.
                    var var = VarStore.CreateVarStore();
                    var.AddInt64(tileDetailInfo.nDefendersTime);
                    if (Helper.Timer.IsHaveTimer(SoldierFreshTimerEvent))
                    {
                        Helper.Timer.DestroyTimer(SoldierFreshTimerEvent);
                    }
                    Helper.Timer.CreateCountTimer(SoldierFreshTimerEvent,
                        lLeftTime,
                        OnAvoidWarTimer, var, false);

                }

            }
            else
            {
                mRefreshTimeText.transform.parent.gameObject.SetActive(false);
            }

            if (mRewardDescText!=null)
            {
                // The configured award count overrides the tile's own maximum when the treasure
                // config exists. The shown claim count is capped at that maximum: 7 claims against
                // a maximum of 5 shows 5 of 5. A maximum of 0 hides the text.
                int treasurePeopleAmountMax = tileDetailInfo.treasurePeopleAmountMax;
                DBigTreasureSerializer bigTreasureSerializer = API.Serial.GetXmlSerializer<DBigTreasureSerializer>();
                if (bigTreasureSerializer != null)
                {
                    DBigTreasureInfo bigTreasureInfo = bigTreasureSerializer.GetBigTreasureInfo(mnTreasureID);
                    if (bigTreasureInfo != null)
                    {
                        treasurePeopleAmountMax = bigTreasureInfo.AwardCount;
                    }
                }

                var rest = tileDetailInfo.treasurePeopleAmount > treasurePeopleAmountMax
                    ? treasurePeopleAmountMax
                    : tileDetailInfo.treasurePeopleAmount;

                mRewardDescText.text = API.Text.GetUIString("UI_TreasurePeopleAmount",rest, treasurePeopleAmountMax);
                mRewardDescText.gameObject.SetActive(treasurePeopleAmountMax>0);
            }
        }

        /// <summary>
        /// Countdown tick. It uses the stored target time rather than iCount. Once the server time
        /// reaches it, both the countdown row and the remaining-defenders row are hidden; until
        /// then both stay visible with the remaining time.
        /// </summary>
        private void OnAvoidWarTimer(int iCount, VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                long time = varStore.GetInt64(0);
                long deltaT = time - API.GameTime.GetServerTimestamp;

                if (deltaT <= 0 && mRefreshTimeText != null && mRestArmyTxt != null)
                {
                    mRefreshTimeText.transform.parent.gameObject.SetActive(false);
                    mRestArmyTxt.transform.parent.gameObject.SetActive(false);
                }
                else if (mRefreshTimeText != null && mRestArmyTxt != null)
                {
                    mRefreshTimeText.transform.parent.gameObject.SetActive(true);
                    mRestArmyTxt.transform.parent.gameObject.SetActive(true);
                    mRefreshTimeText.text = API.Tools.ConvertSecondToDate(deltaT);
                }
            }
        }
    }
}
