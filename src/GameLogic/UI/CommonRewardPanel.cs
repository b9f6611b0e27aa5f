/*
 * Shows a reward popup whose list is filled from the VarStore passed to OnShow. OnStart finds the
 * controls, sets PropItemCellClass2 as the cell type of the looping scroll list and loads the
 * background image. Both the confirm button and the mask dispatch the close event. OnShow reads
 * its values in a fixed order chosen by a leading ShowType, fills the list, sets the title and
 * moves the title area depending on whether the list is empty.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class CommonRewardPanel : IPanel
    {
        #region  类型
        /// <summary>
        /// The first int in the store selects this type, which decides how the values after it are
        /// read.
        /// </summary>
        public enum ShowType
        {
            StringNum = 0,//标题标题图片
            General//武将
        }
        #endregion

        #region  字段

        private CButton mBtnSure;
        private CButton mMask;
        private CText mRewardTxt;
        private RectTransform mRewardContentTrans;
        private CRawImage mBg;
        private LoopVerticalScrollRect horScrollRect;
        #endregion
        /// <summary>
        /// 构造函数.
        /// </summary>
        public CommonRewardPanel()
            : base("CommonRewardPanel", true)
        {
        }
        /// <summary>
        /// 重写IPanel父类的OnStart方法,用于设置panel内控件的事件处理函数.
        /// 在Panel对象创建成功后调用此函数.
        /// </summary>
        public override void OnStart()
        {
            mBtnSure = GetChild<CButton>("BtnSure");
            mBtnSure.onClick.AddListener(OnCloseHandler);
            mMask = GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnCloseHandler);
            horScrollRect = GetChild<LoopVerticalScrollRect>("RewardArea/RewardScroll");
            // The cell class is set once here, before any fill happens in OnShow.
            horScrollRect.SetCellClass<PropItemCellClass2>();
            mRewardTxt = GetChild<CText>("RewardArea/Content/Text");
            mRewardContentTrans = GetChild<RectTransform>("RewardArea/Content");
            mBg = GetChild<CRawImage>("imgBg");
            API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, "RewardBg", "default", false, null);
        }

        #region  private function
        /// <summary>
        /// 关闭面板.
        /// </summary>
        private void OnCloseHandler()
        {
            // The confirm button and the mask share this handler, so tapping either one dispatches
            // the same close event.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        #endregion

        #region protected function
        /// <summary>
        /// 面板展示.
        /// </summary>
        /// <param name="varStore">param</param>
        public override void OnShow(VarStore varStore = null)
        {
            // A null or empty store skips the refill, so the list and title from the previous show
            // stay as they were.
            if (varStore != null && varStore.GetCount() > 0)
            {
                // The index advances after every read, so the store must follow this order
                // exactly. For example, StringNum, "Rewards", 2, "a", 3, "b", 5 yields the items
                // (a, 3) and (b, 5), leaving the index at 7.
                int index = 0;
                ShowType type = (ShowType)varStore.GetInt(index++);
                switch (type)
                {
                    case ShowType.StringNum:
                        {
                            string title = varStore.GetString(index++);
                            long count = varStore.GetInt64(index++);
                            List<PropItemCellClass2.ItemData> tDatas = new List<PropItemCellClass2.ItemData>();
                            // Each entry uses two slots, an icon string and then an int amount.
                            for (int i = 0; i < count; i++)
                            {
                                string icon = varStore.GetString(index++);
                                int num = varStore.GetInt(index++);
                                tDatas.Add(new PropItemCellClass2.ItemData(icon, num));
                            }
                            horScrollRect.SetObjectsToFill(new ArrayList(tDatas));
                            horScrollRect.RefreshCells();

                            mRewardTxt.text = title;
                            // Width is 550 in both cases. With no items the title area is 100 high
                            // at y -3.6; with any items it is 64.9 high at y 75.
                            mRewardContentTrans.sizeDelta = new Vector2(550, count == 0 ? 100 : 64.9F);
                            mRewardContentTrans.anchoredPosition = new Vector2(0, count == 0 ? -3.6F : 75F);
                            break;
                        }
                    case ShowType.General:
                        {
                            string title = varStore.GetString(index++);
                            long count = varStore.GetInt64(index++);
                            List<General> generals = new List<General>();
                            for (int i = 0; i < count; i++)
                            {
                                // Because of the as cast, an object that is not a General is added
                                // as null.
                                General general = varStore.GetObject(index++) as General;
                                generals.Add(general);
                            }
                            horScrollRect.SetObjectsToFill(new ArrayList(generals));
                            horScrollRect.RefreshCells();

                            mRewardTxt.text = title;
                            mRewardContentTrans.sizeDelta = new Vector2(550, count == 0 ? 100 : 64.9F);
                            mRewardContentTrans.anchoredPosition = new Vector2(0, count == 0 ? -3.6F : 75F);
                            break;
                        }
                }
            }
            base.OnShow();
        }
        /// <summary>
        /// 当类隐藏时调用此方法.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// 重写IPanel父类的OnDestroy方法,主要是进行一些清理.
        /// </summary>
        public override void OnDestroy()
        {
            // Listeners are removed and the cells cleared before base.OnDestroy runs.
            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveListener(OnCloseHandler);
                mBtnSure = null;
            }
            if (horScrollRect != null)
            {
                horScrollRect.ClearCells();
                horScrollRect = null;
            }
            base.OnDestroy();
        }
        #endregion
    }
}
