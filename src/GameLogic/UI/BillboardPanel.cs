/*
 * Shows a list of activities on the left and one activity's title and rich text on the right.
 * OnStart binds the children, makes ActivityCellItem the cell type and forwards that cell's click
 * event unchanged to the panel's own listeners. SetCurrent and SetList are public and not called
 * here, so the shown data comes from outside. Links in the text open in the system browser, and
 * the close button dispatches UIEVENT_CLOSE. OnDestroy removes the listeners OnStart added.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Launch.Helpers;
using static Civilization.Launch.Utils.Config;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Define;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class BillboardPanel : IPanel
    {
        LoopVerticalScrollRect loopVerticalScroll;
        ImageText Content;
        CText Name;
        CButton CloseBtn;
        CRawImage mBgTex;
        public BillboardPanel() : base("BillboardPanel", true)
        {            
        }
        public override void OnStart()
        {
            loopVerticalScroll = GetChild<LoopVerticalScrollRect>("LeftScroll");
            if (loopVerticalScroll != null)
            {
                loopVerticalScroll.SetCellClass<ActivityCellItem>();
                // Cell clicks reach the scroll rect under ClickActivityItem, with the clicked
                // ActivityInfo in the event's VarStore.
                loopVerticalScroll.AddEventListener(ActivityCellItem.ClickActivityItem, OnClickItem);
            }
            Content = GetChild<ImageText>("RightPart/ScrollView/Viewport/Content");
            if (Content != null)
            {
                Content.onHrefClick.AddListener(OnClickUrl);
                Content.imageAtlas = AtlasManager.Instance.GetAtlas("EmojiAtlas");
                Content.FontAtlas = AtlasManager.Instance.GetFont("DefaultFont");
            }
            Name = GetChild<CText>("RightPart/imgTitle/Title");
            CloseBtn = GetChild<CButton>("btnClose");
            if(CloseBtn != null)
            {
                CloseBtn.onClick.AddListener(OnClosePanel);
            }
            mBgTex = GetChild<CRawImage>("UIFrame/Bg");
            if (mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }
        }
        void OnClickUrl(string url, ImageText arg1)
        {
            WWW www = new WWW(url);
            Application.OpenURL(www.url);
        }
        void OnClosePanel()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        void OnClickItem(BubbleEventBase bEvent)
        {
            // Re-dispatches the cell's own event object, so the panel's listeners see the same id
            // and payload the cell sent.
            DispatchEvent(bEvent);
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();     
        }
        /// <summary>
        /// A null selectInfo leaves the previous title and text in place; a missing label is
        /// skipped on its own.
        /// </summary>
        public void SetCurrent(ActivityInfo selectInfo)
        {
            if (selectInfo != null)
            {
                if(Name != null)
                {
                    Name.text = selectInfo.Name;
                }
                if(Content != null)
                {
                    Content.text = selectInfo.Text;
                }
            }
        }
        /// <summary>
        /// The old cells are cleared first, so a null list leaves the list empty. The list is
        /// copied into a new ArrayList, so later changes to the caller's list are not seen until
        /// SetList runs again. RefillCells(0) then rebuilds the visible cells from the first entry.
        /// </summary>
        public void SetList(List<ActivityInfo> list)
        {
            if(loopVerticalScroll != null)
            {
                loopVerticalScroll.ClearCells();
                if (list != null)
                {
                    loopVerticalScroll.SetObjectsToFill(new ArrayList(list));
                }
                loopVerticalScroll.RefillCells(0);
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Removes each listener OnStart added and clears the cells before base.OnDestroy runs.
        /// </summary>
        public override void OnDestroy()
        {
            if(loopVerticalScroll != null)
            {
                loopVerticalScroll.RemoveEventListener(ActivityCellItem.ClickActivityItem, OnClickItem);
                loopVerticalScroll.ClearCells();
                loopVerticalScroll = null;
            }
            if(Content != null)
            {
                Content.onHrefClick.RemoveListener(OnClickUrl);
                Content = null;
            }
            Name = null;
            if(CloseBtn != null)
            {
                CloseBtn.onClick.RemoveListener(OnClosePanel);
                CloseBtn = null;
            }
            base.OnDestroy();
        }
    }
}
