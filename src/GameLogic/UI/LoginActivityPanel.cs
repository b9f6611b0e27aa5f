/*
 * Drives the login activity panel. OnStart loads the background, title and hero textures, hooks
 * the close button and a vertical list of ClientActivityLoopScrollItem cells, and finds the count
 * text. Callers fill the list with InitLoginActivityData, read it back with GetLoginActivityData
 * and update single rows with RefreshLoginActivityStatus. A claim click in a row is re-raised as
 * GETLOGINACTIVITYAWARD with the row's event data, and the close button raises the shared UI close
 * event.
 */
using System.Collections;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 登录活动UI
    /// </summary>
    //vi_class
    public class LoginActivityPanel : IPanel //vi_class
    {
        /// <summary>
        /// The event ID raised by GetBtnClick. Listeners receive the cell's own event data
        /// unchanged.
        /// </summary>
        public const int GETLOGINACTIVITYAWARD = 10001; //vi_var
        private Button mCloseBtn;
        private LoopVerticalScrollRect mScrollRect;
        private CText mCountDesc;

        //背景、标题、图
        private RawImage mBgTex;
        private RawImage mTitle;
        private RawImage mShowHero;

        public LoginActivityPanel()
            : base("LoginActivityPanel", true)
        { }

        public override void OnStart()//vi_func
        {
            base.OnStart();

            mBgTex = GetChild<RawImage>("UIFrame/Mask/BG");
            if (mBgTex != null)
            {
                // Each texture is loaded by asset name from ResourceDefine.ChinaActivityTexPath,
                // and only when its RawImage exists.
                API.UITools.SetRawImage(mBgTex, ResourceDefine.ChinaActivityTexPath, "ActivityBackground",
                    "default");
            }
            mTitle = GetChild<RawImage>("UIFrame/Mask/TitleRawImage");
            if (mTitle != null)
            {
                API.UITools.SetRawImage(mTitle, ResourceDefine.ChinaActivityTexPath, "ActivityTitle2",
                    "default");
            }
            mShowHero = GetChild<RawImage>("UIFrame/RawImage");
            if (mShowHero != null)
            {
                API.UITools.SetRawImage(mShowHero, ResourceDefine.ChinaActivityTexPath, "LoginnActivity1",
                    "default");
            }
            mCloseBtn = GetChild<Button>("UIFrame/Close");
            if (mCloseBtn != null)
            {
                this.mCloseBtn.onClick.AddListener(CloseBtnClick);
            }
            mScrollRect = GetChild<LoopVerticalScrollRect>("LoginPart/LoopVerticalScrollRect");
            if (mScrollRect != null)
            {
                this.mScrollRect.SetCellClass<ClientActivityLoopScrollItem>();
                this.mScrollRect.AddEventListener(ClientActivityLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
            }

            // Only looked up here, because its text is set in OnShow.
            mCountDesc = GetChild<CText>("UIFrame/CountDesc");
        }

        public override void OnShow(VarStore varStore = null)//vi_func
        {
            base.OnShow(varStore);

            // The count is read as int 0 of the store. Showing the panel without a store leaves
            // the earlier text in place.
            if (varStore != null)
            {
                var count = varStore.GetInt(0);
                if (mCountDesc != null)
                {
                    mCountDesc.text = API.Text.GetUIString("UI_LoginActivity_04", count);
                }
            }
        }

        public override void OnHide()//vi_func
        {
            base.OnHide();
        }

        public override void OnDestroy()//vi_func
        {
            if (mCloseBtn != null)
            {
                this.mCloseBtn.onClick.RemoveListener(CloseBtnClick);
                this.mCloseBtn = null;
            }
            if (mScrollRect != null)
            {
                // Cells are cleared before the claim listener is removed and the reference
                // dropped.
                mScrollRect.ClearCells(false);
                this.mScrollRect.RemoveEventListener(ClientActivityLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
                this.mScrollRect = null;
            }

            base.OnDestroy();
        }

        private void CloseBtnClick()
        {
            // Raises the shared close event with no data, and closing is left to whoever listens
            // for it.
            BubbleEvent clickEvent = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            this.DispatchEvent(clickEvent);
        }

        //领取按钮
        private void GetBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null && ev.data != null)
            {
                // Re-wraps the same data under this panel's ID, and events without data are
                // dropped.
                BubbleEvent getevent = new BubbleEvent(GETLOGINACTIVITYAWARD,ev.data);
                this.DispatchEvent(getevent);
            }
        }

        //刷新数据
        public void InitLoginActivityData(ArrayList list)
        {
            if (this.mScrollRect != null)
            {
                // Passes the caller's list as given, with no ClearCells or ArrayList copy
                // beforehand.
                this.mScrollRect.SetObjectsToFill(list);
                this.mScrollRect.RefreshCells();
            }
        }

        //获得数据
        public ArrayList GetLoginActivityData()
        {
            if (this.mScrollRect != null)
            {
                // Returns null once OnDestroy has run, or if the scroll child was never found.
                return this.mScrollRect.ObjectData;
            }
            return null;
        }

        //刷新领取按钮状态
        public void RefreshLoginActivityStatus(object obj,int index)
        {
            if (this.mScrollRect != null)
            {
                // Redraws only the row at index with obj and leaves the other rows as they are.
                this.mScrollRect.FreshSingleItem(obj, index);
            }
        }
    }
}
