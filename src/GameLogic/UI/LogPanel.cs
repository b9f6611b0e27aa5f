/*
 * A log viewer panel that shows one of three LogHelper lists, normal, warning or error, chosen by
 * tab number 1, 2 or 3. UpdateLogContent walks backward from an end index through at most 51
 * entries, keeps those containing the filter text, and builds rich-text lines prefixed by each
 * entry's index, oldest first. The tab group, filter box, end-index box and the up and down
 * buttons each change the shared mTabState or mLogEndIndex and then redraw through
 * UpdateLogContent. After each redraw a short named timer moves the text to its preferred height.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using System;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Timer;

namespace Civilization.GameLogic.UI
{
    public class LogPanel : IPanel
    {
        /// <summary>
        /// 关闭界面UI
        /// </summary>
        private CButton mCloseBtn;
        /// <summary>
        /// Log文本
        /// </summary>
        private CText mContentTxt;
        /// <summary>
        /// Content【本体】
        /// </summary>
        private RectTransform mContentTxtRectTrans;
        /// <summary>
        /// 页签切换组
        /// </summary>
        private CToggleGroup mBtnToggles;
        /// <summary>
        /// Log筛选输入框
        /// </summary>
        private CInputField mFilterInput;
        /// <summary>
        /// Log结束索引输入框
        /// </summary>
        private CInputField mEndIndexInput;

        /// <summary>
        /// 滚动条对象
        /// </summary>
        private LoopVerticalScrollRect mContentScrollRect;

        /// <summary>
        /// Log数据日志上翻log按钮
        /// </summary>
        private CButton mUpLogBtn;
        /// <summary>
        /// Log数据日志下翻log按钮
        /// </summary>
        private CButton mDownLogBtn;

        /// <summary>
        /// 当前记录的开始Log索引
        /// </summary>
        private int mLogFromIndex;
        /// <summary>
        /// 当前记录的结束Log索引
        /// </summary>
        private int mLogEndIndex;

        /// <summary>
        /// 每次刷新Log日志数量
        /// </summary>
        private const int ShowLogCountLimit = 50;

        /// <summary>
        /// Log页面切换类型
        /// </summary>
        private int mTabState = -1;
        /// <summary>
        /// Log页面切换类型
        /// </summary>
        private int TabState
        {
            get { return mTabState; }
            // Every assignment redraws, even when the value is unchanged; OnFilterValueChanged
            // relies on this by assigning TabState to itself.
            set
            {
                mTabState = value;
                UpdateLogContent();
            }
        }
        /// <summary>
        /// 更新日志Log内容
        /// </summary>
        private void UpdateLogContent()
        {
            string content = string.Empty;
            string filterContent = mFilterInput.text;
            // Works on a copy, so the stored index only changes after it has been clamped below.
            int logEndIndex = mLogEndIndex;
            int nowIndex = 0;
            switch (TabState)
            {
                case 1:
                    // An end index of 0 or less, or one past the list, is clamped to the last
                    // entry. For example, with 30 entries and end index 0 it becomes 29; with an
                    // empty list it becomes -1 and the loop below does not run.
                    if (logEndIndex <= 0 || logEndIndex >= LogHelper.NormalLogList.Count)
                    {
                        logEndIndex = LogHelper.NormalLogList.Count - 1;
                    }
                    nowIndex = logEndIndex;
                    // Covers logEndIndex down to logEndIndex - 50 inclusive and stops at 0. With
                    // end index 120 it shows entries 70 to 120 and leaves nowIndex at 69.
                    for (; nowIndex >= 0 && nowIndex >= logEndIndex - ShowLogCountLimit; nowIndex--)
                    {
                        // String.Contains is case-sensitive; an empty filter keeps every entry in
                        // the window.
                        if (string.IsNullOrEmpty(filterContent) || LogHelper.NormalLogList[nowIndex].Contains(filterContent))
                        {
                            // Each match is put in front of the text built so far, so the oldest
                            // index ends up at the top and the end index at the bottom.
                            content = API.StringHelper.StringBuilder(new object[] { "<color=#E1FFF1>[", nowIndex, "] </color>", LogHelper.NormalLogList[nowIndex], "\n", content });
                        }
                    }
                    ShowLog(content);
                    break;
                case 2:
                    if (logEndIndex <= 0 || logEndIndex >= LogHelper.WarningLogList.Count)
                    {
                        logEndIndex = LogHelper.WarningLogList.Count - 1;
                    }
                    nowIndex = logEndIndex;
                    for (; nowIndex >= 0 && nowIndex >= logEndIndex - ShowLogCountLimit; nowIndex--)
                    {
                        if (string.IsNullOrEmpty(filterContent) || LogHelper.WarningLogList[nowIndex].Contains(filterContent))
                        {
                            content = API.StringHelper.StringBuilder(new object[] { "<color=#FFE300>[", nowIndex, "] </color>", LogHelper.WarningLogList[nowIndex], "\n", content });
                        }
                    }
                    ShowLog(content);
                    break;
                case 3:
                    if (logEndIndex <= 0 || logEndIndex >= LogHelper.ErrorLogList.Count)
                    {
                        logEndIndex = LogHelper.ErrorLogList.Count - 1;
                    }
                    nowIndex = logEndIndex;
                    for (; nowIndex >= 0 && nowIndex >= logEndIndex - ShowLogCountLimit; nowIndex--)
                    {
                        if (string.IsNullOrEmpty(filterContent) || LogHelper.ErrorLogList[nowIndex].Contains(filterContent))
                        {
                            content = API.StringHelper.StringBuilder(new object[] { "<color=#FF2222>[", nowIndex, "] </color>", LogHelper.ErrorLogList[nowIndex], "\n", content });
                        }
                    }
                    ShowLog(content);
                    break;
            }
            // For a tab number other than 1 to 3, no case runs: the text is left as it was,
            // mLogFromIndex becomes 0 and the end index is stored unchanged.
            mLogFromIndex = nowIndex;
            mLogEndIndex = logEndIndex;
            // The clamped index is written back, so the box shows the real end of the window.
            mEndIndexInput.text = logEndIndex.ToString();
        }
        public LogPanel()
            : base("LogPanel", true)
        { }

        public override void OnStart()
        {
            mContentTxtRectTrans = GetChild<RectTransform>("UI/ScrollView/Viewport/Content");
            mContentTxt = GetChild<CText>("UI/ScrollView/Viewport/Content");
            mCloseBtn = GetChild<CButton>("UI/Close");
            mCloseBtn.onClick.AddListener(OnClosePanel);

            mBtnToggles = GetChild<CToggleGroup>("UI/TabGroup");
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);

            mFilterInput = GetChild<CInputField>("UI/Filter");
            mFilterInput.onValueChanged.AddListener(OnFilterValueChanged);

            mEndIndexInput = GetChild<CInputField>("UI/EndIndex");
            mEndIndexInput.onValueChanged.AddListener(OnEndIndexValueChanged);

            mContentScrollRect = GetChild<LoopVerticalScrollRect>("UI/ScrollView");

            mUpLogBtn = GetChild<CButton>("UI/UpLogBtn");
            mUpLogBtn.onClick.AddListener(OnClickUpLogBtnHandler);
            mDownLogBtn = GetChild<CButton>("UI/DownLogBtn");
            mDownLogBtn.onClick.AddListener(OnClickUpDownBtnHandler);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            if (varStore != null && varStore.GetCount() > 0)
            {
                // The first VarStore value selects the tab; without one, the normal log tab is
                // shown.
                TabState = varStore.GetInt(0);
            }
            else
            {
                TabState = 1;
            }
        }

        private void ShowLog(string content)
        {
            if (mContentTxt != null)
            {
                mContentTxt.text = content;
            }
            // The text is set first and the position is adjusted 0.1 seconds later by a named
            // timer, which OnDestroy destroys by the same name.
            Helper.Timer.CreateNormalTimer("OnSetContentPosTimerHandler", 0.1f, OnSetContentPosTimerHandler, null);
           
        }

        private void OnSetContentPosTimerHandler(VarStore var)
        {
            // Sets the content's anchored Y to the text's preferred height.
            mContentTxt.rectTransform.anchoredPosition = new Vector2(0f, mContentTxt.preferredHeight);
        }

        private void OnFilterValueChanged(string content)
        {
            TabState = TabState;
        }

        private void OnEndIndexValueChanged(string content)
        {
            // 0 is supplied as the fallback for text that does not parse, and UpdateLogContent
            // treats 0 as the newest entry.
            mLogEndIndex = API.Tools.IntParse(mEndIndexInput.text, 0);
            UpdateLogContent();
        }

        private void OnClickUpLogBtnHandler()
        {
            // Moves the window 50 entries back. If that reaches 0 or below, UpdateLogContent
            // clamps to the newest entry instead; for example, 30 becomes -20 and then the last
            // index.
            mLogEndIndex = mLogEndIndex - ShowLogCountLimit;
            UpdateLogContent();
        }

        private void OnClickUpDownBtnHandler()
        {
            // Moves the window 50 entries forward; past the end of the list, it clamps to the last
            // entry.
            mLogEndIndex = mLogEndIndex + ShowLogCountLimit;
            UpdateLogContent();
        }

        private void OnContentScrollValueChanged(Vector2 v)
        {

        }

        private void OnClosePanel()
        {
            DispatchEvent(new UIEvent((int)UIEvent.EventType.ClosePanel, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        private void OnToggleGroupChanged(CToggle toggle)
        {
            // The toggle's index is used directly as the tab number, so only toggles indexed 1, 2
            // and 3 match a case in UpdateLogContent.
            TabState = toggle.ToggleIndex;
        }

        public override void OnDestroy()
        {
            // Stops a pending position timer before the text reference is cleared.
            Helper.Timer.DestroyTimer("OnSetContentPosTimerHandler");
            mContentTxt = null;
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClosePanel);
                mCloseBtn = null;
            }
            if (mBtnToggles != null)
            {
                mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mBtnToggles = null;
            }
            if (mFilterInput != null)
            {
                mFilterInput.onValueChanged.RemoveListener(OnFilterValueChanged);
                mFilterInput = null;
            }
            if (mEndIndexInput != null)
            {
                mEndIndexInput.onValueChanged.RemoveListener(OnEndIndexValueChanged);
                mEndIndexInput = null;
            }
            if (mUpLogBtn != null)
            {
                mUpLogBtn.onClick.RemoveListener(OnClickUpLogBtnHandler);
            }
            if (mDownLogBtn != null)
            {
                mDownLogBtn.onClick.RemoveListener(OnClickUpDownBtnHandler);
            }
            base.OnDestroy();
        }
    }
}
