/*
 * Shows a list of places the player can share a battle report or a map position to, and turns a
 * tap on one of them into a share request event. OnShow reads the share type and its payload from
 * the incoming VarStore, then UpdateUI builds one ShareTypeCellData per available chat channel,
 * group, mail or board entry and hands them to a looping vertical list of ShareTypeCellItem cells.
 * When a cell raises ITEM_CLICK, the panel packs the stored payload together with the chosen
 * channel into a new VarStore and dispatches CLICK_SHARE. The close button and the background both
 * dispatch the service's ClosePanel event, and OnDestroy undoes the listeners that OnStart added.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Chat;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Keeps the share context captured in OnShow in fields, because the item click arrives later
    /// and must resend that same data with the chosen channel.
    /// </summary>
    public class SharePosSubPanel : IPanel
    {
        /// <summary>
        /// Event id dispatched when a share target is picked; its VarStore carries share type,
        /// channel and chat type first, then the type-specific payload.
        /// </summary>
        public const int CLICK_SHARE = 1008;
        protected LoopVerticalScrollRect mShareContentScroll;
        protected RectTransform mFrameRectTrans;

        private Button mbtnClose;
        private Button mbtnCloseMask;
        /// <summary>
        /// Decides both which payload fields are read in OnShow and whether mail and board targets
        /// are offered in UpdateUI.
        /// </summary>
        private SharePosSubPanelService.ShareType mShareType;
        private int mPosX;
        private int mPosY;
        private string mShareTileName;
        private string mShareTileOwnerName;
        private string mShareTileLv;
        /// <summary>
        /// Only filled for BattleReport; for the two position types it keeps whatever an earlier
        /// showing left in it.
        /// </summary>
        private BattleReprotChatData mbattleData;

        public SharePosSubPanel()
            : base("SharePosSubPanel", true)
        { }

        /// <summary>
        /// Looks up child widgets by path once; later methods check most of them for null, but the
        /// close button under Frame is used directly.
        /// </summary>
        public override void OnStart()
        {
            mbtnCloseMask = GetChild<Button>("Bg");
            if (mbtnCloseMask != null)
            {
                // The background gets the same handler as the close button, so tapping outside the
                // frame also closes the panel.
                mbtnCloseMask.onClick.AddListener(OnClickBtnCloseHandler);
            }
            mbtnClose = GetChild<Button>("Frame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mShareContentScroll = GetChild<LoopVerticalScrollRect>("Frame/BtnList/LoopVerticalScrollRect");
            if (mShareContentScroll != null)
            {
                // Cells are created as ShareTypeCellItem, whose ITEM_CLICK events are received
                // through this scroll rect's listener.
                mShareContentScroll.SetCellClass<ShareTypeCellItem>();

                mShareContentScroll.AddEventListener(ShareTypeCellItem.ITEM_CLICK, OnShareItemClickHandler);
            }
            mFrameRectTrans = GetChild<RectTransform>("Frame");
        }

        public override void OnShow(Core.Var.VarStore varStore = null)
        {
            base.OnShow(null);
            // Reads the share type first, because the switch below picks which payload keys to
            // read from it; types not listed read no payload.
            mShareType = (SharePosSubPanelService.ShareType)varStore.GetInt((int)ShareFuncParam.ShareType);
            switch (mShareType)
            {
                case SharePosSubPanelService.ShareType.BattleReport:
                    mbattleData = varStore.GetObject((int)ShareFuncParam.ShareBattleData) as BattleReprotChatData;
                    break;
                case SharePosSubPanelService.ShareType.DecarePosFromCollectUI:
                // Both position types share the same payload of coordinates, tile name, level and
                // owner name.
                case SharePosSubPanelService.ShareType.DecarePos:
                    mPosX = varStore.GetInt((int)ShareFuncParam.PosX);
                    mPosY = varStore.GetInt((int)ShareFuncParam.PosY);
                    mShareTileName = varStore.GetString((int)ShareFuncParam.TileName);
                    mShareTileLv = varStore.GetString((int)ShareFuncParam.TileLv);
                    mShareTileOwnerName = varStore.GetString((int)ShareFuncParam.TileOwnerName);
                    break;
            }
            UpdateUI();
        }

        /// <summary>
        /// Rebuilds the whole target list on every show, because guild membership and the chat
        /// flags on the role can change between showings.
        /// </summary>
        void UpdateUI()
        {
            var list = new List<ShareTypeCellData>();
            ShareTypeCellData allianceCellData = null;
            // The guild channel is only offered when the role has a guild name; an empty name
            // means no alliance entry.
            if (!string.IsNullOrEmpty(API.Role.GuildName))
            {
                allianceCellData = new ShareTypeCellData
                {
                    index = 3,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_GUILD,
                    shareChannel = SharePosSubPanelService.ShareChannel.Chat,
                    strTypeName = API.Text.GetUIString("UI_ShareToChat", API.DataService.Get<AllianceService>().GuildStateName)
                };
            }
            var worldCellData = new ShareTypeCellData
            {
                index = 1,
                chatTypeData = ChatTypeData.CHATROOMTYPE_WORLD,
                shareChannel = SharePosSubPanelService.ShareChannel.Chat,
                strTypeName = API.Text.GetUIString("UI_ShareToChat", API.Text.GetUIString("UIChatWorld"))
            };
            ShareTypeCellData newWorldCellData = null;
            // The new-world and camp channels appear only when the matching role flags are set.
            if (API.Role.NewWorldChat)
            {
                newWorldCellData = new ShareTypeCellData
                {
                    index = 5,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_NEWWORLD,
                    shareChannel = SharePosSubPanelService.ShareChannel.Chat,
                    strTypeName = API.Text.GetUIString("UI_ShareToChat", API.Text.GetUIString("UIChatNewWorld"))
                };
            }

            var regionCellData = new ShareTypeCellData
            {
                index = 4,
                chatTypeData = ChatTypeData.CHATROOMTYPE_REGION,
                shareChannel = SharePosSubPanelService.ShareChannel.Chat,
                strTypeName = API.Text.GetUIString("UI_ShareToChat", API.Text.GetUIString("UIChatArea"))
            };
            ShareTypeCellData campCellData = null;
            if (API.Role.AncientFlagNew)
            {
                campCellData = new ShareTypeCellData
                {
                    index = 6,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_ANCIENT,
                    shareChannel = SharePosSubPanelService.ShareChannel.Chat,
                    strTypeName = API.Text.GetUIString("UI_ShareToChat", API.Text.GetUIString("UI_Camp"))
                };
            }

            // The adding order here is the order shown in the list: alliance, world, new world,
            // region, camp, then groups, then mail and board; the index values do not reorder it.
            if (allianceCellData != null) list.Add(allianceCellData);
            if (worldCellData != null) list.Add(worldCellData);
            if (newWorldCellData != null) list.Add(newWorldCellData);
            if (regionCellData != null) list.Add(regionCellData);
            if (campCellData != null) list.Add(campCellData);

            //军团内的小组
            if (API.DataService.StateRunning<AllianceService>())
            {
                ShareTypeCellData groupCellData = null;
                // One entry per group position name returned for the role's group; a null or empty
                // result adds no group entries.
                var positions = API.DataService.Get<AllianceService>().PositionName(API.Role.GroupName);
                if (positions != null && positions.Count > 0)
                {
                    foreach (var item in positions)
                    {
                        // Group ids are offset by 40 and that number is cast straight to a chat
                        // type, so a key of 2 gives index 42 and chat type value 42.
                        groupCellData = new ShareTypeCellData
                        {
                            index = 40 + item.Key,
                            chatTypeData = (ChatTypeData)(40 + item.Key),
                            strTypeName = API.Text.GetUIString("UI_ShareToGroup", item.Value),
                            shareChannel = SharePosSubPanelService.ShareChannel.Chat
                        };
                        list.Add(groupCellData);
                    }
                }
            }

            // Battle reports can only go to chat channels; positions also get a mail entry and,
            // for GM builds, two board entries.
            if (mShareType != SharePosSubPanelService.ShareType.BattleReport)
            {
                // Mail and board entries leave index and chatTypeData at their defaults, so the
                // click payload carries chat type 0 for them.
                var mailCellData = new ShareTypeCellData
                {
                    shareChannel = SharePosSubPanelService.ShareChannel.Mail,
                    strTypeName = API.Text.GetUIString("UI_ShareToMail")
                };
                list.Add(mailCellData);
                if (Launch.LaunchInfo.bGM)
                {
                    var boardWithFamousCityIDCellData = new ShareTypeCellData
                    {
                        shareChannel = SharePosSubPanelService.ShareChannel.BoardWithFamousCityID,
                        strTypeName = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_Share_06"), "2")
                    };
                    list.Add(boardWithFamousCityIDCellData);

                    var boardCellData = new ShareTypeCellData
                    {
                        shareChannel = SharePosSubPanelService.ShareChannel.Board,
                        strTypeName = API.Text.GetUIString("UI_Share_06")
                    };
                    list.Add(boardCellData);
                }
            }

            if (mShareContentScroll != null)
            {
                // The list is copied into an ArrayList because the scroll rect takes untyped
                // objects; RefreshCells then redraws the visible cells.
                mShareContentScroll.SetObjectsToFill(new ArrayList(list));
                mShareContentScroll.RefreshCells();
            }

            if (mFrameRectTrans != null && list != null)
            {
                // The frame grows with the list up to 8 rows; with 10 entries it is capped at 8,
                // giving a height of 8 × 80 + 41 = 681, and the y position is reset to 0.
                var visibleContentCount = list.Count > 8 ? 8 : list.Count;
                mFrameRectTrans.sizeDelta = new Vector2(mFrameRectTrans.sizeDelta.x, (visibleContentCount * 80f) + 41f);
                mFrameRectTrans.anchoredPosition = new Vector2(mFrameRectTrans.anchoredPosition.x, 0f);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes exactly the listeners added in OnStart and clears the cells before the base
        /// teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mbtnCloseMask != null)
            {
                mbtnCloseMask.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnCloseMask = null;
            }

            if (mShareContentScroll != null)
            {
                mShareContentScroll.ClearCells(false);
                mShareContentScroll.RemoveEventListeners();
                mShareContentScroll = null;
            }
            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)SharePosSubPanelService.ShareFuncEvent.ClosePanel, null));
        }

        /// <summary>
        /// The clicked cell's data sits in slot 0 of the event's VarStore; a click whose data is
        /// not ShareTypeCellData is ignored.
        /// </summary>
        void OnShareItemClickHandler(Launch.Event.BubbleEventBase bEvent)
        {
            var uievent = bEvent as UIEvent;
            if (uievent != null)
            {
                var data = uievent.data.GetObject(0) as ShareTypeCellData;
                if (data != null)
                {
                    VarStore vars = VarStore.CreateVarStore();
                    // These three values always come first in the CLICK_SHARE payload, followed by
                    // the payload that matches mShareType.
                    vars.AddInt((int)mShareType);
                    vars.AddInt((int)data.shareChannel);
                    vars.AddInt((int)data.chatTypeData);
                    switch (mShareType)
                    {
                        case SharePosSubPanelService.ShareType.BattleReport:
                            vars.AddObject(mbattleData);
                            break;
                        case SharePosSubPanelService.ShareType.DecarePosFromCollectUI:
                        case SharePosSubPanelService.ShareType.DecarePos:
                            vars.AddInt(mPosX);
                            vars.AddInt(mPosY);
                            vars.AddString(mShareTileName);
                            vars.AddString(mShareTileLv);
                            vars.AddString(mShareTileOwnerName);
                            break;
                    }

                    DispatchEvent(new UIEvent(CLICK_SHARE, vars));
                }
            }
        }
    }

    /// <summary>
    /// One row in the share list: the label text, an optional area line, and the channel and chat
    /// type to share to.
    /// </summary>
    public class ShareTypeCellData
    {
        public string strTypeName;
        public string strAreaName;
        public ChatTypeData chatTypeData;
        public SharePosSubPanelService.ShareChannel shareChannel;
        public int index;
    }
}
