/*
 * Runs a chat window with a left list of chat channels, a right scrolling list of messages, and an
 * input row with emoji, send, voice and close buttons. The panel does not send or store messages
 * itself. It raises bubble events (switch channel, send text or big emoji, voice, close, item
 * clicks) for its owner, and the owner pushes message lists back through UpdatePanel, OnSwitchChat
 * and OnFreshCurrentChannel. OnStart must run first because it resolves every child and registers
 * the listeners that OnDestroy later removes. mLastInput and minitSelChatTypeToggleIndex are the
 * state shared between input edits, panel refreshes and delayed callbacks.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Chat;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Service;
    using Civilization.Launch;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.SystemText;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class ChatPanel : IPanel
    {
        /// <summary>
        /// Looked up on the same "Left/LeftScroll" object as mLeftScrollRect; its toggle-on
        /// notification is what turns a channel pick into an ONSWITHCHAT event.
        /// </summary>
        private CToggleGroup mChatTypeToggleGroup;

        /// <summary>
        /// Content layout of the message list; OnRightContentScrolFillChangedHandler turns it off
        /// and on again to force a layout rebuild after the cells change.
        /// </summary>
        private LayoutGroup mRightScrollLayoutGroup;
        private LoopVerticalScrollRect mRightScrollRect;

        private LoopVerticalScrollRect mLeftScrollRect;

        /// <summary>
        /// Shown only on UWP builds running in Simplified Chinese, Traditional Chinese or Japanese;
        /// hidden in every other case.
        /// </summary>
        private CButton mUwpChatBtn;
        private CInputField mCInputField;
        private CButton mSendBtn;
        private ImageText mSendText;
        private CButton mClose;
        private CButton mEmojiBtn;
        private CButton mYuyinBtn;
        /// <summary>
        /// Hidden for players who have a month card, but its text is still updated by
        /// SetWorldCount.
        /// </summary>
        private CText mWorldChatCount;

        private EmojiSubPanel mEmojiPanel;
        private ImageAtlas mEmojiAtlas;
        private ImageAtlas mBigEmojiAtlas1;
        private ImageAtlas mBigEmojiAtlas2;
        private CButton NewMsgBtn;
        private CText AreaName;
        private CToggle mGroupToggle;
        private CText mGroupName;
        private CToggle mAncientToggle;
        private CToggle mGuildToggle;
        private CToggle mNewWorldToggle;
        private CText mGuildToggleText;
        private CText mAncientToggleText;
        /// <summary>
        /// The whole input row; each message refresh that carries a can-input flag shows or hides
        /// it.
        /// </summary>
        private GameObject mInputPart;
        private RoleHeadInfoSerializer headIconSerializer;
        private GridLayoutGroup layoutGroup;
        /// <summary>
        /// The last converted input that passed the length check. An over-limit edit is reverted to
        /// this value, and UpdatePanel and ClearInput reset it to empty.
        /// </summary>
        private string mLastInput;
        private RawImage mBgTex;
        private RawImage mBgMask;
        private RectTransform mLeftRecttrans;
        private RectTransform mRightRecttrans;
        /// <summary>
        /// Channel index taken from the store passed to UpdatePanel, kept in a field so the delayed
        /// re-selection reads it when it runs.
        /// </summary>
        private int minitSelChatTypeToggleIndex;
        /// <summary>
        /// Event ids. The panel dispatches the switch, send and voice ids. The item-click,
        /// share-point and translation ids arrive from message cells on the right scroll rect and
        /// are listened for in Bind.
        /// </summary>
        public const int ONSWITHCHAT = 1001;
        public const int SENDMSG = 1002;
        public const int ONCLICKITEM = 1003;
        public const int OnSHAREPOINT = 1004;
        public const int ONCLICKYUYIN = 1005;
        public const int ONCLICKTRANSLATION = 1345;
        /// <summary>
        /// BIGEMOJI and AtalsName are joined at the front of the message text that
        /// OnEmojiClickHandler builds for a big emoji.
        /// </summary>
        public const string BIGEMOJI = "BigEmojiHead_";
        public const string BattleHead = "BattleHead_";
        public const string SharePosition = "SharePosition_";
        public const string GiftHead = "GiftHead_";
        public const string AtalsName = "AtalsName:";
        /// <summary>
        /// Fetches the head-info serializer on first use and caches it, so the lookup happens once
        /// per panel.
        /// </summary>
        private RoleHeadInfoSerializer mHeadIconSerializer
        {
            get
            {
                if (headIconSerializer == null)
                {
                    headIconSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
                }

                return headIconSerializer;
            }
        }

        /// <summary>
        /// The default of 60 only applies until OnStart, which overwrites it from the game config
        /// and falls back to 0 if the value does not parse.
        /// </summary>
        public int MaxInputCount = 60;//聊天框文本最大长度

        /// <summary>
        /// Passes the panel name "ChatPanel" and a flag to the base panel constructor.
        /// </summary>
        public ChatPanel() : base("ChatPanel", true)
        {

        }

        /// <summary>
        /// 起始函数
        /// </summary>
        public override void OnStart()
        {
            // All three atlases are cached here so cells can reach them later through
            // GetEmojiAtlas and GetBigEmojiAtlas.
            mEmojiAtlas = AtlasManager.Instance.GetAtlas("EmojiAtlas");
            mBigEmojiAtlas1 = AtlasManager.Instance.GetAtlas("EmojiBigAtlas1");
            mBigEmojiAtlas2 = AtlasManager.Instance.GetAtlas("EmojiBigAtlas2");

            mLeftRecttrans = GetChild<RectTransform>("Left");
            mRightRecttrans = GetChild<RectTransform>("Right");

            // The toggle group and the loop scroll rect live on one object: the scroll rect fills
            // channel cells and the group tracks which one is on.
            mChatTypeToggleGroup = GetChild<CToggleGroup>("Left/LeftScroll");
            if (mChatTypeToggleGroup != null)
            {
                mChatTypeToggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroup);
            }

            mLeftScrollRect = GetChild<LoopVerticalScrollRect>("Left/LeftScroll");

            if (mLeftScrollRect != null)
            {
                mLeftScrollRect.SetCellClass<ChatTypeCellItem>();
                mLeftScrollRect.AddEventListener(2001, OnLeftChatTypeClickHandler);
            }

            mGroupToggle = GetChild<CToggle>("Left/CToggleGroup/GroupToggle");
            mGroupName = GetChild<CText>("Left/CToggleGroup/GroupToggle/Label");
            mNewWorldToggle = GetChild<CToggle>("Left/CToggleGroup/NewWorldToggle");
            mAncientToggle = GetChild<CToggle>("Left/CToggleGroup/OldNationToggle");
            mAncientToggleText = GetChild<CText>("Left/CToggleGroup/OldNationToggle/AreaName");
            mGuildToggle = GetChild<CToggle>("Left/CToggleGroup/GuildToggle");
            mGuildToggleText = GetChild<CText>("Left/CToggleGroup/GuildToggle/Label");
            AreaName = GetChild<CText>("Left/CToggleGroup/AreaToggle/AreaName");

            mRightScrollRect = GetChild<LoopVerticalScrollRect>("Right/LoopVerticalScrollRect");
            mRightScrollLayoutGroup = GetChild<LayoutGroup>("Right/LoopVerticalScrollRect/Content");

            mInputPart = GetChild("Right/Input");

            mUwpChatBtn = GetChild<CButton>("Right/Input/BottomBg");
            if (mUwpChatBtn != null)
            {
                mUwpChatBtn.onClick.AddListener(OnUwpChatClick);
            }
            // The input field, voice, send, close, new-message and emoji buttons are used without
            // null checks, so the prefab must provide every one of them.
            mCInputField = GetChild<CInputField>("Right/Input/CInputField");
            mCInputField.onValueChanged.AddListener(OnChangeEvent);
            mCInputField.onEndEdit.AddListener(OnSubmit);

            if (mUwpChatBtn != null)
            {
                // The UWP chat button is visible only when both conditions hold: a UWP build and
                // one of the three listed languages.
                if (LaunchInfo.bUWP && (Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.ChinaZh_Hans || Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.ChinaZh_Hant || Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.Japan))
                {
                    mUwpChatBtn.gameObject.SetActive(true);
                }
                else
                {
                    mUwpChatBtn.gameObject.SetActive(false);
                }
            }

            mSendText = GetChild<ImageText>("Right/Input/CInputField/Text");

            mWorldChatCount = GetChild<CText>("Left/WorldCount");

            mYuyinBtn = GetChild<CButton>("Right/Input/YuyinBtn");
            mYuyinBtn.onClick.AddListener(OnClickYuYinHandler);

            mSendBtn = GetChild<CButton>("Right/Input/SendBtn");
            mSendBtn.onClick.AddListener(OnClickCButtonHandler);

            mClose = GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            NewMsgBtn = GetChild<CButton>("NewMsg");
            NewMsgBtn.onClick.AddListener(OnClickNewMsgHandler);

            mEmojiBtn = GetChild<CButton>("Right/Input/EmojiBtn");
            mEmojiBtn.onClick.AddListener(OnClickEmojiHanlder);

            layoutGroup = GetChild<GridLayoutGroup>("Left/CToggleGroup");



            // Wraps the "EmojiPanel" child as its own sub-panel; its EMOJI_CLICK events come back
            // into OnEmojiClickHandler.
            mEmojiPanel = new EmojiSubPanel(GetChild("EmojiPanel"), true);
            mEmojiPanel.OnStart();
            mEmojiPanel.AddEventListener(EmojiSubPanel.EMOJI_CLICK, OnEmojiClickHandler);

            // Must come after mRightScrollRect is resolved, because Bind sets the message cell
            // class and listeners on that scroll rect.
            Bind();

            // Gives the input text a font and the emoji atlas so that emoji codes appended to the
            // input render as images.
            if (mSendText != null && mEmojiAtlas != null)
            {
                mSendText.FontAtlas = AtlasManager.Instance.GetFont("DefaultFont");
                mSendText.imageAtlas = mEmojiAtlas;
            }

            // A missing or non-numeric config value makes the limit 0, and that limit is what
            // OnChangeEvent checks every edit against.
            MaxInputCount = API.StringHelper.IntParse(API.Text.GetGameConfigString("MaxInputCount"), 0);

            // Each of these global event subscriptions is removed again in OnDestroy with the same
            // handler.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Add(EventDefine.Reserved_Message_Define_25, OnReceiveTranslateMsgHandler);
            API.Event.Add(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
            API.Event.Add(EventDefine.UWPChatText, OnUwpChatText);
        }

        private void OnLeftChatTypeClickHandler(BubbleEventBase bEvent)
        {

        }

        private void OnUwpChatClick()
        {
            // Hands the current input text to the core chat text helper; the value is only read
            // here, not cleared.
            Civilization.Core.Helpers.Helper.ShowChatText(mCInputField.text);
        }

        private void OnClickYuYinHandler()
        {
            // Carries no data; the owner decides what the voice button does.
            DispatchEvent(new BubbleEvent(ONCLICKYUYIN, null));
        }
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }
        
        /// <summary>
        /// 屏幕适配
        /// </summary>
        private void ScreenAdaption()
        {
            // Picks one of two layouts by aspect ratio. For example, 1920x1080 gives 1.78, which
            // is below 2, so the left frame sits at x 46 and the right frame starts at 141. A
            // 2340x1080 screen gives 2.17, so the values become 92 and 187. Both pairs differ by
            // the same 46, so the right frame moves along with the left one.
            float screenRatio = (float)Screen.width / (float)Screen.height;
            if (mLeftRecttrans != null && mRightRecttrans != null)
            {
                if (screenRatio < 2f)
                {
                    //改变左边框位置
                    mLeftRecttrans.anchoredPosition = new Vector2(46f, mLeftRecttrans.anchoredPosition.y);
                    //改变右边框比例
                    mRightRecttrans.offsetMin = new Vector2(141f, mRightRecttrans.offsetMin.y);
                    // An offsetMax x of 0 keeps the right frame's right edge on its anchor in both
                    // layouts.
                    mRightRecttrans.offsetMax = new Vector2(0, mRightRecttrans.offsetMax.y);

                }
                else
                {
                    //改变左边框位置
                    mLeftRecttrans.anchoredPosition = new Vector2(92f, mLeftRecttrans.anchoredPosition.y);
                    //改变右边框比例
                    mRightRecttrans.offsetMin = new Vector2(187f, mRightRecttrans.offsetMin.y);
                    mRightRecttrans.offsetMax = new Vector2(0, mRightRecttrans.offsetMax.y);
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The layout is adapted before the content is filled, so the lists are built in their
            // final frame size.
            ScreenAdaption();

            UpdatePanel(varStore);

            base.OnShow(varStore);
        }

        public override void OnHide()
        {
            if (mEmojiPanel != null)
            {
                // Closes the emoji picker so it is not still open the next time the panel is
                // shown.
                mEmojiPanel.Close();
            }

            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Tears down in roughly the reverse order of setup. It removes the global events, the
            // frame update and the scroll listeners, then the cell and button listeners, and then
            // drops the references so nothing calls back into a destroyed panel.
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Remove(EventDefine.Reserved_Message_Define_25, OnReceiveTranslateMsgHandler);
            API.Event.Remove(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
            API.Event.Remove(EventDefine.UWPChatText, OnUwpChatText);
            API.UpdateFrame.Remove(this);
            if (mRightScrollRect != null)
            {
                if (mRightScrollRect.verticalScrollbar != null)
                {
                    mRightScrollRect.verticalScrollbar.onValueChanged.RemoveListener(OnScrollChangeHandler);
                }
                mRightScrollRect.onFillChangedEvent.RemoveListener(OnRightContentScrolFillChangedHandler);
            }

            if (mEmojiPanel != null)
            {
                mEmojiPanel.RemoveEventListener(EmojiSubPanel.EMOJI_CLICK, OnEmojiClickHandler);
                mEmojiPanel.OnDestroy();
                mEmojiPanel = null;
            }

            mSendText = null;

            if (mSendBtn != null)
            {
                mSendBtn.onClick.RemoveListener(OnClickCButtonHandler);
                mSendBtn = null;
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (NewMsgBtn != null)
            {
                NewMsgBtn.onClick.RemoveListener(OnClickNewMsgHandler);
                NewMsgBtn = null;
            }

            if (mYuyinBtn != null)
            {
                mYuyinBtn.onClick.RemoveListener(OnClickYuYinHandler);
                mYuyinBtn = null;
            }

            if (mUwpChatBtn != null)
            {
                mUwpChatBtn.onClick.RemoveListener(OnUwpChatClick);
                mUwpChatBtn = null;
            }

            if (mRightScrollRect != null)
            {
                mRightScrollRect.RemoveEventListener(ONCLICKITEM, OnItemClickHandler);
                mRightScrollRect.RemoveEventListener(OnSHAREPOINT, OnSharePointHandler);
                mRightScrollRect.RemoveEventListener(ONCLICKTRANSLATION, OnTranslationHandler);
                // Clears the message cells before the reference is dropped.
                mRightScrollRect.ClearCells();
                mRightScrollRect = null;
            }

            if (mCInputField != null)
            {
                mCInputField.onEndEdit.RemoveListener(OnSubmit);
                mCInputField.onValueChanged.RemoveListener(OnChangeEvent);
                mCInputField = null;
            }

            if (mEmojiAtlas != null)
            {
                mEmojiAtlas = null;
            }

            if (mBigEmojiAtlas1 != null)
            {
                mBigEmojiAtlas1 = null;
            }

            if (mBigEmojiAtlas2 != null)
            {
                mBigEmojiAtlas2 = null;
            }
            if (mChatTypeToggleGroup != null)
            {
                mChatTypeToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroup);
                mChatTypeToggleGroup = null;
            }
            if (mLeftScrollRect != null)
            {
                mLeftScrollRect.RemoveEventListeners();
                mLeftScrollRect.ClearCells();
                mLeftScrollRect = null;
            }

            mLastInput = string.Empty;
            mWorldChatCount = null;
            mNewWorldToggle = null;
            base.OnDestroy();
        }

        /// <summary>
        /// 收到翻译结果
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnReceiveTranslateMsgHandler(ObjectEvent oEvent)
        {
        }

        /// <summary>
        /// 翻译状态改变
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnTranslateStateChangeHandler(ObjectEvent oEvent)
        {
            // Refreshes the visible message cells so they pick up the new translation state, then
            // runs the same layout fix used after a fill, because the row heights may change.
            LogHelper.Log(API.StringHelper.StringBuilder("OnTranslateStateChangeHandler begin"));

            if (mRightScrollRect != null)
            {
                mRightScrollRect.RefreshCells();
                OnRightContentScrolFillChangedHandler();
            }

            LogHelper.Log(API.StringHelper.StringBuilder("OnTranslateStateChangeHandler end "));
        }

        private void OnUwpChatText(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null)
            {
                string text = oEvent.data.GetString(0);
            }
        }

        private void OnSubmit(string content)
        {
        }

        private void OnChangeEvent(string content)
        {
            // An empty value returns early and leaves mLastInput unchanged.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // Spaces and newlines are turned into ChatData.no_breaking_space before the length
            // check. The converted form is what gets stored, so a later revert writes the
            // converted text back.
            string temp = content.Replace(" ", ChatData.no_breaking_space);
            string convertedText = temp.Replace("\n", ChatData.no_breaking_space);

            // A negative result means the text is over MaxInputCount. The field is then restored
            // to the last accepted text instead of being truncated.
            int checkValue = API.UITools.CheckWordsIsFull(convertedText, MaxInputCount);

            if (checkValue < 0)
            {
                mCInputField.text = mLastInput;
                return;
            }
            else
            {
                mLastInput = convertedText;
            }
        }

        /// <summary>
        /// 添加聊天滚动条回调
        /// </summary>
        private void OnRightContentScrolFillChangedHandler()
        {
            LogHelper.Log(API.StringHelper.StringBuilder("OnRightContentScrolFillChangedHandler start "));

            if (mRightScrollLayoutGroup != null && mRightScrollRect != null)
            {
                // Turns inertia off while toggling the layout group to force an immediate
                // relayout. Inertia is turned back on through API.NextFrame with a count of 15, so
                // a list that is still moving does not keep its momentum through the rebuild.
                mRightScrollRect.inertia = false;
                mRightScrollLayoutGroup.enabled = false;
                mRightScrollLayoutGroup.enabled = true;

                API.NextFrame.Add(15, (VarStore varStore) =>
                {
                    mRightScrollRect.inertia = true;
                });
            }

            LogHelper.Log(API.StringHelper.StringBuilder("OnRightContentScrolFillChangedHandler end "));
        }

        /// <summary>
        /// 滚动条值改变回调
        /// </summary>
        /// <param name="content"></param>
        private void OnScrollChangeHandler(float content)
        {
            // Once the scrollbar goes past 0.99, the reader has reached the newest messages and
            // the new-message button is hidden. Values at or below 0.99 leave it as it is.
            if (mRightScrollRect.verticalScrollbar.value > 0.99f)
            {
                NewMsgBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 点击新消息按钮
        /// </summary>
        private void OnClickNewMsgHandler()
        {
            // Hides the button and jumps the list to its last messages.
            NewMsgBtn.gameObject.SetActive(false);
            mRightScrollRect.RefillCellsFromEnd();
        }

        /// <summary>
        /// 点击表情
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnEmojiClickHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent bevent = bEvent as BubbleEvent;
                // The event must carry an EmojiCellData at index 0; any other payload is ignored.
                if (bevent != null && bevent.data != null && bevent.data.GetCount() > 0)
                {
                    EmojiCellData itemData = bevent.data.GetObject(0) as EmojiCellData;
                    if (itemData != null)
                    {
                        //添加文字表情
                        if (itemData.Flag == 3)
                        {
                            // Flag 3 is a text emoji. It is built into a code and appended to the
                            // current input, and nothing is sent until the player presses send.
                            string emoji = API.UITools.BuildEmoji(itemData.Emoji);
                            mCInputField.text = API.StringHelper.StringBuilder(mCInputField.text, emoji);
                        }
                        //发送大表情
                        else if (itemData.Flag == 4)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddString(API.StringHelper.StringBuilder(BIGEMOJI, AtalsName, itemData.AtlasName, '\u0003', API.UITools.EmojiStr(itemData.Emoji.Replace("-1", "-"), 100, 1)));
                            DispatchEvent(new BubbleEvent(SENDMSG, store));

                            if (mEmojiPanel != null)
                            {
                                // Only a big-emoji send closes the picker; text emojis leave it
                                // open so more can be added.
                                mEmojiPanel.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 聊天项点击
        /// </summary>
        /// <param name="bEvent">冒泡事件</param>
        private void OnItemClickHandler(BubbleEventBase bEvent)
        {
            // Passes the cell's event upward unchanged so the owner handles the clicked message.
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 点击表情按钮
        /// </summary>
        private void OnClickEmojiHanlder()
        {
            // Only opens the picker; pressing the button again while it is open does nothing. The
            // picker is closed by a send, by a big emoji or by hiding the panel.
            if (mEmojiPanel != null && !mEmojiPanel.Active)
            {
                mEmojiPanel.Open();
            }
        }

        private void OnToggleGroup(CToggle toggle)
        {
            if (toggle != null)
            {
                VarStore store = VarStore.CreateVarStore();
                // The toggle's own index is sent, which for channel cells is the index value set
                // in InitChatTypeToggle, for example 4 for region.
                store.AddInt(toggle.ToggleIndex);
                DispatchEvent(new BubbleEvent(ONSWITHCHAT, store));
            }
        }

        /// <summary>
        /// 发送按钮点击
        /// </summary>
        private void OnClickCButtonHandler()
        {
            // While the role is in the island-survival entered state, sending is blocked with a
            // system text and the emoji picker stays as it is.
            if (API.Role.IslandSurviveState == Define.ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }

            //将输入文本发送   
            if (mEmojiPanel != null && mEmojiPanel.Active)
            {
                // The picker is closed even when the input turns out to be empty.
                mEmojiPanel.Close();
            }

            // Empty input sends nothing. Successful sends do not clear the field here; ClearInput
            // does that.
            if (string.IsNullOrEmpty(mCInputField.text))
            {
                return;
            }

            VarStore store = VarStore.CreateVarStore();
            store.AddString(mCInputField.text);
            DispatchEvent(new BubbleEvent(SENDMSG, store));
        }

        /// <summary>
        /// 关闭按钮点击
        /// </summary>
        private void OnClickCloseHandler()
        {
            // Uses the shared close event id, so the owner closes the panel.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            if (mRightScrollRect != null)
            {
                // Message rows use ChatItemCell, and the three cell events are re-raised or
                // handled by this panel.
                mRightScrollRect.SetCellClass<ChatItemCell>();
                mRightScrollRect.AddEventListener(ONCLICKITEM, OnItemClickHandler);
                mRightScrollRect.AddEventListener(OnSHAREPOINT, OnSharePointHandler);
                mRightScrollRect.AddEventListener(ONCLICKTRANSLATION, OnTranslationHandler);
            }
        }


        /// <summary>
        /// 分享坐标
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSharePointHandler(BubbleEventBase bEvent)
        {
            // Passes the share-position event upward unchanged.
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 语音翻译
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnTranslationHandler(BubbleEventBase bEvent)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("ChatPanel.OnTranslationHandler begin"));

            if (bEvent != null)
            {
                BubbleEvent bevent = bEvent as BubbleEvent;
                if (bevent != null && bevent.data != null && bevent.data.GetCount() > 0)
                {
                    // The payload must be a ChatData at index 0; anything else leaves translation
                    // state untouched.
                    ChatData itemData = bevent.data.GetObject(0) as ChatData;
                    if (itemData == null)
                    {
                        return;
                    }

                    // Toggles translation for the message by its key and fixed text, in the room
                    // that the Chat API resolves from the message channel.
                    TranslationDataManager.OnTranslationStateChange(itemData.Key, itemData.FixedContext, API.Chat.getRoomId((ChatTypeData)itemData.Channel), null);
                }
            }

            LogHelper.Log(API.StringHelper.StringBuilder("ChatPanel.OnTranslationHandler end"));
        }

        private string PositionName(string strPosition)
        {
            string result = string.Empty;
            // Expects "id;text;flag". For example, "12;Harbor;0" looks up position config 12 and
            // returns its localized Desc, or "Harbor" if there is no such entry. With flag 1 the
            // result stays "Harbor". A string with fewer than three parts returns an empty string.
            string[] strArray = strPosition.Split(';');
            if (strArray.Length > 2)
            {
                int positionID = API.Tools.IntParse(strArray[0]);
                result = strArray[1];
                int positionFlag = API.Tools.IntParse(strArray[2]);

                PositionConfSerializer serializer = API.Serial.GetSerializer<PositionConfSerializer>();
                if (serializer != null)
                {
                    if (positionFlag == 0)
                    {
                        PositionConfInfo info = serializer.GetPositionConfInfoByID(positionID);
                        if (info != null)
                        {
                            result = API.Text.GetUIString(info.Desc);
                        }
                    }
                }
            }
            return result;
        }

        public void InitChatTypeToggle()
        {
            List<ChatTypeCellData> cellDataArray = new List<ChatTypeCellData>();
            // World, region and system entries are always created. New world, ancient and guild
            // entries depend on role flags and on having a guild name.
            ChatTypeCellData worldData = new ChatTypeCellData
            {
                index = 1,
                chatTypeData = ChatTypeData.CHATROOMTYPE_WORLD,
                strTypeName = API.Text.GetUIString("UIChatWorld")
            };

            // The list order is fixed as world, new world, ancient, region, guild, system, then
            // group positions, while the index values (1, 5, 6, 4, 3, 26, 40+) follow their own
            // numbering rather than list position.
            ChatTypeCellData newWorldData = null;
            if (API.Role.NewWorldChat)
            {
                newWorldData = new ChatTypeCellData
                {
                    index = 5,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_NEWWORLD,
                    strTypeName = API.Text.GetUIString("UIChatNewWorld")
                };
            }

            ChatTypeCellData ancientData = null;
            if (API.Role.AncientFlagNew)
            {
                ancientData = new ChatTypeCellData
                {
                    index = 6,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_ANCIENT,
                    strTypeName = API.Text.GetUIString("UI_Camp"),
                    strAreaName = API.Text.GetUIString("AncientCountry_" + (int)(API.Role.AncientType)),
                };
            }

            ChatTypeCellData regionData = new ChatTypeCellData
            {
                index = 4,
                chatTypeData = ChatTypeData.CHATROOMTYPE_REGION,
                strTypeName = API.Text.GetUIString("UIChatArea"),
                strAreaName = API.Text.GetRegionString(API.Text.GetRegionName(API.Role.BornRegion))
            };

            ChatTypeCellData guildData = null;
            if (!string.IsNullOrEmpty(API.Role.GuildName))
            {
                guildData = new ChatTypeCellData
                {
                    index = 3,
                    chatTypeData = ChatTypeData.CHATROOMTYPE_GUILD,
                    strTypeName = API.DataService.Get<AllianceService>().GuildStateName
                };
            }

            ChatTypeCellData sysData = new ChatTypeCellData
            {
                index = 26,
                chatTypeData = ChatTypeData.CHATROOMTYPE_SYSTEM,
                strTypeName = API.Text.GetUIString("UIChatSys")
            };

            if (worldData != null)
            {
                cellDataArray.Add(worldData);
            }

            if (newWorldData != null)
            {
                cellDataArray.Add(newWorldData);
            }

            if (ancientData != null)
            {
                cellDataArray.Add(ancientData);
            }

            if (regionData != null)
            {
                cellDataArray.Add(regionData);
            }

            if (guildData != null)
            {
                cellDataArray.Add(guildData);
            }

            if (sysData != null)
            {
                cellDataArray.Add(sysData);
            }

            // Group-position channels are added only while the alliance service is running.
            if (API.DataService.StateRunning<AllianceService>())
            {
                ChatTypeCellData groupData = null;
                Dictionary<int,string> positionNameDic = API.DataService.Get<AllianceService>().PositionName(API.Role.GroupName);
                if (positionNameDic != null && positionNameDic.Count>0)
                {
                    foreach (KeyValuePair<int,string> dic in positionNameDic)
                    {
                        // Each position key maps to both index and chat type 40 + key. For
                        // example, key 2 yields index 42 and chat type 42.
                        groupData = new ChatTypeCellData
                        {
                            index = 40 + dic.Key,
                            chatTypeData = (ChatTypeData)(40 + dic.Key),
                            strTypeName = dic.Value
                        };

                        cellDataArray.Add(groupData);
                    }
                }
            }

            if (mLeftScrollRect != null)
            {
                // Replaces the whole left list with the freshly built entries on every call.
                mLeftScrollRect.SetObjectsToFill(new ArrayList(cellDataArray));
            }
        }

        public void UpdatePanel(VarStore varStore)
        {
            // Every refresh starts with no accepted input, so the first edit after showing can
            // never revert to stale text.
            mLastInput = string.Empty;

            InitChatTypeToggle();

            // The store layout is: index 0 is the selected channel index, index 1 is a
            // List<ChatData>, and index 2 is the can-input flag. A null or empty store only
            // rebuilds the channel list.
            if (varStore != null && varStore.GetCount() > 0)
            {
                //选中的ToggleIndex
                minitSelChatTypeToggleIndex = varStore.GetInt(0);
                // Selection is applied now and again through API.NextFrame with a count of 2. The
                // delayed call reads the field, so a newer UpdatePanel value wins if it arrives
                // first.
                mChatTypeToggleGroup.SelectedIndex(minitSelChatTypeToggleIndex);

                List<ChatData> array = varStore.GetObject(1) as List<ChatData>;
                bool bCanInput = varStore.GetBool(2);

                mInputPart.gameObject.SetActive(bCanInput);
                if (mRightScrollRect != null)
                {
                    if (array != null)
                    {
                        // Messages pass through the channel filter before being copied into the
                        // ArrayList the scroll rect fills from.
                        API.ChatDataTool.FilterChanelChatDataArray(array);
                        mRightScrollRect.SetObjectsToFill(new ArrayList(array));
                    }
                    // Always jumps to the newest messages, even when no list was supplied, and
                    // forces a canvas update so the new layout applies in this frame.
                    mRightScrollRect.RefillCellsFromEnd();
                    Canvas.ForceUpdateCanvases();
                }
                API.NextFrame.Add(2, (VarStore s) =>
                {
                    mChatTypeToggleGroup.SelectedIndex(minitSelChatTypeToggleIndex);
                });
            }
        }

        public void OnSwitchChat(List<ChatData> array, bool bCanInput = true)
        {
            // Same flow as the message part of UpdatePanel, but it assumes mRightScrollRect is set
            // and always scrolls to the end.
            mInputPart.gameObject.SetActive(bCanInput);
            if (array != null)
            {
                API.ChatDataTool.FilterChanelChatDataArray(array);
                mRightScrollRect.SetObjectsToFill(new ArrayList(array));
            }
            mRightScrollRect.RefillCellsFromEnd();
            Canvas.ForceUpdateCanvases();
        }

        public void OnFreshCurrentChannel(List<ChatData> array, bool SameChannel, bool self, bool history)
        {
            // A null array keeps the current rows but still runs the scroll decision below.
            if (mRightScrollRect == null)
            {
                return;
            }
            if (array != null)
            {
                API.ChatDataTool.FilterChanelChatDataArray(array);
                mRightScrollRect.SetObjectsToFill(new ArrayList(array));
            }

            // Only the open channel affects scrolling. If it is the player's own live message, the
            // list jumps to the end. If the reader is already past 0.99, it follows the new
            // messages. Otherwise a non-history update shows the new-message button and keeps the
            // position. For example, another player's message while scrolled to 0.4 shows the
            // button, while a history load at 0.4 changes nothing.
            if (SameChannel)
            {
                if (self && !history)
                {
                    mRightScrollRect.RefillCellsFromEnd();
                }
                else if (mRightScrollRect.verticalScrollbar.value > 0.99f)
                {
                    mRightScrollRect.RefillCellsFromEnd();
                }
                else if (NewMsgBtn != null && !history)
                {
                    NewMsgBtn.gameObject.SetActive(true);
                }
            }

            Canvas.ForceUpdateCanvases();
        }

        public void SetWorldCount(string content)
        {
            if (mWorldChatCount != null)
            {
                // Hidden for month-card holders; the text is still written so it is current if the
                // card state changes.
                mWorldChatCount.gameObject.SetActive(!API.Role.HasMonthCard);
                mWorldChatCount.text = content;
            }
        }

        public ImageAtlas GetEmojiAtlas()
        {
            // Returns the atlas cached in OnStart, or null once OnDestroy has cleared it.
            if (mEmojiAtlas != null)
            {
                return mEmojiAtlas;
            }

            return null;
        }

        public ImageAtlas GetBigEmojiAtlas(string strAtlasName)
        {
            // Matches only the two exact atlas names; any other name returns null. A null name
            // throws, because Equals is called on it.
            if (strAtlasName.Equals("EmojiBigAtlas1"))
            {
                return mBigEmojiAtlas1;
            }

            if (strAtlasName.Equals("EmojiBigAtlas2"))
            {
                return mBigEmojiAtlas2;
            }

            return null;
        }

        /// <summary>
        /// 根据头像id获取头像
        /// </summary>
        /// <returns></returns>
        public string GetHeadIconByHeadID(int headID)
        {
            // Uses the lazily cached serializer from mHeadIconSerializer.
            return mHeadIconSerializer.GetHeadIcon(headID);
        }

        public void ClearInput()
        {
            // Both are cleared together, so a later over-limit edit cannot restore the text that
            // was just removed.
            mCInputField.text = string.Empty;
            mLastInput = string.Empty;
        }
    }
}
