/*
 * Shows an alliance's log in four tabs: alliance events, members, war and relations. OnShow sends
 * a request as a UI event. The reply arrives in OnResponseAllianceLogs, which walks the logs from
 * last to first and files each one into one of four lists. Within a category it adds a date header
 * row whenever the day changes, and it turns each entry into display text through
 * CovertParamsToString. Setting TabIndex copies the chosen list into the LoopScrollRect, and each
 * row is drawn by AlliaLogCell. OnStart has to run before TabIndex is set or a reply is handled,
 * because both use the scroll view it looks up.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel that owns the four tab lists and the lazily cached serializers. Its rows are the
    /// nested AlliaLog and AlliaLogCell types.
    /// </summary>
    public class AllianceLogPanel : IPanel
    {
        /// <summary>
        /// Numeric codes that match the integer type of each server log entry. They are used only
        /// as case labels and for the 20 to 27 range check in CovertParamsToString.
        /// </summary>
        private enum GuildLogType
        {
            GUILD_LOG_TYPE_NONE = 0,    //无
            GUILD_LOG_TYPE_JOIN = 1,    //加入公会
            GUILD_LOG_TYPE_LEAVE = 2,    //主动退出公会
            GUILD_LOG_TYPE_BE_LEAVE = 3,    //被T出公会
            GUILD_LOG_TYPE_UP_LEVEL = 4,    //升级
            GUILD_LOG_TYPE_ASSIGN_POS = 5,    //被任命为XX.
            GUILD_LOG_TYPE_REPLACE_POS = 6,    //罢免XX的职位
            GUILD_LOG_TYPE_EXPEL_POS = 7,    //放逐XX的职位
            GUILD_LOG_TYPE_IDENTITY_UP = 8,    //XX因宣战，阵营身份上升为XX。
            GUILD_LOG_TYPE_IDENTITY_DOWN = 9,    //XX解除宣战，阵营身份下降为中立。
            GUILD_LOG_TYPE_LEAVE_POS = 10,    //主动离开XX的职位
            GUILD_LOG_TYPE_DELELE_CUSTOM_POS = 11,    //删除职位XX
            GUILD_LOG_TYPE_MODIFY_PRIV = 12,    //XX的权限修改
            GUILD_LOG_TYPE_ADD_CUSTOM_POS = 13,    //新增职位XX
            GUILD_LOG_TYPE_MOVE_TO_GROUP = 14,    //调动x名成员进入xx小组
            GUILD_LOG_TYPE_MOVE_OUT_GROUP = 15,    //调动x名成员进入xx小组
            GUILD_LOG_TYPE_CREATE_GROUP = 16,    //建立了新小组xx
            GUILD_LOG_TYPE_DELETE_GROUP = 17,    //解散了小组xx
            GUILD_LOG_TYPE_DEMISE_HEADER = 18,    //盟主禅让给XXX
            GUILD_LOG_TYPE_MAKE_RELATIONSHIP = 19,    //与XXX的外交关系
            GUILD_LOG_TYPE_PLAYER_BE_ATTACKED = 20,    //XXX成员xxx的xx（主城/分城/要塞名）被XXX(发起者类型，玩家/野怪某某)进攻（在龙裔古城被攻击的时候部落显示为龙裔）对于攻击门，显示为错为攻击门，已被攻破
            GUILD_LOG_TYPE_ATTACK_PLAYER_CITY = 21,    //我们公会的xxx进攻XXX(玩家类型)的堡垒/分城XXX(来源地)，成功夺取xxx(城池名)对于攻击门，显示为我们的xxx成功攻破XXX（来源） xx大门,这种TID直接写死你们来支持
            GUILD_LOG_TYPE_S_CITY_BE_ATTACKED = 22,    //你们公会的XXX成员xxx进攻XXX（xx地块名-xx地块ID）的龙裔古城（支持外面传的参数填入），被龙裔（支持外面传参数），进攻,抢走了（支持外面传的参数）
            GUILD_LOG_TYPE_ATTACK_S_CITY = 23,    //你们公会的XXX成员xxx进攻XXX（xx地块名-xx地块ID）的龙裔古城（支持外面传的参数填入），进攻成功
            GUILD_LOG_TYPE_FORT_BE_ATTACKED = 24,    //XX的主城（@投石车）zhucheng1被XXX的分城（来源）进攻，失去了城镇中心（@陷阱）keji123。
            GUILD_LOG_TYPE_ATTACK_FORT = 25,    //  交战日志对于攻击门，显示为
            //XX的主城（！投石车）zhucheng1被XXX的分城（来源）进攻，失去了攻击门（！陷阱）keji123。
            GUILD_LOG_TYPE_WONDER_BE_ATTACKED = 26,    // 交战日志（龙裔文明，圣殿主城玩家，圣殿的奇观，主城，区域的参数加描）
            //XX的奇观（$主城1$）twonder1被XXX的分城（来源）进攻，杀死了奇观NPC。
            GUILD_LOG_TYPE_ATTACK_WONDER = 27,    // 信息显示为(龙裔文明的圣殿主城玩家，圣殿的奇观，主城，区域的参数加描)
            //我们的奇观（$主城1$）twonder1被XXX（来源玩家）进攻，成功赶走了奇观NPC。
            GUILD_LOG_TYPE_GUILD_PLAYER_BE_OCCUPY_CITY = 28,    // XX堡垒/XX分城被XXX占领
            GUILD_LOG_TYPE_GUILD_PLAYER_OCCUPY_CITY = 29,    // 成功占领XXX（公会）的XX堡垒/XX分城
            GUILD_LOG_TYPE_GUILD_BE_OCCUPY_S_CITY = 30,    // 你们的XX（xx地块名/龙裔古城）被XXX（来源公会）占领。
            GUILD_LOG_TYPE_GUILD_OCCUPY_S_CITY = 31,    // 城（龙裔古城）的id   成功占领XXX（玩家的来源公会）的XX（上城名 - ID）。
            GUILD_LOG_TYPE_GUILD_BE_OCCUPY_FORT = 32,    // 你们的 XX 被XXX（来源）占领
            GUILD_LOG_TYPE_GUILD_OCCUPY_FORT = 33,    // 你们派往XX的XXX的成员成功占领XXX（公会）的XX，这个log不会出现攻击门
            GUILD_LOG_TYPE_GUILD_BE_OCCUPY_WONDER = 34,    // 你们的XX（奇观/XX地块名 - ID）被XXX（来源公会）占领。
            GUILD_LOG_TYPE_GUILD_OCCUPY_WONDER = 35,    // 你们派往XX的XX的成员成功占领XXX（玩家的来源公会）的XX（奇观/XX地块名-ID）
            GUILD_LOG_TYPE_GUILD_ESTABLISH_STATE = 36,    // XX公会建立了自己的地盘。
            GUILD_LOG_TYPE_GUILD_UPGRADE_STATE = 37,    //  XX公会统治的地盘上升为中心地。
            GUILD_LOG_TYPE_GUILD_DOWNGRADE_STATE = 38,    //  XX公会统治的地盘下降为边境地
            GUILD_LOG_TYPE_GUILD_BUILD_FORT = 39,    //  公会成员（居民名）纪念碑（碑子类名（@投石车））在（地块名-ID）建造成功
            GUILD_LOG_TYPE_GUILD_DESTROY_FORT = 40,    //  XX成员（居民名）拆除了地块（地块名- ID）的XX（纪念碑（@投石车））。
            GUILD_LOG_TYPE_GUILD_WITHDRAW_FORT = 41,    //  XX成员（居民名）从驻地（驻地名- ID）招回了XX（英雄名）和XX（城镇中心名（$能工巧匠））趋势的强度为XX
            GUILD_LOG_TYPE_GUILD_GETIN_FORT = 42,    // 公会成员（居民名）将XX（英雄名）和XX（城镇中心名字）派往驻地（驻地名 - ID），这个没有关系协议，如果没有城镇中心，则该项为空
            GUILD_LOG_TYPE_GUILD_BUILD_AILFORT = 43,    // YY的成员（来源成员名）从XX（地块名-ID）派出YY（碑子名），预计Z小时后建造成功
            GUILD_LOG_TYPE_GUILD_BUILT_AILFORT = 44,    // YY的成员（来源成员名）派出YY（碑子名），在XXID）建造成功
            GUILD_LOG_TYPE_GUILD_GETOUT_FORT = 45,    // XX成员（居民名）从驻地（驻地名- ID）召回了XX（英雄名）和XX（城镇中心名（$能工巧匠））
            GUILD_LOG_TYPE_GUILD_TRANSPORT_FORT = 46,    // YY传送了（纪念碑名）从XX（来源地块名字-ID），到达XX（地块名-ID），将于X秒后建造完毕
            GUILD_LOG_TYPE_GUILD_OCCUPY_GUILD_GRID = 47,    // <color = green> XX公会占领了YY</ color>
            GUILD_LOG_TYPE_GUILD_LOST_GUILD_GRID = 48,    // <color = red> XX公会失去了YY</ color>
            GUILD_LOG_TYPE_GUILD_DROP_GUILD_GRID = 49,    // XX公会放弃了YY
            GUILD_LOG_TYPE_GUILD_GUILD_ORDER = 50,    // 用于统计军团XX点，参数 squadron_point
            GUILD_LOG_TYPE_GUILD_CONSUME_GUILD_ORDER = 51,    // 使用了XX军团点制作了XX(装备名), 参数 squadron_point, resource_name 
            GUILD_LOG_TYPE_GUILD_BUY_SHOP_WARES = 52,    // 使用XX军团点购买了XX，需增加两个参数，军团点和物品 增加物品：数量1，数量2……
        }
        /// <summary>
        /// Event id used both as an Events member and as the id of the UIEvent that
        /// OnRequestAllianceLogs dispatches.
        /// </summary>
        public const int SEND_CSMSG_ALLIANCE = 1001;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum Events
        {
            Event_ClosePanel = 99001,
            Event_SendCustomMsgAlliance = SEND_CSMSG_ALLIANCE,
        }

        /// <summary>
        /// Passes the panel's name and a flag to the base panel. The body adds nothing.
        /// </summary>
        public AllianceLogPanel() : base("AllianceLogPanel", true)
        {
        }

        /// <summary>
        /// One row of the scroll view. A Date row carries an empty log string and the month/day
        /// text in mDate. A Log row carries the formatted entry and an hh:mm:ss time in mDate.
        /// </summary>
        public class AlliaLog
        {
            /// <summary>
            /// Category of the source entry. It is kept on every row, including date headers, but
            /// the cell code reads only mType, mLog and mDate.
            /// </summary>
            public AliLogEventType mLogType;
            public CellType mType;
            public string mLog;
            public string mDate;

            public AlliaLog(CellType type, string log, string date, AliLogEventType logType)
            {
                mType = type;
                mLog = log;
                mDate = date;
                mLogType = logType;
            }
        }

        /// <summary>
        /// Row kind. SetData uses it to choose which child part of the cell is visible.
        /// ConvertToDate also returns it to say whether a new day started.
        /// </summary>
        public enum CellType
        {
            Date = 0,
            Log = 1
        }

        /// <summary>
        /// Scroll cell reused by the LoopScrollRect for many rows. SetData overwrites every
        /// displayed value and mPos each time a row is assigned.
        /// </summary>
        public class AlliaLogCell : ScrollCellBase
        {
            GameObject datePart;
            GameObject logPart;
            /// <summary>
            /// Points at a different text child depending on the row kind. SetData looks it up
            /// again on each assignment instead of caching it in Init.
            /// </summary>
            CText dateText;
            CText logText;
            Button mItemBtn;
            /// <summary>
            /// World coordinates pulled out of the log text. Vector2.zero means no position was
            /// found, and a click then does nothing.
            /// </summary>
            Vector2 mPos;
            public AlliaLogCell()
            {
            }

            /// <summary>
            /// Looks up the children once per cell. The log text and its button share the same
            /// path, so clicking the text calls OnClickItem.
            /// </summary>
            public override void Init()
            {
                logText = GetChild<CText>("LogPart/txtLogContent");
                logPart = GetChild("LogPart");
                datePart = GetChild("DatePart");
                mItemBtn = GetChild<Button>("LogPart/txtLogContent");
                mItemBtn.onClick.AddListener(OnClickItem);
            }

            /// <summary>
            /// Switches the cell between its date part and its log part, so only one is active at a
            /// time. It then sizes the row to fit the text.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                // The scroll view is filled only with AlliaLog objects from TabIndex, so the cast
                // always succeeds for data set by this panel.
                AlliaLog log = value as AlliaLog;
                switch (log.mType)
                {
                    case CellType.Date:
                        logPart.gameObject.SetActive(false);
                        datePart.gameObject.SetActive(true);
                        dateText = GetChild<CText>("DatePart/Date");
                        dateText.text = log.mDate;
                        break;
                    case CellType.Log:
                        logPart.gameObject.SetActive(true);
                        datePart.gameObject.SetActive(false);
                        // Log rows show their time in a text inside the log part, not in the date
                        // part's text.
                        dateText = GetChild<CText>("LogPart/txtLogTime");
                        dateText.text = log.mDate;
                        // mPos is reset before parsing so that a reused cell does not keep the
                        // previous row's coordinates. TranslatePos fills mPos through the ref
                        // argument using the two-number pattern and returns the text to show.
                        mPos = Vector2.zero;
                        logText.text = API.Tools.TranslatePos(log.mLog, ref mPos, "(\\d+),(\\d+)");
                        break;
                }

                // The row height is the log text's preferred height plus 8, keeping the current
                // width. A long wrapped entry therefore gets a taller row.
                RectTransform rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, logText.preferredHeight + 8);
            }

            /// <summary>
            /// Jumps to the log's coordinates. Both alliance panels are closed first so the map is
            /// not covered.
            /// </summary>
            void OnClickItem()
            {
                if (mPos != Vector2.zero)
                {
                    API.UIService.Close<AllianceLogPanelService>();
                    API.UIService.Close<AlliancePanelService>();
                    // Inside the main scene the world map is moved directly to the position. From
                    // any other scene the common UI helper switches to the world scene at that
                    // position.
                    if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos((int)mPos.x, (int)mPos.y, true, false);
                    }
                    else
                    {
                        API.CommonUI.GotoWorldScene((int)mPos.x, (int)mPos.y);
                    }
                }
            }

            /// <summary>
            /// Removes the click listener before the base cleanup. Setting the button to null makes
            /// a second Destroy call skip the removal.
            /// </summary>
            public override void Destroy()
            {
                if (mItemBtn != null)
                {
                    mItemBtn.onClick.RemoveListener(OnClickItem);
                    mItemBtn = null;
                }
                base.Destroy();
            }
        }
        private CToggleGroup mBtnToggles;
        private Button mbtnShade;
        private Button mbtnClose;
        private CText mLogText;
        private LoopScrollRect mLogScroll;
        /// <summary>
        /// Both serializers are fetched on first use by PositionName and PriorityDescs, and cleared
        /// in OnDestroy. After that they are fetched again on demand.
        /// </summary>
        private PositionConfSerializer mPositionConfSerial;
        private PriorityConfSerializer mPrioritySerial;
        /// <summary>
        /// Backing field for TabIndex. OnResponseAllianceLogs writes it directly to force the next
        /// setter call to refill.
        /// </summary>
        private AliLogEventType mTabIndex;
        /// <summary>
        /// One list per tab. Each is rebuilt from scratch on every reply, so date header rows and
        /// log rows appear in display order.
        /// </summary>
        private List<AlliaLog> mAllialogsEvent = new List<AlliaLog>();
        private List<AlliaLog> mAllialogsMember = new List<AlliaLog>();
        private List<AlliaLog> mAllialogsWar = new List<AlliaLog>();
        private List<AlliaLog> mAllialogsRelation = new List<AlliaLog>();

        /// <summary>
        /// The selected tab. The value comes from the toggle group's index cast to AliLogEventType,
        /// so the toggle order must match the enum values.
        /// </summary>
        public AliLogEventType TabIndex
        {
            get { return mTabIndex; }
            set
            {
                // Setting the same value again does nothing. For a value outside the four cases,
                // no new data is set, but RefillCells still runs on whatever the scroll view
                // already holds.
                if (mTabIndex != value)
                {
                    mTabIndex = value;
                    switch (mTabIndex)
                    {
                        case AliLogEventType.AlliaEvent:
                            // The list is copied into a new ArrayList, so the scroll view holds a
                            // snapshot; entries added later appear only after the next refill.
                            mLogScroll.SetObjectsToFill(new System.Collections.ArrayList(mAllialogsEvent));
                            break;
                        case AliLogEventType.Member:
                            mLogScroll.SetObjectsToFill(new System.Collections.ArrayList(mAllialogsMember));
                            break;
                        case AliLogEventType.War:
                            mLogScroll.SetObjectsToFill(new System.Collections.ArrayList(mAllialogsWar));
                            break;
                        case AliLogEventType.Relation:
                            mLogScroll.SetObjectsToFill(new System.Collections.ArrayList(mAllialogsRelation));
                            break;
                    }
                    // Rebuilds the visible cells from the data just set, which resets the list to
                    // its start.
                    mLogScroll.RefillCells();
                }
            }
        }

        /// <summary>
        /// Wires the shade and the close button to the same close handler. Tab changes go to
        /// OnToggleGroupChanged. The scroll view is told to create AlliaLogCell rows.
        /// </summary>
        public override void OnStart()
        {
            mbtnShade = GetChild<Button>("UIFrame/shade");
            mbtnShade.onClick.AddListener(OnClickBtnCloseHandler);
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnToggles = GetChild<CToggleGroup>("UIFrame/TabGroup");
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);
            mLogScroll = GetChild<LoopScrollRect>("LoopVerticalScrollRect");
            mLogScroll.SetCellClass<AlliaLogCell>();
        }

        /// <summary>
        /// Every show sends a new request, so the lists are refreshed each time the panel opens.
        /// The VarStore argument is not passed on; the base receives null.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            OnRequestAllianceLogs();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes listeners and drops references, then clears the four lists so no rows outlive
        /// the panel.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if(mbtnShade!=null)
            {
                mbtnShade.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnShade = null;
            }

            // Dropping the cached serializers here means PositionName and PriorityDescs fetch them
            // again if used later.
            if (mPositionConfSerial != null)
            {
                mPositionConfSerial = null;
            }

            if (mPrioritySerial != null)
            {
                mPrioritySerial = null;
            }
            // The tab lists are also cleared when each response arrives.
            mAllialogsEvent.Clear();
            mAllialogsMember.Clear();
            mAllialogsWar.Clear();
            mAllialogsRelation.Clear();
            base.OnDestroy();
        }

        /// <summary>
        /// Called by the toggle group when a toggle turns on. It goes through the TabIndex setter,
        /// so clicking the already selected tab does not refill.
        /// </summary>
        void OnToggleGroupChanged(CToggle toggle)
        {
            TabIndex = (AliLogEventType)toggle.ToggleIndex;
        }

        /// <summary>
        /// Asks the panel's service to close the panel through the standard close event, without
        /// closing it directly.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Builds a VarStore holding a single int and dispatches it under SEND_CSMSG_ALLIANCE. The
        /// reply is expected later through OnResponseAllianceLogs.
        /// </summary>
        void OnRequestAllianceLogs()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(34);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));
        }

        /// <summary>
        /// Rebuilds all four tab lists from the server logs and shows the event tab. Entries whose
        /// category is not one of the four are still formatted but are added to no list.
        /// </summary>
        public void OnResponseAllianceLogs(List<AllianceLog> allianceLogs)
        {
            mAllialogsEvent.Clear();
            mAllialogsMember.Clear();
            mAllialogsWar.Clear();
            mAllialogsRelation.Clear();
            // One previous timestamp per category. A date header is inserted only when a
            // category's own previous entry fell on a different day, not when the previous entry
            // overall did.
            long priorYearTime = 0;
            long priorMonthTime = 0;
            long priorEventTime = 0;
            long priorWarTime = 0;
            string stDate = string.Empty;
            string stDetailTime = string.Empty;
            AliLogEventType logType = AliLogEventType.None;
            string stLog = string.Empty;
            // Walks the list from the end, so the last received entry becomes the first row shown.
            // For example, logs [A, B, C] display as C, B, A, each with any needed date headers.
            for (int i = allianceLogs.Count - 1; i >= 0; i--)
            {
                AllianceLog ItemLog = allianceLogs[i];
                logType = ItemLog.AliLogEventType;
                // Defaults to Date. For a category outside the switch the value stays Date, and
                // the following switch then adds nothing.
                CellType celldate = CellType.Date;
                // ConvertToDate also fills stDate and stDetailTime for the current entry. The
                // previous tick is updated only after the comparison, so the comparison always
                // uses the entry before it in the same category.
                switch (logType)
                {
                    case AliLogEventType.AlliaEvent:
                        celldate = ConvertToDate(ItemLog.timeTick, priorYearTime, ref stDate, ref stDetailTime);
                        priorYearTime = ItemLog.timeTick;
                        break;
                    case AliLogEventType.Member:
                        celldate = ConvertToDate(ItemLog.timeTick, priorMonthTime, ref stDate, ref stDetailTime);
                        priorMonthTime = ItemLog.timeTick;
                        break;
                    case AliLogEventType.Relation:
                        celldate = ConvertToDate(ItemLog.timeTick, priorEventTime, ref stDate, ref stDetailTime);
                        priorEventTime = ItemLog.timeTick;
                        break;
                    case AliLogEventType.War:
                        celldate = ConvertToDate(ItemLog.timeTick, priorWarTime, ref stDate, ref stDetailTime);
                        priorWarTime = ItemLog.timeTick;
                        break;
                }

                // A new day produces two rows: a date header with the month/day text and then the
                // log row with its time. Otherwise only the log row is added.
                if (celldate == CellType.Date)
                {
                    // Formats the entry once before choosing the list. The same text is used
                    // whichever list receives it.
                    stLog = CovertParamsToString(ItemLog.type, ItemLog.content);
                    switch (logType)
                    {
                        case AliLogEventType.AlliaEvent:
                            mAllialogsEvent.Add(new AlliaLog(CellType.Date, string.Empty, stDate, logType));
                            mAllialogsEvent.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.Member:
                            mAllialogsMember.Add(new AlliaLog(CellType.Date, string.Empty, stDate, logType));
                            mAllialogsMember.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.Relation:
                            mAllialogsRelation.Add(new AlliaLog(CellType.Date, string.Empty, stDate, logType));
                            mAllialogsRelation.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.War:
                            mAllialogsWar.Add(new AlliaLog(CellType.Date, string.Empty, stDate, logType));
                            mAllialogsWar.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                    }
                }
                else
                {
                    stLog = CovertParamsToString(ItemLog.type, ItemLog.content);
                    switch (logType)
                    {
                        case AliLogEventType.AlliaEvent:
                            mAllialogsEvent.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.Member:
                            mAllialogsMember.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.Relation:
                            mAllialogsRelation.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                        case AliLogEventType.War:
                            mAllialogsWar.Add(new AlliaLog(CellType.Log, stLog, stDetailTime, logType));
                            break;
                    }
                }

            }
            // This setter only refills the scroll when the value changes, so the stored tab is
            // reset first to make every response redraw the event tab.
            mTabIndex = AliLogEventType.None;
            TabIndex = AliLogEventType.AlliaEvent;
        }

        /// <summary>
        /// Builds the display text for one log entry. It splits the comma-separated content,
        /// rewrites the fields that hold ids or keys into readable names, may add a suffix to the
        /// template key, and fills the localized template with the fields in order.
        /// </summary>
        private string CovertParamsToString(int type, string content)
        {
            string stAilName = API.Role.GuildName;
            // The template key is "AllianceLogType" with the type padded to three digits. For
            // example, type 7 gives the digits "007", and type 12 with a "_1" suffix gives
            // "AllianceLogType012_1".
            string stLogTypeKey = API.StringHelper.StringBuilder("AllianceLogType", type.ToString("000"));
            List<object> allParams = new List<object>();
            // Field positions below refer to this split. An empty content string still gives one
            // empty field.
            string[] strContents = content.Split(',');
            RuinsBattleDataService svrRuins = API.DataService.Get<RuinsBattleDataService>();
            // For combat types 20 through 27 with at least seven fields, fields 5 and 6 are read
            // as a map position. This check runs before the per-type rewriting.
            if(svrRuins!=null && type >=(int)GuildLogType.GUILD_LOG_TYPE_PLAYER_BE_ATTACKED && type <= (int)GuildLogType.GUILD_LOG_TYPE_ATTACK_WONDER && strContents.Length>6)
            {
                int posX = API.Tools.IntParse(strContents[5]);
                int posY = API.Tools.IntParse(strContents[6]);
                // When the ruins service reports the position as hidden, every field becomes the
                // question-mark text. The later per-type steps then work on those masked values.
                if (svrRuins.InvisiblePosInfo(posX, posY))
                {
                    for(int i=0;i<strContents.Length;i++)
                    {
                        strContents[i] = API.ChatDataTool.ProcessBuildName("UI_QuestionMask");
                    }
                }
            }

            // Each case checks the field count before indexing, except for 42, 45 and 46. Types
            // without a case go to default, which passes every field through GetStringPlus.
            switch (type)
            {
                case (int)GuildLogType.GUILD_LOG_TYPE_LEAVE_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_DELELE_CUSTOM_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_ADD_CUSTOM_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_CREATE_GROUP:
                case (int)GuildLogType.GUILD_LOG_TYPE_DELETE_GROUP:
                    // For these types field 1 holds a position in the "id;name;status" form that
                    // PositionName expects.
                    if (strContents.Length > 1)
                        strContents[1] = PositionName(strContents[1]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_ASSIGN_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_REPLACE_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_EXPEL_POS:
                case (int)GuildLogType.GUILD_LOG_TYPE_MOVE_TO_GROUP:
                case (int)GuildLogType.GUILD_LOG_TYPE_MOVE_OUT_GROUP:
                    if (strContents.Length > 2)
                        strContents[2] = PositionName(strContents[2]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_MODIFY_PRIV:
                    // Fields 2 and 3 become priority name lists. If only field 2 has text, the key
                    // gets "_1". If only field 3 has text, it gets "_0". If both or neither have
                    // text, the base key is kept.
                    if (strContents.Length > 3)
                    {
                        strContents[1] = PositionName(strContents[1]);
                        strContents[2] = PriorityDescs(API.Tools.IntParse(strContents[2]));
                        strContents[3] = PriorityDescs(API.Tools.IntParse(strContents[3]));
                        if (!string.IsNullOrEmpty(strContents[2]) && string.IsNullOrEmpty(strContents[3]))
                        {
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_1");
                        }
                        else if (string.IsNullOrEmpty(strContents[2]) && !string.IsNullOrEmpty(strContents[3]))
                        {
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_0");
                        }
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_IDENTITY_UP:
                case (int)GuildLogType.GUILD_LOG_TYPE_IDENTITY_DOWN:
                    // Field 2 is an identity id. It becomes the key "IdentityID" + id + "_Desc"
                    // before translation.
                    if (strContents.Length > 2)
                        strContents[2] = API.ChatDataTool.ProcessBuildName(API.StringHelper.StringBuilder("IdentityID", strContents[2], "_Desc"));
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_MAKE_RELATIONSHIP:
                    // Field 2 is a relation action code (0 to 3) and field 3 is a relation code (1
                    // to 4). Both become translated names.
                    if (strContents.Length > 3)
                    {
                        strContents[2] = GetRelationAction(API.Tools.IntParse(strContents[2]));
                        strContents[3] = GetRelation(API.Tools.IntParse(strContents[3]));
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_PLAYER_BE_ATTACKED:
                case (int)GuildLogType.GUILD_LOG_TYPE_ATTACK_PLAYER_CITY:
                    // The key suffix depends only on whether field 2 is empty: "_1" when it has
                    // text, "_2" when it is empty. The fields themselves are left as they are.
                    if (strContents.Length > 2)
                    {
                        if (!string.IsNullOrEmpty(strContents[2]))
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_1");
                        else
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_2");
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_S_CITY_BE_ATTACKED:
                    // Field 4 is turned into region text by GetRegionString.
                    if (strContents.Length > 4)
                        strContents[4] = API.Text.GetRegionString(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_ATTACK_S_CITY:
                    if (strContents.Length > 4)
                        strContents[4] = API.Text.GetRegionString(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_FORT_BE_ATTACKED:
                    // Both fields 4 and 7 are build-name keys, so at least eight fields are
                    // required.
                    if (strContents.Length > 7)
                    {
                        strContents[7] = API.ChatDataTool.ProcessBuildName(strContents[7]);
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_ATTACK_FORT:
                    if (strContents.Length > 7)
                    {
                        strContents[7] = API.ChatDataTool.ProcessBuildName(strContents[7]);
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_WONDER_BE_ATTACKED:
                    if (strContents.Length > 4)
                        strContents[4] = API.Text.GetRegionString(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_ATTACK_WONDER:
                    if (strContents.Length > 4)
                        strContents[4] = API.Text.GetRegionString(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_PLAYER_BE_OCCUPY_CITY:
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_PLAYER_OCCUPY_CITY:
                    if (strContents.Length > 2)
                    {
                        if(!string.IsNullOrEmpty(strContents[2]))
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_1");
                        else
                            stLogTypeKey = API.StringHelper.StringBuilder(stLogTypeKey, "_2");
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BE_OCCUPY_S_CITY:
                    // For this type the region is in field 1, unlike type 31, where it is in field
                    // 0.
                    if (strContents.Length > 1)
                        strContents[1] = API.Text.GetRegionString(strContents[1]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_OCCUPY_S_CITY:
                    if (strContents.Length > 0)
                        strContents[0] = API.Text.GetRegionString(strContents[0]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BE_OCCUPY_FORT:
                    if (strContents.Length > 4)
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_OCCUPY_FORT:
                    // The own guild name is inserted first, which shifts every field up by one.
                    // Field 4 here is therefore the original field 3.
                    if (strContents.Length > 4)
                    {
                        InsertAilName(stAilName, ref strContents);
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BE_OCCUPY_WONDER:
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_OCCUPY_WONDER:
                    // Field 0 is converted before the guild name is prepended. After the insert,
                    // the converted region sits at index 1.
                    if (strContents.Length > 0)
                    {
                        strContents[0] = API.Text.GetRegionString(strContents[0]);
                        InsertAilName(stAilName, ref strContents);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_ESTABLISH_STATE:
                    if (strContents.Length > 0)
                    {
                        // Field 0 is a guild id, resolved to a guild name and then moved to index
                        // 1 by the insert. This uses AllianceService without checking that it is
                        // running.
                        strContents[0] = API.DataService.Get<AllianceService>().GetGuildName(API.Tools.IntParse(strContents[0]));
                        InsertAilName(stAilName, ref strContents);
                    }

                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_UPGRADE_STATE:
                    // The guild name is inserted before the lookups, so indices 1 and 2 are the
                    // original fields 0 and 1, both treated as guild ids.
                    if (strContents.Length > 2)
                    {
                        InsertAilName(stAilName, ref strContents);
                        strContents[1] = API.DataService.Get<AllianceService>().GetGuildName(API.Tools.IntParse(strContents[1]));
                        strContents[2] = API.DataService.Get<AllianceService>().GetGuildName(API.Tools.IntParse(strContents[2]));
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_DOWNGRADE_STATE:
                    // With two original fields, the insert makes three, so indices 1 and 2 exist
                    // after the shift.
                    if (strContents.Length >= 2)
                    {
                        InsertAilName(stAilName, ref strContents);
                        strContents[1] = API.DataService.Get<AllianceService>().GetGuildName(API.Tools.IntParse(strContents[1]));
                        strContents[2] = API.DataService.Get<AllianceService>().GetGuildName(API.Tools.IntParse(strContents[2]));
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BUILD_FORT:
                    if (strContents.Length > 4)
                    {
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                        strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_DESTROY_FORT:
                    if (strContents.Length > 4)
                    {
                        strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                        strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_WITHDRAW_FORT:
                    if (strContents.Length > 5)
                    {
                        strContents[2] = API.ChatDataTool.ProcessBuildName(strContents[2]);
                        strContents[5] = API.ChatDataTool.ProcessBuildName(strContents[5]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_GETIN_FORT:
                    // No field count check here. The code relies on the content having at least
                    // five fields.
                    strContents[2] = API.ChatDataTool.ProcessBuildName(strContents[2]);
                    strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BUILD_AILFORT:
                    if (strContents.Length > 5)
                    {
                        strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                        strContents[2] = API.ChatDataTool.ProcessBuildName(strContents[2]);
                        strContents[5] = API.ChatDataTool.ProcessBuildName(strContents[5]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BUILT_AILFORT:
                    if (strContents.Length > 5)
                    {
                        strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                        strContents[2] = API.ChatDataTool.ProcessBuildName(strContents[2]);
                        strContents[5] = API.ChatDataTool.ProcessBuildName(strContents[5]);
                    }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_GETOUT_FORT:
                {
                    // Fields 1 and 2 are converted with no count check, so at least three fields
                    // are expected.
                    strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                    strContents[2] = API.ChatDataTool.ProcessBuildName(strContents[2]);
                }
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_TRANSPORT_FORT:
                {
                    // Field 1 goes through GetStringPlus and then through ProcessBuildName. Field
                    // 4 is only converted as a build name.
                    strContents[1] = API.Text.GetStringPlus(strContents[1]);
                    strContents[1] = API.ChatDataTool.ProcessBuildName(strContents[1]);
                    strContents[4] = API.ChatDataTool.ProcessBuildName(strContents[4]);
                    break;
                }
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_OCCUPY_GUILD_GRID:
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_LOST_GUILD_GRID:
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_DROP_GUILD_GRID:
                    // Field 1 is a resource block type id, converted to its type text by
                    // GetBlockName.
                    if (strContents.Length > 1)
                        strContents[1] = GetBlockName(strContents[1]);
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_GUILD_ORDER:
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_CONSUME_GUILD_ORDER:
                    break;
                case (int)GuildLogType.GUILD_LOG_TYPE_GUILD_BUY_SHOP_WARES:
                    // Field 1 is an award config id. Its resource, item and capital entries are
                    // each formatted with "UI_BuyNum" (count and name) and joined with "、". For
                    // example, two resources give "n1 name1、n2 name2". If no config is found,
                    // field 1 is translated as a name instead.
                    if (strContents.Length > 1)
                    {
                        string ItemText = string.Empty;
                        DRewardInfo Info = DSerMgr.Ins.GetAwardConfigInfo(strContents[1]);
                        if (Info != null)
                        {
                            if (Info.Resource != null && Info.Resource.List != null)
                            {
                                for (int i = 0; i < Info.Resource.List.Count; i++)
                                {
                                    string Name = GetNameByItemID(Info.Resource.List[i].ItemID);
                                    // The separator goes only between entries, so the first entry
                                    // from any of the three lists starts the text with no leading
                                    // "、".
                                    if (!string.IsNullOrEmpty(ItemText))
                                    {
                                        ItemText = API.StringHelper.StringBuilder(ItemText,
                                            "、",
                                            API.Text.GetUIString("UI_BuyNum", Info.Resource.List[i].Count,
                                                Name));
                                    }
                                    else
                                    {
                                        ItemText = API.Text.GetUIString("UI_BuyNum", Info.Resource.List[i].Count, Name);
                                    }
                                }
                            }
                            
                            // Item entries continue the same text after any resource entries.
                            // Capital entries follow last, so their order in the text is fixed.
                            if (Info.Item != null && Info.Item.List != null)
                            {
                                for (int i = 0; i < Info.Item.List.Count; i++)
                                {
                                    string Name = GetNameByItemID(Info.Item.List[i].ItemID);
                                    if (!string.IsNullOrEmpty(ItemText))
                                    {
                                        ItemText = API.StringHelper.StringBuilder(ItemText,
                                            "、",
                                            API.Text.GetUIString("UI_BuyNum", Info.Item.List[i].Count,
                                                Name));
                                    }
                                    else
                                    {
                                        ItemText = API.Text.GetUIString("UI_BuyNum", Info.Item.List[i].Count, Name);
                                    }
                                }
                            }

                            if (Info.Capital != null && Info.Capital.List != null)
                            {
                                for (int i = 0; i < Info.Capital.List.Count; i++)
                                {
                                    string Name = GetNameByItemID(Info.Capital.List[i].ItemID);
                                    if (!string.IsNullOrEmpty(ItemText))
                                    {
                                        ItemText = API.StringHelper.StringBuilder(ItemText,
                                            "、",
                                            API.Text.GetUIString("UI_BuyNum", Info.Capital.List[i].Count,
                                                Name));
                                    }
                                    else
                                    {
                                        ItemText = API.Text.GetUIString("UI_BuyNum", Info.Capital.List[i].Count, Name);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ItemText = API.Text.GetNameString(strContents[1]);    
                        }
                        
                        strContents[1] = ItemText;
                    }
                    break;
                default:
                    // Fallback for types without a dedicated case. It only translates each field
                    // and never changes the key.
                    if (strContents != null && strContents.Length > 0)
                    {
                        for (int i = 0; i < strContents.Length; i++)
                        {
                            strContents[i] = API.Text.GetStringPlus(strContents[i]);
                        }
                    }
                    break;
            }
            // The fields are passed to the template in order. A type that had the guild name
            // inserted therefore has one more argument, with the guild name first.
            for (int i = 0; i < strContents.Length; i++)
            {
                allParams.Add(strContents[i]);
            }
           
            return API.Text.GetUIString(stLogTypeKey, allParams.ToArray());
        }
        
        /// <summary>
        /// Resolves a reward entry's id to a display name through the hero serializer. It returns
        /// an empty string when the serializer or the hero entry is missing, which leaves the name
        /// slot empty in "UI_BuyNum".
        /// </summary>
        string GetNameByItemID(string itemID)
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer == null)
                return string.Empty;
            HeroInfo info = serializer.GetHeroInfoByHeroId(itemID);
            if (info != null)
                return API.Text.GetNameString(info.Name);
            return string.Empty;
        }
        /// <summary>
        /// Returns the raw id unchanged when AllianceService is not running, so the log still shows
        /// something.
        /// </summary>
        string GetBlockName(string id)
        {
            if(API.DataService.StateRunning<AllianceService>())
                return API.DataService.Get<AllianceService>().GetStrTypeByResBlockType(API.Tools.IntParse(id));
            return id;
        }

        /// <summary>
        /// Prepends the player's guild name to the field array. The array is replaced through the
        /// ref parameter, so callers must index the new array after the call.
        /// </summary>
        void InsertAilName(string selfAliName, ref string[] strContents)
        {
            List<string> allParams = new List<string>(strContents);
            allParams.Insert(0, selfAliName);
            strContents = allParams.ToArray();
            allParams.Clear();
        }

        /// <summary>
        /// Maps relation codes 1 to 4 to diplomacy text keys. Any other code passes an empty key to
        /// ProcessBuildName.
        /// </summary>
        string GetRelation(int relationType)
        {
            string stRelation = string.Empty;
            switch (relationType)
            {
                case 1:
                    stRelation = "AllianceDiplomacy010";
                    break;
                case 2:
                    stRelation = "AllianceDiplomacy011";
                    break;
                case 3:
                    stRelation = "AllianceDiplomacy012";
                    break;
                case 4:
                    stRelation = "AllianceDiplomacy013";
                    break;
            }
            return API.ChatDataTool.ProcessBuildName(stRelation);
        }

        /// <summary>
        /// Maps action codes 0 to 3 to relation action keys. The numbering starts at 0 here but at
        /// 1 in GetRelation.
        /// </summary>
        string GetRelationAction(int relationType)
        {
            string stRelation = string.Empty;
            switch (relationType)
            {
                case 0:
                    stRelation = "AllianceRelation01";
                    break;
                case 1:
                    stRelation = "AllianceRelation02";
                    break;
                case 2:
                    stRelation = "AllianceRelation03";
                    break;
                case 3:
                    stRelation = "AllianceRelation04";
                    break;
            }
            return API.ChatDataTool.ProcessBuildName(stRelation);
        }

        ///用于添加日志的Cell，是否为日期类型，是否为日志类型
        ///后台传过来的时间，上一条日志的时间(用于对比)
        private CellType ConvertToDate( long timeTick,long priorTimeTick, ref string date, ref string detailTime)
        {
            // Converts both ticks to server time. It fills date with the "AllianceLog003"
            // month/day text and detailTime with hh:mm:ss. For example, a tick at 09:05:03 gives
            // "09:05:03".
            System.DateTime curDateTime = API.GameTime.ConvertSecsToServerDataTime(timeTick);
            System.DateTime priorDateTime = API.GameTime.ConvertSecsToServerDataTime(priorTimeTick);
            date = API.Text.GetUIString("AllianceLog003", curDateTime.Month.ToString("00"), curDateTime.Day.ToString("00"), string.Empty);
            detailTime = API.StringHelper.StringBuilder(curDateTime.Hour.ToString("D2"), ":",
                                    curDateTime.Minute.ToString("D2"), ":",
                                    curDateTime.Second.ToString("D2"));
            // A zero previous tick, meaning the first entry of a category, always starts a date
            // header. Otherwise only month and day are compared, so two entries on the same month
            // and day of different years share a header.
            if (priorTimeTick == 0 || (priorDateTime.Day != curDateTime.Day || priorDateTime.Month != curDateTime.Month))
            {
                return CellType.Date;
            }
            else
            {
                return CellType.Log;
            }
        }

        /// <summary>
        /// Turns a priority value into the names of its priorities, each translated and joined with
        /// "," with no trailing comma. For example, names [a, b, c] give "a,b,c". It returns an
        /// empty string when the serializer is missing or the list is empty.
        /// </summary>
        private string PriorityDescs(int nPriority)
        {
            string strDesc = string.Empty;
            if (mPrioritySerial == null)
            {
                mPrioritySerial = API.Serial.GetSerializer<PriorityConfSerializer>();
            }
            if (mPrioritySerial != null)
            {
                List<string> names = mPrioritySerial.PriorityNamesByInt(nPriority);
                for (int i = 0; i < names.Count; i++)
                {
                    if (i == (names.Count - 1))
                    {
                        strDesc = API.StringHelper.StringBuilder(strDesc, API.ChatDataTool.ProcessBuildName(names[i]));
                    }
                    else
                    {
                        strDesc = API.StringHelper.StringBuilder(strDesc, API.ChatDataTool.ProcessBuildName(names[i]), ",");
                    }
                }
            }
            return strDesc;
        }

        /// <summary>
        /// Reads a position field of the form "id;name;status". With at least three parts, the name
        /// is the default. When status is 0 and the id exists in the position config, the config's
        /// description replaces it. For example, "3;Deputy;1" keeps "Deputy".
        /// </summary>
        private string PositionName(string strPosition)
        {
            string strPos = string.Empty;
            string[] str = strPosition.Split(';');
            // With fewer than three parts, strPos stays empty, and only the AllianceService
            // conversion below can change it.
            if (str.Length > 2)
            {
                int iID = API.Tools.IntParse(str[0]);
                strPos = str[1];
                int iStatus = API.Tools.IntParse(str[2]);
                if (mPositionConfSerial == null)
                    mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
                if (mPositionConfSerial != null && iStatus == 0)
                {
                    PositionConfInfo info = mPositionConfSerial.GetPositionConfInfoByID(iID);
                    if (info != null)
                    {
                        strPos = API.ChatDataTool.ProcessBuildName(info.Desc);
                    }
                }
            }
            // When AllianceService is running, its ConvertGuildPos is applied to every result,
            // including an empty one.
            if (API.DataService.StateRunning<AllianceService>())
                strPos = API.DataService.Get<AllianceService>().ConvertGuildPos(strPos);
            return strPos;
        }
    }
}
