/*
 * Shows the detail panel for a world-map treasure tile at the server coordinates passed to OnShow:
 * its title, icon, defenders, refresh countdown, rewards, and buttons to attack, save and share
 * the position. OnShow reads the coordinates and a composite resource id. If the tile's resource
 * is not loaded yet, a 0.25-second timer keeps polling the map until it is, and then ShowReward
 * fills the content from config tables. Tile detail arrives through UpdateTileDetail, which fills
 * in the defender rows and starts a countdown timer. For hero-resource tiles ShowReward asks the
 * server for each army's heroes; the replies come in through OnArmyHandler, which fills
 * ArmyDataManager and re-enables attack. SureChuZheng then builds the march request from the
 * troop, level and prop fields gathered earlier.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Text;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using System.Collections;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Tools;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Fields are not cleared between showings. Each keeps its last value until a later step writes
    /// it, so what a field holds depends on which branches ran for the current tile.
    /// </summary>
    public class WorldTreasurePanel : IPanel
    {
        /// <summary>
        /// Server-side tile coordinates from OnShow. They are cast to ushort for the tile caches
        /// and put unchanged into network messages.
        /// </summary>
        private int mnDatax;
        private int mnDatay;
        /// <summary>
        /// Soldier count from the NPC army config, sent with the march in SureChuZheng.
        /// </summary>
        private int mnTroops;
        /// <summary>
        /// Defender level from the last TileDetailInfo that matched this tile, also sent with the
        /// march.
        /// </summary>
        private int mLevel;
        /// <summary>
        /// Composite id built as resId * 100 + resLevel. For example, resId 12 at level 3 gives
        /// 1203, and ShowReward divides by 100 to get 12 back for the hero-resource lookup. A value
        /// below 100 is treated as not loaded yet.
        /// </summary>
        private int mntreasureResID;
        /// <summary>
        /// Timer names are global keys to Helper.Timer. The code therefore destroys any existing
        /// timer with the same name before creating another.
        /// </summary>
        private const string FreshTimerEvent = "OnRefreshContent";
        private const string SoldierFreshTimerEvent = "OnSoldierRefresh";
        private MarchType marchTyep;
        private CImage mImageCollect;
        private Button mShareBtn;
        private Button mCollectBtn;
        private Button mMaskBtn;
        private Button mBtnClose;
        private Button mBtnAttack;
        private CText mArmyTxt;
        private CText mRestArmyTxt;
        private CText mTitleText;
        private CText mOccupyText;
        private CText mRewardText;
        private CText mRefreshTimeText;
        private CText mAttackTipText;
        private CText mRewardDescText;
        private CRawImage headIcon;
        private LoopScrollRect rewardScroll;
        /// <summary>
        /// True when this tile is among the player's saved positions. It picks the collect button
        /// sprite and decides whether OnClickCollect deletes or adds.
        /// </summary>
        private bool mbCollected;
        private int mPropLimit;
        /// <summary>
        /// Set only in the hero-resource branch of ShowReward, then passed to the choose-army panel
        /// in SureChuZheng.
        /// </summary>
        private string mPropLimitType;
        /// <summary>
        /// Config remark and level text for the tile. They are shown as the title and passed to the
        /// collect and share sub-panels.
        /// </summary>
        private string mShareTileName;
        private string mShareTileLv;
        /// <summary>
        /// Cleared by ShowReward when no fountain stamina claims are left today. SureChuZheng then
        /// refuses to march and shows a tip instead. OnShow sets it back to true for each tile.
        /// </summary>
        private bool mbChuzheng = true;

        public WorldTreasurePanel()
            : base("WorldTreasurePanel", true)
        {
        }

        #region SUPERMETHOD

        /// <summary>
        /// Looks up child widgets by hierarchy path and wires the click handlers once, so the paths
        /// must match the panel prefab. Every listener and the army reply callback added here are
        /// removed again in OnDestroy.
        /// </summary>
        public override void OnStart()
        {
            //block all panel
            mMaskBtn = GetChild<Button>("Mask");
            // The full-screen mask and the close button share one handler, so a click outside the
            // panel area also closes it.
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            //close button
            mBtnClose = GetChild<Button>("Area/Close");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            //attack button(choose army troop)
            mBtnAttack = GetChild<Button>("Area/Attack");
            mBtnAttack.onClick.AddListener(SureChuZheng);

            mArmyTxt = GetChild<CText>("Area/NpcInfo/Army/Level");

            mRestArmyTxt = GetChild<CText>("Area/NpcInfo/RestArmy/Level");

            mRefreshTimeText = GetChild<CText>("Area/NpcInfo/RefreshTimeTitle/RefreshTime");

            mOccupyText = GetChild<CText>("Area/NpcInfo/NpcDesc");

            mRewardDescText = GetChild<CText>("Area/NpcInfo/RewardDesc");

            mRewardText = GetChild<CText>("Area/RewartPart/PropReward/Text");

            mTitleText = GetChild<CText>("Area/NpcInfo/Name");

            rewardScroll = GetChild<LoopScrollRect>("Area/RewartPart/ItemRewardScroll");
            // Cells are created as TreasureRewardCell and filled from the TreasureRewardCellData
            // list that ShowReward passes in.
            rewardScroll.SetCellClass<TreasureRewardCell>();


            headIcon = GetChild<CRawImage>("Area/NpcInfo/HeadIcon");

            mCollectBtn = GetChild<Button>("Area/Collect");
            mCollectBtn.onClick.AddListener(OnClickCollect);

            mImageCollect = GetChild<CImage>("Area/Collect/img");

            mShareBtn = GetChild<Button>("Area/BtnShare");
            mShareBtn.onClick.AddListener(OnClickShare);

            mAttackTipText = GetChild<CText>("Area/AttackTip");

            // Army replies from the server come back through this callback after QueryArmyInfo
            // sends its requests.
            API.Recived.RegistCustomCallback((int)CS_MSG.SC_MSG_ARMY, OnArmyHandler);
        }

        public override void OnShow(Core.Var.VarStore varStore = null)
        {
            // The base class receives null rather than varStore; the arguments are read here
            // instead.
            base.OnShow(null);

            if (API.UIService.StateRunning<RedeployPanelService>())
                API.UIService.Close<RedeployPanelService>();

            // Rewinds the store so reading starts at the first value. The values are read in this
            // order: x, y, then the composite resource id.
            varStore.Position = 0;
            mnDatax = varStore.GetInt();
            mnDatay = varStore.GetInt();

            mntreasureResID = varStore.GetInt();
            // Reset for each tile. ShowReward may clear it again when fountain claims are used up.
            mbChuzheng = true;
            // Until the tile's resource is known, attack stays disabled and a 0.25-second timer
            // keeps checking the map. The same varStore is handed to each retry.
            if(mntreasureResID < 100)
            {
                mBtnAttack.interactable = false;

                if (Helper.Timer.IsHaveTimer(FreshTimerEvent))
                    Helper.Timer.DestroyTimer(FreshTimerEvent);

                Helper.Timer.CreateNormalTimer(FreshTimerEvent, 0.25f
                   , OnRefreshContentEvent, varStore);
            }
            else
            {
                ShowReward();
            }

           

            // The defender text stays empty until detail arrives. Fresh detail is requested, and
            // any cached copy is shown right away through UpdateTileDetail.
            mArmyTxt.text = string.Empty;
            Helper.worldTileCache.RequestTileDedailInfo(mnDatax, mnDatay);
            var cachedTileDetailInfo = Helper.worldTileCache.GetTileDetailInfo((ushort)mnDatax, (ushort)mnDatay, true);
            if (cachedTileDetailInfo != null)
            {
                UpdateTileDetail(cachedTileDetailInfo);
            }

            mbCollected = false;
            // When CollectPosService is not running, the tile counts as not saved.
            if (API.DataService.StateRunning<CollectPosService>())
                mbCollected = API.DataService.Get<CollectPosService>().Contains(mnDatax, mnDatay);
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
        /// Converts the server coordinates to tile indices and reads the loaded Tile. If the map
        /// manager or its tile map is missing, it stops without retrying. If the tile is missing,
        /// or yields an id below 100, it recreates the timer to check again in 0.25 seconds.
        /// Otherwise it stores the id, enables attack and shows the rewards.
        /// </summary>
        private void OnRefreshContentEvent(Core.Var.VarStore varStore)
        {
            if (WorldMapManager.Instance == null)
                return;

            if (WorldMapManager.Instance.TileMap == null)
                return;

            int tileIndexX = 0;
            int tileIndexY = 0;
            WorldMapManager.Instance.TileMap.GetTileCoordByData(mnDatax, mnDatay, ref tileIndexX, ref tileIndexY);

            Tile nrTile = Tile.Get(tileIndexX, tileIndexY);
            if (nrTile == null)
            {
                Helper.Timer.DestroyTimer(FreshTimerEvent);
                Helper.Timer.CreateNormalTimer(FreshTimerEvent, 0.25f, OnRefreshContentEvent, varStore);

                return;
            }

            // For example, resId 7 at resLevel 4 gives 704. A tile with resId 0 gives just its
            // level, which stays below 100 and leads to another retry.
            mntreasureResID = nrTile.resId * 100 + nrTile.resLevel;
            if (mntreasureResID < 100)
            {
                Helper.Timer.DestroyTimer(FreshTimerEvent);
                Helper.Timer.CreateNormalTimer(FreshTimerEvent, 0.25f, OnRefreshContentEvent, varStore);
                return;
            }

            if (mBtnAttack != null)
                mBtnAttack.interactable = true;

            ShowReward();
        }

        /// <summary>
        /// Tries to take the head icon from a sprite atlas chosen by the tile's treasure id, level,
        /// climate, style and sub type. It returns false when any lookup fails, and ShowReward then
        /// falls back to the config icon.
        /// </summary>
        private bool ShowIcon()
        {
            if (headIcon == null)
                return false;

            Tile tile = WorldMapManager.Instance.GetTileByDataCoord((ushort)mnDatax, (ushort)mnDatay);

            TileInfo ti = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDatax, (ushort)mnDatay);
            if (ti == null || tile == null )
                return false;

            // Packs three values into one key: the treasure id in the top 16 bits, the level in
            // bits 8 to 15 and the climate in the low 8 bits. For example, id 5, level 2 and
            // climate 1 give 0x00050201. Each part is masked, so values too wide for their slot
            // lose their upper bits.
            UInt32 resKey = ((((uint)ti.SmallTreasureResID) << 16) & 0xFFFF0000)
                | ((((uint)ti.SmallTreasureLevel) << 8) & 0xFF00)
                | (((uint)tile.resClimate) & 0xFF);

            ResIDMaperPair NpcResPair = ResIDMaper.Get().GetResoucePairWithStyleID(resKey,tile.resStyle,tile.resSubType);
            if (NpcResPair != null)
            {
                string prefabName = NpcResPair.PrefabPath;
                UIAtlas uiatlas = Helper.Asset.LoadAsset<UIAtlas>(prefabName);
                if (uiatlas != null && uiatlas.spriteList != null && uiatlas.spriteList.Count > 0)
                {
                    for (int i = 0; i < uiatlas.spriteList.Count; ++i)
                    {
                        // Sprites are matched by the name res_ followed by the pair's ResourceID.
                        // The first match with an extractable sprite ends the search.
                        if (uiatlas.spriteList[i].name == "res_" + NpcResPair.ResourceID.ToString())
                        {
                            NGUIAtlasSpriteExtractor.SpriteEntry se = NGUIAtlasSpriteExtractor.ExtractSprite(uiatlas, uiatlas.spriteList[i].name, false);
                            if (se != null)
                            {
                                headIcon.texture = se.tex;
                                headIcon.SetNativeSize();

                                // Scales by the smaller ratio so the icon fits a 150 by 150 box
                                // with its aspect kept. A 300x200 texture gives ratios 0.5 and
                                // 0.75, uses 0.5, and ends at 150x100.
                                float scaleW = 150f / se.tex.width;
                                float scaleH = 150f / se.tex.height;
                                float iScale = scaleW > scaleH ? scaleH : scaleW;
                                headIcon.rectTransform.sizeDelta = new Vector2(se.tex.width * iScale, se.tex.height * iScale);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the panel from config for mntreasureResID along one of two paths. A hero-resource
        /// tile, when the world trend service is running, shows a prop rate text and queries army
        /// info. Any other tile shows its troop count, drop items, reward lines and an attack tip.
        /// Missing widgets, a missing serializer checked here, or a missing block row make it
        /// return before any text is changed.
        /// </summary>
        private void ShowReward()
        {
            if (mOccupyText == null || mTitleText == null || headIcon == null || rewardScroll == null)
                return;

            bool bIsShowDoubleExPProp = false;
            DDropGroupSerializer dropSerializer = API.Serial.GetXmlSerializer<DDropGroupSerializer>(string.Empty);
            DItemGroupSerializer dItemGroupSerializer = API.Serial.GetXmlSerializer<DItemGroupSerializer>(string.Empty);
            DynamicResHeroSerializer DynamicResHeroSer = API.Serial.GetSerializer<DynamicResHeroSerializer>();
            DItemPropInfoSer ItemInfoSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);
            ResourcesBlockSerializer ResBlockSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            PropTopLimitSerializer PropLimitSer = API.Serial.GetSerializer<PropTopLimitSerializer>();
            PropLimitByLevelSerializer PropLimitByLevelSer = API.Serial.GetXmlSerializer<PropLimitByLevelSerializer>(string.Empty);

            if (ResBlockSer == null || ItemInfoSer == null || DynamicResHeroSer == null || PropLimitSer == null 
                || dItemGroupSerializer == null || PropLimitByLevelSer == null)
                return;

            ResourcesblockInfo ResBlockInfo = ResBlockSer.GetResourcesblockInfo(mntreasureResID);
            // The hero-resource row is looked up by resId alone, which is the composite id divided
            // by 100.
            DynamicResHeroInfo DynamicResHero = DynamicResHeroSer.GetResourceInfoByType(mntreasureResID / 100);
            if (ResBlockInfo == null)
            {
                LogHelper.LogError("Cant get ResourcesblockInfo by treasureResID:" + mntreasureResID + "  (WorldType:"+ API.Role.WorldType+ ")");
                return;
            }

            // The occupy text key depends on the resource kind. Alliance-unlock resources append
            // the world type to the key, alliance gold prefixes the buff title key, and all others
            // use the key as is.
            if (API.UITools.BeAllianceUnlockRes(ResBlockInfo))
                mOccupyText.text = API.Text.GetUIString(ResBlockInfo.OccupyDesc + "-" + API.Role.WorldType);
            else if (API.UITools.BeAllianceGold(ResBlockInfo))
                mOccupyText.text = API.Text.GetUIString("BuffDesTitle#" + ResBlockInfo.OccupyDesc);
            else
                mOccupyText.text = API.Text.GetUIString(ResBlockInfo.OccupyDesc);



            mShareTileName = ResBlockInfo.Remark;
            mShareTileLv = ResBlockInfo.ResLevel.ToString();

            mTitleText.text = API.Text.GetUIString(mShareTileName);

            // The config icon path is tried only when the atlas icon was not found.
            if (!ShowIcon() )
            {
                if (!string.IsNullOrEmpty(ResBlockInfo.Icon))
                {
                    API.UITools.SetRawImage(headIcon, ResourceDefine.WorldResNPCPath, ResBlockInfo.Icon, "default", false, null);
                }                
            }

            // This branch returns before any drop list or troop count is read, so mnTroops keeps
            // whatever it held before.
            if (DynamicResHero != null 
                && API.DataService.StateRunning<WorldTrendDataService>())
            {
                var curAgeInfo = API.DataService.Get<WorldTrendDataService>();
                int curAgeId = (int)(curAgeInfo.CurAgeId);
                PropTopLimitInfo PropTopCurAge = PropLimitSer.Get(curAgeId);
                PropTopLimitInfo PropTopNextAge = null;
                bool abb = false;
                // Looks through later ages up to the last age for one whose cap is higher than the
                // current one. The result abb is computed here but not used below. PropTopCurAge
                // is not null-checked, so a missing current-age row throws on the comparison.
                for (int i = curAgeId + 1; i < (int)WorldTrendHelper.EraIndex.ERA_INDEX_MAX; ++i)
                {
                    PropTopNextAge = PropLimitSer.Get(i);
                    if (PropTopNextAge != null)
                    {
                        if (PropTopNextAge.PropLimit > PropTopCurAge.PropLimit)
                        {
                            abb = true;
                            break;
                        }
                    }
                }
                mRewardText.transform.parent.gameObject.SetActive(true);

                int PropLimit = PropTopCurAge.PropLimit;
                // These four listed ResType values take the cap from the level table when a row
                // exists for the block's level. mPropLimit below still stores the age cap.
                if (ResBlockInfo.ResType == 163 ||
                    ResBlockInfo.ResType == 164 ||
                    ResBlockInfo.ResType == 165 ||
                    ResBlockInfo.ResType == 166)
                {
                    PropLimitByLevelInfo PropLimitInfo = PropLimitByLevelSer.GetPropLimitByLevelInfoByLevel(ResBlockInfo.ResLevel);
                    if (PropLimitInfo != null)
                        PropLimit = PropLimitInfo.PropLimit;
                }
                string propKey = "UI_WorldTreasure_14";

                // The format arguments are the prop name, the add value, the cap and then the prop
                // name again.
                string propRate = API.Text.GetUIString(propKey, API.Text.GetUIString(DynamicResHero.ResProp), DynamicResHero.AddValue.ToString(),
                     PropLimit, API.Text.GetUIString(DynamicResHero.ResProp)
                    );

                mRewardText.text = propRate;

                mPropLimit = PropTopCurAge.PropLimit;
                mPropLimitType = DynamicResHero.ResProp;

                // An empty list clears the reward cells, and the attack tip is emptied as well.
                rewardScroll.SetObjectsToFill(new ArrayList());
                mAttackTipText.text = string.Empty;
                // Attack is disabled inside this call until army hero info comes back.
                QueryAllArmyInfo();
                return;
            }

            // Finds the NPC army config through a random config id derived from the block's type
            // and level. If either lookup fails, mnTroops keeps its old value.
            int ConfigResRandomid = DSerMgr.Ins.GetGridNpcRandConfigId(ResBlockInfo.ResType, ResBlockInfo.ResLevel);
            npc_army_confSerializer npc_army_confSer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(ConfigResRandomid);
            if (npc_army_confSer != null)
            {
                npc_army_confInfo npc_army_confInfo = npc_army_confSer.GetNpcArmy(ConfigResRandomid);
                if (npc_army_confInfo != null)
                {
                    mnTroops = npc_army_confInfo.Soliders;
                }
           }
            

            List<TreasureRewardCellData> orderItemsData = new List<TreasureRewardCellData>();
            List<string> RewardStringMsg = new List<string>();
            bool bStamina = false;
            // A dropID of 0 means there is no drop list, and the scroll is then filled with an
            // empty list. A missing drop group config returns before the scroll and texts are
            // updated.
            if (ResBlockInfo.dropID != 0 )
            {
                DDropGroupInfo ddropCfg = null;
                ddropCfg = dropSerializer.GetByItemGroupID(ResBlockInfo.dropID);
                if (ddropCfg == null || ddropCfg.ItemGroupList == null)
                    return;

                List<DItemGroupInfo.SubItem> combindItems = new List<DItemGroupInfo.SubItem>();

                // Merges the primary, affiliated and random items from every group in the drop
                // into one list, in that order. Groups without config are skipped.
                for (int i = 0; i < ddropCfg.ItemGroupList.Count; ++i)
                {
                    DItemGroupInfo ddItemCfg = null;
                    ddItemCfg = dItemGroupSerializer.GetByItemGroupID(ddropCfg.ItemGroupList[i].ItemName);
                    if (ddItemCfg == null)
                        continue;

                    List<DItemGroupInfo.SubItem> primaryItemsList = ddItemCfg.PrimaryItemsList;
                    List<DItemGroupInfo.SubItem> affilateItemsList = ddItemCfg.AffilateItemsList;
                    List<DItemGroupInfo.SubItem> randomItemsList = ddItemCfg.RandomItemsList;

                    combindItems.AddRange(primaryItemsList);
                    combindItems.AddRange(affilateItemsList);
                    combindItems.AddRange(randomItemsList);
                }

                // Each merged item needs an item config, or it is logged and left out. Stamina,
                // hero experience and double-experience items become text or flags, and every
                // other type becomes a reward cell.
                for (int i = 0; i < combindItems.Count; i++)
                {
                    DItemPropInfo itemInfo = ItemInfoSer.GetItemConfigInfo(combindItems[i].itemSubTypeStr);
                    if (itemInfo == null)
                    {
                        LogHelper.LogError(string.Format("Coundt GetItemConfigInfo: {0}", combindItems[i].itemSubTypeStr));
                        continue;
                    }
                    switch (combindItems[i].itemType)
                    {
                        case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_REDIF:
                            // Flags the double-experience tip only when the player still has uses
                            // left.
                            if (API.Role.DoubleExpLeftCount > 0)
                                bIsShowDoubleExPProp = true;
                            break;

                        case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_HERO_EXP:
                            // Uses the plain experience text unless a max-level row exists for
                            // this type and level. In that case the text also shows that max
                            // level.
                            string StrRewardStr = API.Text.GetUIString("UI_WorldTreasure_08", combindItems[i].rewardAmount.ToString());
                            DResMaxLevelSer dResMaxLevelSer = API.Serial.GetXmlSerializer<DResMaxLevelSer>(string.Empty);
                            if (dResMaxLevelSer != null)
                            {
                                DResMaxLevelInfo dResMaxLevelInfo = dResMaxLevelSer.GetByResTypeAndResLv(ResBlockInfo.ResType, ResBlockInfo.ResLevel);
                                if (dResMaxLevelInfo != null)
                                {
                                    StrRewardStr = API.Text.GetUIString("UI_WorldTreasure_17", combindItems[i].rewardAmount.ToString(), dResMaxLevelInfo.MaxLevel.ToString());
                                }
                            }
                            RewardStringMsg.Add(StrRewardStr);
                            break;

                        case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_STAMINA:
                            RewardStringMsg.Add(API.Text.GetUIString("UI_WorldTreasure_05",
                                combindItems[i].rewardAmount.ToString()));

                            bStamina = true;
                            break;

                        default:

                            // The third argument is true when the item has a percent value,
                            // meaning rewardAmountPercent is not -1.
                            TreasureRewardCellData orderItemData = new TreasureRewardCellData(itemInfo.ID, combindItems[i].rewardAmount,
                                combindItems[i].rewardAmountPercent != -1 );
                            orderItemsData.Add(orderItemData);
                            break;
                    }
                }

            }

            // The daily fountain counter is shown only for stamina drops whose remark does not
            // contain the text 170.
            if (bStamina && !ResBlockInfo.Remark.Contains("170"))
            {
                GameConfigSerializer CfgSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
                if (CfgSerializer != null)
                {
                    // A missing or unparsable config value gives 0. Remaining claims are clamped
                    // at zero: a limit of 10 with 12 used gives -2, which is shown as 0/10 and
                    // also blocks attacking.
                    int maxStamina = API.Tools.IntParse(CfgSerializer.GetGameConfigById("FountainCountLimit"), 0);
                    int lastStamina = maxStamina - API.Role.FountainCount;
                    lastStamina = lastStamina < 0 ? 0 : lastStamina;

                    string staminGetEachDayString = API.Text.GetUIString("UI_WorldTreasure_11",
                        API.StringHelper.StringBuilder(lastStamina,
                          "/",
                        maxStamina)
                       );
                    if (lastStamina == 0)
                    {
                        mbChuzheng = false;
                    }
                    //每日领取喷泉体力次数小于配表最大值，则显示文案“喷泉体力x/x（剩余显示为白色：40/60）”

                    RewardStringMsg.Add(staminGetEachDayString);
                }

            }

            // The cells are refreshed even when the list is empty.
            rewardScroll.SetObjectsToFill(new ArrayList(orderItemsData));

            // Each reward line ends with \r\n. The text block is hidden when there are no lines.
            if (RewardStringMsg != null && RewardStringMsg.Count > 0)
            {
                StringBuilder RewardSB = new StringBuilder(256);
                RewardSB.Remove(0, RewardSB.Length);
                for (int i = 0; i < RewardStringMsg.Count; i++)
                {
                    RewardSB.Append(RewardStringMsg[i]);
                    RewardSB.Append("\r\n");
                }

                string totalRewardString = RewardSB.ToString();

                mRewardText.text = totalRewardString;

                mRewardText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                mRewardText.transform.parent.gameObject.SetActive(false);
            }

            // For these listed ResType values, when double-silver uses remain and the tile is not
            // a ruins battle tile, the double-silver tip is shown and the method returns. The
            // double-experience tip is then not shown.
            if (ResBlockInfo.ResType == 135 || ResBlockInfo.ResType == 139 || ResBlockInfo.ResType == 140)
            {
                if (API.Role.DoubleSilverLeftCount > 0)
                {
                    if (!API.UITools.bRuinsBattle(mnDatax, mnDatay))
                    {
                        var strCountsDoubleSliver = API.Text.GetUIString("UI_DoubleCoin", API.Role.DoubleSilverLeftCount);
                        mAttackTipText.text = strCountsDoubleSliver;
                        return;
                    }                    
                }

            }

            if (bIsShowDoubleExPProp)
            {
                var strCounts = API.Text.GetUIString("UI_DoubleEXP", API.Role.DoubleExpLeftCount);
                mAttackTipText.text = strCounts;
            }

     
        }

        /// <summary>
        /// Sends one hero-list request per army, after clearing ArmyDataManager so that only
        /// replies to these requests are stored. With no army service or no armies, it returns
        /// before touching the attack button.
        /// </summary>
        private void QueryAllArmyInfo()
        {
            if (!API.DataService.StateRunning<ArmyInfoService>())
            {
                return;
            }
            DictionaryEx<int, ArmyInfo> armyInfos = API.DataService.Get<ArmyInfoService>().ArmyList;
            if (armyInfos == null || armyInfos.Count < 1)
                return;
            ArmyDataManager.Instance.Clear();
            // OnArmyGeneralInfo turns the button back on when a reply arrives. With several
            // armies, the first reply already enables it.
            mBtnAttack.interactable = false;
            foreach (var kv in armyInfos)
            {
                QueryArmyInfo(kv.Value.strUID);
            }
        }

        /// <summary>
        /// The message holds the army-heroes sub-message id followed by the army uid. Replies come
        /// back as SC_MSG_ARMY to OnArmyHandler.
        /// </summary>
        private void QueryArmyInfo(string strArmyId)
        {
            var store = Core.Var.VarStore.CreateVarStore();
            store.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS);
            store.AddString(strArmyId);
            Helper.Net.SendCustom((int)CS_MSG.CS_MSG_ARMY, store);
        }

        /// <summary>
        /// 处理是否已经来过的军队信息
        /// </summary>
        /// <param name="index"></param>
        /// <param name="args"></param>
        private void OnArmyGeneralInfo(int index, Core.Var.VarStore args)
        {
            // After the sub id, the reply holds a message id, an option value, a count, then five
            // fields per general: uid, recruit time, current soldiers, army index and a training
            // time that is skipped. index advances after each read, so the reads must keep this
            // order.
            int msgId = args.GetInt(index++);// msgId
            int nOpt = args.GetInt(index++);
            int cnt = args.GetInt(index++);

            List<General> generals = new List<General>();
            for (int i = 0; i < cnt; i++)
            {
                string strUID = args.GetString(index++);//strUID
                Int64 lRecruitTime = args.GetInt64(index++);//lRecruitTime
                int nCurSoldiers = args.GetInt(index++);//nCurSoldiers
                int nArmyIndex = args.GetInt(index++);//nArmyIndex
                index++;//ntTrainingTime
                // Generals not known locally are left out. For known ones, the clone is what
                // receives the reply's soldiers, army index and recruit time.
                General general = GetGeneralByUID(strUID);
                if (general != null)
                {
                    General cloneGeneral = general.Clone();
                    cloneGeneral.nCurSoldiers = nCurSoldiers;
                    cloneGeneral.nArmyIndex = nArmyIndex;
                    cloneGeneral.lRecruitTime = lRecruitTime;
                    generals.Add(cloneGeneral);
                }
            }
            // The list is keyed by its first general's uid, and a later reply with the same key
            // replaces it. An empty list stores nothing but still re-enables attack.
            if (generals.Count > 0)
            {
                if (ArmyDataManager.Instance.armyGeneralInfo.ContainsKey(generals[0].strUID))
                    ArmyDataManager.Instance.armyGeneralInfo[generals[0].strUID] = generals;
                else
                    ArmyDataManager.Instance.armyGeneralInfo.Add(generals[0].strUID, generals);
            }
            if (mBtnAttack != null)
                mBtnAttack.interactable = true;
        }


        /// <summary>
        /// Skips two leading ints and reads the sub-message type at index 2. Only the army-heroes
        /// sub type is handled; all others are ignored.
        /// </summary>
        private void OnArmyHandler(Core.Var.VarStore args)
        {
            int index = 2;
            FormationService.SC_SUB_MSG sc_type = (FormationService.SC_SUB_MSG)args.GetInt(index++);
            switch (sc_type)
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    OnArmyGeneralInfo(index, args);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null when the general service is not running.
        /// </summary>
        General GetGeneralByUID(string strUID)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                return API.DataService.Get<GeneralInfoService>().GetGeneralByUID(strUID);
            }
            return null;
        }

        

        private void ShowTroop()
        {
            grid_npc_randomSerializer grid_npc_random = API.Serial.GetSerializer<grid_npc_randomSerializer>();

        }

       
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the five button listeners added in OnStart, clears the reward cells and
        /// unregisters the army reply callback before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mBtnAttack != null)
            {
                mBtnAttack.onClick.RemoveListener(SureChuZheng);
                mBtnAttack = null;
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
            API.Recived.UnRegistCustomCallback((int)CS_MSG.SC_MSG_ARMY, OnArmyHandler);
            base.OnDestroy();
        }

        /// <summary>
        /// Raises a close UI event rather than closing the service directly.
        /// </summary>
        private void OnClickBtnCloseHandler( )
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        #endregion


        /// <summary>
        /// Toggles a saved position. For a saved tile it sends a delete message with the stored
        /// index (0 if the service is not running) and the coordinates. For an unsaved tile it
        /// opens the save sub-panel with the coordinates, name and level. The panel closes either
        /// way.
        /// </summary>
        public void OnClickCollect()
        {
            if (mbCollected)
            {
                var store = Core.Var.VarStore.CreateVarStore();
                int ind = 0;
                if (API.DataService.StateRunning<CollectPosService>())
                {
                    ind = API.DataService.Get<CollectPosService>().GetIndex(mnDatax, mnDatay);
                }
                store.AddInt((int)CollectPosService.COLLECT_POSINFO_TYPE.COLLECT_POSINFO_TYPE_DEL);
                store.AddInt(ind);
                store.AddInt(mnDatax);
                store.AddInt(mnDatay);
                Helper.Net.SendCustom((int)CS_MSG.CS_MSG_COLLECTION, store);
            }
            else
            {
                var store = Core.Var.VarStore.CreateVarStore();
                store.AddInt(mnDatax);
                store.AddInt(mnDatay);
                store.AddString(mShareTileName);
                store.AddString(mShareTileLv);
                API.UIService.Open<CollectPosSubPanelService>(store);
            }
            API.UIService.Close<WorldTreasurePanelService>();
        }

        /// <summary>
        /// Refuses to share positions that the ruins battle data reports as invisible. Otherwise it
        /// opens the share sub-panel with a leading 0, the coordinates, name and level.
        /// </summary>
        public void OnClickShare()
        {
            RuinsBattleDataService battleData = API.DataService.Get<RuinsBattleDataService>();
            if (battleData.InvisiblePosInfo(mnDatax, mnDatay))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), Lanuch.SystemText.SystemType.Text, false);
                return;
            }

            Core.Var.VarStore store = Core.Var.VarStore.CreateVarStore();
            store.AddInt(0);
            store.AddInt(mnDatax);
            store.AddInt(mnDatay);
            store.AddString(mShareTileName);
            store.AddString(mShareTileLv);
            API.UIService.Open<SharePosSubPanelService>(store);
        }

        /// <summary>
        /// Starts the march flow. It builds the march settings, wraps them in
        /// ChooseArmyLogicWorldMap and opens the choose-army panel, then closes this panel.
        /// </summary>
        private void SureChuZheng()
        {
            if (!mbChuzheng)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_12"), Lanuch.SystemText.SystemType.Text, false);
                return;
            }
            var passParams = Core.Var.VarStore.CreateVarStore();
            var vars = Core.Var.VarStore.CreateVarStore();
            // The values are added in this order: an int, two bools, x, y, troops, level and an
            // ArmyForbidden object.
            vars.AddInt(0);
            vars.AddBool(false);
            vars.AddBool(true);
            vars.AddInt(mnDatax);
            vars.AddInt(mnDatay);
            vars.AddInt(mnTroops);
            vars.AddInt(mLevel);
            vars.AddObject( new ArmyForbidden(null, null) );
            ChooseArmyLogicWorldMap logic = new ChooseArmyLogicWorldMap(vars);

            passParams.AddObject(logic);
            // mPropLimitType follows the logic object in the passed store.
            passParams.AddString(mPropLimitType);
            // If the choose-army panel is already open, it is left as is and does not receive
            // these params.
            if (!API.UIService.StateRunning<ChooseArmyPanelService>())
            {
                API.UIService.Open<ChooseArmyPanelService>(passParams);
            }

            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowMainLeftMidPart();
            }

            if (API.UIService.StateRunning<WorldTreasurePanelService>()) { API.UIService.Close<WorldTreasurePanelService>(); }
        }

        /// <summary>
        /// Applies tile detail only when it is for this panel's coordinates, so detail for other
        /// tiles is ignored. If the tile info no longer reports a treasure box, the panel closes.
        /// </summary>
        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            if (  tileDetailInfo == null || tileDetailInfo.ServerX != mnDatax || tileDetailInfo.ServerY != mnDatay)
            {
                return;
            }
            TileInfo ti = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDatax, (ushort)mnDatay);
            if (ti != null && !ti.bTreasureBox())
            {
                API.UIService.Close<WorldTreasurePanelService>();
                return;
            }

            if (mArmyTxt != null)
            {
                // mLevel is stored here, inside the widget check, and is later sent with the
                // march.
                mLevel = tileDetailInfo.nDefendersLevel;
                string levelString = string.Empty;
                // The text key depends on bAddDefend, and the defender count is appended after an
                // x.
                if (tileDetailInfo.bAddDefend)
                    levelString = API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel.ToString());
                else
                    levelString = API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel.ToString());

                levelString = API.StringHelper.StringBuilder(levelString, 'x', tileDetailInfo.nDefendersCount.ToString());

                mArmyTxt.text = levelString;
            }

            if (mRestArmyTxt != null)
            {
                // The remaining-guards row is shown when some defenders are gone or a refresh time
                // is pending.
                mRestArmyTxt.transform.parent.gameObject.SetActive(
                    tileDetailInfo.nGuardLeaveCount != tileDetailInfo.nDefendersCount ||
                    tileDetailInfo.nDefendersTime > 0);

                
                string levelString = string.Empty;
                if (tileDetailInfo.bAddDefend)
                    levelString = API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel.ToString());
                else
                    levelString = API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel.ToString());

                levelString = API.StringHelper.StringBuilder(levelString, 'x', tileDetailInfo.nGuardLeaveCount.ToString());

                
                mRestArmyTxt.text = levelString;
            }

           

            // nDefendersTime is an absolute server timestamp, and the difference gives the seconds
            // left. A time already in the past leaves the countdown row as it was.
            if (tileDetailInfo.nDefendersTime > 0)
            {
                long time = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;   
                if (time > 0)
                {
                    mRefreshTimeText.text = API.Tools.ConvertSecondToDate(time);
                    Core.Var.VarStore param = Core.Var.VarStore.CreateVarStore();
                    param.AddInt64(tileDetailInfo.nDefendersTime);

                    if (Helper.Timer.IsHaveTimer(SoldierFreshTimerEvent))
                        Helper.Timer.DestroyTimer(SoldierFreshTimerEvent);
                    // The timer gets the absolute timestamp rather than the seconds left, so each
                    // tick recomputes from server time.
                    Helper.Timer.CreateCountTimer(SoldierFreshTimerEvent, time, OnAvoidWarTimer, param, false);
                }
            }
            else
            {
                mRefreshTimeText.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Once the stored time has passed, both the refresh row and the remaining-guards row are
        /// hidden. Before that, both stay visible and the text shows the time left.
        /// </summary>
        void OnAvoidWarTimer(int iCount, Core.Var.VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() <= 0)
                return;

            var curTime = varStore.GetInt64(0);
            var time = curTime - API.GameTime.GetServerTimestamp;
            if (time <= 0)
            {
                if (mRefreshTimeText != null && mRestArmyTxt != null)
                {
                    mRefreshTimeText.transform.parent.gameObject.SetActive(false);
                    mRestArmyTxt.transform.parent.gameObject.SetActive(false);
                }
            }
            else if( mRefreshTimeText != null && mRestArmyTxt != null)
            {
                mRefreshTimeText.transform.parent.gameObject.SetActive(true);
                mRestArmyTxt.transform.parent.gameObject.SetActive(true);
                mRefreshTimeText.text = API.Tools.ConvertSecondToDate(time);
            }
        }

        #region OtherClass

        

        /// <summary>
        /// Holds one primary drop entry: its drop type, its sub type as an enum and as a string,
        /// and its amount.
        /// </summary>
        public class PrimaryItem
        {
            public DropItemDataService.DROP_ITEM itemType;
            public AwardItemCellData.ItemType itemSubType;
            public string itemSubTypeStr;
            public int rewardAmount;
        }

        /// <summary>
        /// Holds the same fields as PrimaryItem, plus rewardAmountPercent.
        /// </summary>
        public class AffilateItem
        {
            public DropItemDataService.DROP_ITEM itemType;
            public AwardItemCellData.ItemType itemSubType;
            public string itemSubTypeStr;
            public int rewardAmount;
            public int rewardAmountPercent;
        }



        #endregion
    }
}
