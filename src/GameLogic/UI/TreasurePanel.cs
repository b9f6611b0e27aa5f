/*
 * Guild treasure panel. OnStart builds one row for each entry returned by
 * GuildFindTreSerializer.GetDataByType, fills the looping scroll list, registers two
 * server-message callbacks and asks the server for current data. OnDataBack fills the city counts,
 * today's and this week's used and maximum counts, and the available cost. OnCountChange updates
 * only the used counts and the cost. Both then call FreshUI, which writes the count texts,
 * recomputes each row's unlock flag and blocking type, and refreshes the visible cells. The
 * callbacks are removed in OnDestroy.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TreasurePanel : IPanel
    {
        private CRawImage mTreasureBg;
        private CRawImage mBg;
        private CRawImage mMask;
        private Button mClose;

        private LoopVerticalScrollRect mGPScroll;

        private CText mTodayTimes;
        private CText mWeekTimes;
        private CText mCostNum;

        /// <summary>
        /// The row objects are shared with the scroll list through the ArrayList of references.
        /// FreshUI changes them in place, and RefreshCells makes the cells redraw them.
        /// </summary>
        List<TreasurePanelScrollCellData> data = new List<TreasurePanelScrollCellData>();

        /// <summary>
        /// Filled from server messages; every field is zero until the first OnDataBack.
        /// </summary>
        int cityNum;
        int newCityNum;
        int todayNum;
        int maxTodayNum;
        int weekNum;
        int maxWeekNum;
        int costNum;

        public TreasurePanel() : base("TreasurePanel")
        {
        }

        public override void OnStart()
        {
            mTreasureBg = GetChild<CRawImage>("UIFrame/TreasureBG");
            // ShowImg needs mTreasureBg to have been found first, or it returns without doing
            // anything.
            ShowImg("Treasure2");

            mBg = GetChild<CRawImage>("UIFrame/Background");
            mMask = GetChild<CRawImage>("UIFrame/Mask");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mClose = GetChild<Button>("UIFrame/btnClose");
            if (mClose != null)
            {
                mClose.onClick.AddListener(() =>
                {
                    // The close button bubbles the shared close event instead of closing the panel
                    // directly.
                    DispatchEvent(new Launch.Event.BubbleEvent(Launch.Event.DispatchEventDefine.UIEVENT_CLOSE));
                });
            }

            mGPScroll = GetChild<LoopVerticalScrollRect>("GPList/GPScroll");
            if (mGPScroll != null)
            {
                mGPScroll.SetCellClass<TreasurePanelScrollCell>();
                GuildFindTreSerializer guildSerializer = API.Serial.GetXmlSerializer<GuildFindTreSerializer>();
                if (guildSerializer != null)
                {
                    List<GuildFindTreInfo> findTreSers = guildSerializer.GetDataByType();

                    if (findTreSers != null)
                    {
                        for (int i = 0; i < findTreSers.Count; i++)
                        {
                            GuildFindTreInfo itemInfo = findTreSers[i];
                            if (itemInfo != null)
                            {
                                TreasurePanelScrollCellData d = new TreasurePanelScrollCellData();
                                d.ID = itemInfo.ID;
                                d.Name = itemInfo.Name;
                                d.Range = itemInfo.RangeStr;
                                d.Cost = itemInfo.NeedGuildOrder;
                                d.Desc = itemInfo.DescStr;
                                // Every row starts locked with no blocking type; FreshUI decides
                                // both.
                                d.Unlock = false;
                                d.mTreasureType = TreasureType.None;

                                data.Add(d);
                            }
                        }

                        // The list is filled only here; later changes reach the cells through
                        // RefreshCells in FreshUI.
                        mGPScroll.ClearCells();
                        mGPScroll.SetObjectsToFill(new System.Collections.ArrayList(data));
                        mGPScroll.RefillCells();
                    }
                }
            }

            mTodayTimes = GetChild<CText>("GPList/TitleTodayTimes/Text");
            mWeekTimes = GetChild<CText>("GPList/TitleWeekTimes/Text");
            mCostNum = GetChild<CText>("GPList/CostNum/Text");

            // Both callbacks are registered before the request below is sent.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DATA, OnDataBack);
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DAYANDWEEK_COUNTCHANGE, OnCountChange);

            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_UPDATE_GUILDTRE_DATA);

            // This first pass runs with all counts at zero. Both limit texts show 0 and 0 in
            // white, because the red check requires a nonzero maximum.
            FreshUI();
        }

        private void OnDataBack(VarStore varStore)
        {
            // Reading starts at index 2, so the first two entries are not used here. Seven ints
            // follow in this fixed order.
            int n = 2;
            cityNum = varStore.GetInt(n++);
            newCityNum = varStore.GetInt(n++);
            todayNum = varStore.GetInt(n++);
            maxTodayNum = varStore.GetInt(n++);
            weekNum = varStore.GetInt(n++);
            maxWeekNum = varStore.GetInt(n++);
            costNum = varStore.GetInt(n++);

            FreshUI();
        }

        private void OnCountChange(VarStore varStore)
        {
            // Uses the same offset of 2; only today, week and cost follow.
            int n = 2;
            todayNum = varStore.GetInt(n++);
            weekNum = varStore.GetInt(n++);
            costNum = varStore.GetInt(n++);

            FreshUI();
        }

        private void ShowImg(string atlasName)
        {
            if (string.IsNullOrEmpty(atlasName) || mTreasureBg == null)
                return;

            // The path is the fixed prefix joined with the atlas name; for example, "Treasure2"
            // gives "TileMap/TileMapNGUI/Perfabs/Treasure2".
            string path = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", atlasName);

            // 加载 UIAtlas prefab（NGUI）
            UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(path);
            if (atlas == null)
            {
                return;
            }

            // A missing atlas, an empty sprite list or a failed extraction each leaves the
            // background texture unchanged.
            if (atlas.spriteList == null || atlas.spriteList.Count == 0)
            {
                return;
            }

            // Only the sprite at index 0 is taken.
            var entry = Tools.NGUIAtlasSpriteExtractor.ExtractSprite(atlas, 0, false);
            if (entry == null)
            {
                return;
            }

            mTreasureBg.texture = entry.tex;
        }

        private void FreshUI()
        {
            if (mTodayTimes != null)
            {
                // Shows remaining and maximum; for example, 1 used of 3 gives 2 and 3. The text
                // turns red once the used count reaches a nonzero maximum.
                mTodayTimes.text = API.Text.GetUIString("TreasurePanel004", maxTodayNum - todayNum, maxTodayNum);
                if (todayNum >= maxTodayNum && maxTodayNum != 0)
                {
                    mTodayTimes.color = Color.red;
                }
                else
                {
                    mTodayTimes.color = Color.white;
                }
            }

            if (mWeekTimes != null)
            {
                mWeekTimes.text = API.Text.GetUIString("TreasurePanel005", maxWeekNum - weekNum, maxWeekNum);
                if (weekNum >= maxWeekNum && maxWeekNum != 0)
                {
                    mWeekTimes.color = Color.red;
                }
                else
                {
                    mWeekTimes.color = Color.white;
                }
            }

            if (mCostNum != null)
            {
                mCostNum.text = API.Text.GetUIString("UI_WarSelPanel06", costNum);
            }

            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    TreasurePanelScrollCellData itemdata = data[i];
                    if (itemdata != null)
                    {
                        GuildFindTreSerializer guildSerializer = API.Serial.GetXmlSerializer<GuildFindTreSerializer>();
                        if (guildSerializer != null)
                        {
                            GuildFindTreInfo info = guildSerializer.GetDataByID(itemdata.ID);
                            if (info != null)
                            {
                                // The condition type chooses which count is compared with the
                                // info's SCiytCount. Type 0 uses the sum of both counts, type 1
                                // only newCityNum, and any other value only cityNum.
                                if (info.ConditionType == 0)
                                {
                                    if (newCityNum + cityNum >= info.SCiytCount)
                                    {
                                        itemdata.Unlock = true;
                                    }
                                }
                                else if (info.ConditionType == 1)
                                {
                                    if (newCityNum >= info.SCiytCount)
                                    {
                                        itemdata.Unlock = true;
                                    }
                                }
                                else
                                {
                                    if (cityNum >= info.SCiytCount)
                                    {
                                        itemdata.Unlock = true;
                                    }
                                }

                                // The blocking state follows this precedence: a missing guild
                                // right gives Type2, then a daily or weekly limit reached gives
                                // Type4, then a cost above what is available gives Type3. Only
                                // when none apply is it None. For example, a player with the
                                // right, 3 of 3 used today, and a cost of 5 against 2 available
                                // gets Type4. This limit check has no nonzero guard, so with both
                                // maxima at 0 every row of a right-holder is Type4.
                                if (!API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
                                {
                                    itemdata.mTreasureType = TreasureType.Type2;
                                }
                                else if (todayNum >= maxTodayNum || weekNum >= maxWeekNum)
                                {
                                    itemdata.mTreasureType = TreasureType.Type4;
                                }
                                else if (info.NeedGuildOrder > costNum)
                                {
                                    itemdata.mTreasureType = TreasureType.Type3;
                                }
                                else
                                {
                                    itemdata.mTreasureType = TreasureType.None;
                                }
                            }
                        }
                    }
                }

            }

            if (mGPScroll != null)
            {
                // Redraws the visible cells from the row objects updated above.
                mGPScroll.RefreshCells();
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The store passed to OnShow is not used.
            base.OnShow(null);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removes both callbacks so server messages no longer reach this destroyed panel.
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DATA, OnDataBack);
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DAYANDWEEK_COUNTCHANGE, OnCountChange);

            mBg = null;
            mMask = null;
            base.OnDestroy();
        }
    }
}
