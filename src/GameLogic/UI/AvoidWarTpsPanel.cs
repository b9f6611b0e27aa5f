/*
 * A dialog panel with a title, scrollable body text, up to three choice buttons and a close
 * button, which reports each button press only as a bubble event carrying a code. The choice
 * buttons send the constants declared below and the close button sends the shared close code.
 * OnStart looks up the child widgets and hooks their click handlers, so it has to run before
 * OnShow uses them. OnShow reads a title key, the body text and a message box type from the store,
 * in that order. OnDestroy unhooks the same handlers and drops the button references.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using System.Text;
using Civilization.GameLogic.Service;


namespace Civilization.GameLogic.UI
{
    public class AvoidWarTpsPanel : IPanel
    {
        /// <summary>
        /// Codes sent by the choice buttons; a listener compares the event's code against these
        /// values to learn which button was pressed.
        /// </summary>
        public const int ONSURE = 10001;
        public const int ONCANCEL = 10002;
        public const int ALLSURE = 10003;
        private CText mcontent;
        private Button mCloseBtn;
        private CText mTitle;
        private CButton mSureBtn;
        private CButton mAllSureBtn;
        private CButton mCancleBtn;
        /// <summary>
        /// Grid that holds the body text; OnShow changes its cell height so the whole text fits in
        /// one cell.
        /// </summary>
        private GridLayoutGroup mGridContent;
        public AvoidWarTpsPanel()
            : base("AvoidWarTpsPanel", true)
        {

        }

        public override void OnStart()
        {
            mcontent = GetChild<CText>("Root/LoopVerticalScrollRect/Content/content");
            mCloseBtn = GetChild<Button>("Root/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);
            mSureBtn = GetChild<CButton>("Root/Layout/Sure");
            mSureBtn.onClick.AddListener(OnSureHanlder);
            mAllSureBtn = GetChild<CButton>("Root/Layout/AllSure");
            mAllSureBtn.onClick.AddListener(OnAllHanlder);
            mCancleBtn = GetChild<CButton>("Root/Layout/Cancel");
            mCancleBtn.onClick.AddListener(OnCancleHandler);
            mTitle = GetChild<CText>("Root/Title");
            mGridContent = GetChild<GridLayoutGroup>("Root/LoopVerticalScrollRect/Content");
        }

        private void OnCancleHandler()
        {
            DispatchEvent(new BubbleEvent(ONCANCEL));
        }

        private void OnSureHanlder()
        {
            DispatchEvent(new BubbleEvent(ONSURE));
        }
        private void OnAllHanlder()
        {
            DispatchEvent(new BubbleEvent(ALLSURE));
        }
        /// <summary>
        /// Only the OK1_OK2_CANCEL type shows the third button, and any other type hides it. A null
        /// or empty store leaves the previous title and text on screen and only forwards to the
        /// base show.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Rewinds the read cursor so the three values are read from the start, even if the
                // store was read before.
                varStore.Position = 0;
                string title = varStore.GetString();
                string concent = varStore.GetString();
                MessageBoxType type = (MessageBoxType)varStore.GetInt();
                if (type == MessageBoxType.OK1_OK2_CANCEL)
                {
                    if (mAllSureBtn != null)
                    {
                        mAllSureBtn.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (mAllSureBtn != null)
                    {
                        mAllSureBtn.gameObject.SetActive(false);
                    }
                }
                // The title is looked up in the UI string table as a key, while the body text is
                // shown exactly as passed in.
                mTitle.text = API.Text.GetUIString(title);
                mcontent.text = concent;
                // Cell height is set to the preferred height of the content text.
                mGridContent.cellSize = new Vector2(mGridContent.cellSize.x, mcontent.preferredHeight);
            }
            base.OnShow(varStore);
        }
        public override void OnHide()
        {

            base.OnHide();
        }

        #region Unity回调方法

        /// <summary>
        /// Removes the listeners added in OnStart; the null checks skip buttons whose references
        /// were already released.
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
            if (mAllSureBtn != null)
            {
                mAllSureBtn.onClick.RemoveListener(OnAllHanlder);
                mAllSureBtn = null;
            }
            if (mCancleBtn != null)
            {
                mCancleBtn.onClick.RemoveListener(OnCancleHandler);
                mCancleBtn = null;
            }
            base.OnDestroy();
        }

        #endregion Unity回调方法

        #region 按钮事件

        /// <summary>
        /// Sends the shared close code with no data, not one of this panel's own constants.
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        #endregion 按钮事件
    }
}
