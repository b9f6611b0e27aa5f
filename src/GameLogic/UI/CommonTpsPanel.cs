/*
 * Shows a message box with a title, a scrolling body and either one button or two. OnShow reads a
 * title key, the body text and a MessageBoxType from the store, places the buttons for that type
 * and sizes the grid cell to fit the text. The sure and cancel buttons dispatch bubble events with
 * ids ONSURE and ONCANCEL, and the close button dispatches the common close event. OnDestroy
 * removes these listeners.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class CommonTpsPanel : IPanel
    {
        #region Fields

        private CText mcontent;

        private Button mCloseBtn;

        private CText mTitle;

        private CButton mSureBtn;

        private CButton mCancleBtn;

        private GridLayoutGroup mGridContent;

        /// <summary>
        /// These ids go out as BubbleEvent codes from the sure and cancel buttons; EventDefine uses
        /// the same values.
        /// </summary>
        public const int ONSURE = 10001;

        public const int ONCANCEL = 10002;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventDefine
        {
            SureHandler = ONSURE,
            CancelHandler = ONCANCEL,
        }

        #endregion
        /// <summary>
        /// 构造函数.
        /// </summary>
        public CommonTpsPanel()
            : base("CommonTpsPanel", true)
        {
        }
        /// <summary>
        /// 重写IPanel父类的OnStart方法,用于设置panel内控件的事件处理函数.
        /// 在Panel对象创建成功后调用此函数.
        /// </summary>
        public override void OnStart()
        {
            mcontent = GetChild<CText>("Root/LoopVerticalScrollRect/Content/content");
            mCloseBtn = GetChild<Button>("Root/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);
            mSureBtn = GetChild<CButton>("Root/Sure");
            mSureBtn.onClick.AddListener(OnSureHanlder);
            mCancleBtn = GetChild<CButton>("Root/Cancel");
            mCancleBtn.onClick.AddListener(OnCancleHandler);
            mTitle = GetChild<CText>("Root/Title");
            mGridContent = GetChild<GridLayoutGroup>("Root/LoopVerticalScrollRect/Content");
        }

        private void OnCancleHandler()
        {
            // The panel does not close itself here; it only reports the choice through the bubble
            // event.
            DispatchEvent(new BubbleEvent(ONCANCEL));
        }

        private void OnSureHanlder()
        {
            DispatchEvent(new BubbleEvent(ONSURE));
        }
        /// <summary>
        /// 面板展示.
        /// </summary>
        /// <param name="varStore">param</param>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Resetting Position makes the sequential reads start at the first item, even if
                // the store was read before.
                varStore.Position = 0;
                string title = varStore.GetString();
                string content = varStore.GetString();
                MessageBoxType mesType = (MessageBoxType)varStore.GetInt();
                // OK centres the sure button and hides cancel. OK_CANCEL shows cancel and places
                // the buttons at x -150 and 150. Any other type leaves the buttons where the
                // previous show put them.
                if (mesType == MessageBoxType.OK)
                {
                    mSureBtn.transform.localPosition = new Vector3(0, -125, 0);
                    mCancleBtn.gameObject.SetActive(false);
                }
                else if (mesType == MessageBoxType.OK_CANCEL)
                {
                    mCancleBtn.gameObject.SetActive(true);
                    mSureBtn.transform.localPosition = new Vector3(-150, -125, 0);
                    mCancleBtn.transform.localPosition = new Vector3(150, -125, 0);
                }
                // The title is a UI text key that gets looked up, while the body text is shown
                // exactly as passed in.
                mTitle.text = API.Text.GetUIString(title);
                mcontent.text = content;
                // The cell height is the text's preferred height, so the whole content fits in the
                // cell.
                mGridContent.cellSize = new Vector2(mGridContent.cellSize.x, mcontent.preferredHeight);
            }
            // Unlike the reward panel, the store is passed on to the base class.
            base.OnShow(varStore);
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
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(OnSureHanlder);
                mSureBtn = null;
            }
            if (mCancleBtn != null)
            {
                mCancleBtn.onClick.RemoveListener(OnCancleHandler);
                mCancleBtn = null;
            }
            base.OnDestroy();
        }

        private void OnClickCloseBtnHandler()
        {
            // The close button sends the common close event with no data, separate from the sure
            // and cancel ids.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
