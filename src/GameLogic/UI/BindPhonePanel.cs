/*
 * Hosts three phone-binding subpanels in one window, shows one of them at a time, and adds a
 * reward strip. OnShow picks the first-bind view when there is no store or the store's first
 * string is empty, and the rebind view otherwise. The rebind subpanel's change button bubbles
 * event 30001 up to this panel, which switches to the change view with the same store.
 * SetPanelState closes the other two subpanels before it opens the chosen one.
 */
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections.Generic;
using Civilization.GameLogic.Model;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.UI
{
    public class BindPhonePanel : IPanel
    {
        /// <summary>
        /// None is the starting value of mPanelState, and in SetPanelState it falls to the branch
        /// that closes all three subpanels.
        /// </summary>
        public enum PanelState
        {
            None,
            FirstBind,
            NextBind,
            ChangeBind
        }

        #region Main
        private Button mCloseBtn;
        #endregion

        #region SubUI
        private GameObject mFirstBindObj;
        private GameObject mNextBindObj;
        private GameObject mChangeBindObj;
        private FirstBindSubPanel mFirstBindSubPanel;
        private NextBindSubPanel mNextBindSubPanel;
        private ChangeBindSubPanel mChangeBindSubPanel;
        #endregion

        #region 奖励展示
        private LoopHorizontalScrollRect mRewardList;//滚动列表
        #endregion
        public BindPhonePanel() : base("BindPhonePanel", true)
        {

        }

        /// <summary>
        /// Builds the subpanels from their child objects. Only the rebind subpanel's event is
        /// subscribed, and OnDestroy unsubscribes it.
        /// </summary>
        public override void OnStart()
        {
            mCloseBtn=this.GetChild<UnityEngine.UI.Button>("Root/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);
            /***首次绑定***/
            mFirstBindObj = GetChild("Root/FirstBind");
            mFirstBindSubPanel = new FirstBindSubPanel(mFirstBindObj);

            /***二次绑定***/
            mNextBindObj = GetChild("Root/NextBind");
            mNextBindSubPanel = new NextBindSubPanel(mNextBindObj);
            mNextBindSubPanel.AddEventListener(NextBindSubPanel.NextBindSubPanelChangeBtnClick, NextBindSubPanelChangeBtnClick);
            /***更换绑定***/
            mChangeBindObj = GetChild("Root/ChangeBind");
            mChangeBindSubPanel = new ChangeBindSubPanel(mChangeBindObj);
            /***奖励列表***/
            mRewardList = this.GetChild<LoopHorizontalScrollRect>("Root/AwardScroll");
            // Fills the strip from one reward id read from the game config key
            // "BindPhoneRewardID", expanded into award item data and shown with
            // ActivityAwardLoopScrollItem cells. If the scroll child is missing, the strip is
            // skipped.
            if (mRewardList != null)
            {
                mRewardList.SetCellClass<ActivityAwardLoopScrollItem>();

                List<string> reward_ids = new List<string>() { API.Text.GetGameConfigString("BindPhoneRewardID") };
                List<AwardItemData> awardItemArray = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(reward_ids, ref awardItemArray);
                mRewardList.SetObjectsToFill(new System.Collections.ArrayList(awardItemArray));
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            if (varStore != null)
            {
                // Index 0 of the store is read as the bound phone number; a non-empty value
                // selects the rebind view.
                string phonenum = varStore.GetString(0);
                if (!string.IsNullOrEmpty(phonenum))
                {
                    SetPanelState(PanelState.NextBind, varStore);
                }
                else
                {
                    SetPanelState(PanelState.FirstBind, varStore);
                }
            }
            else
            {
                SetPanelState(PanelState.FirstBind, varStore);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }
            if (mNextBindSubPanel != null)
            {
                mNextBindSubPanel.RemoveEventListener(NextBindSubPanel.NextBindSubPanelChangeBtnClick, NextBindSubPanelChangeBtnClick);
                mNextBindSubPanel = null;
            }
            if (mRewardList != null)
            {
                mRewardList.ClearCells(false);
                mRewardList = null;
            }
            base.OnDestroy();
        }

        private void OnClickCloseBtnHandler()
        {
            // Closes by dispatching UIEVENT_CLOSE as a BubbleEvent.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Returns early when the state is unchanged, so showing again in the same state does not
        /// call Open with the new store. Otherwise it closes the other two subpanels first and then
        /// opens the target with varStore.
        /// </summary>
        public void SetPanelState(PanelState state, VarStore varStore)
        {
            if (mPanelState == state) return;
            mPanelState = state;
            switch (mPanelState)
            {
                case PanelState.FirstBind:
                    mNextBindSubPanel.Close();
                    mChangeBindSubPanel.Close();
                    mFirstBindSubPanel.Open(varStore);
                    break;
                case PanelState.NextBind:
                    mFirstBindSubPanel.Close();
                    mChangeBindSubPanel.Close();
                    mNextBindSubPanel.Open(varStore);
                    break;
                case PanelState.ChangeBind:
                    mFirstBindSubPanel.Close();
                    mNextBindSubPanel.Close();
                    mChangeBindSubPanel.Open(varStore);
                    break;
                default:
                    mFirstBindSubPanel.Close();
                    mNextBindSubPanel.Close();
                    mChangeBindSubPanel.Close();
                    break;
            }

        }

        /// <summary>
        /// Arguments that are not a BubbleEvent are ignored. The event's data is the store
        /// NextBindSubPanel got in Open, passed on to the change view.
        /// </summary>
        public void NextBindSubPanelChangeBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent Event = bEvent as BubbleEvent;
            if (Event != null)
            {
                SetPanelState(PanelState.ChangeBind, Event.data);
            }
        }

        /// <summary>
        /// Starts at None so the first SetPanelState call with any real state always takes effect.
        /// </summary>
        private PanelState mPanelState = PanelState.None;
    }
}
