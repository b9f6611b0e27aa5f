/*
 * A selection-list panel. OnShow reads its VarStore as repeated triples of title string,
 * UnityAction and red-point bool, wraps each triple in a UISelCellData, and fills a looping
 * vertical scroll whose cells are UISelCellClass. Clicking a cell runs that row's action and then
 * bubbles ON_CLICK_SCROLL_ITEM, which the panel turns into ON_PANEL_CLOSE, the same event the
 * close button sends. OnStart caches the scroll and the button, so it must run before OnShow or
 * OnDestroy uses them.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class UISelPanel : IPanel
    {
        CButton mBtnClose;
        LoopVerticalScrollRect mScroll;

        public UISelPanel() : base("UISelPanel")
        {
        }

        public override void OnStart()
        {
            mScroll = GetChild<LoopVerticalScrollRect>("Scroll");
            // The cell class is set before any fill, so every cell the scroll builds is a
            // UISelCellClass.
            mScroll.SetCellClass<UISelCellClass>();
            mScroll.AddEventListener(UISelCellClass.ON_CLICK_SCROLL_ITEM, OnClickScrollItem);

            mBtnClose = GetChild<CButton>("btnClose");
            mBtnClose.onClick.AddListener(OnClickClose);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // With a null or empty store this method does not refill the scroll.
            if (varStore != null && varStore.GetCount() > 0)
            {
                List<UISelCellData> arrData = new List<UISelCellData>();
                // n is advanced three times inside the Add call, and C# evaluates arguments left
                // to right. For a store of ["Buy", a1, true, "Sell", a2, false], the first pass
                // reads indexes 0, 1 and 2 and the second reads 3, 4 and 5. The loop stops once n
                // reaches the count.
                for (int n = 0; n < varStore.GetCount();)
                {
                    // The as-cast gives null for an entry that is not a UnityAction; that row's
                    // click then only dispatches the event.
                    arrData.Add(new UISelCellData(varStore.GetString(n++), varStore.GetObject(n++) as UnityAction, varStore.GetBool(n++)));
                }

                mScroll.SetObjectsToFill(new System.Collections.ArrayList(arrData));
            }
        }

        /// <summary>
        /// Any cell click closes the panel; the cell has already run its own action before bubbling
        /// this up.
        /// </summary>
        private void OnClickScrollItem(BubbleEventBase bEvent)
        {
            BubbleEvent nEvent = new BubbleEvent((int)UIEventID.ON_PANEL_CLOSE, null);
            DispatchEvent(nEvent);
        }

        private void OnClickClose()
        {
            BubbleEvent nEvent = new BubbleEvent((int)UIEventID.ON_PANEL_CLOSE, null);
            DispatchEvent(nEvent);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickClose);
                mBtnClose = null;
            }

            if (mScroll != null)
            {
                mScroll.ClearCells();
                mScroll.RemoveEventListeners();
                mScroll = null;
            }

            base.OnDestroy();
        }
    }

    public class UISelCellData
    {
        public UnityAction uAction;
        public string title;
        public bool bRedPoint;
        /// <summary>
        /// The red point is hidden unless the caller asks for it.
        /// </summary>
        public UISelCellData(string ti, UnityAction uA, bool red = false)
        {
            this.title = ti;
            this.uAction = uA;
            this.bRedPoint = red;
        }
    }

    public class UISelCellClass : ScrollCellBase
    {
        /// <summary>
        /// The panel listens for this id on the scroll, so the cell must dispatch exactly this
        /// value.
        /// </summary>
        public const int ON_CLICK_SCROLL_ITEM = 1001;

        CText mTitleTxt;
        CButton mBtn;
        CImage mRedPointImg;
        public UISelCellClass()
        {
        }

        /// <summary>
        /// Paths are relative to the cell, and the title and red point are children of the button.
        /// </summary>
        public override void Init()
        {
            mTitleTxt = GetChild<CText>("Btn/Text");
            mBtn = GetChild<CButton>("Btn");
            mRedPointImg = GetChild<CImage>("Btn/RedPoint");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // A value of any other type leaves the cell's widgets as they were after base.SetData.
            if (value is UISelCellData)
            {
                UISelCellData cellData = value as UISelCellData;
                if (cellData != null)
                {
                    if (mBtn != null)
                    {
                        // SetData can run again on the same cell. Clearing first keeps a single
                        // listener, so a click fires only the current row's action.
                        mBtn.onClick.RemoveAllListeners();
                        // The lambda captures this cellData, so a click uses the action that was
                        // bound at the last SetData.
                        mBtn.onClick.AddListener(() =>
                        {
                            if (cellData.uAction != null)
                            {
                                cellData.uAction();
                            }
                            BubbleEvent nEvent = new BubbleEvent(ON_CLICK_SCROLL_ITEM);
                            DispatchEvent(nEvent);
                        });
                    }

                    if (mTitleTxt != null)
                    {
                        mTitleTxt.text = cellData.title;
                    }
                    if (mRedPointImg != null)
                    {
                        mRedPointImg.gameObject.SetActive(cellData.bRedPoint);
                    }
                }
            }
        }

        public override void Destroy()
        {
            if (mBtn != null)
            {
                // Removing the listeners drops the captured row data before the base teardown.
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }

            base.Destroy();
        }
    }
}
