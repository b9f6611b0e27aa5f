/*
 * Runs a mail-writing window. OnStart wires the input fields, buttons, an emoji sub-panel and two
 * recycling scroll lists. OnShow restores the saved draft and then applies whatever the opener
 * passed in. Recipients are picked in an Addressee overlay: its tabs set mEChooseType through
 * TabState, and UpdateSenderUI shows either the player list or the channel list. Sending validates
 * the fields and dispatches a person-mail or guild-mail bubble event carrying a VarStore. Drafts
 * live in PlayerPrefs under account-prefixed keys; they are written on close and emptied on send.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.Core.Helpers;
    using Civilization.Lanuch.SystemText;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using GameLogic;
    using Civilization.GameLogic.ServerData;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;
    using Civilization.GameLogic.Service;
    using Lanuch.Serializer;
    using Civilization.GameLogic.Tools;
    using Civilization.Core.Event;
    using Civilization.Launch.Language;
    using Civilization.Launch;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Manager;
    using Chat;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Delegate;

    /// <summary>
    /// Holds the compose state: the recipient choice, the picked player or channel, and a fallback
    /// UID from the opener. This state decides which event a send produces and what goes into its
    /// payload.
    /// </summary>
    public class WriteMailPanel : IPanel
    {
        /// <summary>
        /// Notice shown inside the overlay when ShowChannelList finds no guild or group channel to
        /// offer.
        /// </summary>
        private CText mNobilityNotify;
        private Button mBtnClose;
        /// <summary>
        /// Holds either a player name or a bracketed channel label. The send path compares this
        /// text against the picked addressee's name and the player's own name.
        /// </summary>
        private CInputField mInputRecipients;
        private CInputField mInputTheme;
        private CInputField mInputContent;
        /// <summary>
        /// Optional button. OnStart shows it only on UWP builds running in Simplified Chinese,
        /// Traditional Chinese or Japanese.
        /// </summary>
        private CButton mUwpInput;
        /// <summary>
        /// Text component of the content field. OnStart gives it the emoji atlas and default font
        /// so emoji markup renders as images.
        /// </summary>
        private ImageText mImageText;
        private Button mBtnSend;
        private Button mBtnFriend;
        private CText mTextSum;
        /// <summary>
        /// Root of the recipient overlay. OnCloseRessee hides it and OnOpenRessee shows it.
        /// </summary>
        private GameObject mObjAddressee;
        private CToggleGroup mBtnToggles;
        private LoopScrollRect mPlayersScroll;
        private LoopScrollRect mChannelScroll;
        private Button mBtnEmoji;
        private EmojiSubPanel mEmojiPanel;
        private Button mBtnShade;
        private Button mBtnAddresseeMaskClose;
        private Button mBtnAddresseeClose;
        /// <summary>
        /// Event IDs run consecutively from 0x3e9 to 0x3ef (1001 to 1007), so each one is distinct.
        /// Choosing a tab dispatches QUERYALLCONTACT or QUERYALLFRIEND as a UIEvent with no data.
        /// </summary>
        public const int QUERYALLCONTACT = 0x3e9;
        public const int QUERYALLFRIEND = 0x3ea;
        public const int QUERYALLIANCENAME = 0x3eb;
        /// <summary>
        /// Shared with AddresseeCell: every player row bubbles this ID when clicked, and the panel
        /// listens for it on mPlayersScroll.
        /// </summary>
        public const int CLICKCHOOSEFRIEND = 0x3ec;
        /// <summary>
        /// Payload order is the recipient name as a wide string, then the emoji-converted content
        /// as a wide string, then an optional player UID string.
        /// </summary>
        public const int SEND_PERSON_MAIL = 0x3ed;
        /// <summary>
        /// Payload order is the int 1, then the chosen MailChannelCellData, then the
        /// emoji-converted content as a wide string.
        /// </summary>
        public const int SEND_GUILD_MAIL = 0x3ee;
        public const int QUERYMAILUID = 0x3ef;
        private const string BIGEMOJI = "BigEmojiHead_";
        private List<Addressee> mListAddresseeAlliance;
        private List<Addressee> mListAddresseeFriend;
        /// <summary>
        /// Selects the send branch and which list the overlay shows. It is set by the tabs, by
        /// channel clicks, by LoadDraft and by OnShow's caller data, and it is saved as an int
        /// string in the draft.
        /// </summary>
        private eChooseType mEChooseType;
        /// <summary>
        /// The last player picked from the list. Its UID is sent only while its name still equals
        /// the recipients text, so retyping the name drops it.
        /// </summary>
        private Addressee mCurAddressee;
        /// <summary>
        /// Channel picked in the overlay. A guild send dispatches nothing while this is null.
        /// </summary>
        private MailChannelCellData mCurMailChannelCellData;
        private ImageAtlas mEmojiAtlas;
        /// <summary>
        /// UID handed in by the opener. It is cleared on every show and used only when no matching
        /// picked addressee exists.
        /// </summary>
        private string mAddresseeUID;
        private List<int> mPrivRightList;
        /// <summary>
        /// Maximum content length, 250, measured by API.UITools.GetStrLength rather than by string
        /// length.
        /// </summary>
        private const int CharacterLimit = 0xfa;

        /// <summary>
        /// Starts with no recipient type and tab -1, so the tab setter's switch matches no case
        /// until a toggle fires.
        /// </summary>
        public WriteMailPanel() : base("WriteMailPanel", true)
        {
            this.mEChooseType = eChooseType.None;
            this.mTabState = -1;
        }
        private int mTabState = -1;
        /// <summary>
        /// Assigning any value runs the matching tab handler, even when the value is unchanged.
        /// Values 1, 2 and 3 map to Alliance, Friend and Contacter; any other value is only stored.
        /// </summary>
        private int TabState
        {
            get
            {
                return this.mTabState;
            }
            set
            {
                this.mTabState = value;
                switch ((this.mTabState))
                {
                    case (int)eChooseType.Alliance:
                        this.OnClickAddresseeAlliance();
                        break;
                    case (int)eChooseType.Friend:
                        this.OnClickAddresseeFriend();
                        break;
                    case (int)eChooseType.Contacter:
                        this.OnClickAddresseeContact();
                        break;
                }
            }
        }
        /// <summary>
        /// Values 1 to 3 double as toggle indexes in OnOpenRessee and as TabState values. None (-1)
        /// marks that no choice has been made yet.
        /// </summary>
        public enum eChooseType
        {
            Alliance = 1,
            Friend,
            Contacter,
            None = -1,
        }

        /// <summary>
        /// Read from slot 0 of OnShow's VarStore: SharePos is 0, Role is 1 and MailPanel is 2.
        /// </summary>
        public enum FromType
        {
            SharePos,
            Role,
            MailPanel,
        }

        /// <summary>
        /// Looks up every child by path and attaches its listeners. The emoji atlas is fetched
        /// first so it can be handed to the content text at the end.
        /// </summary>
        public override void OnStart()
        {
            this.mEmojiAtlas = AtlasManager.Instance.GetAtlas("EmojiAtlas");

            //联盟
            this.mListAddresseeAlliance = new List<Addressee>();
            //好友
            this.mListAddresseeFriend = new List<Addressee>();

            this.mBtnClose = this.GetChild<Button>("Frame/BtnClose");
            this.mBtnClose.onClick.AddListener(this.OnClickBtnCloseHandler);

            this.mBtnShade = this.GetChild<Button>("Frame/shade");
            this.mBtnShade.onClick.AddListener(this.OnClickBtnCloseHandler);

            this.mInputRecipients = this.GetChild<CInputField>("WriteMail/InputRecipients");
            this.mInputTheme = this.GetChild<CInputField>("WriteMail/InputTheme");
            this.mInputContent = this.GetChild<CInputField>("WriteMail/InputContent");
            this.mInputContent.onValueChanged.AddListener(this.OnChangeInputMailContentHandler);

            this.mUwpInput = this.GetChild<CButton>("WriteMail/UwpInput");
            // The UWP button may be absent from the layout, so both its listener and its
            // visibility are guarded.
            if(this.mUwpInput != null)
            {
                this.mUwpInput.onClick.AddListener(this.OnUwpChatClick);
            }

            if (this.mUwpInput != null)
            {
                if (LaunchInfo.bUWP && (Language.LanguageVersion == Language.LanguageType.ChinaZh_Hans
                    || Language.LanguageVersion == Language.LanguageType.ChinaZh_Hant || Language.LanguageVersion == Language.LanguageType.Japan))
                {
                    this.mUwpInput.gameObject.SetActive(true);
                }
                else
                {
                    this.mUwpInput.gameObject.SetActive(false);
                }
            }

            this.mImageText = this.GetChild<ImageText>("WriteMail/InputContent/Text");
            this.mBtnSend = this.GetChild<Button>("WriteMail/BtnSend");
            this.mBtnSend.onClick.AddListener(this.OnClickBtnSendHandler);

            this.mBtnFriend = this.GetChild<Button>("WriteMail/BtnFriend");
            this.mBtnFriend.onClick.AddListener(this.OnClickFriend);

            this.mTextSum = this.GetChild<CText>("WriteMail/TextSum");

            this.mBtnEmoji = this.GetChild<CButton>("WriteMail/EmojiBtn");
            this.mBtnEmoji.onClick.AddListener(this.OnClickEmojiHanlder);

            // The sub-panel is started here and reports picked emoji as Emoji bubble events to
            // OnEmojiClickHandler.
            this.mEmojiPanel = new EmojiSubPanel(GetChild("WriteMail/EmojiPanel"), true);
            this.mEmojiPanel.OnStart();
            this.mEmojiPanel.AddEventListener((int)BubbleMessageID.Emoji, OnEmojiClickHandler);

            this.mObjAddressee = this.GetChild("Addressee");
            this.mNobilityNotify = this.GetChild<CText>("Addressee/NobilityNotify");

            this.mBtnToggles = this.GetChild<CToggleGroup>("Addressee/TabGroup");
            this.mBtnToggles.OnNotifyToggleOnEvent.AddListener(this.OnToggleGroupChanged);

            this.mPlayersScroll = this.GetChild<LoopScrollRect>("Addressee/PlayersScroll");
            // Each row is an AddresseeCell, whose click bubbles CLICKCHOOSEFRIEND back through
            // this scroll to OnClickChooseFriend.
            this.mPlayersScroll.SetCellClass<AddresseeCell>();
            this.mPlayersScroll.AddEventListener(CLICKCHOOSEFRIEND, OnClickChooseFriend);

            this.mChannelScroll = this.GetChild<LoopScrollRect>("Addressee/ChannelScroll");
            this.mChannelScroll.SetCellClass<MailChannelCellItem>();
            this.mChannelScroll.AddEventListener((int)BubbleMessageID.ClickChatChannel, OnClickMailChannel);

            // The overlay background is optional. When present it closes the overlay, just like
            // its close button.
            this.mBtnAddresseeMaskClose = this.GetChild<Button>("Addressee/BG");
            if (this.mBtnAddresseeMaskClose != null)
            {
                this.mBtnAddresseeMaskClose.onClick.AddListener(this.OnCloseRessee);
            }

            this.mBtnAddresseeClose = this.GetChild<Button>("Addressee/BtnClose");
            this.mBtnAddresseeClose.onClick.AddListener(this.OnCloseRessee);

            if (this.mImageText != null && this.mEmojiAtlas != null)
            {
                this.mImageText.imageAtlas = this.mEmojiAtlas;
                this.mImageText.FontAtlas = UnityEngine.UI.Extends.AtlasManager.Instance.GetFont("DefaultFont");
            }

            // Registers on the global event bus. OnDestroy removes the same handler, so the two
            // calls must stay paired.
            API.Event.Add(EventDefine.UWPChatText, OnUwpChatText);
        }

        void OnUwpChatText(ObjectEvent oEvent)
        {
            // Reads the first string of the event payload only when both the event and its data
            // are present.
            if (oEvent != null && oEvent.data != null)
            {
                string inputText = oEvent.data.GetString(0);
            }
        }

        /// <summary>
        /// Resets in this order: overlay hidden, draft loaded, opener UID cleared, then the
        /// caller's data applied. Choices set later win, so the caller's data overrides the draft,
        /// which overrides the Alliance default set here.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (this.mPlayersScroll != null)
            {
                this.mPlayersScroll.SelectedIndex = 0;
                this.mEChooseType = eChooseType.Alliance;
            }

            this.OnCloseRessee();
            this.LoadDraft();
            // Only this showing's caller sets a recipient UID.
            this.mAddresseeUID = string.Empty;

            // Slot 0 is a FromType. At least one further slot is required before any case runs.
            if (varStore != null && varStore.GetCount() > 1)
            {
                switch (varStore.GetInt(0))
                {
                    case (int)FromType.SharePos:
                        // SharePos appends the shared text to the restored draft instead of
                        // replacing it.
                        this.mInputContent.text = API.StringHelper.StringBuilder(this.mInputContent.text, varStore.GetString(1));
                        break;
                    case (int)FromType.Role:
                        this.mInputRecipients.text = varStore.GetWideStr(1);
                        this.mAddresseeUID = varStore.GetString(2);
                        // Clearing the picked addressee makes the send path fall back to
                        // mAddresseeUID for the UID.
                        this.mCurAddressee = null;
                        this.mEChooseType = eChooseType.Friend;
                        break;
                    case (int)FromType.MailPanel:
                        MailData mailData = varStore.GetObject(1) as MailData;
                        if (mailData != null)
                        {
                            this.mInputRecipients.text = mailData.strSendName;
                            // Locks the recipient field so the name taken from the mail cannot be
                            // edited.
                            this.mInputRecipients.enabled = false;
                            this.mAddresseeUID = varStore.GetString(2);
                            this.mCurAddressee = null;
                        }
                        break;
                }
            }

            // Collects the rights codes 8 and 11 according to the player's guild rights.
            // SetPriority stores them and refreshes the overlay lists.
            List<int> privRightList = new List<int>();
            if(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_SEND_MAIL))
            {
                privRightList.Add(8);
            }

            if(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_SEND_GROUP_MAIL))
            {
                privRightList.Add(11);
            }

            this.SetPriority(privRightList);
            
        }

        /// <summary>
        /// Keys join the account ID with a suffix; for example, account "A1" reads "A1MailDraft".
        /// Type and recipients are restored only when saved content is non-empty; otherwise the
        /// type falls back to Friend.
        /// </summary>
        private void LoadDraft()
        {
            string content = PlayerPrefs.GetString(API.StringHelper.StringBuilder(API.Role.AccountID,"MailDraft"));
            if (!string.IsNullOrEmpty(content))
            {
                this.mInputContent.text = content;

                string strType = PlayerPrefs.GetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailType"));
                if (string.IsNullOrEmpty(strType))
                {
                    this.mEChooseType = eChooseType.Friend;
                }
                else
                {
                    // The saved int is cast without a range check. A value outside 1 to 3 shows no
                    // list in UpdateSenderUI and sends through the person-mail default branch.
                    this.mEChooseType = (eChooseType)API.Tools.IntParse(strType);
                }

                string recipients = PlayerPrefs.GetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailRecipients"));

                this.mInputRecipients.text = PlayerPrefs.GetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailRecipients"));
                
            }
            else
            {
                this.mEChooseType = eChooseType.Friend;
            }
        }

        void OnToggleGroupChanged(CToggle toggle)
        {
            // The toggle's index feeds the TabState setter, which runs the tab handler with the
            // same number.
            TabState = toggle.ToggleIndex;
        }

        private void OnCloseRessee()
        {
            // Also serves as the click handler for the overlay's close button and its background.
            this.mObjAddressee.SetActive(false);
        }

        /// <summary>
        /// Chooses the opening tab. Alliance is chosen if the player holds either guild mail right.
        /// Otherwise, with the friends service running, Friend is chosen when at least one friend
        /// exists and Contacter when none do. With the service not running, it falls back to
        /// Alliance.
        /// </summary>
        private void OnOpenRessee()
        {
            mObjAddressee.SetActive(true);

            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_SEND_MAIL) 
                || API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_SEND_GROUP_MAIL))
            {
                this.mBtnToggles.SelectedIndex((int)eChooseType.Alliance);
            }
            else if (API.DataService.StateRunning<FriendsDataService>())
            {
                FriendsDataService friendsDataService = API.DataService.Get<FriendsDataService>();
                if (null != friendsDataService.FriendsData && friendsDataService.FriendsData.Count > 0)
                {
                    this.mBtnToggles.SelectedIndex((int)eChooseType.Friend);
                }
                else
                {
                    this.mBtnToggles.SelectedIndex((int)eChooseType.Contacter);
                }
            }
            else
            {
                this.mBtnToggles.SelectedIndex((int)eChooseType.Alliance);
            }
        }

        //表情
        private void OnEmojiClickHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent bubbleEvent = bEvent as BubbleEvent;
                if (bubbleEvent != null && bubbleEvent.data != null && bubbleEvent.data.GetCount() > 0)
                {
                    EmojiCellData cellData = bubbleEvent.data.GetObject(0) as EmojiCellData;
                    if (cellData != null && cellData.Flag == EmojiSubPanel.FLAG_NORMAL)
                    {
                        string inputContent = API.UITools.BuildEmoji(cellData.Emoji);
                        this.mInputContent.text = API.StringHelper.StringBuilder(this.mInputContent.text, inputContent);
                    }
                }
            }

            if (mEmojiPanel != null)
            {
                mEmojiPanel.Close();
            }
        }

        private void OnClickEmojiHanlder()
        {
            // Opens the emoji panel only when it is not already showing.
            if (mEmojiPanel != null && !mEmojiPanel.Active)
            {
                mEmojiPanel.Open();
            }
        }

        void OnUwpChatClick()
        {
            if (mInputContent != null)
            {
                // Hands the current mail content to the platform text helper.
                Helper.ShowChatText(mInputContent.text);
            }
        }

        /// <summary>
        /// Runs after each edit. When the measured length exceeds 250, it removes only the last
        /// string character; for example, a text measuring 251 loses its final char.
        /// </summary>
        void OnChangeInputMailContentHandler(string arg0)
        {
            int length = API.UITools.GetStrLength(mInputContent.text);
            if (length > CharacterLimit)
            {
                mInputContent.text = mInputContent.text.Remove(mInputContent.text.Length - 1);
            }
        }

        //选择收件人
        void OnClickChooseFriend(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null)
            {
                Addressee data = bubbleEvent.data.GetObject(0) as Addressee;
                if (data != null)
                {
                    this.mInputRecipients.text = data.strName;
                    mCurAddressee = data;
                    this.OnCloseRessee();
                }
            }
        }

        //频道消息
        void OnClickMailChannel(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null)
            {
                MailChannelCellData cellData = bubbleEvent.data.GetObject(0) as MailChannelCellData;
                if (cellData != null)
                {
                    this.mInputRecipients.text = API.StringHelper.StringBuilder("[", cellData.strTypeName, "]");
                    this.mCurMailChannelCellData = cellData;
                    this.mEChooseType = eChooseType.Alliance;
                    this.OnCloseRessee();
                }
            }
        }

        /// <summary>
        /// 选择收件人
        /// </summary>
        private void OnClickFriend()
        {
            this.OnOpenRessee();
        }

        /// <summary>
        /// 点击收件人 好友
        /// </summary>
        void OnClickAddresseeFriend()
        {
            this.mEChooseType = eChooseType.Friend;
            DispatchEvent(new UIEvent(QUERYALLFRIEND, null));
            UpdateSenderUI();
        }

        /// <summary>
        /// 点击收件人 附近的玩家
        /// </summary>
        void OnClickAddresseeContact()
        {
            this.mEChooseType = eChooseType.Contacter;
            DispatchEvent(new UIEvent(QUERYALLCONTACT, null));
            UpdateSenderUI();
        }

        /// <summary>
        /// 点击收件人 联盟
        /// </summary>
        void OnClickAddresseeAlliance()
        {
            this.mEChooseType = eChooseType.Alliance;
            UpdateSenderUI();
        }

        /// <summary>
        /// A null list is ignored and the previous rights list is kept. Otherwise the list is
        /// stored and the overlay views are refreshed.
        /// </summary>
        public void SetPriority(List<int> privRightList)
        {
            if (privRightList == null)
            {
                return;
            }
            this.mPrivRightList = privRightList;

            UpdateSenderUI();
        }

        /// <summary>
        /// 更新ui点击
        /// </summary>
        public void UpdateSenderUI()
        {
            switch (mEChooseType)
            {
                case eChooseType.Alliance:
                    this.mPlayersScroll.gameObject.SetActive(false);
                    this.ShowChannelList(true);
                    break;
                case eChooseType.Friend:
                    this.mPlayersScroll.gameObject.SetActive(true);
                    this.ShowChannelList(false);
                    break;
                case eChooseType.Contacter:
                    this.mPlayersScroll.gameObject.SetActive(true);
                    this.ShowChannelList(false);
                    break;
            }
        }

        /// <summary>
        /// Replaces the rows with a copy of the given list. A null list makes the ArrayList
        /// constructor throw ArgumentNullException.
        /// </summary>
        public void ShowPlayerList(List<Addressee> list)
        {
            mPlayersScroll.ClearCells();
            mPlayersScroll.SetObjectsToFill(new System.Collections.ArrayList(list));
            mPlayersScroll.RefreshCells();
        }

        /// <summary>
        /// Returns without changes when either view is missing. Hiding turns off both the notice
        /// and the channel list.
        /// </summary>
        public void ShowChannelList(bool bShow)
        {
            if (mChannelScroll == null || mNobilityNotify == null)
            {
                return;
            }

            if (!bShow)
            {
                mNobilityNotify.gameObject.SetActive(false);
                mChannelScroll.gameObject.SetActive(false);
            }
            else
            {
                List<MailChannelCellData> channelDatas = new List<MailChannelCellData>();

                MailChannelCellData mailChannelData = null;

                //工会
                if (!string.IsNullOrEmpty(API.Role.GuildName))
                {
                    mailChannelData = new MailChannelCellData
                    {
                        index = (int)ChatTypeData.CHATROOMTYPE_GUILD,
                        chatTypeData = ChatTypeData.CHATROOMTYPE_GUILD,
                        strTypeName = API.Text.GetUIString("UI_MailToAlliance")
                    };
                    channelDatas.Add(mailChannelData);
                }

                // Group entries require the alliance service to be running. Its position-name
                // table is keyed by position.
                if (API.DataService.StateRunning<AllianceService>())
                {
                    //小队

                    MailChannelCellData groupChannelData = null;

                    Dictionary<int, string> positionNames = API.DataService.Get<AllianceService>().PositionName(API.Role.GroupName);
                    if (positionNames != null && positionNames.Count > 0)
                    {
                        foreach (var item in positionNames)
                        {
                            //10.22 发群组信息，必须是自己的小队名
                            if (item.Key != API.Role.GuildPosition)
                            {
                                continue;
                            }

                            // Group chat types sit at an offset from CHATROOMTYPE_GROUP_BASE; for
                            // example, position 3 yields GROUP_BASE + 3 for both index and chat
                            // type.
                            groupChannelData = new MailChannelCellData
                            {
                                index = (int)ChatTypeData.CHATROOMTYPE_GROUP_BASE + item.Key,
                                chatTypeData = (ChatTypeData)((int)ChatTypeData.CHATROOMTYPE_GROUP_BASE + item.Key),
                                strTypeName = API.Text.GetUIString("UI_MailToGroup", item.Value)
                            };
                            channelDatas.Add(groupChannelData);
                        }
                    }

                }

                // With entries, the notice is hidden and the list is filled. With none, the notice
                // is shown and the list is set active without being refilled.
                if (channelDatas.Count > 0)
                {
                    this.mNobilityNotify.gameObject.SetActive(false);
                    this.mChannelScroll.SetObjectsToFill(new System.Collections.ArrayList(channelDatas));
                    this.mChannelScroll.gameObject.SetActive(true);

                }
                else
                {
                    this.mNobilityNotify.gameObject.SetActive(true);
                    this.mChannelScroll.gameObject.SetActive(true);

                }

            }
        }

        /// <summary>
        /// Saves the current text as the draft, together with the type and recipients, before
        /// asking the owner to close the panel.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            this.SaveDraftMail(this.mInputContent.text);
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Checks run in order: island lock, missing fields, the two log commands, empty recipient,
        /// empty content, then mailing oneself. Each failure shows a message or acts, then returns
        /// before anything is sent.
        /// </summary>
        void OnClickBtnSendHandler()
        {
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }

            if (this.mInputRecipients == null || this.mInputContent == null)
            {
                return;
            }

            // These exact content strings toggle LogHelper.bShowLog and the log tip instead of
            // sending mail.
            if (this.mInputContent.text == "/showlogcontent")
            {
                API.CommonUI.ShowLogTip();
                LogHelper.bShowLog = true;
                API.CommonUI.ShowSystemText("EnableLog", SystemType.Text);
                return;
            }

            if (this.mInputContent.text == "/hidelogcontent")
            {
                API.CommonUI.HideLogTip();
                LogHelper.bShowLog = false;
                API.CommonUI.ShowSystemText("DisableLog", SystemType.Text);
                return;
            }

            // Created before validation but filled only inside the send branches.
            VarStore varStore = VarStore.CreateVarStore();

            //判断收件人是否为空
            if (string.IsNullOrEmpty(this.mInputRecipients.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("MailPanel29"), SystemType.Text, false);
                return;
            }

            //判断内容是否为空
            if (string.IsNullOrEmpty(this.mInputContent.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("MailPanel30"), SystemType.Text, false);
                return;
            }

            if (mInputRecipients.text.Equals(API.Role.Name))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("MailPanel36"), SystemType.Text, false);
                return;
            }

            //本地记录
            SaveDraftMail(string.Empty);

            string content = mInputContent.text;
            eChooseType eType = this.mEChooseType;
            switch (eType)
            {
                case eChooseType.Alliance:
                    {
                        // Without a picked channel, the guild branch dispatches nothing and shows
                        // no message.
                        if (mCurMailChannelCellData != null)
                        {
                            varStore.AddInt(1);
                            varStore.AddObject(mCurMailChannelCellData);
                            varStore.AddWideStr(API.UITools.GetEmojiText(content));
                            this.DispatchEvent(new BubbleEvent(SEND_GUILD_MAIL, varStore));
                        }
                    }
                    break;
                case eChooseType.Friend:
                case eChooseType.Contacter:
                default:
                    {
                        // Name-based eligibility check. A refusal returns with no event.
                        if (!API.ChatDataTool.CanSendMail2PersonByName(mInputRecipients.text))
                        {
                            return;
                        }

                        varStore.AddWideStr(mInputRecipients.text);
                        content = API.UITools.GetEmojiText(content);
                        varStore.AddWideStr(content);
                        // Prefers the picked row's UID when its name still matches the field, then
                        // the opener's UID. With neither, the payload holds only the two wide
                        // strings.
                        if (this.mCurAddressee != null && this.mCurAddressee.strName == this.mInputRecipients.text)
                        {
                            varStore.AddString(this.mCurAddressee.strPlayerUID);
                        }
                        else if (!string.IsNullOrEmpty(this.mAddresseeUID))
                        {
                            varStore.AddString(this.mAddresseeUID);
                        }

                        this.DispatchEvent(new BubbleEvent(SEND_PERSON_MAIL, varStore));
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes three keys per account. The type is stored as its int string, so Contacter is
        /// saved as "3" and parsed back by LoadDraft.
        /// </summary>
        private void SaveDraftMail(string content)
        {
            PlayerPrefs.SetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailDraft"), content);
            PlayerPrefs.SetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailType"), ((int)mEChooseType).ToString());
            PlayerPrefs.SetString(API.StringHelper.StringBuilder(API.Role.AccountID, "MailRecipients"), mInputRecipients.text);
        }
        public override void OnHide()
        {
            // Only the base behaviour runs here. The draft is saved by the close handlers, not
            // when the panel is hidden.
            base.OnHide();
        }

        /// <summary>
        /// Detaches every listener attached in OnStart, including the global UWP event, and drops
        /// the references before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mPrivRightList != null)
            {
                this.mPrivRightList.Clear();
                this.mPrivRightList = null;
            }

            if (this.mBtnClose != null)
            {
                this.mBtnClose.onClick.RemoveListener(this.OnClickBtnCloseHandler);
                this.mBtnClose = null;
            }

            if (this.mBtnSend != null)
            {
                this.mBtnSend.onClick.RemoveListener(this.OnClickBtnSendHandler);
                this.mBtnSend = null;
            }
            if (this.mBtnFriend != null)
            {
                this.mBtnFriend.onClick.RemoveListener(this.OnClickFriend);
                this.mBtnFriend = null;
            }

            if (this.mBtnToggles != null)
            {
                this.mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(this.OnToggleGroupChanged);
            }
            if (this.mPlayersScroll != null)
            {
                this.mPlayersScroll.RemoveEventListener(CLICKCHOOSEFRIEND, OnClickChooseFriend);
                this.mPlayersScroll = null;
            }
            if (this.mChannelScroll != null)
            {
                this.mChannelScroll.RemoveEventListener((int)BubbleMessageID.ClickChatChannel, OnClickMailChannel);
                this.mChannelScroll = null;
            }

            if(this.mBtnEmoji != null)
            {
                this.mBtnEmoji.onClick.RemoveListener(this.OnClickEmojiHanlder);
                this.mBtnEmoji = null;
            }

            if (this.mEmojiPanel != null)
            {
                this.mEmojiPanel.RemoveEventListener((int)BubbleMessageID.Emoji, OnEmojiClickHandler);
                this.mEmojiPanel.OnDestroy();
                this.mEmojiPanel = null;
            }

            if(mBtnShade != null)
            {
                this.mBtnShade.onClick.RemoveListener(this.OnClickBtnCloseHandler);
                this.mBtnShade = null;
            }

            if(mBtnAddresseeClose != null)
            {
                this.mBtnAddresseeClose.onClick.RemoveListener(this.OnCloseRessee);
                this.mBtnAddresseeClose = null;
            }

            if (this.mBtnAddresseeMaskClose != null)
            {
                this.mBtnAddresseeMaskClose.onClick.RemoveListener(this.OnCloseRessee);
                this.mBtnAddresseeMaskClose = null;
            }

            if(mInputContent != null)
            {
                this.mInputContent.onValueChanged.RemoveListener(this.OnChangeInputMailContentHandler);
                this.mInputContent = null;
            }

            if(this.mUwpInput != null)
            {
                this.mUwpInput.onClick.RemoveListener(this.OnUwpChatClick);
                this.mUwpInput = null;
            }

            API.Event.Remove(EventDefine.UWPChatText, OnUwpChatText);

            base.OnDestroy();
        }
    }

    /// <summary>
    /// Row data for the player list. The name is what gets written into the recipients field, and
    /// the UID is what gets sent.
    /// </summary>
    public class Addressee
    {
        public string strName;
        /// <summary>
        /// Portrait id passed to SetPortrait. The three-argument constructor leaves it at 0.
        /// </summary>
        public int nIcon;
        public string strPlayerUID;
        public WriteMailPanel.eChooseType eAddresseeType;

        public Addressee()
        {

        }

        public Addressee(string name, WriteMailPanel.eChooseType type, string uid)
        {
            this.strName = name;
            this.eAddresseeType = type;
            this.strPlayerUID = uid;
        }
    }

    /// <summary>
    /// Recycled row that shows one Addressee's name and portrait. Clicking it bubbles its bound
    /// data as CLICKCHOOSEFRIEND.
    /// </summary>
    public class AddresseeCell : ScrollCellBase
    {
        private CText mTextName;
        private CImage mImage;


        private Button mBtn;


        private RoleHeadInfoSerializer _headIconSerializer;
        /// <summary>
        /// Fetched on first access and cached for the cell's lifetime.
        /// </summary>
        private RoleHeadInfoSerializer headIconSerializer
        {
            get
            {
                if (_headIconSerializer == null)
                {
                    _headIconSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
                }
                return _headIconSerializer;
            }
        }

        public override void Init()
        {
            mTextName = this.GetChild<CText>("TextName");
            mImage = this.GetChild<CImage>("imgHeadBg/HeadIcon");

            // The Button sits on the cell's own object, so the whole row is clickable.
            this.mBtn = GetComponent<Button>();
            this.mBtn.onClick.AddListener(this.OnClick);
        }

        void OnClick()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Slot 0 carries the bound object, which OnClickChooseFriend casts back to Addressee.
            varStore.AddObject(GetData());
            DispatchEvent(new BubbleEvent(WriteMailPanel.CLICKCHOOSEFRIEND, varStore));
        }

        public override void SetData(object value)
        {
            // The base call runs first so GetData returns the value even when it is not an
            // Addressee. In that case the error is logged and the old text stays.
            base.SetData(value);
            Addressee entry = value as Addressee;
            if (entry == null)
            {
                LogHelper.LogError("Addressee is NULL!");
                return;
            }

            if (mTextName != null)
            {
                mTextName.text = entry.strName;
            }

            int image = entry.nIcon;
            if (mImage != null)
            {
                API.UITools.SetPortrait(mImage, image);
            }
        }

        public override void Destroy()
        {
            // Detaches the click listener added in Init so a destroyed cell no longer bubbles
            // events.
            base.Destroy();
            mTextName = null;
            mImage = null;

            if(this.mBtn != null)
            {
                this.mBtn.onClick.RemoveListener(this.OnClick);
                this.mBtn = null;
            }
        }
    }

    /// <summary>
    /// Channel row data. For both the guild entry and group entries, index equals the int of
    /// chatTypeData, and strTypeName is the label shown in brackets.
    /// </summary>
    public class MailChannelCellData
    {
        public string strTypeName;
        public string strAreaName;
        public ChatTypeData chatTypeData;
        public int index;
    }
}
