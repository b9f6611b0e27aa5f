/*
 * Shows one dialog page: the current text and, for selector nodes, a scrolling list of choices.
 * OnStart finds the child widgets and hooks the list. Open then reads the dialog info, node state
 * and tree from a VarStore, and UpdateUI lays out text and choices from them. Clicks on choice
 * cells are dispatched again from this sub UI. Other dialog text can be spliced in through
 * OnReciveOtherDialogContentEventHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
namespace Civilization.GameLogic.UI
{
    public class CDialogContent_SubBase:ISubUI
    {
         public enum SubDialogContentUIType
        {
            Normal = 0,
            RewardTask = 1,
        }
        //默认是Normal
        public SubDialogContentUIType mUIType  = SubDialogContentUIType.Normal;

        protected CText mDialogTxt;
        protected RectTransform mDialogTxtTrans;
        protected LoopVerticalScrollRect mChosenScroll;

        /// <summary>
        /// UpdateUI reads these three fields, so it runs only after Open has filled them.
        /// </summary>
        protected DCDialogInfo mdCDialogInfo;
        protected CDialogNode.CDialogNodeState state;
        protected CDialogTree mDialogTree;

        public CDialogContent_SubBase(GameObject go):base(go, 0, false, false)
        {           
        }
        /// <summary>
        /// Reads the store by position: slot 0 is the DCDialogInfo, slot 1 is the node state as an
        /// int, and slot 2 is the CDialogTree, so callers must add them in that order. A null store
        /// reads nothing and keeps the previous values and layout.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            if (store !=null)
            {
                int i = 0;
                mdCDialogInfo = store.GetObject(i++) as DCDialogInfo;            
                state = (CDialogNode.CDialogNodeState)store.GetInt(i++);
                mDialogTree = store.GetObject(i++) as CDialogTree;

                UpdateUI();
            }
        }
        
        /// <summary>
        /// Choices are listed only for an active or trade selector node with more than one option;
        /// otherwise the list is cleared. With the list shown, the text's right edge moves in 400
        /// units to leave room for it; without it, the edge moves in 50.
        /// </summary>
        protected virtual void UpdateUI()
        {
            if (mChosenScroll != null && mDialogTxtTrans != null)
            {
                if (mDialogTree.mCurrentNode.mNodeType == CDialogNode.NodeType.ActiveSelectorNode || mDialogTree.mCurrentNode.mNodeType == CDialogNode.NodeType.TradeSelectorNode)
                {
                    if (mdCDialogInfo.Options != null && mdCDialogInfo.Options.Count > 1)
                    {
                        // Two or three options give 400 by 50 cells; four or more give 400 by 40,
                        // so five options make five 400 by 40 cells.
                        Vector2 rectTransSize = mdCDialogInfo.Options.Count > 3 ? new Vector2(400, 40) : new Vector2(400, 50);
                        List<ChatChosenScrollCellData> dataSource = new List<ChatChosenScrollCellData>();
                        for (int i = 0; i < mdCDialogInfo.Options.Count; i++)
                        {
                            dataSource.Add(new ChatChosenScrollCellData()
                            {
                                Content = mdCDialogInfo.Options[i].ItemName,
                                Index = mdCDialogInfo.Options[i].ItemVaule,
                                rectTransSize = rectTransSize,
                                State = state
                            });
                        }

                        mChosenScroll.ClearCells(false);
                        mChosenScroll.SetObjectsToFill(new ArrayList(dataSource));
                        mChosenScroll.RefreshCells();

                        mDialogTxtTrans.offsetMax = new Vector2(-400, mDialogTxtTrans.offsetMax.y);
                    }
                    else
                    {                        
                        mChosenScroll.ClearCells(false);
                        mDialogTxtTrans.offsetMax = new Vector2(-50, mDialogTxtTrans.offsetMax.y);
                    }
                }
                else
                {                    
                    mChosenScroll.ClearCells(false);
                    mDialogTxtTrans.offsetMax = new Vector2(-50, mDialogTxtTrans.offsetMax.y);
                }
            }
            if (mDialogTxt != null)
            {
                string content = string.Empty ;
                // Each content entry is localized and joined by newlines, with none before the
                // first: entries a, b, c give a, b, c on three lines.
                for (int i = 0; i < mdCDialogInfo.Content.Count; i++)
                {
                    content = API.StringHelper.StringBuilder(content, i == 0 ? string.Empty : "\n", API.Text.GetStringPlus(mdCDialogInfo.Content[i]));
                }
                mDialogTxt.text = content;
                mDialogTxt.alignment = mdCDialogInfo.ContentAli;
            }
        }

        /// <summary>
        /// Puts the event's string, from slot 0 of its data, right after the first content entry:
        /// content [L1, L2] with event text X gives L1, X, L2 on separate lines. The event text is
        /// not localized. With no dialog info or empty content, the text becomes the event string
        /// alone.
        /// </summary>
        public virtual void OnReciveOtherDialogContentEventHandler(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || mDialogTxt == null)
            {
                return;
            }
            string content = oEvent.data.GetString(0);
            if (mdCDialogInfo != null && mdCDialogInfo.Content.Count > 0)
            {
                string newContent = API.StringHelper.StringBuilder(API.Text.GetStringPlus(mdCDialogInfo.Content[0]), "\n", content);
                for (int i = 1; i < mdCDialogInfo.Content.Count; i++)
                {
                    newContent = API.StringHelper.StringBuilder(newContent, "\n", API.Text.GetStringPlus(mdCDialogInfo.Content[i]));
                }
                mDialogTxt.text = newContent;
            }
            else
            {
                mDialogTxt.text = content;
            }
        }

        public override void Close()
        {
            base.Close();      
        }

        /// <summary>
        /// Text and layout rect both come from the child named "content", so changing offsetMax
        /// moves the text itself. The list builds ChatChosenScrollCell cells, and their
        /// ON_CLICK_ITEM events reach OnClickChosen.
        /// </summary>
        public override void OnStart()
        {
            mDialogTxt = GetChild<CText>("content");
            mDialogTxtTrans = GetChild<RectTransform>("content");
            mChosenScroll = GetChild<LoopVerticalScrollRect>("ChosenScroll");
            mChosenScroll.SetCellClass<ChatChosenScrollCell>();
            mChosenScroll.AddEventListener(ChatChosenScrollCell.ON_CLICK_ITEM, OnClickChosen);
        }
        /// <summary>
        /// Listeners come off before the cells are cleared and the reference dropped; the base
        /// teardown runs last.
        /// </summary>
        public override void OnDestroy()
        {
            if (mChosenScroll != null)
            {
                mChosenScroll.RemoveEventListeners();
                mChosenScroll.ClearCells(false);
                mChosenScroll = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Passes the cell's event on unchanged, so listeners on this sub UI receive the clicked
        /// ChatChosenScrollCellData.
        /// </summary>
        private void OnClickChosen(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }        
    }
}
