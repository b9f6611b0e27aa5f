/*
 * Hosts the achievement list: a close button and a looping scroll rect whose cells are
 * AchievementLoopScrollItem rows. ShowAchievementList rebuilds the whole list, while
 * UpdateAchievementItem pushes new data into the existing row with the same achievement ID. A
 * receive click bubbles CLICK_ACHIEVEMENT up from a row, and the panel re-dispatches its data as a
 * UIEvent; the close button dispatches UIEVENT_CLOSE. OnStart caches the children, so list calls
 * made before it do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.UI
{
    public class AchievementPanel : IPanel
    {
        /// <summary>
        /// Shared event ID: rows bubble it with the achievement ID, and the panel raises it again
        /// as a UIEvent.
        /// </summary>
        public const int CLICK_ACHIEVEMENT = 1001;
        private Button mbtnClose;
        private LoopScrollRect mScrollRect;

        public AchievementPanel() : base("AchievementPanel", true)
        {
        }

        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("UI/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mScrollRect = GetChild<LoopScrollRect>("UI/LoopScrollRect");
            mScrollRect.SetCellClass<AchievementLoopScrollItem>();
            mScrollRect.SelectedIndex = 0;
            mScrollRect.AddEventListener(CLICK_ACHIEVEMENT, OnClickAchievement);
            CRawImage background = GetChild<CRawImage>("BackGround");
            if (background != null)
            {
                API.UITools.SetRawImage(background, GameLogic.Define.ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }
        }
        /// <summary>
        /// Only a BubbleEvent carrying data is forwarded; anything else is ignored.
        /// </summary>
        private void OnClickAchievement(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                DispatchEvent(new UIEvent(AchievementPanel.CLICK_ACHIEVEMENT,evt.data));
            }
        }
        /// <summary>
        /// Only cells the scroll rect currently returns are updated; an achievement without a
        /// matching cell is not added.
        /// </summary>
        public void UpdateAchievementItem(AchievementItemData item)
        {
            if (mScrollRect != null && item != null)
            {
                var all = mScrollRect.GetAllScrollBase<AchievementLoopScrollItem>();
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i].EqualCell(item))
                    {
                        all[i].SetData(item);
                    }
                }
            }
        }
        public void ShowAchievementList(List<AchievementItemData> myList)
        {
            if (mScrollRect != null)
            {
                // Existing cells are cleared before refilling, so no rows from the previous list
                // remain.
                mScrollRect.ClearCells(false);
                mScrollRect.SetObjectsToFill(new ArrayList(myList));
                mScrollRect.RefreshCells();
            }
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mScrollRect != null)
            {
                mScrollRect = null;
            }
            base.OnDestroy();
        }
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
