/*
 * Drives the in-game mailbox window: four tabs for system, alliance, group and player mail, a mail
 * list, a detail pane for a chosen mail, and a private-chat pane for the player tab. The panel
 * does no server work itself; each click is turned into a UIEvent with one of the numeric ids
 * below and a VarStore payload, and outside code answers by calling the public methods such as
 * ShowMailAll, UpdateMailList, ShowSecretList, SetPickState, SetMailCount and
 * OnFreshFriendChannel. OnStart must run first, since it finds every child control and wires every
 * listener the other methods use. Selection state is shared through mCurMailData,
 * mCurFriendChatData, lastClickMail and mTabIndex, and most display paths end in UpdateTabRedPoint
 * so the tab red dots follow the mail and chat services.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Civilization.Core;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using System;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 邮件界面
    /// </summary>
    public class MailPanel : IPanel
    {
        /// <summary>
        /// Remembers the last list entry handed to ShowMailContent, tagged with which of the three
        /// kinds it was; switching kind overwrites only the matching field, so the other two fields
        /// can still hold older entries.
        /// </summary>
        private class LastClickMail
        {
            public DataType dataType;
            public ChatData chatData;
            public MailData mailData;
            public FriendChatData friendChatData;
            public enum DataType
            {                
                ChatDataType = 0,
                MailDataType = 1,
                FriendChatType = 2,
            }
            /// <summary>
            /// True when the field that matches dataType is null; an unexpected dataType also
            /// counts as null.
            /// </summary>
            public bool DataIsNull
            {
                get {
                    switch (dataType)
                    {
                        case DataType.ChatDataType:
                            return chatData == null;
                        case DataType.MailDataType:
                            return mailData == null;
                        case DataType.FriendChatType:
                            return friendChatData == null;
                    }
                    return true;
                }
            }
            /// <summary>
            /// Returns the field that matches dataType as a plain object, or null for an unexpected
            /// dataType.
            /// </summary>
            public object DataObj
            {
                get {
                    switch (dataType)
                    {
                        case DataType.ChatDataType:
                            return chatData;
                        case DataType.MailDataType:
                            return mailData;
                        case DataType.FriendChatType:
                            return friendChatData;
                    }
                    return null;
                }
            }
        }
        /// <summary>
        /// Read by the translation code, which takes the mail text from here rather than from
        /// mCurMailData.
        /// </summary>
        private LastClickMail lastClickMail = new LastClickMail();
        /// <summary>
        /// Translation key of the mail shown in the detail pane, set in ShowMailData from the raw
        /// mail content; an empty key stops translation results from being applied.
        /// </summary>
        private string mPublicTranslationKey = string.Empty;
        /// <summary>
        /// Last input text that passed the length check in OnChangeEvent, used to roll the field
        /// back when a new edit goes over the limit.
        /// </summary>
        private string mLastInput;
        /// <summary>
        /// Event ids this panel dispatches to its owner or listens for on its list cells; the owner
        /// matches on these numbers, so they must stay unique and unchanged.
        /// </summary>
        public const int OPEN_Mail_INFO = 1001;     								//请求打开邮箱列表
        public const int OPEN_MAILTYPE = 1002;      								//打开相应类别的邮箱列表
        public const int QUERY_MAILDATA = 1003;     								//查询某种类型邮件接口
        public const int DELETE_MAIL = 1004;        								//删除某个邮件接口
        public const int RECEIVE_MAIL = 1005;       								//领取某个邮件附件接口
        public const int RECEIVE_ALLMAIL = 1006;    								//一键领取附件
        public const int DELETE_ALLMAIL = 1007;     								//一键删除邮件
        public const int OPEN_WRITEMAIL = 1008;     								//打开发邮件页面
        public const int QUERY_CHAT = 1009;         								//查询玩家发送的聊天信息
        public const int SEND_SECRETMSG = 1010;
        public const int ONCLICKITEM = 1011;
        public const int ONCLICKPOS  = 1012;
        public const int OPEN_MAIL_TIME = 1013;
        public const int DELETE_PLAYER_MAIL = 1014;
        /// <summary>
        /// Raised by chat cells when a message's translate control is clicked, handled by
        /// OnChatItemCellTranslationHandler.
        /// </summary>
        public const int ONCLICKTRANSLATION = 1100;
        //查找节点
        public override void OnStart()
        {
            // Both background images load the same background through UITools; each is optional
            // and skipped when its child is missing.
            mBg = GetChild<CRawImage>("Frame/BG");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mMask = GetChild<CRawImage>("Mask");
            if(mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mEmojiAtlas = AtlasManager.Instance.GetAtlas("EmojiAtlas");

            //Top
            mBtnClose = GetChild<Button>("Frame/BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            // Maps each tab to its button so SetHightButton can swap sprites and read the tab type
            // back from the chosen button.
            mBtnList = new Dictionary<SYETEM_MAIL_TYPE, Button>();

            mBtnGroupMail = GetChild<Button>("TabGroup/TabButtonGroup");
            mBtnGroupMail.onClick.AddListener(OnClickBtnGroupMailHandler);
            mBtnList.Add(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP, mBtnGroupMail);

            mBtnLeagueMail = GetChild<Button>("TabGroup/TabButtonLeague");
            mBtnLeagueMail.onClick.AddListener(OnClickBtnLeagueMailHandler);
            mBtnList.Add(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD, mBtnLeagueMail);

            mBtnPlayerMail = GetChild<Button>("TabGroup/TabButtonPlayer");
            mBtnPlayerMail.onClick.AddListener(OnClickBtnPlayerMailHandler);
            mBtnList.Add(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER, mBtnPlayerMail);

            mBtnSystemMail = GetChild<Button>("TabGroup/TabButtonSystem");
            mBtnSystemMail.onClick.AddListener(OnClickBtnSystemMailHandler);
            mBtnList.Add(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM, mBtnSystemMail);

            // Red-dot objects per tab; ShowRedPoint toggles them and ShowMailByRedPoint reads them
            // to pick the tab opened on show.
            mObjSystemRedPoint = GetChild("TabGroup/TabButtonSystem/redpoint");
            mObjLeagueRedPoint = GetChild("TabGroup/TabButtonLeague/redpoint");
            mObjPlayerRedPoint = GetChild("TabGroup/TabButtonPlayer/redpoint");
            mObjGroupRedPoint = GetChild("TabGroup/TabButtonGroup/redpoint");

            //Bottom
            mBtnWriteMail = GetChild<Button>("BtnWriteMail");
            mBtnWriteMail.onClick.AddListener(OnClickBtnWriteMailHandler);
            mTextTabLeague = GetChild<CText>("TabGroup/TabButtonLeague/Text");
            mBtnAllReceive = GetChild<Button>("Content/BtnAllHor/BtnAllReceive");
            mBtnAllReceive.onClick.AddListener(OnClickBtnAllReceiveHandler);
            mBtnAllDelete = GetChild<Button>("Content/BtnAllHor/BtnAllDelete");
            mBtnAllDelete.onClick.AddListener(OnClickBtnAllDeleteHandler);
            mBtnReceive = GetChild<Button>("Content/Attach/BtnReceive");
            mBtnReceive.onClick.AddListener(OnClickBtnReceiveHandler);
            mTextReceive = GetChild<CText>("Content/Attach/BtnReceive/Text");
            mObjAttach = GetChild("Content/Attach");
            mBtnDelete = GetChild<Button>("Content/BtnDelete");
            mBtnDelete.onClick.AddListener(OnClickBtnDeleteHandler);
            mBtnPlayerDelete = GetChild<Button>("chat/BtnDelete");
            mBtnPlayerDelete.onClick.AddListener(OnClickBtnPlayerDeleteHandler);

            mTextWordsNumber = GetChild<CText>("Content/TextWordsNumber");
            mTextMailCount = GetChild<CText>("TextMailCount");
            mTextSendName = GetChild<CText>("Content/TextSendName");
            mTextMailContent = GetChild<ImageText>("Content/ContentScroll/Content/TextContent");
            // Mail content is rich text with emoji and clickable links; link clicks go to
            // OnHrefClick, and this is skipped when either the text or the emoji atlas is missing.
            if (mTextMailContent != null && mEmojiAtlas != null)
            {
                mTextMailContent.imageAtlas = mEmojiAtlas;
                mTextMailContent.FontAtlas = AtlasManager.Instance.GetFont("DefaultFont");
                mTextMailContent.onHrefClick.AddListener(OnHrefClick);
            }

            mContentScroll = GetChild<ScrollRect>("Content/ContentScroll");
            mTextMailTitle = GetChild<CText>("Content/TextTitle");
            mImageMailTile = GetChild<Image>("Content/imgMailTitle");
            mTextSendTime = GetChild<CText>("Content/TextSendTime");

            mMailScroll = GetChild<LoopScrollRect>("MailScroll");
            // The mail list reuses MailCell objects; a cell click bubbles OPEN_Mail_INFO with the
            // row's data, which lands in OnClickMailInfo.
            mMailScroll.SetCellClass<MailCell>();
            mMailScroll.AddEventListener(OPEN_Mail_INFO, OnClickMailInfo);
            mMailScroll.SelectedIndex = -1;//默认不选
            mAttachScroll = GetChild<LoopScrollRect>("Content/Attach/ItemScroll");
            mAttachScroll.SetCellClass<TaskAwardItem>();
            mAttachScroll.SelectedIndex = -1;
            // The chat list is filled from ChatData records in OnFreshCurrentChannel; its cells
            // bubble translate, item and position clicks back here.
            mChatlScrollRect = GetChild<LoopVerticalScrollRect>("chat/LoopVerticalScrollRect");
            if (mChatlScrollRect != null)
            {
                mChatlScrollRect.SetCellClass<ChatCell>();
                mChatlScrollRect.AddEventListener(ONCLICKTRANSLATION, OnChatItemCellTranslationHandler);
                mChatScrollLayoutGroup = GetChild<LayoutGroup>("chat/LoopVerticalScrollRect/Content");
            }
            mChatlScrollRect.SelectedIndex = -1;
            mChatlScrollRect.AddEventListener(ONCLICKITEM, OnItemClickHandler);
            mChatlScrollRect.AddEventListener(ONCLICKPOS, OnItemClickHandler);

            mObjContent = GetChild("Content");
            mObjChat = GetChild("chat");

            mBtnReply = GetChild<Button>("Content/BtnReply");
            mBtnReply.onClick.AddListener(OnClickReply);

            mBtnChatSend = GetChild<Button>("chat/SendBtn");
            mBtnChatSend.onClick.AddListener(OnClickChatSend);

            mCInputField = GetChild<CInputField>("chat/CInputField");
            mCInputField.onValueChanged.AddListener(OnChangeEvent);
            mCInputField.onEndEdit.AddListener(OnSubmit);
            // This is a raw character cap on the field; the tighter word limit MaxInputCount is
            // applied separately in OnChangeEvent.
            mCInputField.characterLimit = 300;

            mTextChat = GetChild<ImageText>("chat/CInputField/Text");
            if (mTextChat != null && mEmojiAtlas != null)
            {
                mTextChat.imageAtlas = mEmojiAtlas;
                mTextChat.FontAtlas = AtlasManager.Instance.GetFont("DefaultFont");
            }
            mBtnEmoji = GetChild<Button>("chat/EmojiBtn");
            mBtnEmoji.onClick.AddListener(OnClickEmojiHanlder);
            // The emoji picker is a sub-panel with its own lifecycle; it is started here and
            // destroyed in OnDestroy, and its clicks append emoji to the input field.
            mEmojiPanel = new EmojiSubPanel(GetChild("chat/EmojiPanel"), true);
            mEmojiPanel.OnStart();
            mEmojiPanel.AddEventListener(EmojiSubPanel.EMOJI_CLICK, OnEmojiClickHandler);

            mBtnTranslationAno = GetChild<Button>("Content/Translation");
            if (mBtnTranslationAno != null)
            {
                mBtnTranslationAno.onClick.AddListener(OnClickBtnTransAnoHandler);
            }
            mTextTranslationAno = GetChild<CText>("Content/Translation/TranslationText");
            // Global event registration; the matching Remove is in OnDestroy, and without it the
            // handler would stay subscribed after the panel is gone.
            API.Event.Add(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
        }
        //翻译
        public void OnClickBtnTransAnoHandler() {
            // Requests translation of the processed text of the last clicked mail under the key
            // saved in ShowMailData; the result is applied later by OnTranslateStateChangeHandler.
            if (lastClickMail != null && lastClickMail.mailData != null)
            {
                TranslationDataManager.OnTranslationStateChange(mPublicTranslationKey, lastClickMail.mailData.strProcessMailContent, 0L, null);
            }
        }

        /// <summary>
        /// Forces the chat list to re-lay out after cell content changes size, such as when a
        /// translation replaces a message.
        /// </summary>
        private void OnChatContentScrolFillChangedHandler()
        {
            if (mChatScrollLayoutGroup != null && mChatlScrollRect != null)
            {
                // Inertia is off while the layout group is toggled off and on, which makes it
                // rebuild; the scheduled callback below turns inertia back on.
                mChatlScrollRect.inertia = false;
                mChatScrollLayoutGroup.enabled = false;
                mChatScrollLayoutGroup.enabled = true;
                // The callback runs through API.NextFrame with the argument 6, restoring normal
                // scrolling once the relayout has passed.
                API.NextFrame.Add(6, (VarStore b) =>
                {
                    mChatlScrollRect.inertia = true;
                });

            }
        }

        /// <summary>
        /// The event argument is never read, so ShowMailData also calls this with null to fill the
        /// content text; which branch runs depends on the current tab, not on the mail's own type.
        /// </summary>
        private void OnTranslateStateChangeHandler(ObjectEvent oEvent) {
            switch (TabIndex)
            {
                // On the player tab the chat cells redraw themselves, so redrawing and re-laying
                // out the chat list is enough.
                case SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER:
                    if (mChatlScrollRect != null) {
                        mChatlScrollRect.RefreshCells();
                        OnChatContentScrolFillChangedHandler();
                    }                                        
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD:
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP:
                    // Alliance and group mail only take a translation result when the shown mail's
                    // key still equals mPublicTranslationKey, so a result that arrives after the
                    // player moves to another mail is ignored.
                    if (string.IsNullOrEmpty(mPublicTranslationKey)) {
                        return;
                    }
                    if (mTextTranslationAno == null) {
                        return;
                    }
                    if (mTextMailContent == null || lastClickMail == null || lastClickMail.mailData == null) {
                        return;
                    }
                    string key = GetTranslationKey(lastClickMail.mailData.strMailContent);
                    if (key != mPublicTranslationKey) {
                        return;
                    }
                    string content = TranslationDataManager.GetTranslateContent(mPublicTranslationKey);
                    TranslationDataManager.TranslationState eState = TranslationDataManager.GetTranslateState(mPublicTranslationKey);
                    mTextTranslationAno.text = TranslationDataManager.GetStateContent(eState);
                    // Shows the translated text only on success with non-empty content; in every
                    // other state, including pending or failed, the processed original is shown
                    // and the button text tells the state.
                    if (eState == TranslationDataManager.TranslationState.TranslatedSuccess && !string.IsNullOrEmpty(content))
                    {
                        mTextMailContent.text = content;
                    }
                    else 
                    {
                        mTextMailContent.text = lastClickMail.mailData.strProcessMailContent;
                    }                    
                    break;
                // System mail is never translated; this branch just writes the processed content
                // of the last clicked mail.
                case SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM:
                    if (mTextMailContent == null || lastClickMail == null || lastClickMail.mailData == null) {
                        return;
                    }
                    mTextMailContent.text = lastClickMail.mailData.strProcessMailContent;                    
                    break;
            }            
        }
        private void OnHrefClick(string arg0, ImageText arg1)
        {
            // Link data is expected as two comma-separated numbers, for example "120,45", which
            // sends ONCLICKPOS with the ints 120 and 45; a part that does not parse becomes 0, and
            // any other part count is ignored.
            string[] parms = API.StringHelper.Split(arg0, ',', StringSplitOptions.RemoveEmptyEntries);
            if (parms.Length == 2)
            {
                int xpos = API.StringHelper.IntParse(parms[0], 0);
                int ypos = API.StringHelper.IntParse(parms[1], 0);
                VarStore newVar = VarStore.CreateVarStore();
                newVar.AddInt(xpos);
                newVar.AddInt(ypos);
                DispatchEvent(new UIEvent(ONCLICKPOS, newVar));
            }
        }
        private void OnSubmit(string text)
        { 

        }
        /// <summary>
        /// A chat cell's translate click carries the ChatData as its first object; the request uses
        /// the message's own key and fixed text, and the reply comes back through
        /// OnTranslateStateChangeHandler.
        /// </summary>
        private void OnChatItemCellTranslationHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent pEvent = bEvent as BubbleEvent;
                if (pEvent != null)
                {
                    ChatData data = pEvent.data.GetObject(0) as ChatData;
                    if (data == null)
                    {
                        return;
                    }
                    TranslationDataManager.OnTranslationStateChange(data.Key, data.FixedContext,0);
                }
            }
        }
        private void OnItemClickHandler(BubbleEventBase bEvent)
        { 
            // Item and position clicks from chat cells are passed on unchanged, so the owner
            // receives the cell's own payload.
            this.DispatchEvent(bEvent);
        }
        private void OnChangeEvent(string content)
        {
            // Spaces and line breaks are first replaced with ChatData.no_breaking_space, then the
            // result is measured against MaxInputCount; an empty edit returns here, so mLastInput
            // keeps its previous value.
            if (string.IsNullOrEmpty(content)) { return; }
            //首列空格， 未结束空格替换掉
            string tmpCont = content.Replace(" ", ChatData.no_breaking_space);
            //换行符替换掉。 转换为半角空格 code
            string finalContent = tmpCont.Replace("\n", ChatData.no_breaking_space);
            //判断文本是否超长
            int CurLen = API.UITools.CheckWordsIsFull(finalContent, MaxInputCount);
            // A negative result means the text is over the limit, so the field is set back to the
            // last accepted text; otherwise the converted text becomes the new fallback.
            if (CurLen < 0)
            {
                //超过限制, 设置为上一次的输入。
                mCInputField.text = mLastInput;
            }
            else
            {
                mLastInput = finalContent;
            }
        }
        /// <summary>
        /// Only emoji cells whose data has Flag equal to 3 are inserted; the emoji is turned into
        /// its markup string by UITools and appended at the end of the input, not at the caret.
        /// </summary>
        private void OnEmojiClickHandler(BubbleEventBase bEvent) {
            if (bEvent != null) {
                BubbleEvent pEvent = bEvent as BubbleEvent;
                if (pEvent != null && pEvent.data != null && pEvent.data.GetCount() > 0)
                {
                    EmojiCellData eData = pEvent.data.GetObject(0) as EmojiCellData;
                    if (eData != null && eData.Flag == 3)
                    {
                        string emojiStr = API.UITools.BuildEmoji(eData.Emoji);
                        mCInputField.text += emojiStr;
                    }
                }
            }
        }
        private void OnClickEmojiHanlder() {
            // Opens the emoji picker only if it is not already open, so repeated clicks do
            // nothing.
            if (mEmojiPanel != null && !mEmojiPanel.Active) {
                mEmojiPanel.Open();
            }
        }
        /// <summary>
        /// 发送聊天信息
        /// </summary>
        private void OnClickChatSend()
        {
            // Sending is refused with a message while the player's island survive state is
            // ISP_ENTER.
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER) {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            if(mCurFriendChatData == null)
            {
                LogHelper.LogError("mCurFriendChatData is NULL");
                API.CommonUI.ShowSystemText(API.Text.GetSysString("SEND_MAIL_NULL"), SystemType.Text, false);
                return;
            }
            // Input made only of whitespace sends nothing, but the text that is sent is the
            // untrimmed field text.
            if(string.IsNullOrEmpty(mCInputField.text.Trim()))
            {
                return;
            }
            // The per-target check lives in ChatDataTool; when it fails this returns without its
            // own message.
            if (!API.ChatDataTool.CanSendMail2PersonByUID(mCurFriendChatData.PlayerUID))
            {
                return;
            }
            // Payload order is friend name as a wide string, friend UID, then the message as a
            // wide string; the input is not cleared here, ClearCInputField exists for the caller
            // to do that.
            string data = mCInputField.text;
            varStore.AddWideStr(mCurFriendChatData.Name);
            varStore.AddString(mCurFriendChatData.PlayerUID);
            varStore.AddWideStr(data);
            DispatchEvent(new UIEvent(SEND_SECRETMSG, varStore));
        }
        /// <summary>
        /// Adds the player's own sent message to the open conversation, but only when friendName
        /// equals the friend shown now; messages to other friends are not shown here.
        /// </summary>
        public void OnFreshFriendChannel(string friendName,string sendContent) {
            if (mCurFriendChatData != null && mCurFriendChatData.Name == friendName)
            {
                bool withPicFlag = false;
                if (!withPicFlag)
                {
                    //发给别人的文本
                    mCurFriendChatData.mChatRecordList.Add(new ChatData(API.Role.Name, sendContent,API.GameTime.GetServerTimestamp,true,API.Chat.RoleInfo.ExtraData));
                }
                // Redraws the chat list from the end, so the new message is in view.
                OnFreshCurrentChannel(mCurFriendChatData.mChatRecordList);
            }
        }
        /// <summary>
        /// Clears both the field and the length fallback, so the next over-long edit rolls back to
        /// empty text.
        /// </summary>
        public void ClearCInputField()
        {
            if(mCInputField != null)
            {
                mCInputField.text = "";
            }
            mLastInput = string.Empty;
        }
        /// <summary>
        /// 回复当前邮件
        /// </summary>
        void OnClickReply()
        {
            // Reply payload is the int 2 followed by the shown mail, which is null when no mail is
            // selected.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);
            varStore.AddObject(mCurMailData);
            DispatchEvent(new UIEvent(OPEN_WRITEMAIL, varStore));
        }
        void OnClickMailInfo(BubbleEventBase bEvent)
        {
            // The clicked row's data is the first object of the bubbled payload; its type decides
            // which pane ShowMailContent fills.
            BubbleEvent pEvent = bEvent as BubbleEvent;
            if (pEvent != null)
            {
                if (pEvent.data != null)
                {
                    object data = pEvent.data.GetObject(0);
                    ShowMailContent(data);
                }
            }
        }
        private void ShowMailContent(object obj) {
            if (obj == null) { return; }
            // Chat messages are only recorded as last clicked; nothing is drawn for them here.
            if (obj is ChatData)
            {
                ChatData chatData = obj as ChatData;
                lastClickMail.dataType = LastClickMail.DataType.ChatDataType;
                lastClickMail.chatData = chatData;
            }
            else if (obj is MailData)
            {
                MailData data = obj as MailData;
                lastClickMail.dataType = LastClickMail.DataType.MailDataType;
                lastClickMail.mailData = data;
                ShowMailData(data);
            }
            else if (obj is FriendChatData) {
                FriendChatData data = obj as FriendChatData;
                lastClickMail.dataType = LastClickMail.DataType.FriendChatType;
                lastClickMail.friendChatData = data;
                ShowChatInfo(data);
            }
            // Red dots are refreshed after every selection, since showing a mail or chat can mark
            // it read.
            UpdateTabRedPoint();
        }
        void OnClickBtnDeleteHandler()
        {
            // Deletion is keyed by the mail's serial number; clearing SelectedIndex drops the
            // highlight until a new list arrives.
            if (mCurMailData != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddString(mCurMailData.strSerialNo);
                DispatchEvent(new UIEvent(DELETE_MAIL, varStore));
                mMailScroll.SelectedIndex = -1;
            }
        }
        void OnClickBtnPlayerDeleteHandler()
        {
            // The UID travels in the message box's VarStore, so it reaches DelPlayerMailOkCallBack
            // only when the player confirms; the prompt text is built with the friend's name.
            if (mCurFriendChatData != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddString(mCurFriendChatData.PlayerUID);
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("Mail_DeletePlayerMail", new object[] { mCurFriendChatData.Name }),
                    MessageBoxType.OK_CANCEL, DelPlayerMailOkCallBack, varStore);
            }
        }
        public void DelPlayerMailOkCallBack(VarStore var)
        {
            // The current friend is dropped before the delete event, so a ShowSecretList call that
            // follows will not try to reselect the deleted conversation.
            mCurFriendChatData = null;
            DispatchEvent(new UIEvent(DELETE_PLAYER_MAIL, var));
        }
        void OnClickBtnReceiveHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Claims the attachment of the shown mail by serial number; the button's state is
            // changed later through SetPickState.
            varStore.AddString(mCurMailData.strSerialNo);
            DispatchEvent(new UIEvent(RECEIVE_MAIL, varStore));
        }
        void OnClickBtnAllDeleteHandler()
        {
            DispatchEvent(new UIEvent(DELETE_ALLMAIL, null));
        }
        void OnClickBtnAllReceiveHandler()
        {
            DispatchEvent(new UIEvent(RECEIVE_ALLMAIL, null));

            // The receive-all request itself changes no mail data here, so the button state is
            // rechecked on two named timers, 1 and 2.5 seconds later, after the owner has had time
            // to handle the request.
            Civilization.Core.Helpers.Helper.Timer.CreateNormalTimer("DelayUpdateAllPickState", 1f, (disposeType) =>
            {
                UpdateAllPickState();
            });

            Civilization.Core.Helpers.Helper.Timer.CreateNormalTimer("DelayUpdateAllPickState2", 2.5f, (disposeType) =>
            {
                UpdateAllPickState();
            });
        }
        void OnClickBtnWriteMailHandler()
        {
            DispatchEvent(new UIEvent(OPEN_WRITEMAIL, null));
        }
        void OnClickBtnPlayerMailHandler()
        {
            // The player tab asks for chat data with QUERY_CHAT instead of OPEN_MAILTYPE, and the
            // list is later filled by ShowSecretList.
            if (mMailScroll != null) { mMailScroll.SelectedIndex = -1; }                
            DispatchEvent(new UIEvent(QUERY_CHAT, null));
            mCurMailData = null;
            SetHightButton(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER);
        }
        void OnOpenMail(SYETEM_MAIL_TYPE mailType)
        {
            // Clears both current records, so the next list shown picks its own default entry.
            mCurMailData = null;
            mCurFriendChatData = null;
            VarStore varStore = VarStore.CreateVarStore();
            // Payload is the tab type as an int followed by true.
            varStore.AddInt((int)mailType);
            varStore.AddBool(true);
            DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
            switch (mailType)
            {
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD:
                    DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM:
                    DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP:
                    DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
                    break;
                // The player tab also needs chat data, so QUERY_CHAT is sent for it.
                case SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER:
                    DispatchEvent(new UIEvent(QUERY_CHAT, null));
                    break;
            }
            SetHightButton(mailType);
        }
        void OnClickBtnLeagueMailHandler()
        {
            // Each tab handler clears the list highlight, sends OPEN_MAILTYPE with that tab's
            // numeric code and then highlights the tab.
            if (mMailScroll != null) { mMailScroll.SelectedIndex = -1; }
            mCurFriendChatData = null;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);
            DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
            SetHightButton(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD);
        }
        void OnClickBtnSystemMailHandler()
        {
            if (mMailScroll != null) { mMailScroll.SelectedIndex = -1; }
            mCurMailData = null;
            mCurFriendChatData = null;
            VarStore varStore = VarStore.CreateVarStore();
            // The system tab and group tab handlers also clear mCurMailData before asking for the
            // new list.
            varStore.AddInt(1);
            DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
            SetHightButton(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);
        }
        void OnClickBtnGroupMailHandler()
        {
            if (mMailScroll != null) { mMailScroll.SelectedIndex = -1; }
            mCurMailData = null;
            mCurFriendChatData = null;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(5);
            DispatchEvent(new UIEvent(OPEN_MAILTYPE, varStore));
            SetHightButton(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP);
        }
        void SetHightButton(Button mBtn)
        {
            // Gives the chosen button the BtnChosen sprite and every other tab the blank sprite; a
            // button not in mBtnList leaves all tabs blank and mTabIndex unchanged.
            foreach (var item in mBtnList)
            {
                CImage go = item.Value.GetComponent<CImage>();
                if (item.Value == mBtn)
                {
                    go.ChangeSprite("BtnChosen");
                    // This is the only place mTabIndex changes, so TabIndex always follows the
                    // highlighted tab.
                    mTabIndex = item.Key;//记录当前类型
                }
                else
                {
                    go.ChangeSprite("UI_Common_Blank");
                }
            }
        }
        public void SetHightButton(SYETEM_MAIL_TYPE type)
        { 
            // Maps a mail type to its tab button; a type with no tab, such as MAIL_TYPE_MAX,
            // changes nothing.
            switch(type)
            {
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD:
                    SetHightButton(mBtnLeagueMail);
                break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP:
                    SetHightButton(mBtnGroupMail);
                break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER:
                    SetHightButton(mBtnPlayerMail);
                break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM:
                    SetHightButton(mBtnSystemMail);
                break;
            }
        }

        /// <summary>
        /// 更新邮件列表
        /// </summary>
        public void UpdateMailList(List<MailData> list)
        {
            if (mMailScroll != null)
            {

                // The list is copied into a new ArrayList for the scroll, so later changes to the
                // caller's list do not reach the cells until this is called again.
                mMailScroll.SetObjectsToFill(new ArrayList(list));
                mMailScroll.RefreshCells();
                LogHelper.Log("                   mMailScroll.RefreshCells(); 858");
                // The canvas layout is rebuilt right away so the new cells are sized before the
                // next use.
                Canvas.ForceUpdateCanvases();
                // With no mails the detail pane is hidden; with mails it keeps whatever it showed
                // before.
                if (list.Count == 0)
                {
                    //无邮件时隐藏内容区域
                    mObjContent.SetActive(false);
                }
            }
            UpdateTabRedPoint();
            UpdateAllPickState();
            
        }
        /// <summary>
        /// 打开时UI 根据页签类型来显示
        /// </summary>
        /// <param name="list"></param>
        public void ShowSecretList(List<FriendChatData> list, FriendChatData newData, int listIndex = 0)
        {
            // Blacklisted senders are removed from the caller's list itself; walking from the end
            // keeps indices valid, so with three entries where index 1 is blacklisted, i=2 is
            // kept, index 1 is removed and i=0 is still checked.
            FriendsDataService fService = API.DataService.Get<FriendsDataService>();
            if(fService != null && list != null && list.Count >0)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (fService.ContainsBlack(list[i].Name))
                    {                        
                        list.RemoveAt(i);
                    }
                }
            }

            if (mMailScroll != null && list != null)
            {
                // When the update is for the open conversation and its stored index is inside the
                // list, that row is marked read and the chat pane is refreshed in place; newData
                // must be non-null whenever a friend is selected.
                if (mCurFriendChatData != null && mCurFriendChatData.PlayerUID.Equals(newData.PlayerUID) && list.Count > mCurFriendChatData.index)
                {
                    list[mCurFriendChatData.index].bFlag = false;//点击红点消除
                    // The unread count in ChatDataService feeds the player tab's red dot in
                    // UpdateTabRedPoint.
                    if (API.DataService.StateRunning<ChatDataService>())
                    {
                        API.DataService.Get<ChatDataService>().RemoveUnreadScretMsg(mCurFriendChatData.PlayerUID);
                    }                    
                    OnFreshCurrentChannel(newData.mChatRecordList);//刷新右方
                    // Reselects the open friend by name, because blacklist removal can move rows;
                    // reselection goes through ShowMailContent, which also refreshes the red dots.
                    mMailScroll.SetObjectsToFill(new ArrayList(list));
                    RefreshSelectTarget(list, mCurFriendChatData.Name);
                    mMailScroll.RefreshCells();
                    LogHelper.Log("                   mMailScroll.RefreshCells(); 897");
                    return;
                }
                else
                {

                    // Otherwise the list is shown and the open conversation, if any, is reselected
                    // by name.
                    mMailScroll.SetObjectsToFill(new ArrayList(list));
                    if (mCurFriendChatData != null) {
                        //重新设置选中对象
                        RefreshSelectTarget(list, mCurFriendChatData.Name);
                    }                   
                    mMailScroll.RefreshCells();
                    LogHelper.Log("                   mMailScroll.RefreshCells(); 908");
                    if (list != null && list.Count > 0) {
                        //默认点击第一个
                        if (mCurFriendChatData == null)
                        {
                            // With no open conversation the entry at listIndex is shown; listIndex
                            // must be below the list's count.
                            ShowChatInfo(list[listIndex]);
                        }
                    }                    
                }
            }
            else
            {
                // A null list empties the mail list, and ShowChatInfo(null) hides the mail detail
                // pane.
                mMailScroll.ClearCells(false);
                ShowChatInfo(null);
            }
            UpdateTabRedPoint();
            SetHightButton(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER);
        }
        void RefreshSelectTarget(List<FriendChatData> list, string targetName) {
            // Finds the first row whose Name equals targetName; with duplicate names the first
            // wins, and with no match the selection is left as it was.
            if (list == null || mMailScroll == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Name == targetName)
                {
                    mMailScroll.SelectedIndex = i;
                    ShowMailContent(list[i]);
                    break;
                }
            }
        }
        public void UpdateAllPickState()
        {
            // Runs only while MailDataService is running, so calls before it starts do nothing.
            if (!API.DataService.StateRunning<MailDataService>()) { return; }
            // Receive-all applies only to the system tab; other tabs hide the button.
            if (TabIndex == SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM)
            {
                //全部已领取， 全部领取按钮置灰
                bool bFAll = false;
                var mList = API.DataService.Get<MailDataService>().GetMailDataListByType(TabIndex);
                MailData tmp = null;
                if (mList != null)
                {
                    // Scans for any mail not yet claimed that has attachment text; for example, a
                    // claimed mail with items, an unclaimed mail without items, then an unclaimed
                    // mail with items sets the flag on the third and stops.
                    for (int i = 0; i < mList.Count; i++)
                    {
                        tmp = mList[i];
                        if (tmp == null) { continue; }
                        if (!tmp.bPickFlag)
                        {
                            //没领取
                            if (!string.IsNullOrEmpty(tmp.strItem))
                            {
                                bFAll = true;
                                break;
                            }
                        }
                    }
                }
                // The button stays visible on the system tab and is only greyed when nothing is
                // left to claim.
                if (mBtnAllReceive != null)
                {
                    mBtnAllReceive.gameObject.SetActive(true);
                    mBtnAllReceive.interactable = bFAll;
                }
				// When nothing can be claimed the single receive button is also disabled and
				// relabelled, which keeps it in line after a receive-all.
				if (!bFAll)
				{
					if (mBtnReceive != null)
					{
						mBtnReceive.interactable = false;
					}
					if (mTextReceive != null)
					{
						mTextReceive.text = API.Text.GetUIString("MailPanel22");
					}
				}
            }
            else {
                //设置为默认的不可见
                mBtnAllReceive.gameObject.SetActive(false);
            }            
        }
        /// <summary>
        /// 展示邮箱列表
        /// </summary>
        /// <param name="list">List.</param>
        public void ShowMailAll(List<MailData> list, int showMailIndex = 0)
        {
            if (mMailScroll != null)
            {
                mMailScroll.ClearCells(false);
                mMailScroll.SetObjectsToFill(new ArrayList(list));
                mMailScroll.RefreshCells();  
                LogHelper.Log("                   mMailScroll.RefreshCells(); 945");              
					//设置为默认选择
				if (list.Count > 0)
				{
					// Shows the entry at showMailIndex by default; that index must be below the
					// list's count.
					ShowMailContent(list[showMailIndex]);
				}
				else {
					//无邮件时 右边显示为空
					mObjContent.SetActive(false);
					mObjChat.SetActive(false);
				}
            }      

            UpdateTabRedPoint();
            UpdateAllPickState();
        }
        //设置邮箱状态
        public void SetMailCount(int nMailCount, int nCurCount)
        {
            // Fills the count text with the UIFacility3 string, passing the current count first
            // and the capacity second, for example 12 and 50.
            if (mTextMailCount != null)
            {
                mTextMailCount.text = API.Text.GetUIString("UIFacility3", new object[] { nCurCount, nMailCount });
            }
        }

        private void ShowChatInfo(FriendChatData data)
        {
            // The mail detail pane is hidden even for null data; with null the chat pane is left
            // as it was.
            mObjContent.SetActive(false);
            if(data == null)
            {
                return;
            }
            else
            {
                mObjChat.SetActive(true);
                // Opening a conversation marks it read both on the data and in ChatDataService, so
                // its red dot clears.
                data.bFlag = false;//阅读完私聊， 设置为已读， 红点消除
                if (API.DataService.StateRunning<ChatDataService>())
                {                    
                    API.DataService.Get<ChatDataService>().RemoveUnreadScretMsg(data.PlayerUID);
                }
                mCurFriendChatData = data;
                // The list highlight uses the index stored on the data, so that index must match
                // the row's position in the list shown.
                mMailScroll.SelectedIndex = data.index;
                mMailScroll.RefreshCells();
                LogHelper.Log("                   mMailScroll.RefreshCells(); 995");
                OnFreshCurrentChannel(data.mChatRecordList);
            }            
        }
        public void OnFreshCurrentChannel(List<ChatData> array)
        {
            // The chat records are copied into a new ArrayList and the list is filled from its
            // end, so the latest messages are in view.
            mChatlScrollRect.SetObjectsToFill(new ArrayList(array));
            mChatlScrollRect.RefillCellsFromEnd();
            Canvas.ForceUpdateCanvases();
            UpdateTabRedPoint();
        }
        private string GetTranslationKey(string content)
        {
            // Same key function as the translation data uses, so keys built here match those from
            // TranslationDataManager.
            return API.UITools.GetTranslationKey(content);
        }
        /// <summary>
        /// 显示邮件详情
        /// </summary>
        /// <param name="data"></param>
        public void ShowMailData(MailData data)
        {
            if (mBtnTranslationAno != null) {                
                // The translate button shows only for alliance or group mail, and only when
                // LaunchInfo.bInternet is set and LaunchInfo.bMiddleEast is not.
                mBtnTranslationAno.gameObject.SetActive(!LaunchInfo.bMiddleEast && LaunchInfo.bInternet && data != null && (data.eMailType == SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD || data.eMailType == SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP));
            }
            // Null data clears the texts and hides the attachment, detail and chat panes.
            if (data == null)
            {
                mCurMailData = null;
                if (mTextSendName != null)
                {
                    mTextSendName.text = "";
                }
                if (mTextSendTime != null)
                {
                    mTextSendTime.text = "";
                }
                if (mTextMailContent != null)
                {
                    mTextMailContent.text = "";
                }
                if (mTextMailTitle != null)
                {
                    mTextMailTitle.text = "";
                }
                mObjAttach.SetActive(false);
                mObjContent.SetActive(false);
                mObjChat.SetActive(false);
            }
            else
            {
                if (data != null)
                {
                    // The key comes from the raw content, while the text shown and sent for
                    // translation is the processed content.
                    mPublicTranslationKey = GetTranslationKey(data.strMailContent);
                }
                // An unread mail sends QUERY_MAILDATA with its serial number, which the inline
                // comment says marks it read.
                if (!data.bReadFlag)
                {
                    QueryMailData(data.strSerialNo);//修改为已读
                }
                if (data.eMailType == SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM)
                {
                    mBtnReply.gameObject.SetActive(false);
                }
                else
                {
                    mBtnReply.gameObject.SetActive(true);
                }
                mObjContent.SetActive(true);
                mObjChat.SetActive(false);
                mCurMailData = data;
                if (mTextSendName != null)
                {
                    mTextSendName.text = API.Text.GetUIString(data.strSendName);
                }
                if (mTextSendTime != null)
                {
                    // The post time becomes a server-time DateTime; year, month and day print
                    // unpadded, while hour, minute and second are padded, so hour 9 and minute 5
                    // show as "09:05".
                    DateTime cTime = API.GameTime.ConvertSecsToServerDataTime(data.lPostTime);
                    mTextSendTime.text = API.StringHelper.StringBuilder(cTime.Year, "-", cTime.Month, "-", cTime.Day, "   ", cTime.Hour.ToString("00"), ":", cTime.Minute.ToString("00"), ":", cTime.Second.ToString("00"));
                }
                // Fills the content text through the translation handler, which shows the
                // translation or the processed original depending on the tab and the translation
                // state.
                OnTranslateStateChangeHandler(null);
                if (!string.IsNullOrEmpty(data.strMailTitle))
                {
                    if (mImageMailTile != null)
                    {
                        mImageMailTile.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (mImageMailTile != null)
                    {
                        mImageMailTile.gameObject.SetActive(false);
                    }
                }
                if (mTextMailTitle != null)
                {
                    mTextMailTitle.text = API.Text.GetUIString(data.strMailTitle);
                }

                // Attachment text is parsed into award cells; the receive button is enabled only
                // while the mail is still unclaimed.
                if (string.IsNullOrEmpty(data.strItem))
                {
                    mObjAttach.SetActive(false);
                }
                else
                {
                    ShowAttachInfo(data.strItem);
                    mObjAttach.SetActive(true);
                    SetPickState(!data.bPickFlag);
                }

                //修正读取邮件后未能跳转红点的问题
                LogHelper.Log("mMailScroll.RefreshCells(); 1098,  mMailScroll.SelectedIndex: " + mMailScroll.SelectedIndex + "  data.nIndex" + data.nIndex);
                // The list highlight moves to the mail's own index so the row redraws with its new
                // read state.
                mMailScroll.SelectedIndex = data.nIndex;
                mMailScroll.RefreshCells();                
            }

        }
        void ShowAttachInfo(string json)
        {
            // When parsing gives null the attachment list keeps its old cells.
            List<AwardItemCellData> list = API.ChatDataTool.ParseMailAttachInfo(json);
            if (mAttachScroll != null && list != null)
            {
                mAttachScroll.ClearCells(false);
                mAttachScroll.SetObjectsToFill(new ArrayList(list));
                mAttachScroll.RefreshCells();
                LogHelper.Log("                mAttachScroll.RefreshCells(); 1118");
            }
        }
        void QueryMailData(string p)
        {
            // Sends the serial number as the only payload.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(p);
            DispatchEvent(new UIEvent(QUERY_MAILDATA, varStore));
        }
        public void SetPickState(bool bFlag)
        {
            // true enables the receive button with the MailPanel8 label; false disables it with
            // the MailPanel22 label.
            if (!bFlag)
            {
                mBtnReceive.interactable = false;
                mTextReceive.text = API.Text.GetUIString("MailPanel22");
            }
            else
            {
                mBtnReceive.interactable = true;
                mTextReceive.text = API.Text.GetUIString("MailPanel8");
            }
            // Rechecked afterwards, so on the system tab the single button is disabled again when
            // no claimable mail is left.
            UpdateAllPickState();
        }

        public override void OnShow(Core.Var.VarStore varStore = null)
        {
            base.OnShow();
            // The alliance tab's label comes from AllianceService's guild title, so it is reset
            // each time the panel shows.
            mTextTabLeague.text = API.DataService.Get<AllianceService>().GuildTitleName;
            ShowMailByRedPoint();
        }
        void ShowMailByRedPoint() {
            // Opens the first tab with a red dot, checking player, then system, then alliance,
            // then group.
            if (mObjPlayerRedPoint.activeSelf)
            {
                OnOpenMail(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER);
            }
            else if (mObjSystemRedPoint.activeSelf) {
                OnOpenMail(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);
            }
            else if (mObjLeagueRedPoint.activeSelf)
            {
                OnOpenMail(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD);
            }
            else if (mObjGroupRedPoint.activeSelf)
            {
                OnOpenMail(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP);
            }
            else {
                // With no red dots the choice is left to the owner through OPEN_MAIL_TIME.
                DispatchEvent(new UIEvent(OPEN_MAIL_TIME, null));
            }
        }
        /// <summary>
        /// 显示红点
        /// </summary>
        void ShowRedPoint(SYETEM_MAIL_TYPE type, bool bFlag)
        {
            // Each red dot is toggled only if its object was found in OnStart; other types do
            // nothing.
            switch (type)
            {
                case SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM:
                    if (mObjSystemRedPoint != null)
                    {
                        mObjSystemRedPoint.SetActive(bFlag);
                    }
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD:
                    if (mObjLeagueRedPoint != null)
                    {
                        mObjLeagueRedPoint.SetActive(bFlag);
                    }
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER:
                    if (mObjPlayerRedPoint != null)
                    {
                        mObjPlayerRedPoint.SetActive(bFlag);
                    }
                    break;
                case SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP:
                    if (mObjGroupRedPoint != null)
                    {
                        mObjGroupRedPoint.SetActive(bFlag);
                    }
                    break;
            }
        }


        bool CanPickUp(SYETEM_MAIL_TYPE mailType)
        {
            // Only system mail counts as claimable here; every other type returns false, so those
            // tabs' red dots follow unread state alone.
            if (mailType != SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM)
            {
                return false;
            }
            List<MailData> mList;
            if (mailType == SYETEM_MAIL_TYPE.MAIL_TYPE_MAX)
            {
                mList = API.DataService.Get<MailDataService>().MailData;
            }
            else {
                mList = API.DataService.Get<MailDataService>().GetMailDataListByType(mailType);
            }
            if (mList != null) {
                foreach (var item in mList)
                {
                    if (item != null && !item.bPickFlag && !string.IsNullOrEmpty(item.strItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// 更新tab红点提示
        /// </summary>
        public void UpdateTabRedPoint()
        {
            // Each tab's dot is on when it has unread items or, for system mail, an unclaimed
            // attachment.
            bool bFlag = false;
            if (API.DataService.StateRunning<ChatDataService>()) {
                ChatDataService chatService = API.DataService.Get<ChatDataService>();
                // The player tab's dot follows the unread private message count, since CanPickUp
                // is always false for player mail.
                bFlag = chatService.GetUnreadSecretMsgCount() > 0;
                if (!bFlag) {
                    bFlag = CanPickUp(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER);//可领取
                }                
                ShowRedPoint(SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER, bFlag);
            }            
            // Mail tabs are updated only while MailDataService runs; if it is not running those
            // dots keep their last state.
            if (API.DataService.StateRunning<MailDataService>())
            {
                MailDataService mailService = API.DataService.Get<MailDataService>();
                bFlag = mailService.GetUnreadMailByType(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);
                if (!bFlag) { bFlag = CanPickUp(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM); }
                ShowRedPoint(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM, bFlag);
                bFlag = mailService.GetUnreadMailByType(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD);
                if (!bFlag) { bFlag = CanPickUp(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD); }
                ShowRedPoint(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD, bFlag);
                bFlag = mailService.GetUnreadMailByType(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP);
                if (!bFlag) { bFlag = CanPickUp(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP); }
                ShowRedPoint(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD_GROUP, bFlag);
            }
            
        }
        /// <summary>
        /// Hiding keeps all state, so the next OnShow starts from the last selection and lists.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
            // 不做清理动作
        }

        public override void OnDestroy()
        {
            // Undoes the registrations from OnStart and drops the control references, so no
            // callback reaches the panel after destruction.
            API.Event.Remove(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
            if (mBtnTranslationAno != null) {
                mBtnTranslationAno.onClick.RemoveListener(OnClickBtnTransAnoHandler);
                mBtnTranslationAno = null;
            }
            if (mCInputField != null)
            {
                mCInputField.onEndEdit.RemoveListener(OnSubmit);
                mCInputField.onValueChanged.RemoveListener(OnChangeEvent);
                mCInputField = null;
            }
            mTextWordsNumber = null;
            mTextMailCount = null;
            mTextSendName = null;
            mTextMailContent = null;
            mTextSendTime = null;
			if(mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnSystemMail != null)
            {
                mBtnSystemMail.onClick.RemoveListener(OnClickBtnGroupMailHandler);
                mBtnSystemMail = null;
            }
            if (mBtnLeagueMail != null)
            {
                mBtnLeagueMail.onClick.RemoveListener(OnClickBtnLeagueMailHandler);
                mBtnLeagueMail = null;
            }
            if (mBtnPlayerMail != null)
            {
                mBtnPlayerMail.onClick.RemoveListener(OnClickBtnPlayerMailHandler);
                mBtnPlayerMail = null;
            }
            if (mBtnWriteMail != null)
            {
                mBtnWriteMail.onClick.RemoveListener(OnClickBtnWriteMailHandler);
                mBtnWriteMail = null;
            }
            if (mBtnAllReceive != null)
            {
                mBtnAllReceive.onClick.RemoveListener(OnClickBtnAllReceiveHandler);
                mBtnAllReceive = null;
            }
            if (mBtnAllDelete != null)
            {
                mBtnAllDelete.onClick.RemoveListener(OnClickBtnAllDeleteHandler);
                mBtnAllDelete = null;
            }
            if (mBtnReceive != null)
            {
                mBtnReceive.onClick.RemoveListener(OnClickBtnReceiveHandler);
                mBtnReceive = null;
            }
            if (mBtnDelete != null)
            {
                mBtnDelete.onClick.RemoveListener(OnClickBtnDeleteHandler);
                mBtnDelete = null;
            }

            if (mBtnPlayerDelete != null)
            {
                mBtnPlayerDelete.onClick.RemoveListener(OnClickBtnPlayerDeleteHandler);
                mBtnPlayerDelete = null;
            }
            if (mMailScroll != null)
            {
                mMailScroll.RemoveEventListener(OPEN_Mail_INFO, OnClickMailInfo);
                mMailScroll.ClearCells(false); 
                mMailScroll = null;
            }
            if (mChatlScrollRect != null) {
                mChatlScrollRect.RemoveEventListener(ONCLICKITEM, OnItemClickHandler);
                mChatlScrollRect.RemoveEventListener(ONCLICKPOS, OnItemClickHandler);
                mChatlScrollRect.RemoveEventListener(ONCLICKTRANSLATION, OnChatItemCellTranslationHandler);
                mChatlScrollRect.ClearCells(false);
                mChatlScrollRect = null;
            }
            if (mAttachScroll != null)
            {
                mAttachScroll = null;
            }

            if (mBtnReply != null) {
                mBtnReply.onClick.RemoveListener(OnClickReply);
                mBtnReply = null;
            }
            if (mBtnChatSend != null) {
                mBtnChatSend.onClick.RemoveListener(OnClickChatSend);
                mBtnChatSend = null;
            }
            if (mBtnEmoji != null) {
                mBtnEmoji.onClick.RemoveListener(OnClickEmojiHanlder);
                mBtnEmoji = null;
            }
            if (mEmojiPanel != null) {
                mEmojiPanel.RemoveEventListener(EmojiSubPanel.EMOJI_CLICK, OnEmojiClickHandler);
                mEmojiPanel.OnDestroy();
                mEmojiPanel = null;
            }
            // Also removes this panel from the per-frame update list before the base cleanup.
            API.UpdateFrame.Remove(this);
            base.OnDestroy();
        }
        /// <summary>
        /// Word limit for the chat input, checked through CheckWordsIsFull in OnChangeEvent.
        /// </summary>
        public int MaxInputCount = 60;
        /// <summary>
        /// The starting tab until SetHightButton chooses another.
        /// </summary>
        private SYETEM_MAIL_TYPE mTabIndex = SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER;

        //原始数据
        MailData mCurMailData = null;
        /// <summary>
        /// The conversation shown in the chat pane, or null when none is open; set by ShowChatInfo
        /// and cleared by tab switches and player deletion.
        /// </summary>
        FriendChatData mCurFriendChatData = null;
        DItemPicSer _mItemIconSer;
        /// <summary>
        /// Serializers are fetched from API.Serial on first use and cached.
        /// </summary>
        DItemPicSer mItemIconSer { get { if (_mItemIconSer == null) { _mItemIconSer = API.Serial.GetXmlSerializer<DItemPicSer>(); } return _mItemIconSer; } }
        private HeroSerializer heroSerializer;
        /// <summary>
        /// 英雄序列化器
        /// </summary>
        public HeroSerializer Hero
        {
            get { if (heroSerializer == null) { heroSerializer = API.Serial.GetSerializer<HeroSerializer>(); } return heroSerializer; }
        }

        /// <summary>
        /// Registers the panel under the name "MailPanel" with the base panel.
        /// </summary>
        public MailPanel() : base("MailPanel", true)
        {

        }

        /// <summary>
        /// The setter is empty, so the value only changes through mTabIndex.
        /// </summary>
        public SYETEM_MAIL_TYPE TabIndex { get => mTabIndex; private set{} }

        #region UI控件
        private CRawImage mBg;
        private CRawImage mMask;
        private Button mBtnClose;
        private Button mBtnGroupMail;
        private Button mBtnSystemMail;
        private Button mBtnLeagueMail;
        private Button mBtnPlayerMail;
        private Button mBtnWriteMail;

        private Button mBtnAllReceive;
        private Button mBtnAllDelete;
        private Button mBtnReceive;
        private CText mTextReceive;
        private Button mBtnDelete;
        private Button mBtnPlayerDelete; //私聊专用删除按钮

        private CText mTextWordsNumber;
        private CText mTextMailCount;

        //邮箱scroll
        private LoopScrollRect mMailScroll;

        private CText mTextSendName;
        private ImageText mTextMailContent;
        private ScrollRect mContentScroll;
        //翻译
        private Button mBtnTranslationAno;
        private CText mTextTranslationAno;

        private CText mTextSendTime;
        private CText mTextMailTitle;
        private Image mImageMailTile;
        private GameObject mObjAttach;
        private LoopScrollRect mAttachScroll;
        /// <summary>
        /// Filled once in OnStart with all four tab buttons.
        /// </summary>
        private Dictionary<SYETEM_MAIL_TYPE, Button> mBtnList;

        //聊天
        private LoopVerticalScrollRect mChatlScrollRect;
        private LayoutGroup mChatScrollLayoutGroup;
        private GameObject mObjContent;
        private GameObject mObjChat;
        private Button mBtnReply;
        ImageAtlas mEmojiAtlas;
        
        private Button mBtnChatSend;
        private CInputField mCInputField;
        private ImageText mTextChat;
        private CText mTextTabLeague;
        private Button mBtnEmoji;
        private EmojiSubPanel mEmojiPanel;

        RoleHeadInfoSerializer _mHeadIconSerializer;
        private RoleHeadInfoSerializer mHeadIconSerializer { get { if (_mHeadIconSerializer == null) { _mHeadIconSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>(); } return _mHeadIconSerializer; } }

        //红点
        private GameObject mObjSystemRedPoint;
        private GameObject mObjGroupRedPoint;
        private GameObject mObjLeagueRedPoint;
        private GameObject mObjPlayerRedPoint;
        #endregion

        void OnClickBtnCloseHandler()
        {
            // Asks the owner to close the panel through the shared close event.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public string GetHeadIconByHeadID(int headID) {
            // Head id -1 gets the fixed "GuideHead" icon; every other id is looked up through the
            // head info serializer.
            if (headID == -1) {
                return "GuideHead";
            }
            return mHeadIconSerializer.GetHeadIcon(headID);
        }
    }

}
