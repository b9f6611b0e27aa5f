/*
 * Shows the details panel for one wild building on the world map and starts marches, favourites
 * and shares from it. OnStart binds the widgets and registers a network callback, and OnShow then
 * reads a WorldBuildInfo from the incoming store. ShowReward fills the name, image, drop rewards
 * and troop count from config, and OnShow takes tile state from the tile cache or asks the server
 * for it. UpdateTileDetail and FreshOccupation refresh durability, defenders, countdowns and
 * whether attacking is allowed. The attack buttons pass mnTroops (set by ShowReward) and mLevel
 * (set by UpdateTileDetail) to the army chooser, so both should have run before a march starts.
 * OnDestroy undoes what OnStart registered and frees the textures and timers.
 */
#define UNITY_4_2

using UnityEngine;
using System.Collections;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.GameLogic.Service;
using System;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Scene.World;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using General = Civilization.GameLogic.ServerData.General;
using Civilization.Launch.Helpers;
using System.Text;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// A panel keyed "WildBuildPanel". Its state lives in the fields declared at the end and is
    /// rebuilt on every OnShow, so one instance can be shown again for a different building.
    /// </summary>
    public class WildBuildPanel : IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum WildBuildEvent
        {
            /// <summary>
            /// Dispatched by OnClickBtnCloseHandler for both the close button and the mask;
            /// listeners match on this value, so changing it breaks closing.
            /// </summary>
            CLOSE = 99001,
        }

        public WildBuildPanel()
            :base("WildBuildPanel",true)
        { }

        /// <summary>
        /// Defending soldier count taken from the npc_army_conf entry in ShowReward and forwarded
        /// to the army chooser by SureMarch; it keeps its last value when those lookups fail.
        /// </summary>
        private int mnTroops;//部队数量
        /// <summary>
        /// Defender level copied from the tile detail in UpdateTileDetail and sent with the march
        /// parameters; it stays 0 until tile detail has arrived.
        /// </summary>
        private int mLevel;
        /// <summary>
        /// Building on display, taken from slot 0 of the store in OnShow; its ServerX/ServerY
        /// identify the tile for every request and handler below.
        /// </summary>
        private WorldBuildInfo mBuildInfo;
        private const string FreshTimerEvent = "OnRefreshContent";
        /// <summary>
        /// Name of the count timer that drives the defender refresh countdown; UpdateTileDetail
        /// recreates it and OnDestroy removes it.
        /// </summary>
        private const string SoldierFreshTimerEvent = "OnSoldierRefresh";
        /// <summary>
        /// Looks up every child widget by its path under the panel root and attaches click
        /// handlers, each of which OnDestroy removes again. The auto-attack button is the one
        /// binding that is checked before use.
        /// </summary>
        public override void OnStart()
        {
            mMaskBtn = GetChild<UnityEngine.UI.Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnClose = GetChild<UnityEngine.UI.Button>("Area/Close");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnAttack = GetChild<UnityEngine.UI.Button>("Area/Attack");
            mBtnAttack.onClick.AddListener(OnClickAttack);

            mAttackBtnTxt = GetChild<CText>("Area/Attack/Text");

            mBtnAutoAttack = GetChild<UnityEngine.UI.Button>("Area/AutoAttack");
            if(mBtnAutoAttack != null)
            {
                mBtnAutoAttack.onClick.AddListener(SureAutoChuZheng);
            }

            mAutoAttackBtnTxt = GetChild<CText>("Area/AutoAttack/Text");

            mDurTxt = GetChild<CText>("Area/NpcInfo/Dur/Value");
            
            mArmyTxt = GetChild<CText>("Area/NpcInfo/Army/Level");
            
            mRestArmyTxt = GetChild<CText>("Area/NpcInfo/RestArmy/Level");

            mRefreshTimeText = GetChild<CText>("Area/NpcInfo/RefreshTimeTitle/RefreshTime");
            
            mNPCDescText = GetChild<CText>("Area/NpcInfo/NpcDesc");

            mOccupaDescText = GetChild<CText>("Area/NpcInfo/RewardDesc");
            
            mBelongToText = GetChild<CText>("Area/NpcInfo/BelongTo");

            mRewardText = GetChild<CText>("Area/RewartPart/PropReward/Text");

            mTitleText = GetChild<CText>("Area/CText");
            mNpcNameText = GetChild<CText>("Area/NpcInfo/Name");
            rewardScroll = GetChild<LoopScrollRect>("Area/RewartPart/ItemRewardScroll");
            // Reward cells are built as TreasureRewardCell and are later fed
            // TreasureRewardCellData items by ShowReward.
            rewardScroll.SetCellClass<TreasureRewardCell>();
            headIcon = GetChild<CRawImage>("Area/NpcInfo/HeadIcon");


            mCollectBtn = GetChild<UnityEngine.UI.Button>("Area/Collect");
            mCollectBtn.onClick.AddListener(OnClickCollect);

            mImageCollect = GetChild<UnityEngine.UI.Extends.CImage>("Area/Collect/img");

            mShareBtn = GetChild<UnityEngine.UI.Button>("Area/BtnShare");
            mShareBtn.onClick.AddListener(OnClickShare);

            mAttackTipText = GetChild<CText>("Area/AttackTip");

            // Replies to the army queries sent from QueryArmyInfo arrive through this callback.
            // OnDestroy unregisters it with the same id and handler.
            API.Recived.RegistCustomCallback((int)NetCustom.SC_WORLD_CUSTOM_MSG.SC_WORLD_MSG_DATA_NOTIFY, OnArmyHandler);
        }

        /// <summary>
        /// Timer key shared by ShowFrameAnim, which creates the frame timer, and OnDestroy, which
        /// removes it.
        /// </summary>
        private string mImgFrameHandler = "WildBuildPanel_ImgFrameHandler";
        /// <summary>
        /// Index of the frame ImgTimeHandler shows next; it is reset to 0 on restart and wraps back
        /// to 0 after the last frame.
        /// </summary>
        private int mImgFrameIndex = 0;
        /// <summary>
        /// All frames extracted by ShowFrameAnim; OnDestroy releases each one.
        /// </summary>
        private List<NGUIAtlasSpriteExtractor.SpriteEntry> mSpriteEntryList;
        /// <summary>
        /// Sprite entry whose texture headIcon shows after ShowImg; it is released when replaced by
        /// a different entry or on destroy.
        /// </summary>
        private NGUIAtlasSpriteExtractor.SpriteEntry mImgEntry;

        /// <summary>
        /// Fills the panel for the building passed in slot 0. Static config goes first, then tile
        /// state from the cache, then the favourite and ownership state.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // A running redeploy panel is closed so it does not stay open alongside this one.
            if(API.UIService.StateRunning<RedeployPanelService>())
            {
                API.UIService.Close<RedeployPanelService>();
            }
            // Rewinds the store before reading from its start.
            varStore.Position = 0;
            // The as-cast yields null when slot 0 holds something else; ShowReward then returns
            // without changing any widget.
            mBuildInfo = varStore.GetObject(0) as WorldBuildInfo;
            ShowReward();
            // Cleared so defender text from a previously shown building does not linger until
            // UpdateTileDetail writes the new value.
            mArmyTxt.text = string.Empty;
            if(mBuildInfo != null)
            {
                // On a cache hit the detail is applied at once. On a miss, only a request goes
                // out, and the defender, durability and owner rows wait for a later
                // UpdateTileDetail call for this tile.
                TileDetailInfo tileInfo = Helper.worldTileCache.GetTileDetailInfo(mBuildInfo.ServerX, mBuildInfo.ServerY, true);
                if (tileInfo == null)
                {
                    Helper.worldTileCache.RequestTileDedailInfo(mBuildInfo.ServerX, mBuildInfo.ServerY);
                }
                else
                {
                    UpdateTileDetail(tileInfo);
                }
            }
            // Reset on every show; it stays false when CollectPosService is not running, so the
            // panel then offers to add a favourite.
            mbCollected = false;
            if (API.DataService.StateRunning<CollectPosService>())
            {
                mbCollected = API.DataService.Get<CollectPosService>().Contains(mBuildInfo.ServerX, mBuildInfo.ServerY);
            }
            
            if (mbCollected)
            {
                // The collected state shows the cancel icon, which matches OnClickCollect sending
                // a delete when mbCollected is true.
                mImageCollect.ChangeSprite("UI_Main_Map_CancleFav");
            }
            else
            {
                mImageCollect.ChangeSprite("UI_Main_Map_Fav");
            }
            // When the building is the role's own or belongs to the role's guild, both march
            // buttons are relabelled with the redeploy texts. The empty-name check keeps a
            // building with no alliance from matching a role whose GuildName is also empty.
            if((!string.IsNullOrEmpty(mBuildInfo.AllianceName) && mBuildInfo.AllianceName == API.Role.GuildName) || mBuildInfo.PlayerUID == API.Role.UniqueId )
            {
                mAttackBtnTxt.text = API.Text.GetUIString("UIRedeploy2");
                mAutoAttackBtnTxt.text = API.Text.GetUIString("UIRedeploy59");
            }
        }

        /// <summary>
        /// Loads the atlas under TileMap/TileMapNGUI/Perfabs/, extracts sprite 0 as a texture and
        /// fits it inside a 300x300 box while keeping the aspect ratio. It does nothing for an
        /// empty name, a missing atlas or an empty sprite list.
        /// </summary>
        private void ShowImg(string atlasName)
        {
            if (!string.IsNullOrEmpty(atlasName))
            {
                string atlasPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", atlasName);
                UIAtlas loadAtals = Helper.Asset.LoadAsset<UIAtlas>(atlasPath, null);
                if(loadAtals != null && loadAtals.spriteList != null && loadAtals.spriteList.Count > 0)
                {
                    NGUIAtlasSpriteExtractor.SpriteEntry entry = NGUIAtlasSpriteExtractor.ExtractSprite(loadAtals, 0, false);
                    if (entry != null)
                    {
                        headIcon.texture = entry.tex;
                        // Releases the previous entry only when it differs, so getting back the
                        // same entry does not free the texture that is on screen.
                        if (mImgEntry != null && mImgEntry != entry)
                        {
                            mImgEntry.Release();
                        }
                        mImgEntry = entry;
                        float normalWidthScale = 300f / entry.tex.width;
                        float normaoHeightScale = 300f / entry.tex.height;
                        // The smaller of the two scales keeps both sides within 300: a 600x400
                        // texture gives 0.5 and 0.75, so it uses 0.5 and becomes 300x200.
                        float min = normalWidthScale > normaoHeightScale ? normaoHeightScale : normalWidthScale;
                        headIcon.rectTransform.sizeDelta = new Vector2(entry.tex.width * min, entry.tex.height * min);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts every sprite of the atlas and plays them as a flip-book, advancing one frame
        /// every 0.2 s through ImgTimeHandler. A single-frame atlas starts no timer.
        /// </summary>
        private void ShowFrameAnim(string atlasName)
        {
            if (!string.IsNullOrEmpty(atlasName))
            {
                string atlasPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", atlasName);
                UIAtlas loadAtals = Helper.Asset.LoadAsset<UIAtlas>(atlasPath, null);
                if (loadAtals != null && loadAtals.spriteList != null && loadAtals.spriteList.Count > 0)
                {
                    List<NGUIAtlasSpriteExtractor.SpriteEntry> entryList = NGUIAtlasSpriteExtractor.ExtractAllSprites(loadAtals, false);
                    if(entryList != null && entryList.Count > 0)
                    {
                        mSpriteEntryList = entryList;
                        // Any running frame timer with this key is destroyed first so the repeat
                        // timer restarts from frame 0.
                        if (Helper.Timer.IsHaveTimer(mImgFrameHandler))
                        {
                            Helper.Timer.DestroyTimer(mImgFrameHandler);
                        }
                        mImgFrameIndex = 0;
                        if (mSpriteEntryList.Count > 1)
                        {
                            Helper.Timer.CreateRepeatTimer(mImgFrameHandler, 0.2f, ImgTimeHandler);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the frame at mImgFrameIndex, sized with the same 300x300 fit as ShowImg, then
        /// advances the index. The wrap check runs before the index is used, so with three frames
        /// the ticks show 0, 1, 2, 0, 1 and so on.
        /// </summary>
        private void ImgTimeHandler(VarStore var)
        {
            if(mSpriteEntryList == null || mSpriteEntryList.Count == 0)
            {
                return;
            }
            if(mImgFrameIndex >= mSpriteEntryList.Count)
            {
                mImgFrameIndex = 0;
            }
            float normalWidthScale = 300f / mSpriteEntryList[mImgFrameIndex].tex.width;
            float normaoHeightScale = 300f / mSpriteEntryList[mImgFrameIndex].tex.height;
            float min = normalWidthScale > normaoHeightScale ? normaoHeightScale : normalWidthScale;
            headIcon.rectTransform.sizeDelta = new Vector2(mSpriteEntryList[mImgFrameIndex].tex.width * min, mSpriteEntryList[mImgFrameIndex].tex.height * min);
            headIcon.texture = mSpriteEntryList[mImgFrameIndex].tex;
            mImgFrameIndex++;
        }

        /// <summary>
        /// Looks up the personal-build config by CityType and the level entry by Level, then fills
        /// the name, description and image and starts the army queries. It expands the drop group
        /// into item groups and items, splitting hero-exp and stamina into text lines and the rest
        /// into scroll cells. Last it reads the troop count from npc_army_conf. Any missing config
        /// lookup returns early and leaves the later steps undone.
        /// </summary>
        private void ShowReward()
        {
            if (mBuildInfo == null || mNPCDescText == null || mNpcNameText == null || headIcon == null || rewardScroll == null)
            {
                return;
            }

            DDropGroupSerializer ddropSerializer = API.Serial.GetXmlSerializer<DDropGroupSerializer>(string.Empty);
            DItemGroupSerializer ditemGroupSerializer = API.Serial.GetXmlSerializer<DItemGroupSerializer>(string.Empty);
            DItemPropInfoSer itemPropSerializer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);
            PropTopLimitSerializer propLimitSerializer = API.Serial.GetSerializer<PropTopLimitSerializer>();
            DPersonalBuildInfoSer buildInfoSerializer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);

            if(buildInfoSerializer == null || itemPropSerializer == null || propLimitSerializer == null ||ditemGroupSerializer == null)
            {
                return;
            }
            DPersonalBuildInfo buildTypeInfo = buildInfoSerializer.GetBuildConfig((int)mBuildInfo.CityType);
            if(buildTypeInfo == null)
            {
                return;
            }
            DPersonalBuildInfo.LvInfo info = buildTypeInfo.GetLvInfo(mBuildInfo.Level);
            if(info == null)
            {
                return;
            }
            // Kept for OnClickCollect and OnClickShare, which pass the name key and level text on
            // to their sub-panels.
            mShareTileName = buildTypeInfo.Name;
            mShareTileLv = mBuildInfo.Level.ToString();
            mNpcNameText.text = API.Text.GetUIString(buildTypeInfo.Name);
            mNPCDescText.text = API.Text.GetUIString(buildTypeInfo.BuildingDesc);
            if(!string.IsNullOrEmpty(info.UITexture))
            {
                ShowImg(info.UITexture);
            }
            // Army queries go out on every show that finds level config, and the replies refill
            // ArmyDataManager.
            QueryAllArmyInfo();
            
            List<TreasureRewardCellData> panelRewardData = new List<TreasureRewardCellData>();
            List<string> otherReward = new List<string>();
            // Set when a stamina reward is present.
            bool bHasEnergy = false;
            
            //掉落奖励
            if (info.RewardID != 0)
            {
                DDropGroupInfo GroupInfo = null;
                GroupInfo = ddropSerializer.GetByItemGroupID(info.RewardID);
                if (GroupInfo == null || GroupInfo.ItemGroupList == null)
                {
                    // Returning here leaves the scroll, the reward text and mnTroops as they were
                    // from the previous show.
                    return;
                }

                // Items from each group are collected in a fixed order: primary, then affiliate,
                // then random items.
                List<DItemGroupInfo.SubItem> itemList = new List<DItemGroupInfo.SubItem>();
                for (int a = 0; a < GroupInfo.ItemGroupList.Count; a++)
                {
                    DItemGroupInfo itemGroupInfo = null;
                    itemGroupInfo = ditemGroupSerializer.GetByItemGroupID(GroupInfo.ItemGroupList[a].ItemName);
                    if (itemGroupInfo == null)
                    {
                        continue;
                    }
                    List<DItemGroupInfo.SubItem> pinlist = itemGroupInfo.PrimaryItemsList;
                    List<DItemGroupInfo.SubItem> falist = itemGroupInfo.AffilateItemsList;
                    List<DItemGroupInfo.SubItem> ralist = itemGroupInfo.RandomItemsList;
                    itemList.AddRange(pinlist);
                    itemList.AddRange(falist);
                    itemList.AddRange(ralist);
                }

                for (int i = 0; i < itemList.Count; i++)
                {
                    // Items with no prop config are logged and left out of both reward lists.
                    DItemPropInfo itemPropInfo = itemPropSerializer.GetItemConfigInfo(itemList[i].itemSubTypeStr);
                    if (itemPropInfo == null)
                    {
                        LogHelper.LogError(string.Format("Coundt GetItemConfigInfo: {0}", itemList[i].itemSubTypeStr));
                        continue;
                    }
                    switch (itemList[i].itemType)
                    {
                        // Hero experience and stamina are shown as text lines with their amounts
                        // instead of as item cells.
                        case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_HERO_EXP:
                            otherReward.Add(API.Text.GetUIString("UI_WorldTreasure_08", itemList[i].rewardAmount.ToString()));
                            break;
                        case DropItemDataService.DROP_ITEM.DROP_ITEM_TYPE_STAMINA:
                            otherReward.Add(API.Text.GetUIString("UI_WorldTreasure_05", itemList[i].rewardAmount.ToString()));
                            bHasEnergy = true;
                            break;
                        default:
                            // The cell flag is false exactly when rewardAmountPercent is -1 and
                            // true for any other value.
                            panelRewardData.Add(new TreasureRewardCellData(itemPropInfo.ID, itemList[i].rewardAmount, itemList[i].rewardAmountPercent == -1f ? false : true));
                            break;
                    }
                }
            }
            // The scroll takes an ArrayList, so the typed list is copied into one.
            rewardScroll.SetObjectsToFill(new ArrayList(panelRewardData));
            // Each line gets a CRLF after it, so two entries A and B become "A\r\nB\r\n". The
            // parent object is shown only when there is at least one line.
            if (otherReward != null && otherReward.Count > 0)
            {
                StringBuilder strbuilder = new StringBuilder(256);
                strbuilder.Remove(0, strbuilder.Length);
                for (int i = 0; i < otherReward.Count; i++)
                {
                    strbuilder.Append(otherReward[i]);
                    strbuilder.Append("\r\n");
                }
                string showTex = strbuilder.ToString();
                mRewardText.text = showTex;
                mRewardText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                mRewardText.transform.parent.gameObject.SetActive(false);
            }
            if(mBuildInfo != null)
            {
                // The npc army config id is derived from the building level through DSerMgr, and
                // the same id selects both the serializer and the entry within it.
                int configId = DSerMgr.Ins.GetCityNpcRandConfigId(60, mBuildInfo.Level);
                npc_army_confSerializer npcArmyConfig = API.Serial.GetCombineSerializer<npc_army_confSerializer>(configId);
                if (npcArmyConfig != null)
                {
                    npc_army_confInfo randConfig = npcArmyConfig.GetNpcArmy(configId);
                    if (randConfig != null)
                    {
                        mnTroops = randConfig.Soliders;
                    }
                }
            }
        }

        /// <summary>
        /// Clears ArmyDataManager and sends one army-heroes query per army of the role. The clear
        /// happens only when at least one army exists, and the cache fills later as OnArmyHandler
        /// receives each reply.
        /// </summary>
        private void QueryAllArmyInfo()
        {
            if (!API.DataService.StateRunning<ArmyInfoService>())
            {
                return;
            }
            DictionaryEx<int, ArmyInfo> armyList = API.DataService.Get<ArmyInfoService>().ArmyList;
            if (armyList == null || armyList.Count < 1)
            {
                return;
            }
            ArmyDataManager.Instance.Clear();
            foreach (var item in armyList)
            {
                QueryArmyInfo(item.Value.strUID);
            }
        }

        /// <summary>
        /// Message layout is the army-heroes sub-message id followed by the army UID, and
        /// OnArmyHandler dispatches the reply on that same sub-message id.
        /// </summary>
        private void QueryArmyInfo(string strArmyId)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS);
            vs.AddString(strArmyId);
            Helper.Net.SendCustom((int)NetCustom.CS_WORLD_CUSTOM_MSG.CS_WORLD_CUSTOM_MSG_ARMY_INFO_QUERY, vs);
        }

        /// <summary>
        /// Reads from position p a type, a count and a hero count, then five fields per hero. Each
        /// hero known to GeneralInfoService is cloned and given the reply's soldiers, army index
        /// and recruit time, so the shared general object is left unchanged. The list is stored
        /// under the UID of its first general and replaces any earlier list under that key. When no
        /// hero resolves, nothing is stored.
        /// </summary>
        private void OnArmyGeneralInfo(int p, VarStore args)
        {
            int nType = args.GetInt(p++);
            int nCount = args.GetInt(p++);
            int nHeroNumber = args.GetInt(p++);
            List<General> generalList = new List<General>();
            for (int i = 0; i < nHeroNumber; ++i)
            {
                string heroUid = args.GetString(p++);
                long heroEndTime = args.GetInt64(p++);
                int heroSolidersNumber = args.GetInt(p++);
                int nIndex = args.GetInt(p++);
                // The fifth field of each hero record is skipped so that p lands on the next
                // record's UID.
                p++;
                General generalBase = GetGeneralByUID(heroUid);
                if (generalBase != null)
                {
                    General general = generalBase.Clone();
                    general.nCurSoldiers = heroSolidersNumber;
                    general.nArmyIndex = nIndex;
                    general.lRecruitTime = heroEndTime;
                    generalList.Add(general);
                }
            }
            if (generalList.Count > 0)
            {
                if (ArmyDataManager.Instance.armyGeneralInfo.ContainsKey(generalList[0].strUID))
                {
                    //数据更新
                    ArmyDataManager.Instance.armyGeneralInfo[generalList[0].strUID] = generalList;
                }
                else
                {
                    ArmyDataManager.Instance.armyGeneralInfo.Add(generalList[0].strUID, generalList);
                }
            }
        }

        private void OnArmyHandler(VarStore args)
        {
            // Reading starts at slot 2, where the sub-message id sits; p then points at the
            // payload handed to OnArmyGeneralInfo.
            int p = 2;
            FormationService.SC_SUB_MSG msg = (FormationService.SC_SUB_MSG)args.GetInt(p++);

            // Only the army-heroes sub-message is handled; other world data notifications pass
            // through this handler unchanged.
            switch (msg)
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    {
                        OnArmyGeneralInfo(p, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when GeneralInfoService is not running, so OnArmyGeneralInfo then drops
        /// every hero.
        /// </summary>
        private General GetGeneralByUID(string strUID)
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
        /// Stops both timers, releases the single image entry and every animation frame, removes
        /// each click listener added in OnStart, clears the reward cells and unregisters the
        /// network callback before the base teardown runs.
        /// </summary>
        public override void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(mImgFrameHandler))
            {
                Helper.Timer.DestroyTimer(mImgFrameHandler);
            }
            if (Helper.Timer.IsHaveTimer(SoldierFreshTimerEvent))
            {
                Helper.Timer.DestroyTimer(SoldierFreshTimerEvent);
            }
            if (mImgEntry != null)
            {
                mImgEntry.Release();
                mImgEntry = null;
            }
            if(mSpriteEntryList != null)
            {
                for (int i = 0; i < mSpriteEntryList.Count; i++)
                {
                    mSpriteEntryList[i].Release();
                }
                mSpriteEntryList.Clear();
                mSpriteEntryList = null;
            }
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mBtnAttack != null)
            {
                mBtnAttack.onClick.RemoveListener(OnClickAttack);
                mBtnAttack = null;
            }

            if (mBtnAutoAttack != null)
            {
                mBtnAutoAttack.onClick.RemoveListener(SureAutoChuZheng);
                mBtnAutoAttack = null;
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
            if(mShareBtn != null)
            {
                mShareBtn.onClick.RemoveListener(OnClickShare);
                mShareBtn = null;
            }
            API.Recived.UnRegistCustomCallback((int)NetCustom.SC_WORLD_CUSTOM_MSG.SC_WORLD_MSG_DATA_NOTIFY, OnArmyHandler);
            base.OnDestroy();
        }

        /// <summary>
        /// The panel does not close itself here; it raises CLOSE with no payload for its listener
        /// to handle.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)WildBuildEvent.CLOSE, null));
        }

        /// <summary>
        /// With mbCollected set, sends a favourite delete carrying the stored index (0 when
        /// CollectPosService is not running) and the tile coordinates. Otherwise it opens the
        /// favourite sub-panel with coordinates, name key and level. Both paths close this panel,
        /// and the field order in each store is what the receiver reads.
        /// </summary>
        public void OnClickCollect()
        {
            if (mbCollected)
            {
                VarStore vs = VarStore.CreateVarStore();
                int nIndex = 0;
                if (API.DataService.StateRunning<CollectPosService>())
                {
                    nIndex = API.DataService.Get<CollectPosService>().GetIndex(mBuildInfo.ServerX, mBuildInfo.ServerY);
                }
                vs.AddInt((int)NetCustom.CS_WORLD_SUB_MSG_FAVOUTITE.COLLECT_DELETE);
                vs.AddInt(nIndex);
                vs.AddInt(mBuildInfo.ServerX);
                vs.AddInt(mBuildInfo.ServerY);
                Helper.Net.SendCustom((int)NetCustom.CS_WORLD_CUSTOM_MSG.COLLECT_ADD_OR_DELETE, vs);
            }
            else
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(mBuildInfo.ServerX);
                vs.AddInt(mBuildInfo.ServerY);
                vs.AddString(mShareTileName);
                vs.AddString(mShareTileLv);
                API.UIService.Open<CollectPosSubPanelService>(vs);
            }
            API.UIService.Close<WildBuildPanelService>();
        }

        /// <summary>
        /// Tiles that RuinsBattleDataService reports as hidden cannot be shared and only show a
        /// notice. Otherwise the share sub-panel gets a leading 0, the coordinates, the name key
        /// and the level text, in that order.
        /// </summary>
        public void OnClickShare()
        {
            RuinsBattleDataService ruinsDataService = API.DataService.Get<RuinsBattleDataService>();
            if (ruinsDataService.InvisiblePosInfo((int)mBuildInfo.ServerX, (int)mBuildInfo.ServerY))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text);
                return;
            }

            VarStore var2 = VarStore.CreateVarStore();
            var2.AddInt(0);
            var2.AddInt(mBuildInfo.ServerX);
            var2.AddInt(mBuildInfo.ServerY);
            var2.AddString(mShareTileName);
            var2.AddString(mShareTileLv);
            API.UIService.Open<SharePosSubPanelService>(var2);
        }

        /// <summary>
        /// Auto march needs mbChuzheng and an unexpired auto-assist period, measured as
        /// AutoAssistEndDate minus server time. When that period has run out, a notice is shown and
        /// the welfare panel opens with 10 in its store. Otherwise it applies the same ownership
        /// test as OnClickAttack to pick auto-defend or auto-expedition.
        /// </summary>
        private void SureAutoChuZheng()
        {
            if(!mbChuzheng)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_12"), SystemType.Text);
                return;
            }
            long servertime = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            if (servertime <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_auto_defend_4"), SystemType.Text);
                int nType = 10;
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(nType);
                API.UIService.Open<WelfarePanelService>(var);
                return;
            }

            if ((mBuildInfo != null && !string.IsNullOrEmpty(mBuildInfo.AllianceName) && mBuildInfo.AllianceName == API.Role.GuildName) || mBuildInfo.PlayerUID == API.Role.UniqueId)
            {
                SureMarch(MarchType.PURPOSE_TYPE_AUTO_DEFEND);
            }
            else
            {
                SureMarch(MarchType.PURPOSE_TYPE_AUTO_EXPEDITION);
            }
        }

        /// <summary>
        /// The role's own building or a building of the role's guild gets a defend march; any other
        /// building gets a fight march.
        /// </summary>
        private void OnClickAttack()
        {
            if ((mBuildInfo != null && !string.IsNullOrEmpty(mBuildInfo.AllianceName) && mBuildInfo.AllianceName == API.Role.GuildName) || mBuildInfo.PlayerUID == API.Role.UniqueId)
            {
                SureMarch(MarchType.PURPOSE_TYPE_Defend);
            }
            else
            {
                SureMarch(MarchType.PURPOSE_TYPE_FIGHT);
            }
        }
        #region 出征
        /// <summary>
        /// Builds the march parameters in the order ChooseArmyLogicWorldMap reads them: march type,
        /// two flags, target X and Y, mnTroops, mLevel and an empty ArmyForbidden. The logic and
        /// mPropLimitType go to the chooser, which is opened only when it is not already running.
        /// The main panel's left middle part is then shown and this panel is closed.
        /// </summary>
        private void SureMarch(MarchType marchType)
        {
            if(!mbChuzheng)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_12"), SystemType.Text);
                return;
            }
            VarStore vs = VarStore.CreateVarStore();
            VarStore para = VarStore.CreateVarStore();
            para.AddInt((int)marchType);
            para.AddBool(false);
            para.AddBool(true);
            para.AddInt(mBuildInfo.ServerX);
            para.AddInt(mBuildInfo.ServerY);
            para.AddInt(mnTroops);
            para.AddInt(mLevel);
            para.AddObject(new ArmyForbidden(null, null));

            ChooseArmyLogicWorldMap logic = new ChooseArmyLogicWorldMap(para);
            vs.AddObject(logic);
            vs.AddString(mPropLimitType);
            if (!API.UIService.StateRunning<ChooseArmyPanelService>())
                API.UIService.Open<ChooseArmyPanelService>(vs);
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowMainLeftMidPart();
            }
            if(API.UIService.StateRunning<WildBuildPanelService>())
            {
                API.UIService.Close<WildBuildPanelService>();
            }
        }
        #endregion
        #region 数据更新
        /// <summary>
        /// Applies tile state only when it is for the displayed tile, so a late reply for another
        /// tile is ignored. If the world map reports a non-wild CityType at this tile, the panel
        /// closes instead.
        /// </summary>
        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null || tileDetailInfo.ServerX != mBuildInfo.ServerX || tileDetailInfo.ServerY != mBuildInfo.ServerY)
            {
                return;
            }
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(mBuildInfo.ServerX, mBuildInfo.ServerY);
            if(buildInfo != null)
            {
                // This assumes the wild-building CityType values form one unbroken range from
                // WILD_BUILDING_MIN to WILD_BUILDING_MAX. A building outside that range closes the panel.
                if(buildInfo.CityType > CityType.CONF_CITY_TYPE_WILD_BUILDING_MAX || buildInfo.CityType < CityType.CONF_CITY_TYPE_WILD_BUILDING_MIN)
                {
                    //不是野外建筑类型
                    API.UIService.Close<WildBuildPanelService>();
                    return;
                }
            }
            if (mDurTxt != null)
            {
                // Durability is shown as current against total through the UIFacility3 format.
                mDurTxt.text = API.Text.GetUIString("UIFacility3", tileDetailInfo.nBuildCurValue, tileDetailInfo.nBuildTotalValue);
                mDurTxt.transform.parent.gameObject.SetActive(true);
            }

            if (mArmyTxt != null)
            {
                mLevel = tileDetailInfo.nDefendersLevel;
                string healDefendText = string.Empty;
                if (tileDetailInfo.bAddDefend)
                {
                    healDefendText = API.Text.GetUIString("UIUnLockRegion016", mLevel);
                }
                else
                {
                    healDefendText = API.Text.GetUIString("UIUnLockRegion007", mLevel);
                }
                // The defender text is the level string, an 'x' and the count; for example, a
                // count of 12 appends "x12".
                mArmyTxt.text = API.StringHelper.StringBuilder(healDefendText, 'x', tileDetailInfo.nDefendersCount.ToString());
            }

            if (mRestArmyTxt != null)
            {
                // && binds tighter than ||, so the remaining-defenders row shows when the level is
                // above 0 and some defenders are missing, or whenever a refresh time is set. For
                // example, level 3 with 5 of 5 left and no time stays hidden.
                mRestArmyTxt.transform.parent.gameObject.SetActive(tileDetailInfo.nDefendersLevel > 0 && tileDetailInfo.nGuardLeaveCount != tileDetailInfo.nDefendersCount || tileDetailInfo.nDefendersTime > 0);

                string healDefendText = string.Empty;
                if (tileDetailInfo.bAddDefend)
                {
                    healDefendText = API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel.ToString());
                }
                else
                {
                    healDefendText = API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel.ToString());
                }
                healDefendText = API.StringHelper.StringBuilder(healDefendText, 'x', tileDetailInfo.nGuardLeaveCount.ToString());
                mRestArmyTxt.text = healDefendText;
            }

            // When a refresh time is in the future, the label shows the remaining seconds and a
            // count timer of that length calls OnAvoidWarTimer; the timer is recreated because the
            // name must be free. A refresh time already in the past changes nothing here.
            if (tileDetailInfo.nDefendersTime > 0)
            {
                long serverTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (serverTime > 0)
                {
                    mRefreshTimeText.text = API.Tools.ConvertSecondToDate(serverTime);
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt64(tileDetailInfo.nDefendersTime);
                    if (Helper.Timer.IsHaveTimer(SoldierFreshTimerEvent))
                    {
                        Helper.Timer.DestroyTimer(SoldierFreshTimerEvent);
                    }
                    Helper.Timer.CreateCountTimer(SoldierFreshTimerEvent, serverTime, OnAvoidWarTimer, var, false);
                }
            }
            else
            {
                if (Helper.Timer.IsHaveTimer(SoldierFreshTimerEvent))
                {
                    Helper.Timer.DestroyTimer(SoldierFreshTimerEvent);
                }
                // With no refresh time, the countdown is stopped and its row hidden.
                mRefreshTimeText.transform.parent.gameObject.SetActive(false);
            }
            if (mBelongToText != null)
            {
                if (!string.IsNullOrEmpty(tileDetailInfo.strOwnerName))
                {
                    mBelongToText.text = API.Text.GetUIString("Redeploy_Tip_ResourceDesc8", tileDetailInfo.strOwnerName);
                }
                else
                {
                    mBelongToText.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Recomputes the remaining time from the stored end timestamp on each tick instead of
        /// using iCount, so the label follows the server clock. Once the time reaches 0, both the
        /// countdown row and the remaining-defenders row are hidden.
        /// </summary>
        private void OnAvoidWarTimer(int iCount, VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                long ls = varStore.GetInt64(0);
                long timer = ls - API.GameTime.GetServerTimestamp;
                if (timer <= 0)
                {
                    if (mRefreshTimeText != null && mRestArmyTxt != null)
                    {
                        mRefreshTimeText.transform.parent.gameObject.SetActive(false);
                        mRestArmyTxt.transform.parent.gameObject.SetActive(false);
                    }
                }
                else if (mRefreshTimeText != null && mRestArmyTxt != null)
                {
                    mRefreshTimeText.transform.parent.gameObject.SetActive(true);
                    mRestArmyTxt.transform.parent.gameObject.SetActive(true);
                    mRefreshTimeText.text = API.Tools.ConvertSecondToDate(timer);
                }
            }
        }

        /// <summary>
        /// Picks the occupation text and whether attacking is allowed, in this priority: a
        /// successful fight, then a pending occupation time, then a rest time before the next
        /// attack. A full grid overrides all three. A building of the role's guild that is not the
        /// role's own gets no text in the first two cases.
        /// </summary>
        public void FreshOccupation(WorldSceneService.WildIslandFightResult fightResult, long nextRestAttackTime, long occCmpTime)
        {
            if(mBuildInfo == null || mOccupaDescText == null)
            {
                return;
            }
            string rewardDesc = string.Empty;
            bool canAttack = true;
            if (fightResult == WorldSceneService.WildIslandFightResult.ISLAND_FIGHT_RESULT_SUCCESS)
            {
                if(!string.IsNullOrEmpty(mBuildInfo.AllianceName) && mBuildInfo.AllianceName == API.Role.GuildName && mBuildInfo.PlayerUID != API.Role.UniqueId)
                {
                    //自己工会建筑不提示
                }
                else if(mBuildInfo.CityType == CityType.CONF_CITY_TYPE_WILD_BUILDING_Shitoucity || mBuildInfo.CityType == CityType.CONF_CITY_TYPE_WILD_BUILDING_XLY)
                {
                    rewardDesc = API.Text.GetUIString("UI_WildBuild_Reward3");    
                }
                else
                {
                    rewardDesc = API.Text.GetUIString("UI_WildBuild_Reward5");
                }
            }
            else if(occCmpTime > 0)
            {
                // Convert.ToInt32 throws OverflowException when the value is outside the int
                // range.
                string leftTimeStr = API.Text.GetUIString("UI_WildBuild_Reward4", GetTimeStr(System.Convert.ToInt32(occCmpTime)));
                if (!string.IsNullOrEmpty(mBuildInfo.AllianceName) && mBuildInfo.AllianceName == API.Role.GuildName && mBuildInfo.PlayerUID != API.Role.UniqueId)
                {
                    //自己工会建筑不提示
                }
                else if(string.IsNullOrEmpty(mBuildInfo.PlayerUID))
                {
                    rewardDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_WildBuild_Reward6"), leftTimeStr);
                    canAttack = false;
                }
                else if(mBuildInfo.PlayerUID != API.Role.UniqueId)
                {
                    rewardDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_WildBuild_Reward6"), API.Text.GetUIString("UI_WildBuild_Reward7"));
                    canAttack = false;
                }
                else
                {
                    rewardDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_WildBuild_Reward2"), leftTimeStr);
                }
            }
            else if(nextRestAttackTime > 0)
            {
                string leftTimeStr = GetTimeStr(System.Convert.ToInt32(nextRestAttackTime));
                rewardDesc = API.Text.GetUIString("UI_WildBuild_Reward1", leftTimeStr);
                canAttack = false;
            }
            // A full grid (GridAmount at or above GridMaxAmount) replaces any earlier text with
            // the red notice and disables attacking, even after a successful fight.
            if (API.Role.GridAmount >= API.Role.GridMaxAmount)
            {
                rewardDesc = API.Text.GetUIString("StaticsFontColorRed", API.Text.GetSysString("map_occupy_msg_1"));
                canAttack = false;
            }
            mBtnAttack.interactable = canAttack;
            mOccupaDescText.text = rewardDesc;
        }

        /// <summary>
        /// Formats seconds in the largest fitting unit. For example, 90061 s is 1 day, 1 h, 1 min
        /// and uses TimeType9, and 3700 s is 1 h, 1 min and uses TimeType6. Anything under a
        /// minute, including 0, is shown as 1 minute.
        /// </summary>
        private string GetTimeStr(int time)
        {
            TimeSpan ts = new TimeSpan(0, 0, time);
            string dateTimeStr = string.Empty;
            if (ts.Days > 0)
            {
                dateTimeStr = API.Text.GetUIString("TimeType9", ts.Days, ts.Hours, ts.Minutes);
            }
            else if (ts.Hours > 0)
            {
                dateTimeStr = API.Text.GetUIString("TimeType6", ts.Hours, ts.Minutes);
            }
            else if (ts.Minutes > 0)
            {
                dateTimeStr = API.Text.GetUIString("TimeType7", ts.Minutes);
            }
            else
            {
                dateTimeStr = API.Text.GetUIString("TimeType7", 1);
            }

            return dateTimeStr;
        }
        #endregion
        #region 变量定义

        private MarchType marchTyep;

        private int mPropLimit = 0;
        /// <summary>
        /// Passed to the army chooser after the march logic in SureMarch.
        /// </summary>
        private string mPropLimitType = null;
        /// <summary>
        /// Gate checked by SureMarch and SureAutoChuZheng; when false, both only show the
        /// UI_WorldTreasure_12 notice.
        /// </summary>
        private bool mbChuzheng = true;
        UnityEngine.UI.Extends.CImage mImageCollect;
        UnityEngine.UI.Button mShareBtn;
        UnityEngine.UI.Button mCollectBtn;
        /// <summary>
        /// Whether the tile is in the role's favourites, set in OnShow and read by OnClickCollect
        /// to choose between delete and add.
        /// </summary>
        private bool mbCollected;
        private UnityEngine.UI.Button mMaskBtn;
        private UnityEngine.UI.Button mBtnClose;
        private UnityEngine.UI.Button mBtnAttack;
        private CText mAttackBtnTxt;
        private UnityEngine.UI.Button mBtnAutoAttack;
        private CText mAutoAttackBtnTxt;
        private CText mDurTxt;
        private CText mArmyTxt;
        private CText mRestArmyTxt;
        private CText mTitleText;
        private CText mNpcNameText;
        private CText mNPCDescText;
        private CText mOccupaDescText;
        private CText mBelongToText;
        private CText mRewardText;
        private CText mRefreshTimeText;
        private CRawImage headIcon;
        private LoopScrollRect rewardScroll;
        private CText mAttackTipText;
        /// <summary>
        /// Config name key of the building, set by ShowReward and sent untranslated to the
        /// favourite and share sub-panels.
        /// </summary>
        private string mShareTileName;
        /// <summary>
        /// Building level as text, set alongside mShareTileName.
        /// </summary>
        private string mShareTileLv;
        #endregion

    }
}
