/*
 * Drives a leaderboard panel with two tabs, one for alliance rankings and one for personal
 * rankings, each holding several sortable lists shown in recycling scroll views. OnStart binds
 * every scroll, button and text, and creates one rank data object per list. Each data object's
 * callback appends a fetched page to a running list and refills the matching scroll. Sort buttons
 * record the current rank type, which decides both the visible scroll and which page counter and
 * data object the end-of-drag handlers advance. OnShow resets all counters, lists and data objects
 * before choosing the starting tab, and ShowMySelfRank fills the player's own row from a VarStore
 * reply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using System.Text;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Interface;
using Civilization.GameLogic.Rank;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.UI;
using LitJson;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// rank有两级结构，商会Rank：Alliance为商会；个人Rank：Personal为个人
    /// </summary>
    public class RankPanel : IPanel
    {
        /// <summary>
        /// Event ids this panel dispatches when a row is picked: CLICK_SHOWALLIANCE carries the
        /// alliance name as a wide string, and CLICK_SHOWPERSONAL carries an int followed by the
        /// player name.
        /// </summary>
        public const int CLICK_SHOWALLIANCE = 1001;
        public const int CLICK_SHOWPERSONAL = 1002;

        #region 附属节点
        /// <summary>
        /// Alliance-tab scrolls, one per sort type. SetHightButton keeps one of them active at a
        /// time. All four share the same drag and selection handlers, so DragNewEndItemAlliance
        /// tells them apart only through mCurAllianceRank.
        /// </summary>
        private LoopScrollRect mAllianceScroll_UniteScore;//商会scroll联盟积分
        private LoopScrollRect mAllianceScroll_Union;//商会scroll土地
        private LoopScrollRect mAllianceScroll_City;//商会scroll城市
        private LoopScrollRect mAllianceScroll_Exploit;//商会scroll功勋

        /// <summary>
        /// Personal-tab scrolls, one per PersonalRankType. They are also reached through
        /// mLoopScrollPersonalDic, which SetHightPersonalButton uses to show the chosen list and
        /// hide the others.
        /// </summary>
        private LoopScrollRect mPersonalScroll_Nobility;//个人scroll贵族
        private LoopScrollRect mPersonalScroll_Level;//个人scroll等级
        private LoopScrollRect mPersonalScroll_ConquerScore;//个人scroll征服积分
        private LoopScrollRect mPersonalScroll_Exploit;//个人scroll功勋
        private LoopScrollRect mPersonalScroll_GridAmount;//个人scroll总格数
        private LoopScrollRect mPersonalScroll_Treasure;//个人scroll财富
        private LoopScrollRect mPersonalScroll_UniteScore;//个人联盟积分
        private Button mBtnAlliance;
        private Button mBtnPersonal;

        /// <summary>
        /// The two tab buttons, alliance first and personal second; SetHightButton(Button) walks
        /// this list to give the pressed tab the down sprite and reset the other.
        /// </summary>
        private List<Button> mBtnList;

        /// <summary>
        /// Texts of the player's own row under UI/Personal/MyInfo. mTextRankID_Nobility receives
        /// the rank number from SetMySelfRank for every personal list, not only nobility; the other
        /// texts are filled by ShowPersonalInfo.
        /// </summary>
        private CText mTextRankID_Nobility;
        private CText mTextName_Nobility;
        private CText mTextNobility_Nobility;
        private CText mTextLevel_Nobility;
        private CText mTextConquerScore_Nobility;
        private CText mTextExploit_Nobility;
        private CText mTextManor_Nobility;
        private CText mTextTreasure_Nobility;
        private CText mTextUniteScore_Nobility;
        /// <summary>
        /// Icons on the player's own row, toggled in ShowPersonalInfo from the BJ fields of the
        /// rank info together with the LaunchInfo flags.
        /// </summary>
        private CImage mDiamondYear;
        private CImage mDiamondLevel;

        private Button mBtnClose;
        #endregion

        #region 各个排行榜具体页码
        /// <summary>
        /// Zero-based page index per list, advanced by the drag handlers and set back to 0 in
        /// OnShow. Each page holds QUERY_AMOUNT entries, so page 2 covers entries 20 to 29.
        /// </summary>
        private int mQueryPage_Personal_Nobility = 0;
        private int mQueryPage_Personal_Level = 0;
        private int mQueryPage_Personal_ConquerScore = 0;
        private int mQueryPage_Personal_Exploit = 0;
        private int mQueryPage_Personal_GirdAmount = 0;
        private int mQueryPage_Personal_Treasure = 0;
        private int mQueryPage_Personal_UniteScore = 0;

        private int mQueryPage_Alliance_Union = 0;
        private int mQueryPage_Alliance_City = 0;
        private int mQueryPage_Alliance_Exploit = 0;
        private int mQueryPage_Alliance_UniteScore = 0;

        /// <summary>
        /// Entries per request and per scroll page. It is passed to every rank data object, to
        /// SetPageItemNum of every scroll and to the drag threshold arithmetic, so changing it
        /// changes all three together.
        /// </summary>
        private const int QUERY_AMOUNT = 10;
        /// <summary>
        /// Highest page DragNewEndItemAllianceBySort advances to: the test page &lt; 100 lets the
        /// counter step from 99 to 100 and stop there.
        /// </summary>
        private const int UPPER_LIMIT = 100;

        #endregion

        #region 排行榜数据
        /// <summary>
        /// One data object per list, built in OnStart with its record name, a receive callback and
        /// QUERY_AMOUNT. The drag handlers call CheckRequest on it with the page to fetch, and
        /// OnShow calls Init on each before the panel is reused.
        /// </summary>
        private PersonalRankData mPersonalRank_Nobility;
        private PersonalRankData mPersonalRank_Level;
        private PersonalRankData mPersonalRank_ConquerScore;
        private PersonalRankData mPersonalRank_Exploit;
        private PersonalRankData mPersonalRank_GridAmount;
        private PersonalRankData mPersonalRank_Treasure;
        private PersonalRankData mPersonalRank_UniteScore;

        private AllianceRankData mAllianceRank_Union;
        private AllianceRankData mAllianceRank_City;
        private AllianceRankData mAllianceRank_Exploit;
        private AllianceRankData mAllianceRank_UniteScore;

        /// <summary>
        /// Nobility config, looked up by id to turn a nobility rank number into a title;
        /// ShowPersonalInfo fetches it again if it is still null.
        /// </summary>
        private NobilityConfSerializer mNobilitySer;
        #endregion

        #region 各个排行榜数据列表
        /// <summary>
        /// Running lists of every entry received so far for each ranking. Each receive callback
        /// appends to one of them and hands a copy to its scroll, and OnShow empties them all so a
        /// new opening starts from the first page.
        /// </summary>
        private List<object> mPersonalList_Nobility;
        private List<object> mPersonalList_Level;
        private List<object> mPersonalList_ConquerScore;
        private List<object> mPersonalList_Exploit;
        private List<object> mPersonalList_GridAmount;
        private List<object> mPersonalList_Treasure;
        private List<object> mPersonalList_UniteScore;

        private List<object> mAllianceList_Union;
        private List<object> mAllianceList_City;
        private List<object> mAllianceList_Exploit;
        private List<object> mAllianceList_UniteScore;
        #endregion

        #region 排行榜名字
        //商会排行榜
        public const string ALLIANCERANK_NAME_UNION = "union_rank_list";
        /// <summary>
        /// Record names given to the rank data objects and to the API.Rank requests; the personal
        /// names are also matched as strings in ShowMySelfRank to tell which list a reply belongs
        /// to.
        /// </summary>
        public const string ALLIANCERANK_NAME_CITY = "famouscity_rank_list";
        public const string ALLIANCERANK_NAME_EXPLOIT = "exploit_rank_list";
        public const string ALLIANCERANK_NAME_UNITE_SCORE = "tre_score_rank_list";
        //个人排行榜
        public const string PERSONAL_NAME_NOBILITY = "personal_rank_list";
        public const string PERSONAL_NAME_EXPLOIT = "per_exploit_rank_list";//功勋升序
        public const string PERSONAL_NAME_LEVEL = "level_rank_list";
        public const string PERSONAL_NAME_CITY = "city_count_rank_list";//城市数（目前已废弃）
        public const string PERSONAL_NAME_GIRDAMOUNT = "grid_amount_rank_list";//总格数
        public const string PERSONAL_NAME_WEALTH = "person_wealth_list";//财富（已取消）
        public const string PERSONAL_NAME_UNITE_SCORE = "tre_unitescore_list";//盟队积分490、490换成来的
        public const string PERSONAL_NAME_CONQUER_SCORE = "cur_atk_value_list";//征服积分
        #endregion

        #region 排序按钮
        private Button mBtnAllianceLevel;
        private Button mBtnAllianceCity;
        private Button mBtnAllianceExploit;
        private Button mBtnAllianceUniteScore;

        /// <summary>
        /// The sort currently shown on each tab. Both enums start at 1, so the default value 0
        /// matches no type and the first sort call after construction always passes the change
        /// guards.
        /// </summary>
        private AllianceRankType mCurAllianceRank;
        private PersonalRankType mCurPersonalRank;

        private Button mBtnPersonalNobility;
        private Button mBtnPersonalLevel;
        private Button mBtnPersonalConquerScore;
        private Button mBtnPersonalExploit;
        private Button mBtnPersonalGridAmount;
        private Button mBtnPersonalTreasure;

        /// <summary>
        /// Column header texts at TitleGroup/txt7 on each tab. OnStart sets them to the unite score
        /// string when IsHaveNewTreasureModeWithCivilization is true and to each tab's own string
        /// otherwise.
        /// </summary>
        private CText mPersonalGridTapTxt;
        private CText mAllianceForceTapTxt;

        private CImage mImagePersonalNobility;
        private CImage mImagePersonalLevel;
        private CImage mImagePersonalConquerScore;
        private CImage mImagePersonalExploit;
        private CImage mImagePersonalGridAmount;
        private CImage mImagePersonalTreasure;

        /// <summary>
        /// mImagePersonalDic maps each sort type to its button image, and mLoopScrollPersonalDic
        /// maps it to its scroll. The scroll map holds all seven types, while the image map holds
        /// six, because the grid button's image is stored under either UniteScore or GridAmount
        /// depending on the treasure mode check.
        /// </summary>
        private Dictionary<PersonalRankType, CImage> mImagePersonalDic;
        private Dictionary<PersonalRankType, LoopScrollRect> mLoopScrollPersonalDic;

        /// <summary>
        /// Background and mask raw images; OnStart gives both the same default background texture
        /// when they are found.
        /// </summary>
        private CRawImage mBg;
        private CRawImage mMask;
        #endregion

        public RankPanel() : base(nameof(RankPanel), true) { }

        /// <summary>
        /// Runs once to bind the UI. The running lists are created before anything else so every
        /// receive callback has a list to append to. Scrolls, buttons and texts are then looked up
        /// by path and wired to their handlers, followed by the rank data objects, the sort
        /// buttons, and the background images.
        /// </summary>
        public override void OnStart()
        {
            mPersonalList_Nobility = new List<object>();
            mPersonalList_Level = new List<object>();
            mPersonalList_ConquerScore = new List<object>();
            mPersonalList_Exploit = new List<object>();
            mPersonalList_GridAmount = new List<object>();
            mPersonalList_Treasure = new List<object>();
            mPersonalList_UniteScore = new List<object>();

            mAllianceList_Union = new List<object>();
            mAllianceList_City = new List<object>();
            mAllianceList_Exploit = new List<object>();
            mAllianceList_UniteScore = new List<object>();

            // Each alliance scroll gets the same setup: QUERY_AMOUNT items per page, the shared
            // end-drag handler that fetches further pages, AllianceLoopScrollItem cells, the
            // shared row selection handler, and selection index 0.
            mAllianceScroll_UniteScore = GetChild(typeof(LoopScrollRect), "UI/Alliance/AllianceScroll_UniteScore") as LoopScrollRect;
            mAllianceScroll_UniteScore.SetPageItemNum(QUERY_AMOUNT);
            mAllianceScroll_UniteScore.OnEndDragEvent.AddListener(DragNewEndItemAlliance);
            mAllianceScroll_UniteScore.SetCellClass<AllianceLoopScrollItem>();
            mAllianceScroll_UniteScore.AddEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
            mAllianceScroll_UniteScore.SelectedIndex = 0;

            mAllianceScroll_Union = GetChild(typeof(LoopScrollRect), "UI/Alliance/AllianceScroll_Union") as LoopScrollRect;
            mAllianceScroll_Union.SetPageItemNum(QUERY_AMOUNT);
            mAllianceScroll_Union.OnEndDragEvent.AddListener(DragNewEndItemAlliance);
            mAllianceScroll_Union.SetCellClass<AllianceLoopScrollItem>();
            mAllianceScroll_Union.AddEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
            mAllianceScroll_Union.SelectedIndex = 0;

            mAllianceScroll_City = GetChild(typeof(LoopScrollRect), "UI/Alliance/AllianceScroll_City") as LoopScrollRect;
            mAllianceScroll_City.SetPageItemNum(QUERY_AMOUNT);
            mAllianceScroll_City.OnEndDragEvent.AddListener(DragNewEndItemAlliance);
            mAllianceScroll_City.SetCellClass<AllianceLoopScrollItem>();
            mAllianceScroll_City.AddEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
            mAllianceScroll_City.SelectedIndex = 0;

            mAllianceScroll_Exploit = GetChild(typeof(LoopScrollRect), "UI/Alliance/AllianceScroll_Exploit") as LoopScrollRect;
            mAllianceScroll_Exploit.SetPageItemNum(QUERY_AMOUNT);
            mAllianceScroll_Exploit.OnEndDragEvent.AddListener(DragNewEndItemAlliance);
            mAllianceScroll_Exploit.SetCellClass<AllianceLoopScrollItem>();
            mAllianceScroll_Exploit.AddEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
            mAllianceScroll_Exploit.SelectedIndex = 0;

            // Tab buttons go into mBtnList in this order, which SetHightButton(Button) scans to
            // decide which tab looks pressed.
            mBtnList = new List<Button>();

            mBtnAlliance = GetChild<Button>("UI/BtnAlliancelList");
            mBtnAlliance.onClick.AddListener(OnClickAlliance);
            mBtnList.Add(mBtnAlliance);

            mBtnPersonal = GetChild<Button>("UI/BtnPersonalList");
            mBtnPersonal.onClick.AddListener(OnClickPersonal);
            mBtnList.Add(mBtnPersonal);

            // Own-row texts; ShowPersonalInfo null-checks each one before writing, so a path that
            // finds nothing only leaves that cell blank.
            mTextRankID_Nobility = GetChild<CText>("UI/Personal/MyInfo/RankID");
            mTextName_Nobility = GetChild<CText>("UI/Personal/MyInfo/name");
            mTextNobility_Nobility = GetChild<CText>("UI/Personal/MyInfo/nobility");
            mTextLevel_Nobility = GetChild<CText>("UI/Personal/MyInfo/level");
            mTextConquerScore_Nobility = GetChild<CText>("UI/Personal/MyInfo/city");
            mTextExploit_Nobility = GetChild<CText>("UI/Personal/MyInfo/exploit");
            mTextManor_Nobility = GetChild<CText>("UI/Personal/MyInfo/manor");
            mTextTreasure_Nobility = GetChild<CText>("UI/Personal/MyInfo/treasure");
            // Bound to the same manor path as mTextManor_Nobility, so the grid amount and the
            // unite score share one cell. ShowPersonalInfo writes the grid amount first and, when
            // the treasure mode check is true, replaces it with the unite score, which matches the
            // header text set just below.
            mTextUniteScore_Nobility = GetChild<CText>("UI/Personal/MyInfo/manor");
            mDiamondYear = GetChild<CImage>("UI/Personal/MyInfo/DiamondYear");
            mDiamondLevel = GetChild<CImage>("UI/Personal/MyInfo/Diamond");

            // With the treasure mode on, the seventh column header reads UI_UniteScore on both
            // tabs; otherwise each tab keeps its own header string.
            mPersonalGridTapTxt = GetChild<CText>("UI/Personal/TitleGroup/txt7");
            if (mPersonalGridTapTxt != null)
            {
                mPersonalGridTapTxt.text = API.Text.GetUIString(API.GameFunc.IsHaveNewTreasureModeWithCivilization() ? "UI_UniteScore" : "UIRankPanel3");
            }

            mAllianceForceTapTxt = GetChild<CText>("UI/Alliance/TitleGroup/txt7");
            if (mAllianceForceTapTxt != null)
            {
                mAllianceForceTapTxt.text = API.Text.GetUIString(API.GameFunc.IsHaveNewTreasureModeWithCivilization() ? "UI_UniteScore" : "UIRankPanel12");
            }

            mBtnClose = GetChild<Button>("UI/BtnClose");
            mBtnClose.onClick.AddListener(OnClickClose);

            // One data object per ranking, each tied to its record name and to the callback that
            // appends received rows to the matching list; QUERY_AMOUNT is the page size for every
            // request.
            mAllianceRank_Union = new AllianceRankData(ALLIANCERANK_NAME_UNION, OnReciveAllianceDataInfo_Union, QUERY_AMOUNT);
            mAllianceRank_City = new AllianceRankData(ALLIANCERANK_NAME_CITY, OnReciveAllianceDataInfo_City, QUERY_AMOUNT);
            mAllianceRank_Exploit = new AllianceRankData(ALLIANCERANK_NAME_EXPLOIT, OnReciveAllianceDataInfo_Exploit, QUERY_AMOUNT);
            mAllianceRank_UniteScore = new AllianceRankData(ALLIANCERANK_NAME_UNITE_SCORE, OnReciveAllianceDataInfo_UniteScore, QUERY_AMOUNT);

            mPersonalRank_Nobility = new PersonalRankData(PERSONAL_NAME_NOBILITY, OnRecivePersonalDataInfo_Nobility, QUERY_AMOUNT);
            mPersonalRank_Level = new PersonalRankData(PERSONAL_NAME_LEVEL, OnRecivePersonalDataInfo_Level, QUERY_AMOUNT);
            mPersonalRank_ConquerScore = new PersonalRankData(PERSONAL_NAME_CONQUER_SCORE, OnRecivePersonalDataInfo_ConquerScore, QUERY_AMOUNT);
            mPersonalRank_Exploit = new PersonalRankData(PERSONAL_NAME_EXPLOIT, OnRecivePersonalDataInfo_Exploit, QUERY_AMOUNT);
            mPersonalRank_GridAmount = new PersonalRankData(PERSONAL_NAME_GIRDAMOUNT, OnRecivePersonalDataInfo_GridAmount, QUERY_AMOUNT);
            // The treasure list is fed from the PERSONAL_NAME_WEALTH record.
            mPersonalRank_Treasure = new PersonalRankData(PERSONAL_NAME_WEALTH, OnRecivePersonalDataInfo_Treasure, QUERY_AMOUNT);
            mPersonalRank_UniteScore = new PersonalRankData(PERSONAL_NAME_UNITE_SCORE, OnRecivePersonalDataInfo_UniteScore, QUERY_AMOUNT);

            // Cached here; ShowPersonalInfo fetches it again if this left it null.
            mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();

            mBtnAllianceLevel = GetChild<Button>("UI/Alliance/btnSort/BtnLevel");
            mBtnAllianceLevel.onClick.AddListener(OnClickAllianceLevel);

            mBtnAllianceCity = GetChild<Button>("UI/Alliance/btnSort/BtnCity");
            mBtnAllianceCity.onClick.AddListener(OnClickAllianceCity);

            mBtnAllianceExploit = GetChild<Button>("UI/Alliance/btnSort/BtnExploit");
            mBtnAllianceExploit.onClick.AddListener(OnClickAllianceExploit);

            // The unite score sort button is optional: it is wired only if found, and it stays
            // hidden unless the treasure mode check is true.
            mBtnAllianceUniteScore = GetChild<Button>("UI/Alliance/btnSort/BtnUniteScore");
            if (mBtnAllianceUniteScore != null)
            {
                mBtnAllianceUniteScore.onClick.AddListener(OnClickAllianceUniteScore);
                mBtnAllianceUniteScore.gameObject.SetActive(API.GameFunc.IsHaveNewTreasureModeWithCivilization());
            }

            // Personal scrolls follow the alliance pattern with PersonalLoopScrollItem cells and
            // the personal drag and selection handlers. Each is registered in
            // mLoopScrollPersonalDic under its rank type so SetHightPersonalButton can show or
            // hide it by key.
            mPersonalScroll_Nobility = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollNobility") as LoopScrollRect;
            mPersonalScroll_Nobility.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_Nobility.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_Nobility.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_Nobility.SelectedIndex = 0;
            mPersonalScroll_Nobility.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic = new Dictionary<PersonalRankType, LoopScrollRect>();
            mLoopScrollPersonalDic.Add(PersonalRankType.Nobility, mPersonalScroll_Nobility);

            mPersonalScroll_Level = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollLevel") as LoopScrollRect;
            mPersonalScroll_Level.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_Level.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_Level.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_Level.SelectedIndex = 0;
            mPersonalScroll_Level.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.Level, mPersonalScroll_Level);

            mPersonalScroll_ConquerScore = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollConquerScore") as LoopScrollRect;
            mPersonalScroll_ConquerScore.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_ConquerScore.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_ConquerScore.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_ConquerScore.SelectedIndex = 0;
            mPersonalScroll_ConquerScore.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.ConquerScore, mPersonalScroll_ConquerScore);

            mPersonalScroll_Exploit = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollExploit") as LoopScrollRect;
            mPersonalScroll_Exploit.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_Exploit.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_Exploit.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_Exploit.SelectedIndex = 0;
            mPersonalScroll_Exploit.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.Exploit, mPersonalScroll_Exploit);

            mPersonalScroll_GridAmount = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollGridAmount") as LoopScrollRect;
            mPersonalScroll_GridAmount.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_GridAmount.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_GridAmount.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_GridAmount.SelectedIndex = 0;
            mPersonalScroll_GridAmount.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.GridAmount, mPersonalScroll_GridAmount);

            mPersonalScroll_UniteScore = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollUniteScore") as LoopScrollRect;
            mPersonalScroll_UniteScore.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_UniteScore.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_UniteScore.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_UniteScore.SelectedIndex = 0;
            mPersonalScroll_UniteScore.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.UniteScore, mPersonalScroll_UniteScore);

            mPersonalScroll_Treasure = GetChild(typeof(LoopScrollRect), "UI/Personal/PersonalScrollTreasure") as LoopScrollRect;
            mPersonalScroll_Treasure.SetPageItemNum(QUERY_AMOUNT);
            mPersonalScroll_Treasure.OnEndDragEvent.AddListener(DragNewEndItemPersonal);
            mPersonalScroll_Treasure.SetCellClass<PersonalLoopScrollItem>();
            mPersonalScroll_Treasure.SelectedIndex = 0;
            mPersonalScroll_Treasure.AddEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);

            mLoopScrollPersonalDic.Add(PersonalRankType.Treasure, mPersonalScroll_Treasure);

            // The sort button and its CImage come from the same path, so the image is the button's
            // own graphic, which SetHightPersonalButton swaps between the chosen and blank
            // sprites.
            mBtnPersonalNobility = GetChild<Button>("UI/Personal/btnSort/BtnNobility");
            mBtnPersonalNobility.onClick.AddListener(OnClickPersonalNobility);
            mImagePersonalNobility = GetChild<CImage>("UI/Personal/btnSort/BtnNobility");
            mImagePersonalDic = new Dictionary<PersonalRankType, CImage>();
            mImagePersonalDic.Add(PersonalRankType.Nobility, mImagePersonalNobility);


            mBtnPersonalLevel = GetChild<Button>("UI/Personal/btnSort/BtnLevel");
            mImagePersonalLevel = GetChild<CImage>("UI/Personal/btnSort/BtnLevel");
            mBtnPersonalLevel.onClick.AddListener(OnClickPersonalLevel);
            mImagePersonalDic.Add(PersonalRankType.Level, mImagePersonalLevel);

            mBtnPersonalConquerScore = GetChild<Button>("UI/Personal/btnSort/BtnConquerScore");
            mImagePersonalConquerScore = GetChild<CImage>("UI/Personal/btnSort/BtnConquerScore");
            mBtnPersonalConquerScore.onClick.AddListener(OnClickPersonalConquerScore);
            mImagePersonalDic.Add(PersonalRankType.ConquerScore, mImagePersonalConquerScore);

            mBtnPersonalExploit = GetChild<Button>("UI/Personal/btnSort/BtnExploit");
            mImagePersonalExploit = GetChild<CImage>("UI/Personal/btnSort/BtnExploit");
            mBtnPersonalExploit.onClick.AddListener(OnClickPersonalExploit);
            mImagePersonalDic.Add(PersonalRankType.Exploit, mImagePersonalExploit);

            // One grid button serves two lists: with the treasure mode on it sorts by unite score,
            // otherwise by grid amount. Its image is registered just below under the same type, so
            // the highlight follows the list the button actually opens.
            mBtnPersonalGridAmount = GetChild<Button>("UI/Personal/btnSort/BtnGridAmount");
            mImagePersonalGridAmount = GetChild<CImage>("UI/Personal/btnSort/BtnGridAmount");
            if (mBtnPersonalGridAmount != null)
            {
                if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
                {
                    mBtnPersonalGridAmount.onClick.AddListener(OnClickPersonalUniteScore);
                }
                else
                {
                    mBtnPersonalGridAmount.onClick.AddListener(OnClickPersonalGridAmount);
                }
            }

            if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
            {
                mImagePersonalDic.Add(PersonalRankType.UniteScore, mImagePersonalGridAmount);
            }
            else
            {
                mImagePersonalDic.Add(PersonalRankType.GridAmount, mImagePersonalGridAmount);
            }

            mBtnPersonalTreasure = GetChild<Button>("UI/Personal/btnSort/BtnTreasure");
            mImagePersonalTreasure = GetChild<CImage>("UI/Personal/btnSort/BtnTreasure");
            mBtnPersonalTreasure.onClick.AddListener(OnClickPersonalTreasure);
            mImagePersonalDic.Add(PersonalRankType.Treasure, mImagePersonalTreasure);

            // Both raw images load the default background; each is optional and is skipped if not
            // found.
            mBg = GetChild<CRawImage>("UI/Image");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }

            mMask = GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
        }

        /// <summary>
        /// Handles a row pick on any alliance scroll. The first object of the event data is the
        /// row's AllianceRankInfoBase; events that are not a BubbleEvent or carry no such info are
        /// ignored.
        /// </summary>
        private void OnSelectedAlliance(BubbleEventBase bEvent)
        {
            BubbleEvent data = bEvent as BubbleEvent;
            if (data != null)
            {
                AllianceRankInfoBase info = data.data.GetObject(0) as AllianceRankInfoBase;
                if (info != null)
                {
                    // A non-empty name equal to the player's guild name opens the player's own
                    // alliance through AllianceService, and only while that service is running.
                    // Any other name, an empty one included, falls through to the
                    // CLICK_SHOWALLIANCE dispatch.
                    if (!string.IsNullOrEmpty(info.strName) && info.strName == API.Role.GuildName)
                    {
                        if (API.DataService.StateRunning<AllianceService>())
                        {
                            API.DataService.Get<AllianceService>().LaunchPanelService(false);
                        }
                    }
                    else
                    {
                        // The alliance name travels as a wide string in a fresh VarStore for
                        // whoever listens for CLICK_SHOWALLIANCE.
                        VarStore store = VarStore.CreateVarStore();
                        store.AddWideStr(info.strName);
                        DispatchEvent(new UIEvent(RankPanel.CLICK_SHOWALLIANCE, store));
                    }
                }
            }
        }

        /// <summary>
        /// Handles a row pick on any personal scroll by dispatching CLICK_SHOWPERSONAL with the int
        /// 3 followed by the row's player name; the listener decides what to open from them. Picks
        /// without a PersonalRankInfoBase are ignored.
        /// </summary>
        private void OnSelectedPersonal(BubbleEventBase bEvent)
        {
            BubbleEvent data = bEvent as BubbleEvent;
            if (data != null)
            {
                PersonalRankInfoBase info = data.data.GetObject(0) as PersonalRankInfoBase;
                if (info != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(3);
                    store.AddString(info.strName);
                    DispatchEvent(new UIEvent(RankPanel.CLICK_SHOWPERSONAL, store));
                }
            }
        }

        #region PersonalRank用

        /// <summary>
        /// Every personal sort click follows this pattern: it does nothing if that list is already
        /// current; otherwise it requests the player's own rank in that list and then switches the
        /// highlighted button and the visible scroll.
        /// </summary>
        private void OnClickPersonalNobility()
        {
            if (mCurPersonalRank != PersonalRankType.Nobility)
            {
                API.Rank.GetGlobalRank(mPersonalRank_Nobility.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.Nobility);
            }
        }

        private void OnClickPersonalLevel()
        {
            if (mCurPersonalRank != PersonalRankType.Level)
            {
                API.Rank.GetGlobalRank(mPersonalRank_Level.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.Level);
            }
        }

        private void OnClickPersonalConquerScore()
        {
            if (mCurPersonalRank != PersonalRankType.ConquerScore)
            {
                API.Rank.GetGlobalRank(mPersonalRank_ConquerScore.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.ConquerScore);
            }
        }

        private void OnClickPersonalExploit()
        {
            if (mCurPersonalRank != PersonalRankType.Exploit)
            {
                API.Rank.GetGlobalRank(mPersonalRank_Exploit.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.Exploit);
            }
        }

        private void OnClickPersonalGridAmount()
        {
            if (mCurPersonalRank != PersonalRankType.GridAmount)
            {
                API.Rank.GetGlobalRank(mPersonalRank_GridAmount.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.GridAmount);
            }
        }

        private void OnClickPersonalTreasure()
        {
            if (mCurPersonalRank != PersonalRankType.Treasure)
            {
                API.Rank.GetGlobalRank(mPersonalRank_Treasure.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.Treasure);
            }
        }

        /// <summary>
        /// Wired to the grid button in place of OnClickPersonalGridAmount when the treasure mode
        /// check is true in OnStart.
        /// </summary>
        private void OnClickPersonalUniteScore()
        {
            if (mCurPersonalRank != PersonalRankType.UniteScore)
            {
                API.Rank.GetGlobalRank(mPersonalRank_UniteScore.RECORDNAME, API.Role.UniqueId);

                SetSortPersonalRank(PersonalRankType.UniteScore);
            }
        }

        /// <summary>
        /// The sort is recorded first because SetHightPersonalButton compares every key against
        /// mCurPersonalRank.
        /// </summary>
        private void SetSortPersonalRank(PersonalRankType personalRankType)
        {
            mCurPersonalRank = personalRankType;

            SetHightPersonalButton();
        }

        //点击按钮设置该按钮高亮，其余按钮不亮
        private void SetHightPersonalButton()
        {
            // Only types present in mImagePersonalDic are visited, so whichever of GridAmount and
            // UniteScore the treasure mode check left out of the image map keeps its scroll in
            // whatever state it had. Each visited type gets the chosen sprite and an active scroll
            // if it is current, or the blank sprite and a hidden scroll otherwise.
            foreach (PersonalRankType rankType in mImagePersonalDic.Keys)
            {
                if (rankType == mCurPersonalRank)
                {
                    mImagePersonalDic[rankType].ChangeSprite("BtnChosen");
                    mLoopScrollPersonalDic[rankType].gameObject.SetActive(true);
                }
                else
                {
                    mImagePersonalDic[rankType].ChangeSprite("UI_Common_Blank");
                    mLoopScrollPersonalDic[rankType].gameObject.SetActive(false);
                }
            }
        }

        #endregion

        #region AllianceRank用

        /// <summary>
        /// Alliance sort clicks only change the view; unlike the personal ones they send no rank
        /// request.
        /// </summary>
        private void OnClickAllianceUniteScore()
        {
            SetSortRank(AllianceRankType.UniteScore);
        }

        private void OnClickAllianceExploit()
        {
            SetSortRank(AllianceRankType.Exploit);
        }

        private void OnClickAllianceCity()
        {
            SetSortRank(AllianceRankType.City);
        }

        private void OnClickAllianceLevel()
        {
            SetSortRank(AllianceRankType.Union);
        }

        /// <summary>
        /// Skips repeat clicks. Because the enum has no 0 value, the first call after construction
        /// always goes through.
        /// </summary>
        private void SetSortRank(AllianceRankType allianceRank)
        {
            if (mCurAllianceRank != allianceRank)
            {
                mCurAllianceRank = allianceRank;

                SetHightButton();
            }
        }

        private void SetHightButton()
        {
            CImage image = null;

            // Each case gives the chosen button the BtnChosen sprite, blanks the other three, and
            // leaves only the matching scroll active. A value outside the four cases changes
            // nothing.
            switch (mCurAllianceRank)
            {
                case AllianceRankType.Union:
                    image = mBtnAllianceLevel.GetComponent<CImage>();
                    SetImage(image, "BtnChosen");

                    image = mBtnAllianceCity.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceExploit.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceUniteScore.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    mAllianceScroll_Exploit.gameObject.SetActive(false);
                    mAllianceScroll_City.gameObject.SetActive(false);
                    mAllianceScroll_Union.gameObject.SetActive(true);
                    mAllianceScroll_UniteScore.gameObject.SetActive(false);
                    break;
                case AllianceRankType.Exploit:
                    image = mBtnAllianceExploit.GetComponent<CImage>();
                    SetImage(image, "BtnChosen");

                    image = mBtnAllianceCity.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceLevel.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceUniteScore.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    mAllianceScroll_Exploit.gameObject.SetActive(true);
                    mAllianceScroll_City.gameObject.SetActive(false);
                    mAllianceScroll_Union.gameObject.SetActive(false);
                    mAllianceScroll_UniteScore.gameObject.SetActive(false);
                    break;
                case AllianceRankType.City:
                    image = mBtnAllianceCity.GetComponent<CImage>();
                    SetImage(image, "BtnChosen");

                    image = mBtnAllianceLevel.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceExploit.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceUniteScore.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    mAllianceScroll_Exploit.gameObject.SetActive(false);
                    mAllianceScroll_City.gameObject.SetActive(true);
                    mAllianceScroll_Union.gameObject.SetActive(false);
                    mAllianceScroll_UniteScore.gameObject.SetActive(false);
                    break;

                case AllianceRankType.UniteScore:
                    image = mBtnAllianceCity.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceLevel.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceExploit.GetComponent<CImage>();
                    SetImage(image, "UI_Common_Blank");

                    image = mBtnAllianceUniteScore.GetComponent<CImage>();
                    SetImage(image, "BtnChosen");

                    mAllianceScroll_Exploit.gameObject.SetActive(false);
                    mAllianceScroll_City.gameObject.SetActive(false);
                    mAllianceScroll_Union.gameObject.SetActive(false);
                    mAllianceScroll_UniteScore.gameObject.SetActive(true);
                    break;

            }
        }

        /// <summary>
        /// GetComponent returns null for a button without a CImage, so the sprite swap is guarded.
        /// </summary>
        private void SetImage(CImage image, string name)
        {
            if (image != null)
            {
                image.ChangeSprite(name);
            }
        }

        #endregion

        /// <summary>
        /// Fills the player's own row from a rank reply. Reading starts at position 1, and the int
        /// there picks the layout: 4 means a list name followed by the player's rank, which goes to
        /// the rank text for every personal list name; 2 means a list name followed by the player's
        /// entry, which is parsed into the info type for that list and shown. Any other value, and
        /// a name with no case under 4, leaves the row unchanged.
        /// </summary>
        public void ShowMySelfRank(VarStore data)
        {
            data.Position = 1;
            int count = data.GetInt();
            if (count == 4)
            {
                string name = data.GetString();
                switch (name)
                {
                    case PERSONAL_NAME_NOBILITY:
                        SetMySelfRank(mTextRankID_Nobility, ref data);
                        break;
                    case PERSONAL_NAME_EXPLOIT:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;
                    case PERSONAL_NAME_LEVEL:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;
                    case PERSONAL_NAME_CONQUER_SCORE:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;
                    case PERSONAL_NAME_GIRDAMOUNT:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;
                    case PERSONAL_NAME_WEALTH:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;
                    case PERSONAL_NAME_UNITE_SCORE:
                        SetMySelfRank(mTextRankID_Nobility, ref data);

                        break;

                    default:

                        break;
                }
            }
            else if (count == 2)
            {
                // Each personal list name maps to its own info subclass, which SetMySelfInfo uses
                // to parse the entry string.
                string name = data.GetString();
                PersonalRankInfoBase info = null;
                switch (name)
                {
                    case PERSONAL_NAME_NOBILITY:
                        info = new PersonalRankInfo_Nobility();
                        break;
                    case PERSONAL_NAME_EXPLOIT:
                        info = new PersonalRankInfo_Exploit();
                        break;
                    case PERSONAL_NAME_LEVEL:
                        info = new PersonalRankInfo_Level();
                        break;
                    case PERSONAL_NAME_CITY:
                        info = new PersonalRankInfo_CityCount();
                        break;
                    case PERSONAL_NAME_GIRDAMOUNT:
                        info = new PersonalRankInfo_GridAmount();
                        break;
                    case PERSONAL_NAME_WEALTH:
                        info = new PersonalRankInfo_Treasure();
                        break;
                    default:
                      
                        break;
                }

                SetMySelfInfo(ref data, info);
            }
        }

        /// <summary>
        /// Skips one slot after the list name, then reads a flag. A value of 1 means the player is
        /// on the list, and the next string is handed to info.info to fill the fields. Any other
        /// value replaces the info with one built from the player's current API.Role values, so the
        /// row is shown either way.
        /// </summary>
        private void SetMySelfInfo(ref VarStore data, PersonalRankInfoBase info)
        {
            data.Position = data.Position + 1;

            int rankType = data.GetInt();
            if (rankType == 1)//上榜
            {
                string name = data.GetString();
                info.info(name);
            }
            else//未上榜
            {
                info = new PersonalRankInfoBase(
                    API.Role.Nobility_Rank,
                    API.Role.Level,
                    API.Role.PlayerCityCounts,
                    API.Role.ExploitTotal,
                    API.Role.GridAmount,
                    API.Role.Name,
                    API.Role.TreUniteScore,
                    API.Role.BjType,
                    API.Role.BJLevel,
                    API.Role.BJIsYear,
                    API.Role.TotalAtkCityValue
                );
            }

            ShowPersonalInfo(info);
        }

        /// <summary>
        /// Skips one slot after the list name, then reads a flag: 1 is followed by the rank as an
        /// int, and any other value shows the UIRankPanel9 string. Traced: for slots [x, 4, name,
        /// y, 1, 57], ShowMySelfRank reads 4 at slot 1 and the name at slot 2, this method skips
        /// slot 3, reads 1 at slot 4 and writes 57.
        /// </summary>
        private void SetMySelfRank(CText text, ref VarStore data)
        {
            data.Position++;
            int count = data.GetInt();
            if (count == 1)//上榜
            {
                int rank = data.GetInt();
                text.text = rank.ToString();
            }
            else//未上榜
            {
                text.text = API.Text.GetUIString("UIRankPanel9");
            }
        }

        /// <summary>
        /// Writes an info object into the own-row texts, skipping any text that was not found.
        /// </summary>
        private void ShowPersonalInfo(PersonalRankInfoBase info)
        {
            if (mTextName_Nobility != null) mTextName_Nobility.text = info.strName;
            if (mTextNobility_Nobility != null)
            {
                // The nobility rank number encodes two titles per config id. An even rank n uses
                // the Name of id n/2, and an odd rank uses the HonourName of id (n+1)/2; for
                // example, rank 4 shows the Name of id 2 and rank 5 the HonourName of id 3. If the
                // config has no entry for the id, the text keeps its previous value.
                int id = 0;
                if (mNobilitySer == null)
                    mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();

                //级数公式
                //贵族名策略
                if (info.nRankNobility % 2 == 0)
                {
                    //偶数求得当前级别的男爵封号
                    id = info.nRankNobility / 2;
                    NobilityConfInfo data = mNobilitySer.GetNobilityInfoById(id);
                    if (data != null)
                    {
                        mTextNobility_Nobility.text = API.Text.GetUIString(data.Name);
                    }
                }
                else
                {
                    //奇数求得当前级别的开国男爵封号
                    id = (info.nRankNobility + 1) / 2;
                    NobilityConfInfo data = mNobilitySer.GetNobilityInfoById(id);
                    if (data != null)
                    {
                        mTextNobility_Nobility.text = API.Text.GetUIString(data.HonourName);
                    }
                }
            }
            if (mTextLevel_Nobility != null) mTextLevel_Nobility.text = info.nLevel.ToString();
            // Conquer score and exploit go through CurrencyToString with false, while level and
            // grid amount are plain integers and the wealth field is shown as received.
            if (mTextConquerScore_Nobility != null) mTextConquerScore_Nobility.text = API.Tools.CurrencyToString(info.nConquerScore, false);
            if (mTextExploit_Nobility != null) mTextExploit_Nobility.text = API.Tools.CurrencyToString(info.nExploitCur, false);
            if (mTextManor_Nobility != null) mTextManor_Nobility.text = info.nGridAmount.ToString();
            if (mTextTreasure_Nobility != null) mTextTreasure_Nobility.text = info.strPersonWealth;

            // Both diamond icons appear only when LaunchInfo.bQQ or LaunchInfo.bGM is set. The
            // year icon also needs nBJ_IsYear equal to 1, and the level icon a positive nBJ_Level.
            // The level sprite is assigned even when that icon stays hidden.
            if (mDiamondYear != null) mDiamondYear.gameObject.SetActive(info.nBJ_IsYear == 1 && (LaunchInfo.bQQ || LaunchInfo.bGM));
            if (mDiamondLevel != null)
            {
                mDiamondLevel.gameObject.SetActive((LaunchInfo.bQQ || LaunchInfo.bGM) && info.nBJ_Level > 0);
                mDiamondLevel.ChangeSprite(API.UITools.GetBlueDiamondIcon(info.nBJ_Type, info.nBJ_Level));
            }

            // Runs after the grid amount has been written to the same manor cell, so with the
            // treasure mode on the unite score is what remains; with it off the cell keeps the
            // grid amount.
            if (mTextUniteScore_Nobility != null)
            {
                if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
                {
                    mTextUniteScore_Nobility.text = info.nTre_UnitScore.ToString();
                }
            }
        }

        /// <summary>
        /// Receive callbacks all work the same way: the new page is appended to the running list,
        /// the scroll is given a fresh ArrayList copy of everything received so far, and
        /// RefreshCells redraws it. An empty page refills the scroll with unchanged data. Once the
        /// scroll field is null, a callback that still arrives does nothing.
        /// </summary>
        private void OnRecivePersonalDataInfo_Nobility(List<object> item)
        {
            if (mPersonalScroll_Nobility != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_Nobility.Add(item[i]);
                }

                // A new ArrayList is built from the list each time, so later appends to the
                // running list do not alter what the scroll already holds.
                mPersonalScroll_Nobility.SetObjectsToFill(new ArrayList(mPersonalList_Nobility));
                mPersonalScroll_Nobility.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_Level(List<object> item)
        {
            if (mPersonalScroll_Level != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_Level.Add(item[i]);
                }

                mPersonalScroll_Level.SetObjectsToFill(new ArrayList(mPersonalList_Level));
                mPersonalScroll_Level.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_ConquerScore(List<object> item)
        {
            if (mPersonalScroll_ConquerScore != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_ConquerScore.Add(item[i]);
                }

                mPersonalScroll_ConquerScore.SetObjectsToFill(new ArrayList(mPersonalList_ConquerScore));
                mPersonalScroll_ConquerScore.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_Exploit(List<object> item)
        {
            if (mPersonalScroll_Exploit != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_Exploit.Add(item[i]);
                }

                mPersonalScroll_Exploit.SetObjectsToFill(new ArrayList(mPersonalList_Exploit));
                mPersonalScroll_Exploit.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_GridAmount(List<object> item)
        {
            if (mPersonalScroll_GridAmount != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_GridAmount.Add(item[i]);
                }

                mPersonalScroll_GridAmount.SetObjectsToFill(new ArrayList(mPersonalList_GridAmount));
                mPersonalScroll_GridAmount.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_Treasure(List<object> item)
        {
            if (mPersonalScroll_Treasure != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_Treasure.Add(item[i]);
                }

                mPersonalScroll_Treasure.SetObjectsToFill(new ArrayList(mPersonalList_Treasure));
                mPersonalScroll_Treasure.RefreshCells();
            }
        }

        /// <summary>
        /// Alliance pages are accumulated the same way, here in mAllianceList_Union and shown in
        /// the union scroll.
        /// </summary>
        private void OnReciveAllianceDataInfo_Union(List<object> item)
        {
            if (mAllianceScroll_Union != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mAllianceList_Union.Add(item[i]);
                }

                mAllianceScroll_Union.SetObjectsToFill(new ArrayList(mAllianceList_Union));
                mAllianceScroll_Union.RefreshCells();
            }
        }

        private void OnReciveAllianceDataInfo_City(List<object> item)
        {
            if (mAllianceScroll_City != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mAllianceList_City.Add(item[i]);
                }

                mAllianceScroll_City.SetObjectsToFill(new ArrayList(mAllianceList_City));
                mAllianceScroll_City.RefreshCells();
            }
        }

        private void OnReciveAllianceDataInfo_Exploit(List<object> item)
        {
            if (mAllianceScroll_Exploit != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mAllianceList_Exploit.Add(item[i]);
                }

                mAllianceScroll_Exploit.SetObjectsToFill(new ArrayList(mAllianceList_Exploit));
                mAllianceScroll_Exploit.RefreshCells();
            }
        }

        private void OnReciveAllianceDataInfo_UniteScore(List<object> item)
        {
            if (mAllianceScroll_Union != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mAllianceList_UniteScore.Add(item[i]);
                }

                mAllianceScroll_UniteScore.SetObjectsToFill(new ArrayList(mAllianceList_UniteScore));
                mAllianceScroll_UniteScore.RefreshCells();
            }
        }

        private void OnRecivePersonalDataInfo_UniteScore(List<object> item)
        {
            if (mPersonalScroll_UniteScore != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    mPersonalList_UniteScore.Add(item[i]);
                }

                mPersonalScroll_UniteScore.SetObjectsToFill(new ArrayList(mPersonalList_UniteScore));
                mPersonalScroll_UniteScore.RefreshCells();
            }
        }

        /// <summary>
        /// Switches to the personal tab by showing the personal container and hiding the alliance
        /// container. With the treasure mode on, the unite score scrolls are used to reach the
        /// containers, otherwise the nobility and union scrolls. Every personal scroll sits under
        /// UI/Personal and every alliance scroll under UI/Alliance, so both branches reach the same
        /// two objects.
        /// </summary>
        private void OnClickPersonal()
        {
            if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
            {
                if (mPersonalScroll_UniteScore != null) mPersonalScroll_UniteScore.transform.parent.gameObject.SetActive(true);
                if (mAllianceScroll_UniteScore != null) mAllianceScroll_UniteScore.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                if (mPersonalScroll_Nobility != null) mPersonalScroll_Nobility.transform.parent.gameObject.SetActive(true);
                if (mAllianceScroll_Union != null) mAllianceScroll_Union.transform.parent.gameObject.SetActive(false);
            }

            // Only the tab sprites change here; the sort chosen inside each tab is left as it was.
            SetHightButton(mBtnPersonal);
        }

        private void OnClickAlliance()
        {
            if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
            {
                if (mPersonalScroll_UniteScore != null) mPersonalScroll_UniteScore.transform.parent.gameObject.SetActive(false);
                if (mAllianceScroll_UniteScore != null) mAllianceScroll_UniteScore.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                if (mPersonalScroll_Nobility != null) mPersonalScroll_Nobility.transform.parent.gameObject.SetActive(false);
                if (mAllianceScroll_Union != null) mAllianceScroll_Union.transform.parent.gameObject.SetActive(true);
            }

            SetHightButton(mBtnAlliance);
        }

        /// <summary>
        /// Gives the passed tab the anniu_down sprite and every other tab in mBtnList the anniu
        /// sprite; buttons without a CImage are skipped.
        /// </summary>
        private void SetHightButton(Button mBtn)
        {
            for (int i = 0; i < mBtnList.Count; i++)
            {
                CImage ccImage = mBtnList[i].GetComponent<CImage>();
                if (mBtnList[i] != mBtn)
                {
                    if (ccImage != null)
                    {
                        ccImage.ChangeSprite("anniu");
                    }
                }
                else
                {
                    if (ccImage != null)
                    {
                        ccImage.ChangeSprite("anniu_down");
                    }
                }
            }
        }

        /// <summary>
        /// 个人拖动到最后一格时，在相应排行榜进行请求数据并刷列表
        /// </summary>
        /// <param name="newItemIndex"></param>
        private void DragNewEndItemPersonal(int newItemIndex)
        {
            // The end-drag event of every personal scroll lands here, and mCurPersonalRank picks
            // which page counter and data object to advance. The counter goes by ref so the change
            // is kept in its field.
            switch (mCurPersonalRank)
            {
                case PersonalRankType.Nobility:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_Nobility, ref mPersonalRank_Nobility);
                    break;
                case PersonalRankType.Level:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_Level, ref mPersonalRank_Level);
                    break;
                case PersonalRankType.ConquerScore:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_ConquerScore, ref mPersonalRank_ConquerScore);
                    break;
                case PersonalRankType.Exploit:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_Exploit, ref mPersonalRank_Exploit);
                    break;
                case PersonalRankType.GridAmount:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_GirdAmount, ref mPersonalRank_GridAmount);
                    break;
                case PersonalRankType.Treasure:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_Treasure, ref mPersonalRank_Treasure);
                    break;
                case PersonalRankType.UniteScore:
                    DragNewEndItemPersonalBySort(newItemIndex, ref mQueryPage_Personal_UniteScore, ref mPersonalRank_UniteScore);
                    break;
            }
        }

        /// <summary>
        /// Fetches the next page once the drag ends within four items of the end of the loaded
        /// pages. With page 0 the threshold is 10*1-4 = 6, so reaching index 6 moves to page 1 and
        /// requests it; the next threshold is 16. The counter stops advancing at 99. Otherwise, if
        /// the index is still inside the loaded range, CheckRequest is called again for the current
        /// page; past that range with the counter capped, nothing is requested.
        /// </summary>
        private void DragNewEndItemPersonalBySort(int newItemIndex, ref int page, ref PersonalRankData rankData)
        {
            if (newItemIndex >= QUERY_AMOUNT * (page + 1) - 4 && page < 99)
            {
                page += 1;
                rankData.CheckRequest(page, QUERY_AMOUNT);
            }
            else if (newItemIndex < QUERY_AMOUNT * (page + 1))
            {
                rankData.CheckRequest(page, QUERY_AMOUNT);
            }
        }

        /// <summary>
        /// 商会拖动到最后一格时，在相应排行榜进行请求数据并刷列表
        /// </summary>
        /// <param name="newItemIndex"></param>
        private void DragNewEndItemAlliance(int newItemIndex)
        {
            // Same dispatch for the alliance scrolls, keyed on mCurAllianceRank.
            switch (mCurAllianceRank)
            {
                case AllianceRankType.Union:
                    DragNewEndItemAllianceBySort(newItemIndex, ref mQueryPage_Alliance_Union, ref mAllianceRank_Union);
                    break;
                case AllianceRankType.Exploit:
                    DragNewEndItemAllianceBySort(newItemIndex, ref mQueryPage_Alliance_Exploit, ref mAllianceRank_Exploit);
                    break;
                case AllianceRankType.City:
                    DragNewEndItemAllianceBySort(newItemIndex, ref mQueryPage_Alliance_City, ref mAllianceRank_City);
                    break;
                case AllianceRankType.UniteScore:
                    DragNewEndItemAllianceBySort(newItemIndex, ref mQueryPage_Alliance_UniteScore, ref mAllianceRank_UniteScore);
                    break;
            }
        }

        /// <summary>
        /// Same four-item look-ahead as the personal version; with page 3 the threshold is 10*4-4 =
        /// 36. The counter can advance up to UPPER_LIMIT, and drags below the threshold request
        /// nothing.
        /// </summary>
        private void DragNewEndItemAllianceBySort(int newItemIndex, ref int page, ref AllianceRankData rankData)
        {
            if (newItemIndex >= QUERY_AMOUNT * (page + 1) - 4 && page < UPPER_LIMIT)
            {
                page += 1;
                rankData.CheckRequest(page, QUERY_AMOUNT);
            }
        }

        /// <summary>
        /// Alliance sort types; the values start at 1 so an unset field, which holds 0, equals none
        /// of them.
        /// </summary>
        private enum AllianceRankType
        {
            Union = 1,
            City,
            Exploit,
            UniteScore,
        }

        /// <summary>
        /// Personal sort types, also starting at 1. GridAmount and UniteScore share the grid sort
        /// button, chosen by the treasure mode check in OnStart.
        /// </summary>
        private enum PersonalRankType
        {
            Nobility = 1,
            Level,
            ConquerScore,
            Exploit,
            GridAmount,
            Treasure,
            UniteScore,
        }

        /// <summary>
        /// Resets the panel each time it opens, then picks the tab. Every data object is
        /// re-initialised, every list emptied and every page counter set back to 0 before any view
        /// is shown, so pages from an earlier opening are not appended to. Both paths reset the
        /// sorts to nobility and union, and the player's own nobility rank and score are requested
        /// at the end.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            mPersonalRank_Nobility.Init();
            mPersonalRank_Level.Init();
            mPersonalRank_ConquerScore.Init();
            mPersonalRank_Exploit.Init();
            mPersonalRank_GridAmount.Init();
            mPersonalRank_Treasure.Init();
            mPersonalRank_UniteScore.Init();

            mAllianceRank_Union.Init();
            mAllianceRank_City.Init();
            mAllianceRank_Exploit.Init();
            mAllianceRank_UniteScore.Init();

            mPersonalList_Nobility.Clear();
            mPersonalList_Level.Clear();
            mPersonalList_ConquerScore.Clear();
            mPersonalList_Exploit.Clear();
            mPersonalList_GridAmount.Clear();
            mPersonalList_Treasure.Clear();
            mPersonalList_UniteScore.Clear();

            mAllianceList_Union.Clear();
            mAllianceList_City.Clear();
            mAllianceList_Exploit.Clear();
            mAllianceList_UniteScore.Clear();

            mQueryPage_Personal_Nobility = 0;
            mQueryPage_Personal_Level = 0;
            mQueryPage_Personal_ConquerScore = 0;
            mQueryPage_Personal_Exploit = 0;
            mQueryPage_Personal_GirdAmount = 0;
            mQueryPage_Personal_Treasure = 0;
            mQueryPage_Personal_UniteScore = 0;

            mQueryPage_Alliance_Union = 0;
            mQueryPage_Alliance_City = 0;
            mQueryPage_Alliance_Exploit = 0;
            mQueryPage_Alliance_UniteScore = 0;

            // type stays 0 when varStore is null or empty, which opens the personal tab; any
            // non-zero first int opens the alliance tab.
            int type = 0;
            if (varStore != null && varStore.GetCount() > 0)
            {
                type = varStore.GetInt(0);
            }

            // Personal tab first: its container is shown, the alliance container is hidden, and
            // the union scroll is preset as the visible one among the exploit, city and union
            // scrolls.
            if (type == 0)
            {
                if (mPersonalScroll_Nobility != null) mPersonalScroll_Nobility.transform.parent.gameObject.SetActive(true);
                if (mAllianceScroll_Union != null)
                {
                    mAllianceScroll_Union.transform.parent.gameObject.SetActive(false);

                    // Set directly because OnClickAllianceLevel skips its work when union is
                    // already the current sort from an earlier opening.
                    mAllianceScroll_Exploit.gameObject.SetActive(false);
                    mAllianceScroll_City.gameObject.SetActive(false);
                    mAllianceScroll_Union.gameObject.SetActive(true);
                }

                // On a first opening both current sorts are unset, so these calls highlight and
                // show the default lists; on later openings the guards skip them if the sorts are
                // already nobility and union.
                OnClickPersonalNobility();
                OnClickAllianceLevel();
            }
            else
            {
                // Alliance tab: the same steps as the branch above with the two containers
                // swapped.
                if (mPersonalScroll_Nobility != null) mPersonalScroll_Nobility.transform.parent.gameObject.SetActive(false);
                if (mAllianceScroll_Union != null)
                {
                    mAllianceScroll_Union.transform.parent.gameObject.SetActive(true);

                    mAllianceScroll_Exploit.gameObject.SetActive(false);
                    mAllianceScroll_City.gameObject.SetActive(false);
                    mAllianceScroll_Union.gameObject.SetActive(true);
                }

                OnClickPersonalNobility();
                OnClickAllianceLevel();
            }

            // Requested here regardless of the click guard above, so the own nobility rank and
            // score are fetched on every opening.
            if (mPersonalRank_Nobility != null)
            {
                API.Rank.GetGlobalRank(mPersonalRank_Nobility.RECORDNAME, API.Role.UniqueId);
                API.Rank.GetGlobalScore(mPersonalRank_Nobility.RECORDNAME, API.Role.UniqueId);
            }



            base.OnShow(null);
        }

        /// <summary>
        /// The panel only dispatches UIEVENT_CLOSE; closing is carried out by whoever handles that
        /// event.
        /// </summary>
        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Tears down in blocks, each guarded by a null check so a field already cleared is
        /// skipped. Button listeners are removed, scrolls drop their cells and selection listeners,
        /// running lists are emptied, and rank data objects are destroyed, with each field set to
        /// null afterwards.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnPersonalNobility != null)
            {
                mBtnPersonalNobility.onClick.RemoveListener(OnClickPersonalNobility);
                mBtnPersonalNobility = null;
            }

            if (mBtnPersonalLevel != null)
            {
                mBtnPersonalLevel.onClick.RemoveListener(OnClickPersonalLevel);
                mBtnPersonalLevel = null;
            }

            if (mBtnPersonalConquerScore != null)
            {
                mBtnPersonalConquerScore.onClick.RemoveListener(OnClickPersonalConquerScore);
                mBtnPersonalConquerScore = null;
            }

            if (mBtnPersonalExploit != null)
            {
                mBtnPersonalExploit.onClick.RemoveListener(OnClickPersonalExploit);
                mBtnPersonalExploit = null;
            }

            if (mBtnPersonalGridAmount != null)
            {
                mBtnPersonalGridAmount.onClick.RemoveListener(OnClickPersonalGridAmount);
                mBtnPersonalGridAmount = null;
            }

            if (mBtnPersonalTreasure != null)
            {
                mBtnPersonalTreasure.onClick.RemoveListener(OnClickPersonalTreasure);
                mBtnPersonalTreasure = null;
            }

            if (mBtnAlliance != null)
            {
                mBtnAlliance.onClick.RemoveListener(OnClickAlliance);
                mBtnAlliance = null;
            }

            if (mBtnPersonal != null)
            {
                mBtnPersonal.onClick.RemoveListener(OnClickPersonal);
                mBtnPersonal = null;
            }

            if (mAllianceScroll_Union != null)
            {
                mAllianceScroll_Union.ClearCells(false);
                mAllianceScroll_Union.RemoveEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
                mAllianceScroll_Union = null;
            }

            if (mAllianceScroll_Exploit != null)
            {
                mAllianceScroll_Exploit.ClearCells(false);
                mAllianceScroll_Exploit.RemoveEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
                mAllianceScroll_Exploit = null;
            }

            if (mAllianceScroll_City != null)
            {
                mAllianceScroll_City.ClearCells(false);
                mAllianceScroll_City.RemoveEventListener(AllianceLoopScrollItem.ChooseAllianceLoopScrol_ChooseAlliance, OnSelectedAlliance);
                mAllianceScroll_City = null;
            }

            if (mPersonalScroll_Nobility != null)
            {
                mPersonalScroll_Nobility.ClearCells(false);
                mPersonalScroll_Nobility.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_Nobility = null;
            }

            if (mPersonalScroll_Level != null)
            {
                mPersonalScroll_Level.ClearCells(false);
                mPersonalScroll_Level.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_Level = null;
            }

            if (mPersonalScroll_ConquerScore != null)
            {
                mPersonalScroll_ConquerScore.ClearCells(false);
                mPersonalScroll_ConquerScore.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_ConquerScore = null;
            }

            if (mPersonalScroll_Exploit != null)
            {
                mPersonalScroll_Exploit.ClearCells(false);
                mPersonalScroll_Exploit.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_Exploit = null;
            }

            if (mPersonalScroll_GridAmount != null)
            {
                mPersonalScroll_GridAmount.ClearCells(false);
                mPersonalScroll_GridAmount.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_GridAmount = null;
            }

            if (mPersonalScroll_UniteScore != null)
            {
                mPersonalScroll_UniteScore.ClearCells(false);
                mPersonalScroll_UniteScore.RemoveEventListener(PersonalLoopScrollItem.ChoosePersonalLoopScrol_ChoosePersonal, OnSelectedPersonal);
                mPersonalScroll_UniteScore = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickClose);
                mBtnClose = null;
            }

            if (mPersonalList_Nobility != null)
            {
                mPersonalList_Nobility.Clear();
                mPersonalList_Nobility = null;
            }

            if (mPersonalList_Level != null)
            {
                mPersonalList_Level.Clear();
                mPersonalList_Level = null;
            }

            if (mPersonalList_ConquerScore != null)
            {
                mPersonalList_ConquerScore.Clear();
                mPersonalList_ConquerScore = null;
            }

            if (mPersonalList_Exploit != null)
            {
                mPersonalList_Exploit.Clear();
                mPersonalList_Exploit = null;
            }

            if (mPersonalList_GridAmount != null)
            {
                mPersonalList_GridAmount.Clear();
                mPersonalList_GridAmount = null;
            }

            if (mPersonalList_Treasure != null)
            {
                mPersonalList_Treasure.Clear();
                mPersonalList_Treasure = null;
            }

            if (mPersonalList_UniteScore != null)
            {
                mPersonalList_UniteScore.Clear();
                mPersonalList_UniteScore = null;
            }

            if (mAllianceList_Union != null)
            {
                mAllianceList_Union.Clear();
                mAllianceList_Union = null;
            }

            if (mBtnAllianceLevel != null)
            {
                mBtnAllianceLevel.onClick.RemoveListener(OnClickAllianceLevel);
                mBtnAllianceLevel = null;
            }

            if (mBtnAllianceCity != null)
            {
                mBtnAllianceCity.onClick.RemoveListener(OnClickAllianceCity);
                mBtnAllianceCity = null;
            }

            if (mBtnAllianceExploit != null)
            {
                mBtnAllianceExploit.onClick.RemoveListener(OnClickAllianceExploit);
                mBtnAllianceExploit = null;
            }

            // All eleven rank data objects are destroyed and released last, after the UI they feed
            // has been let go.
            if (mAllianceRank_Union != null)
            {
                mAllianceRank_Union.Destroy();
                mAllianceRank_Union = null;
            }

            if (mAllianceRank_City != null)
            {
                mAllianceRank_City.Destroy();
                mAllianceRank_City = null;
            }

            if (mAllianceRank_UniteScore != null)
            {
                mAllianceRank_UniteScore.Destroy();
                mAllianceRank_UniteScore = null;
            }

            if (mAllianceRank_Exploit != null)
            {
                mAllianceRank_Exploit.Destroy();
                mAllianceRank_Exploit = null;
            }

            if (mPersonalRank_Nobility != null)
            {
                mPersonalRank_Nobility.Destroy();
                mPersonalRank_Nobility = null;
            }

            if (mPersonalRank_Level != null)
            {
                mPersonalRank_Level.Destroy();
                mPersonalRank_Level = null;
            }

            if (mPersonalRank_ConquerScore != null)
            {
                mPersonalRank_ConquerScore.Destroy();
                mPersonalRank_ConquerScore = null;
            }

            if (mPersonalRank_Exploit != null)
            {
                mPersonalRank_Exploit.Destroy();
                mPersonalRank_Exploit = null;
            }

            if (mPersonalRank_GridAmount != null)
            {
                mPersonalRank_GridAmount.Destroy();
                mPersonalRank_GridAmount = null;
            }

            if (mPersonalRank_Treasure != null)
            {
                mPersonalRank_Treasure.Destroy();
                mPersonalRank_Treasure = null;
            }

            if (mPersonalRank_UniteScore != null)
            {
                mPersonalRank_UniteScore.Destroy();
                mPersonalRank_UniteScore = null;
            }

            // The base teardown runs after the panel's own references are released.
            base.OnDestroy();
        }
    }
}
