/*
 * Drives the popup shown for a tapped world-map tile. OnShow parks the panel, then Update reads a
 * TileInfo and a Tile from the VarStore, caches the tile's coordinates, resource, region and layer
 * data, and takes the detail info from the tile cache or requests it. UpdateTileDetail fills the
 * title labels through ShowTitleInfo, which also resolves mBuildInfo and picks a tips style by
 * CityType. Update then classifies the tile with GetShowType and hands the same VarStore to the
 * matching button style from ShowStyleList. The click handlers read that cached state, chiefly
 * mnDatax/mnDatay, mBuildInfo, mTileInfo and mTileDetailInfo, pack it into a VarStore, and either
 * dispatch a UIEvent carrying a CLICK_ id or open another panel.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Event;
    using Civilization.Core.Helpers;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.GameFuncSwitch;
    using Civilization.GameLogic.Manager;
    using Civilization.GameLogic.Scene.World;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.Utils;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch;
    using Civilization.Launch.Define;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.SystemText;
    using Civilization.Lanuch.Utils;
    using ClientNet;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    /// <summary>
    /// 重定位面板
    /// </summary>
    public class RedeployPanel : IPanel
    {
        /// <summary>
        /// 悬挂
        /// </summary>
        public const int CLICK_DIAODONG = 1000;
        /// <summary>
        /// 出征
        /// </summary>
        public const int CLICK_CHUZHEN = 1001;
        /// <summary>
        /// 驻军
        /// </summary>
        public const int CLICK_ZHUJUN = 1002;
        /// <summary>
        /// 主城
        /// </summary>
        public const int CLICK_ZHUCHENG = 1003;
        /// <summary>
        /// 队伍
        /// </summary>
        public const int CLICK_DUIWU = 1004;
        /// <summary>
        /// 运粮
        /// </summary>
        public const int CLICK_YUNLIANG = 1005;
        /// <summary>
        /// 建造
        /// </summary>
        public const int CLICK_ALLINCEBUILD = 1006;
        /// <summary>
        /// 堡垒资料
        /// </summary>
        public const int CLICK_ALLIANCEINFO = 1007;
        /// <summary>
        /// 堡垒入口
        /// </summary>
        public const int CLICK_ALLIANCEFORTENTRANCE = 1009;
        /// <summary>
        /// 据点设为主城
        /// </summary>
        public const int CLICK_SUBCITY_SETMAINCITY = 1010;
        /// <summary>
        /// 据点设为附属城
        /// </summary>
        public const int CLICK_SUBCITY_SETFUSHUCITY = 1011;
        /// <summary>
        /// 附属城转为据点
        /// </summary>
        public const int CLICK_FUSHUCITY_SUBCITY = 1012;
        /// <summary>
        /// 城市状态
        /// </summary>
        public const int CLICK_CITYSTATE = 1013;
        /// <summary>
        /// 写邮件
        /// </summary>
        public const int CLICK_WRITE_MAIL = 1014;
        /// <summary>
        /// 购买通行证
        /// </summary>
        public const int CLICK_BUY_PASS = 1015;
        /// <summary>
        /// 迁城
        /// </summary>
        public const int CLICK_MOVECITY = 1016;
        /// <summary>
        /// 其它领主
        /// </summary>
        public const int CLICK_OHTER_LORD = 1017;
        /// <summary>
        /// 改名
        /// </summary>
        public const int CLICK_CHANGENAME = 1018;
        /// <summary>
        /// 确认改名
        /// </summary>
        public const int CLICK_SURECHANGENAME = 1019;
        /// <summary>
        /// 拆除
        /// </summary>
        public const int CLICK_DELETE = 1020;
        /// <summary>
        /// 扩建
        /// </summary>
        public const int CLICK_EXTEND = 1021;
        /// <summary>
        /// 放弃格子
        /// </summary>
        public const int CLICK_ABANDON_TILE = 1022;
        /// <summary>
        /// 放弃城市
        /// </summary>
        public const int CLICK_ABANDON_CITY = 1023;
        /// <summary>
        /// 取消放弃格子
        /// </summary>
        public const int CLICK_CANCLE_ABANDON_TILE = 1024;
        /// <summary>
        /// 取消放弃城市
        /// </summary>
        public const int CLICK_CANCLE_ABANDON_CITY = 1025;
        /// <summary>
        /// 查看免战状态
        /// </summary>
        public const int CLICK_QUERY_AVOID_STATE = 1026;
        /// <summary>
        /// 免战
        /// </summary>
        public const int CLICK_AVOID = 1027;
        /// <summary>
        /// 取消免战
        /// </summary>
        public const int CLICK_CANCLE_AVOID = 1028;
        /// <summary>
        /// 查看占领城市效果
        /// </summary>
        public const int CLICK_OCCUPOTION_CITYS = 1030;
        /// <summary>
        /// 集结
        /// </summary>
        public const int CLICK_ASSEMBLY = 1031;
        /// <summary>
        /// 取消集结
        /// </summary>
        public const int CLICK_CANCEL_ASSEMBLY = 1032;
        /// <summary>
        /// 城市升级
        /// </summary>
        public const int CLICK_CITYS_UPGRADE = 1033;
        /// <summary>
        /// 查看迁城活动
        /// </summary>
        public const int CLICK_MOVECITY_ACTIVITY = 1034;
        /// <summary>
        /// 外交-和平请愿
        /// </summary>
        public const int CLICK_HELP_PEACE = 1035;
        /// <summary>
        /// 外交-发起战争
        /// </summary>
        public const int CLICK_HELP_WAR = 1036;
        /// <summary>
        /// 升级j0级
        /// </summary>
        public const int CLICK_CITY_DEFEND_UPGRADE = 1037;
        /// <summary>
        /// 请求建造
        /// </summary>
        public const int CLICK_BUILD_PERSONAL = 1038;
        /// <summary>
        /// 查看建筑
        /// </summary>
        public const int CLICK_PERSONAL_INFO = 1039;
        /// <summary>
        /// 采集
        /// </summary>
        public const int CLICK_CaiJi = 1047;
        /// <summary>
        /// 搜索
        /// </summary>
        public const int CLICK_SEARCH = 1048;
        /// <summary>
        ///打捞
        /// </summary>
        public const int CLICK_SALVAGE = 1049;
        /// <summary>
        /// 训练
        /// </summary>
        public const int CLICK_TRAIN = 1050;
        /// <summary>
        /// 点击切磋
        /// </summary>
        public const int CLICK_PVP = 1051;
        /// <summary>
        /// 寻找宝藏
        /// </summary>
        public const int CLICK_SEARCH_TREASURE = 1052;
        /// <summary>
        /// 寻找秘密
        /// </summary>
        public const int CLICK_SECRETS = 1053;
        /// <summary>
        /// 寻访名师
        /// </summary>
        public const int CLICK_ADDRESSING = 1054;
        /// <summary>
        /// 探测
        /// </summary>
        public const int CLICK_PROBE = 1055;

        /// <summary>
        /// 显示类型
        /// </summary>
        public enum ShowButtonType
        {
            /// <summary>
            /// 未知
            /// </summary>
            None = -1,
            /// <summary>
            /// 主城-我的
            /// </summary>
            MainCity_Mine = 0,
            /// <summary>
            /// Alias with the same value as MainCity_Mine, so a switch or dictionary lookup on
            /// either name hits the same entry; ShowStyleList registers the value once, under
            /// MainCity_Mine.
            /// </summary>
            MainCity = MainCity_Mine,
            /// <summary>
            /// 主城-敌方
            /// </summary>
            MainCity_Enemy = 1,
            /// <summary>
            /// 格子-不可操作
            /// </summary>
            Tile_None = 2,
            /// <summary>
            /// 格子-敌方
            /// </summary>
            Tile_Enemy = 3,
            /// <summary>
            /// 格子-同盟
            /// </summary>
            Tile_Ally = 4,
            /// <summary>
            /// 格子-我方
            /// </summary>
            Tile_Mine = 5,
            /// <summary>
            /// 格子-建造
            /// </summary>
            Tile_Build = 6,
            /// <summary>
            /// 格子-城侯
            /// </summary>
            NPC_City = 7,
            /// <summary>
            /// 格子-堡垒建造
            /// </summary>
            Alliance_FortBuild = 8,
            /// <summary>
            /// 格子-堡垒
            /// </summary>
            Alliance_Fort = 9,
            /// <summary>
            /// 格子-据点-我的
            /// </summary>
            SubCity_Mine = 10,
            /// <summary>
            /// 位址-附属城我的
            /// </summary>
            FuShuCity_Mine = 11,
            /// <summary>
            /// 格子-据点-敌方(同盟)
            /// </summary>
            Alliance_City = 12,
            /// <summary>
            /// 格子-据点-敌方(同盟)蛮夷
            /// </summary>
            Alliance_CitySA = 13,
            /// <summary>
            /// 同盟城市NPC据点
            /// </summary>
            NPC_CitySA = 14,
            /// <summary>
            /// 海洋
            /// </summary>
            Ocean = 15,
            /// <summary>
            /// 港口
            /// </summary>
            Port = 16,
            /// <summary>
            /// 同盟金钱矿
            /// </summary>
            AllianceGold = 17,
            /// <summary>
            /// 自家同盟城市NPC据点
            /// </summary>
            Wonder = 18,
            /// <summary>
            /// Members from here up to Alliance_Build have implicit values that count up from
            /// Wonder, so Product is 19, Castle 20 and Res_BARRACKS 34. OnClickCityState sends
            /// mCurrentShowType as a plain int, so inserting a member in this run shifts the value
            /// of every member after it, up to the explicitly numbered Alliance_Build.
            /// </summary>
            Product,
            //制作大师
            Castle,
            //诸葛神石
            Info,
            //情报机构
            Arena,
            //竞技场
            AllianceWonder,
            //自家同盟城市NPC据点
            //联盟远古遗迹
            Guard,         //警戒塔
            /// <summary>
            /// Base follows Guard implicitly and is 25; GetAllianceFortType returns it for the
            /// military CityType.
            /// </summary>
            Base,          //军营
            /// <summary>
            /// 活动-NPC首都
            /// </summary>
            NPC_City_Activity,
            /// <summary>
            /// BIGGuard takes the implicit value 27 and is what GetAllianceFortType returns for the
            /// large watchtower CityType.
            /// </summary>
            BIGGuard,
            Spring_Holy,   // 神水圣殿
            Res_Holy,      // 物资圣殿
            Res_131,       // 哨塔
            Res_132,       // 堡垒
            Res_133,       // 投石车
            Res_134,       // 战略资料馆
            Res_BARRACKS, //兵营
            /// <summary>
            /// Numbering restarts explicitly at 40, leaving 35 to 39 unassigned. GetFortShowType
            /// returns this value for CityType values 101 to 147 whose alliance name matches the
            /// player's guild.
            /// </summary>
            Alliance_Build = 40,
            /// <summary>
            /// 个人建筑
            /// </summary>
            Personal_Build = 41,
        };

        /// <summary>
        /// Button style currently on screen. ShowButtonByType hides it before swapping in the next
        /// one, and because TryGetValue writes its out parameter, this becomes null whenever the
        /// new show type has no registered style.
        /// </summary>
        private RedeployStyle mStyle;
        /// <summary>
        /// 资源块序列化对象
        /// </summary>
        private ResourcesBlockSerializer mBlockSer;
        /// <summary>
        /// 大区域序列化
        /// </summary>
        private WorldAreaSerializer mWorldAreaSer;
        /// <summary>
        /// 地块buff配表
        /// </summary>
        private TerrainBuffSerializer mTerrainBuffSerializer;

        /// <summary>
        /// Climate buff table; it is sent only in the VarStore that ShowTitleInfo builds for tiles
        /// that resolve to a building, not in the one for plain blocks.
        /// </summary>
        private ClimateBuffSerializer mClimateSer;

        /// <summary>
        /// 重定位按钮表序列化
        /// </summary>
        private RedeployButtonSerializer mRedeployButtonSer;
        /// <summary>
        /// 详细描述
        /// </summary>
        private RedeployTipsSerializer mTipsSer;
        /// <summary>
        /// Owns the Tips child object. Every tips style in ShowTipsStyleList is constructed with
        /// this one instance, Update clears it when the selected coordinates change, and OnDestroy
        /// destroys it after the styles.
        /// </summary>
        private RedeployTipsManager mTipsManager;

        /// <summary>
        /// Root rect of the panel: LookAtBuild is attached to it, SetDefaultPos parks it, and
        /// UpdatePos anchors it over the tile.
        /// </summary>
        private RectTransform mUIRect;
        private RectTransform mUISubGoRect;
        /// <summary>
        /// Template button under UI/SubGo/btns. OnStart hides it and passes it to every
        /// RedeployStyle constructor.
        /// </summary>
        private GameObject mButtonItem;
        /// <summary>
        /// Favourite toggle. Its click goes to OnClickCollect, which either removes the favourite
        /// or opens the collect sub-panel, depending on mbCollected.
        /// </summary>
        private UnityEngine.UI.Button mBtnCollect;

        /// <summary>
        /// Icon on the favourite button. Update switches its sprite between the favourite and
        /// cancel-favourite sprites to match mbCollected.
        /// </summary>
        private CImage mImageCollect;
        private UnityEngine.UI.Button mBtnShare;
        /// <summary>
        /// Mail button inside the tips list. ShowTitleInfo decides whether it is visible through
        /// SetInterActBtns, and its click goes to OnClickMail.
        /// </summary>
        private UnityEngine.UI.Button mBtnMail;
        /// <summary>
        /// Button whose click goes to OnClickOtherLord. It sends the owner name from the detail
        /// info.
        /// </summary>
        private UnityEngine.UI.Button mBtnOtherLord;

        /// <summary>
        /// Text, background and line children under Tips. They are looked up in OnStart alongside
        /// the tips manager.
        /// </summary>
        private GameObject mTextItem;
        private GameObject mItemBG;
        private GameObject mItemLine;
        /// <summary>
        /// Tips style chosen by CityType in ShowTipsInfo. UpdateTileDetailUI feeds it the detail
        /// info, but only when it is not null.
        /// </summary>
        private RedeployTipsStyle mTipsStyle;

        /// <summary>
        /// Building at the tapped tile, resolved by ShowTitleInfo. It is null for plain blocks and
        /// for city type 0. Most click handlers branch on it to tell a building target from a bare
        /// tile.
        /// </summary>
        protected WorldBuildInfo mBuildInfo;
        /// <summary>
        /// Tile component from index 1 of the Update VarStore. It supplies data coordinates,
        /// resource id and level, terrain layer, area id and local position.
        /// </summary>
        private Tile mTile;
        /// <summary>
        /// TileInfo from index 0 of the Update VarStore. It supplies server coordinates, CityType,
        /// adscription and BuildId, and holds the avoid-war time for bare tiles.
        /// </summary>
        private TileInfo mTileInfo;
        /// <summary>
        /// Detail info for the current tile. It is taken from the cache or set when
        /// UpdateTileDetail receives it. Handlers that need an owner name or a garrison return
        /// early while it is null.
        /// </summary>
        private TileDetailInfo mTileDetailInfo;

        /// <summary>
        /// Attack state copied from ArmyInfoService in OnCanAttact. Update resets it to Init for
        /// each new tile.
        /// </summary>
        private ArmyInfoService.eCanAttack eCanAttatck = ArmyInfoService.eCanAttack.Init;
        /// <summary>
        /// Reset to true by Update for each tile and overwritten by CanAttatckByArmy when
        /// ArmyInfoService is running.
        /// </summary>
        private bool bCanAttack = false;

        /// <summary>
        /// Title labels. UpdateTileDetailUI blanks all four before ShowTitleInfo refills the
        /// position, level and province, and the detail block refills the durability.
        /// </summary>
        private CText mTextPos;
        private CText mTextLevel;
        private CText mTextDurability;
        /// <summary>
        /// Durability bar. It holds the current value divided by the total, or 0 when the total is
        /// not positive.
        /// </summary>
        private Slider mSliderDuirability;
        private CText mTextProvince;

        /// <summary>
        /// Tips container. Update turns it on at the end of every pass that had a VarStore.
        /// </summary>
        private GameObject mTips;
        /// <summary>
        /// Fade and slide tweens on SubGo. Update restarts both only when the resolved coordinates
        /// differ from the previous tile's.
        /// </summary>
        private TweenAlpha mPanelTweenAlpha;
        private TweenTransform mPanelTweenTransform;

        /// <summary>
        /// Collect-position sub-UI. Update closes it, if it exists, each time a tile is loaded.
        /// </summary>
        private GameObject mCollectPosObj;
        private CollectPosUI mCollectPosUI;

        /// <summary>
        /// 点击X坐标
        /// </summary>
        private int mnDatax;
        /// <summary>
        /// 点击Y坐标
        /// </summary>
        private int mnDatay;

        /// <summary>
        /// CityType of the TileInfo stored as an int. OnClickJianZao and OnClickBuildPersonal send
        /// it as the build type after the coordinates.
        /// </summary>
        private int mnBuildType;
        /// <summary>
        /// Whether CollectPosService holds the current coordinates. It stays false when that
        /// service is not running, and it decides both the favourite icon and the branch
        /// OnClickCollect takes.
        /// </summary>
        private bool mbCollected;
        /// <summary>
        /// Server coordinates copied from TileInfo in Update. Unlike mnDatax/mnDatay, ShowTitleInfo
        /// never rewrites them to a building anchor. GetMineCity, GetMineExtraCity and
        /// OnClickDiaoDong look up cities by them.
        /// </summary>
        private int nCityDatax;
        private int nCityDatay;
        /// <summary>
        /// 点击地块类型
        /// </summary>
        private int mnResType;
        /// <summary>
        /// 点击地块等级
        /// </summary>
        private int mnResLv;
        /// <summary>
        /// 点击格子的省
        /// </summary>
        private int mnSupRegionID;
        /// <summary>
        /// Area id of the tile. It drives the region and province names, the ruins-battle
        /// visibility checks, alliance-build permission, the area-table lookup for occupation
        /// effects, and several event payloads.
        /// </summary>
        private int mnRegionId;
        /// <summary>
        /// World position of the tile, converted from the tile's local UI position in Update.
        /// UpdatePos projects it to screen space, and LookAtBuild receives it in Update and OnShow.
        /// </summary>
        private Vector3 mTileUIPos;
        /// <summary>
        /// Show type GetShowType chose for the current tile. Besides picking the button style,
        /// OnClickCityState forwards it as an int.
        /// </summary>
        private ShowButtonType mCurrentShowType;

        /// <summary>
        /// Component added to the root UI object in OnStart. Update calls UpdatePos on it with each
        /// new tile position, OnShow calls Init on it, and OnDestroy destroys it.
        /// </summary>
        private LookAtBuild lookAt;
        /// <summary>
        /// Terrain layer of the tile. Layer 0, River and Lake take separate paths in ShowTitleInfo,
        /// InitShareContent, Update and bCanAllianceBuild.
        /// </summary>
        private LayerSetting.TypeEnum mLayerType;

        /// <summary>
        /// One button style per show type, built once in OnStart and hidden and destroyed in
        /// OnDestroy. A show type missing from this map leaves no button style active.
        /// </summary>
        private Dictionary<ShowButtonType, RedeployStyle> ShowStyleList;

        /// <summary>
        /// Tips style per CityType. Several city types map to TipsCityCStyle, but each entry gets
        /// its own instance, so destroying one does not affect the others.
        /// </summary>
        private Dictionary<CityType, RedeployTipsStyle> ShowTipsStyleList;

        /// <summary>
        /// Share and collect payload fields, recomputed by InitShareContent after every tips style
        /// change. The name may hold a text key such as River or UICityNameMain rather than display
        /// text.
        /// </summary>
        private string mShareTileName;
        private string mShareTileOwnerName;
        private string mShareTileLv;

        /// <summary>
        /// Passes the panel name to the IPanel base. No child lookup happens until OnStart.
        /// </summary>
        public RedeployPanel()
            : base("RedeployPanel", true)
        {
        }
        /// <summary>
        /// Resolves child objects by path under UI/SubGo, wires the four optional buttons, and
        /// builds both style dictionaries. The paths must match the prefab hierarchy. The null
        /// checks cover the four buttons and mUIRect, but fields such as mButtonItem, mImageCollect
        /// and mSliderDuirability are used later without one.
        /// </summary>
        public override void OnStart()
        {
            // The root rect and SubGo are resolved first because LookAtBuild is attached to the
            // root and every other path lives under SubGo.
            this.mUIRect = base.GetChild<RectTransform>("UI");
            this.mUISubGoRect = base.GetChild<RectTransform>("UI/SubGo");
            if (mUIRect != null)
            {
                // LookAtBuild is added at runtime rather than expected on the prefab. OnDestroy
                // destroys this component, but not the GameObject.
                this.lookAt = mUIRect.gameObject.AddComponent<LookAtBuild>();
            }
            this.mButtonItem = base.GetChild("UI/SubGo/btns/Button");
            // Hides the template so it never shows as a stray button of its own. The styles only
            // receive it as a reference.
            this.mButtonItem.gameObject.SetActive(false);
            this.mTextPos = base.GetChild<CText>("UI/SubGo/Title/pos");
            this.mTextLevel = base.GetChild<CText>("UI/SubGo/Title/level");
            this.mTextDurability = base.GetChild<CText>("UI/SubGo/Title/durability/value");
            this.mTextProvince = base.GetChild<CText>("UI/SubGo/Title/province");
            this.mSliderDuirability = base.GetChild<Slider>("UI/SubGo/Title/durability");
            this.mTips = base.GetChild("UI/SubGo/Tips");
            this.mPanelTweenAlpha = base.GetChild<TweenAlpha>("UI/SubGo");
            this.mPanelTweenTransform = base.GetChild<TweenTransform>("UI/SubGo");

            // Each of the four buttons is optional. A listener is added only when the path
            // resolves, and OnDestroy removes listeners under the same null checks.
            this.mBtnCollect = base.GetChild<UnityEngine.UI.Button>("UI/SubGo/BtnCollect");
            if (this.mBtnCollect != null)
            {
                this.mBtnCollect.onClick.AddListener(
                   new UnityEngine.Events.UnityAction(OnClickCollect)
               );
            }

            // Favourite icon. Update changes its sprite without a null check, so this path has to
            // resolve before any tile is shown.
            this.mImageCollect = base.GetChild<CImage>("UI/SubGo/BtnCollect/Icon");

            this.mBtnShare = base.GetChild<UnityEngine.UI.Button>("UI/SubGo/BtnShare");
            if (this.mBtnShare != null)
            {
                this.mBtnShare.onClick.AddListener(
                   new UnityEngine.Events.UnityAction(OnClickShare)
               );
            }

            // The mail button sits inside the tips list subtree, not under SubGo's direct children
            // like the collect and share buttons.
            this.mBtnMail = base.GetChild<UnityEngine.UI.Button>("UI/SubGo/Tips/RedeployTipsListSubUIR/MailButton");
            if (this.mBtnMail != null)
            {
                this.mBtnMail.onClick.AddListener(
                   new UnityEngine.Events.UnityAction(OnClickMail)
               );
            }

            // Other-lord button. Its handler is private, so only this listener reaches it.
            this.mBtnOtherLord = base.GetChild<UnityEngine.UI.Button>("UI/SubGo/OtherButton");
            if (this.mBtnOtherLord != null)
            {
                this.mBtnOtherLord.onClick.AddListener(
                   new UnityEngine.Events.UnityAction(OnClickOtherLord)
               );
            }

            // The button table must be loaded before the styles below, because each style
            // constructor receives it.
            this.mRedeployButtonSer = API.Serial.GetSerializer<RedeployButtonSerializer>();
            ShowStyleList = new Dictionary<ShowButtonType, RedeployStyle>();
            // Each style receives the panel, the template button and the button table. Show types
            // with no entry here, such as None, Alliance_Fort, Product or the watchtower types,
            // leave the button area empty when selected.
            ShowStyleList.Add(ShowButtonType.MainCity_Mine, new MineMainCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.MainCity_Enemy, new EnemyMainCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Tile_None, new TileNoneStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Tile_Enemy, new TileEnemyStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Tile_Ally, new TileAllyStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Tile_Mine, new TileMineStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.NPC_City, new NpcCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.NPC_City_Activity, new NpcCityActivityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Alliance_Build, new AllianceBuildStyle(this, mButtonItem, mRedeployButtonSer));
            // Tile_Build maps to the alliance construction style; the separate Alliance_Build
            // value maps to AllianceBuildStyle just above.
            ShowStyleList.Add(ShowButtonType.Tile_Build, new AllianceConstructionStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.SubCity_Mine, new SubCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.FuShuCity_Mine, new FuShuCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Alliance_City, new AllianceCityStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Wonder, new WonderStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.AllianceWonder, new AllianceWonderStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Alliance_CitySA, new AllianceCitySAStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.NPC_CitySA, new NpcCitySAStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Ocean, new OceanStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Port, new PortStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.AllianceGold, new AllianceGoldStyle(this, mButtonItem, mRedeployButtonSer));
            ShowStyleList.Add(ShowButtonType.Personal_Build, new PersonalBuildStyle(this, mButtonItem, mRedeployButtonSer));
            // Serializers cached for ShowTitleInfo and the tips VarStores. ShowTitleInfo,
            // InitShareContent and OnClickCitySOccupationEffect reload the block and area tables
            // if they are null.
            this.mBlockSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            this.mTerrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            this.mWorldAreaSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            this.mClimateSer = API.Serial.GetSerializer<ClimateBuffSerializer>();


            this.mTipsSer = API.Serial.GetSerializer<RedeployTipsSerializer>();
            this.mTextItem = base.GetChild("UI/SubGo/Tips/text");
            this.mItemBG = base.GetChild("UI/SubGo/Tips/bg");
            this.mItemLine = base.GetChild("UI/SubGo/Tips/imgLine");
            ShowTipsStyleList = new Dictionary<CityType, RedeployTipsStyle>();
            // The tips manager must exist before the tips styles, which all take it in their
            // constructors.
            this.mTipsManager = new RedeployTipsManager(base.GetChild("UI/SubGo/Tips"), mTipsSer);
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_S, new TipsCitySStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_ALLIANCEGOLD, new TipsAllianceGoldStyle(this, mTipsManager));
            // City types C_0 to C_4, A, B and ISLAND all use TipsCityCStyle, each with its own
            // instance.
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_C_0, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_C_1, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_C_2, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_C_3, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_C_4, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_A, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_B, new TipsCityCStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_BLOCK, new TipsBlockStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_OCEAN, new TipsOceanStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_BRIDGE, new TipsBridgeStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_PORT, new TipsPortStyle(this, mTipsManager));
            ShowTipsStyleList.Add(CityType.CONF_CITY_TYPE_ISLAND, new TipsCityCStyle(this, mTipsManager));
            // Fills every CityType from CONF_CITY_TYPE_MIN up to value 147 inclusive with the
            // alliance-build tips style. Dictionary.Add throws on a duplicate key, so these ranges
            // must not overlap each other or any explicit entry above, or OnStart fails partway
            // through.
            for (CityType type = CityType.CONF_CITY_TYPE_MIN; (int)type <= 147; type++)
            {
                ShowTipsStyleList.Add(type, new TipsAllianceBuildStyle(this, mTipsManager));
            }
            // Wonder tips cover everything from CONF_CITY_TYPE_WONDER_1 up to value 48 inclusive.
            for (CityType type = CityType.CONF_CITY_TYPE_WONDER_1; (int)type <= 48; type++)
            {
                ShowTipsStyleList.Add(type, new TipsWonder1Style(this, mTipsManager));
            }
            // Personal building tips cover CONF_CITY_TYPE_PERSONAL_MIN up to 252, the same upper
            // bound GetShowType uses for Personal_Build.
            for (CityType type = CityType.CONF_CITY_TYPE_PERSONAL_MIN; (int)type <= 252; ++type)
            {
                ShowTipsStyleList.Add(type, new TipsPersonalBuildStyle(this, mTipsManager));
            }
            // Starts parked until the first OnShow loads a tile.
            SetDefaultPos();
        }

        /// <summary>
        /// 面板打开（UIService.Open接口调用后触发）
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            // The order matters. The panel is parked first, Update then loads the tile and
            // computes mTileUIPos, and only after that does lookAt.Init receive the new position.
            SetDefaultPos();
            Update(varStore);
            // A panel whose root rect did not resolve has no LookAtBuild, so positioning is
            // skipped.
            if (lookAt != null)
            {
                lookAt.Init(mTileUIPos, Canvas);
            }

            // The VarStore has already been consumed by Update, so the base receives null.
            base.OnShow(null);
        }

        /// <summary>
        /// Moves the root rect to GameDefine.VECOTR3_MAX. Assigning the Vector3 to the Vector2
        /// anchoredPosition drops its z component.
        /// </summary>
        private void SetDefaultPos()
        {
            if (mUIRect != null)
            {
                mUIRect.anchoredPosition = GameDefine.VECOTR3_MAX;
            }
        }

        /// <summary>
        /// Scans a freshly queried CityRecord for an exact position match. It returns the first
        /// matching uid, or string.Empty when nothing matches, so callers get an empty string
        /// rather than null.
        /// </summary>
        private string GetCityUid(int nX, int nY)
        {
            CityRecord record = new CityRecord();
            record.QueryData();
            for (int i = 0; i < record.Data.Count; i++)
            {
                if (record.Data[i].nPosX == nX && record.Data[i].nPosY == nY)
                {
                    return record.Data[i].strUID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Per-frame event handler; its only work is to re-anchor the panel.
        /// </summary>
        private void OnEnterFramePos(BubbleEventBase bEvent)
        {
            UpdatePos();
        }

        /// <summary>
        /// Projects mTileUIPos through the UI camera to screen space, then into the canvas rect's
        /// local space using the canvas camera. If the root rect or the UI camera is missing, or
        /// the conversion returns false, the previous anchored position stays.
        /// </summary>
        public void UpdatePos()
        {
            if (this.mUIRect != null && UICamera.mainCamera != null)
            {
                Vector3 vectorScreenPos = UICamera.mainCamera.WorldToScreenPoint(this.mTileUIPos);
                Vector2 point;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, vectorScreenPos, Canvas.worldCamera, out point))
                {
                    this.mUIRect.anchoredPosition = point;
                }
            }
        }

        /// <summary>
        /// Asks the buff service for the tile's buff only when none is stored for its server
        /// coordinates, so repeated taps on one tile do not resend the query. The UI refresh runs
        /// even for null detail: it clears the labels and redraws the title from the cached
        /// TileInfo.
        /// </summary>
        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            TileBuffDataSvr bufService = API.DataService.Get<TileBuffDataSvr>();
            // Every link in the chain is null-checked, so a missing service, missing detail or
            // missing tileInfo simply skips the buff request.
            if (null != bufService && null != tileDetailInfo && null != tileDetailInfo.tileInfo && null == bufService.GetBuff(tileDetailInfo.tileInfo.ServerX, tileDetailInfo.tileInfo.ServerY))
            {
                bufService.QueryTileBuff(tileDetailInfo.tileInfo);
            }
            // Runs whether or not the buff query was sent.
            UpdateTileDetailUI(tileDetailInfo);
        }

        /// <summary>
        /// Blanks the four title labels, redraws the title from the cached tile state, and then, if
        /// detail info is present, fills durability, relation, owner and timers and refreshes the
        /// tips.
        /// </summary>
        private void UpdateTileDetailUI(TileDetailInfo tileDetailInfo)
        {
            if (mTextProvince != null)
                mTextProvince.text = string.Empty;
            if (mTextPos != null)
                mTextPos.text = string.Empty;
            if (mTextLevel != null)
                mTextLevel.text = string.Empty;
            if (mTextDurability != null)
                mTextDurability.text = string.Empty;
            // ShowTitleInfo must run before the detail block, because it sets mBuildInfo and
            // mTipsStyle, which the later steps read and write.
            if (mTileInfo != null)
                ShowTitleInfo(mnResType, mnResLv, mLayerType, mTileInfo, mnRegionId);

            // With null detail, the previous mTileDetailInfo is kept as it was.
            if (tileDetailInfo != null)
            {
                this.mTileDetailInfo = tileDetailInfo;
                // A zero or negative total would divide by zero, so the bar shows empty. Otherwise
                // it is current over total: for example, 450 of 1000 gives 0.45.
                if (mTileDetailInfo.nBuildTotalValue <= 0)
                {
                    mSliderDuirability.value = 0;
                }
                else
                {
                    mSliderDuirability.value = (float)mTileDetailInfo.nBuildCurValue / (float)mTileDetailInfo.nBuildTotalValue;
                }

                // A total of exactly 0 is logged with the server coordinates, but processing
                // continues.
                if (this.mTileDetailInfo.nBuildTotalValue == 0)
                {
                    LogHelper.LogError("nBuildTotalValue is Zero at RedployPanel.UpdateInfo()" + "(" + this.mTileDetailInfo.ServerX + ", " + this.mTileDetailInfo.ServerY + ")");
                }

                // Copies the fresh durability onto the building record that ShowTitleInfo
                // resolved.
                if (this.mBuildInfo != null)
                {
                    this.mBuildInfo.BuildCurValue = mTileDetailInfo.nBuildCurValue;
                    this.mBuildInfo.BuildTotalValue = mTileDetailInfo.nBuildTotalValue;
                }

                RuinsBattleDataService ruinsService = API.DataService.Get<RuinsBattleDataService>();
                // Cities of type 1 to 8 owned by someone else, at a position
                // RuinsBattleDataService reports as invisible, show only a floored percentage: 450
                // of 1000 gives 45%, and 999 of 1000 gives 99%. Every other case shows both
                // numbers through UIFacility3.
                if (ruinsService != null && this.mTileDetailInfo.tileInfo != null && (int)this.mTileDetailInfo.tileInfo.CityType >= 1 && (int)this.mTileDetailInfo.tileInfo.CityType <= 8 && this.mTileDetailInfo.strOwnerName != API.Role.Name && ruinsService.InvisiblePosInfo(this.mTileDetailInfo.ServerX, this.mTileDetailInfo.ServerY))
                {
                    mTextDurability.text = API.StringHelper.StringBuilder(Mathf.FloorToInt((mTileDetailInfo.nBuildCurValue * 100.0f) / (float)this.mTileDetailInfo.nBuildTotalValue).ToString(), "%");
                }
                else
                {
                    mTextDurability.text = API.Text.GetUIString("UIFacility3", this.mTileDetailInfo.nBuildCurValue, this.mTileDetailInfo.nBuildTotalValue);
                }
                // The relation, owner and timer updates happen only while a tips style is active,
                // since they end in SetAdscription and ShowInfo on it.
                if (mTipsStyle != null)
                {
                    // Relation text is filled only for a named alliance that differs from the
                    // player's guild and whose relation is not GUILD_RELATION_NULL. In any other
                    // case the field keeps whatever the detail info already held.
                    WorldRegionService worldRegionService = API.DataService.Get<WorldRegionService>();
                    eGuideRelation relation = worldRegionService.GetRelationByAllianceName(mTileDetailInfo.notFormatAllianceName);
                    if (!string.IsNullOrEmpty(this.mTileDetailInfo.strAllianceName) && !this.mTileDetailInfo.strAllianceName.Equals(API.Role.GuildName) && relation != eGuideRelation.GUILD_RELATION_NULL)
                    {
                        this.mTileDetailInfo.strAllianceRelation = API.DataService.Get<AllianceService>().GetGuildRelation(relation);
                    }

                    // With no owner name, it falls back to the player name on the building at the
                    // area's centre. If the area cannot be found, the method returns before
                    // SetAdscription and ShowInfo, so the tips are not refreshed for this detail.
                    if (string.IsNullOrEmpty(this.mTileDetailInfo.strOwnerName))
                    {
                        Area area = WorldMapManager.Instance.GetArea(this.mnDatax, this.mnDatay);
                        if (area == null)
                        {
                            LogHelper.LogError("nBuildTotalValue is Zero at RedployPanel.UpdateInfo() by x = " + this.mnDatax + ",y = " + this.mnDatay);
                            return;
                        }
                        // The area centre, not the tapped cell, is where the owning building is
                        // looked up.
                        IntVector2 v2 = area.center;
                        WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)v2.x, (ushort)v2.y);
                        if (build == null || string.IsNullOrEmpty(build.PlayerName))
                        {
                            this.mTileDetailInfo.strOwnerName = string.Empty;
                        }
                        else
                        {
                            this.mTileDetailInfo.strOwnerName = build.PlayerName;
                        }
                    }
                    // Avoid-war and marshall timers go onto the building when there is one. For a
                    // bare tile, only the avoid-war time goes onto the TileInfo. The avoid,
                    // force-attack and marshall handlers later compare these values against server
                    // time.
                    if (this.mBuildInfo != null)
                    {
                        this.mBuildInfo.AvoidWarTime = this.mTileDetailInfo.lAvoidWarTime;
                        this.mBuildInfo.AvoidWarCoolTime = this.mTileDetailInfo.lAvoidWarCoolTime;
                        this.mBuildInfo.AllianceMarshall = mTileDetailInfo.lAllianceMarshall;
                        this.mBuildInfo.AllianceMarshallCoolTime = mTileDetailInfo.lAllianceMarshallCoolTime;
                    }
                    else if (this.mTileInfo != null)
                    {
                        this.mTileInfo.AvoidWarTime = this.mTileDetailInfo.lAvoidWarTime;
                    }
                    // The adscription has to be set before ShowInfo renders, so the tips see this
                    // detail's owner and relation.
                    mTipsStyle.SetAdscription(this.mTileDetailInfo);
                    mTipsStyle.ShowInfo();
                }
            }
        }

        /// <summary>
        /// Returns false when CityInfoService is not running; otherwise it returns the service's
        /// answer for the current coordinates.
        /// </summary>
        private bool CanAttatckByCity()
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                return API.DataService.Get<CityInfoService>().GetCanAttackByPos(this.mnDatax, this.mnDatay);
            }
            return false;
        }

        /// <summary>
        /// Leaves bCanAttack unchanged when ArmyInfoService is not running.
        /// </summary>
        private void CanAttatckByArmy()
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                bCanAttack = API.DataService.Get<ArmyInfoService>().GetCanAttackByPos(this.mnDatax, this.mnDatay);
            }
        }

        /// <summary>
        /// 更新城市信息UI显示
        /// </summary>
        private void ShowTitleInfo(int resType, int resLevel, LayerSetting.TypeEnum type, TileInfo tileInfo, int mnRegionId)
        {
            // Without the map manager nothing can be resolved, so the labels stay as
            // UpdateTileDetailUI cleared them.
            if (WorldMapManager.Instance == null)
            {
                return;
            }
            // The position label shows mini-map coordinates converted from the data coordinates,
            // not the raw data values.
            IntVector2 start = WorldMapManager.Instance.DataCoordToMiniMap(mnDatax, mnDatay);


            if (mTextPos != null)
            {
                // Inside a region or at a position RuinsBattleDataService reports as invisible,
                // both coordinates are replaced with the question-mark text. When that service is
                // not running, the real coordinates always show.
                if (API.DataService.StateRunning<RuinsBattleDataService>())
                {
                    if (API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(mnRegionId) ||
                               API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo((int)tileInfo.ServerX, (int)tileInfo.ServerY))
                    {
                        mTextPos.text = API.Text.GetUIString("UIRedeploy_Info", API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask"));
                    }
                    else
                    {
                        mTextPos.text = API.Text.GetUIString("UIRedeploy_Info", start.x, start.y);
                    }
                }
                else
                {
                    mTextPos.text = API.Text.GetUIString("UIRedeploy_Info", start.x, start.y);
                }

            }

            //大区域判断
            int parent = 0;
            // Default region city name for the tapped cell. Area types M, N and K, and the parent
            // rule below, may replace it.
            string tempgrid = WorldMapManager.Instance.GetRegionCityName(mnDatax, mnDatay);

            // Stops before the province label and tips when the first tile map is not loaded, so
            // mBuildInfo and mTipsStyle keep their values from the previous tile.
            if (TileMap.list[0] == null)
            {
                return;
            }
            // The area's parent is read only when the area exists; otherwise parent stays 0 and
            // the main-city rule below cannot apply.
            Area area = TileMap.list[0].mapData.GetAreaByIndex((ushort)mnRegionId);
            if (area != null)
            {
                parent = area.parent;
            }
            //针对资源点
            if (area != null)
            {
                // For area types M, N and K, the region name is looked up two cells further along
                // both axes from the tapped cell.
                if (area.type == AreaType.M || area.type == AreaType.N || area.type == AreaType.K)
                {
                    tempgrid = WorldMapManager.Instance.GetRegionCityName(mnDatax + 2, mnDatay + 2);
                }
            }
            //通过parent 获取省级
            mnSupRegionID = WorldMapManager.Instance.GetRegionProvinceId(mnRegionId);
            // The province id just stored in mnSupRegionID is also what the marshall handlers
            // send. Here its display name forms the first half of the province label.
            string SupString = API.Text.GetRegionName(mnSupRegionID);
            //对主城需特殊处理
            if (parent >= CLICK_CHUZHEN && parent < 100*100+30)
            {
                // A parent from 1001 (the value of CLICK_CHUZHEN) up to 10029 is split into a city
                // part and a region part. For example, parent 5012 gives nCity 5 and nGird 12,
                // which produces the key City-S5-R12.
                int nCity = parent / 1000;
                int nGird = parent % 1000;
                tempgrid = API.StringHelper.StringBuilder("City-S", nCity, "-R", nGird);
            }
            string area_str = API.Text.GetRegionString(tempgrid);
            if (mTextProvince != null)
            {
                // The province and area names are joined with a dash, then the result is passed
                // through GetRegionString a second time.
                string strProvince = API.StringHelper.StringBuilder(SupString, '-', area_str);
                mTextProvince.text = API.Text.GetRegionString(strProvince);
            }

            // mapName stays empty unless one of the two branches below fills it.
            string mapName = string.Empty;
            // Plain blocks and city type 0 have no building, so mBuildInfo is cleared. The tips
            // VarStore carries, in this order, the tile, the block table, resource type and level,
            // region id, and layer.
            if (tileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK || (int)(tileInfo.CityType) == 0)
            {
                this.mBuildInfo = null;
                mTileInfo = tileInfo;
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(tileInfo);
                varStore.AddObject(this.mBlockSer);
                varStore.AddInt(resType);
                varStore.AddInt(resLevel);
                varStore.AddInt(mnRegionId);
                varStore.AddInt((int)mLayerType);

                // The mail button stays hidden for tiles with adscription 0, the player's own
                // tiles, and resource type 100. It shows for every other adscription.
                if ((int)tileInfo.Adscription == 0 || tileInfo.Adscription == TileAds.GRID_BELONG_SELF || resType == 100)
                {
                    SetInterActBtns(false);
                }
                else
                {
                    SetInterActBtns(true);
                }
                //解锁地图显示
                if (resLevel < 2)
                {
                    // Level 0 or 1 tiles on a river, layer 0 or lake show a water name and the
                    // ocean tips style, and return before the block table is consulted. Level 0 or
                    // 1 tiles on any other layer fall through to the table lookup.
                    if (type == LayerSetting.TypeEnum.River)
                    {
                        if (mTextLevel != null)
                        {
                            mTextLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString("River"), " ", API.Text.GetUIString("UIUnLockRegion007", resLevel));
                        }
                        ShowTipsInfo(varStore, CityType.CONF_CITY_TYPE_OCEAN);
                        return;
                    }
                    else if ((int)type == 0)
                    {
                        if (mTextLevel != null)
                        {
                            mTextLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString("Redeploy_Tip_ResourceDesc4"), " ", API.Text.GetUIString("UIUnLockRegion007", resLevel));
                        }
                        ShowTipsInfo(varStore, CityType.CONF_CITY_TYPE_OCEAN);
                        return;
                    }
                    else if (type == LayerSetting.TypeEnum.Lake)
                    {
                        if (mTextLevel != null)
                        {
                            mTextLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString("Lake"), " ", API.Text.GetUIString("UIUnLockRegion007", resLevel));
                        }
                        ShowTipsInfo(varStore, CityType.CONF_CITY_TYPE_OCEAN);
                        return;
                    }
                }

                // Reloads the block table if the cached serializer is null.
                if (mBlockSer == null)
                {
                    this.mBlockSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }
                // Block rows are keyed by resource type and level together.
                ResourcesblockInfo info = mBlockSer.GetRessourceInfo(resType, resLevel);
                // A missing table row still shows tips for the tile's own CityType, but leaves the
                // level label blank and logs the type and level.
                if (info == null)
                {
                    ShowTipsInfo(varStore, tileInfo.CityType);
                    LogHelper.LogError("ResourcesblockInfo is NULL at RedployPanel.ShowTitleInfo() by resType = " + resType + ",level = " + resLevel);
                    return;
                }
                // info.Remark is a text key, so the level label is localised text followed by the
                // level string.
                mapName = API.Text.GetUIString(info.Remark);

                if (this.mTextLevel != null)
                {
                    this.mTextLevel.text = API.StringHelper.StringBuilder(mapName, " ", API.Text.GetUIString("UIUnLockRegion007", resLevel));
                }
                // Rows with OccupyType 1 switch the tips to the alliance-gold style; all other
                // rows use the tile's own CityType.
                if (info.OccupyType == 1)
                {
                    ShowTipsInfo(varStore, CityType.CONF_CITY_TYPE_ALLIANCEGOLD);
                }
                else
                {
                    ShowTipsInfo(varStore, tileInfo.CityType);
                }
            }
            else
            {
                // Looks the building up by the tile's server coordinates first, then falls back to
                // BuildId for cells that are part of a building but not its anchor.
                this.mBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.ServerX, tileInfo.ServerY);
                if (this.mBuildInfo == null)
                {
                    this.mBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.BuildId);
                }
                if (this.mBuildInfo != null)
                {
                    // The building's anchor replaces the tapped coordinates. Every later click
                    // handler therefore targets the building position, and the next Update's
                    // change check compares against it. Tapping another cell of the same building
                    // thus counts as the same target.
                    this.mnDatax = this.mBuildInfo.ServerX;
                    this.mnDatay = this.mBuildInfo.ServerY;
                    // The level label uses the building name for its CityType and the building's
                    // own level, not the tile's resource level.
                    mapName = API.UITools.GetBuildName(this.mBuildInfo.CityType);
                    if (this.mTextLevel != null)
                    {
                        mTextLevel.text = API.StringHelper.StringBuilder(mapName, " ", API.Text.GetUIString("UIUnLockRegion007", this.mBuildInfo.Level));
                    }

                    //判断自己的中心点，给按钮赋值
                    if (this.mBuildInfo.CityType == CityType.CONF_CITY_TYPE_S || this.mBuildInfo.CityType == CityType.CONF_CITY_TYPE_FORT
                        || this.mBuildInfo.Name.Equals(API.Role.Name) || string.IsNullOrEmpty(this.mBuildInfo.PlayerUID) || this.mBuildInfo.PlayerUID.Equals(API.Role.UniqueId))
                    {
                        // The mail button stays hidden for type S and fort buildings, for
                        // buildings named after the player, for buildings without a player UID,
                        // and for the player's own UID.
                        SetInterActBtns(false);
                    }
                    else
                    {
                        SetInterActBtns(true);
                    }
                    // The building VarStore uses a different order from the block one: building,
                    // area table, layer, climate table, region id, terrain buff table. The tips
                    // style picked by CityType must expect this order.
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(this.mBuildInfo);
                    varStore.AddObject(this.mWorldAreaSer);
                    varStore.AddInt((int)mLayerType);
                    varStore.AddObject(this.mClimateSer);
                    varStore.AddInt(mnRegionId);
                    varStore.AddObject(this.mTerrainBuffSerializer);
                    ShowTipsInfo(varStore, tileInfo.CityType);
                }
                else
                {
                    // With no building found, neither the level label nor the tips are updated,
                    // and mBuildInfo stays null.
                    LogHelper.LogError("WorldBuildInfo is NULL at RedployPanel.ShowTitleInfo()");
                }

            }

        }

        /// <summary>
        /// Only the mail button is toggled; the other interaction buttons belong to the button
        /// styles.
        /// </summary>
        private void SetInterActBtns(bool bActive)
        {
            this.mBtnMail.gameObject.SetActive(bActive);
        }

        /// <summary>
        /// Copies ArmyInfoService's attack state when that service is running, and removes the
        /// panel from the per-frame update list once the state is anything but Init.
        /// </summary>
        private void OnCanAttact(BubbleEventBase bEvent)
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                this.eCanAttatck = API.DataService.Get<ArmyInfoService>().canAttack;
            }
            // Stays subscribed while the state is still Init, including when the service is not
            // running.
            if (this.eCanAttatck != ArmyInfoService.eCanAttack.Init)
            {
                API.UpdateFrame.Remove(this);
            }
        }

        /// <summary>
        /// The VarStore must hold TileInfo at index 0 and Tile at index 1, since both are
        /// dereferenced straight away; the same store is later passed unchanged to the button
        /// style. A null store leaves the panel as it was.
        /// </summary>
        public void Update(VarStore varStore)
        {
            if (varStore != null)
            {
                // The previous coordinates are kept so the tips can be cleared and the tweens
                // replayed only when a different target is selected.
                int tempX = mnDatax;
                int tempY = mnDatay;
                int idx = 0;
                // idx walks the VarStore by position, so the order in which the opener adds
                // objects is part of this method's contract.
                this.mTileInfo = varStore.GetObject(idx++) as TileInfo;
                this.mTile = varStore.GetObject(idx++) as Tile;
                this.mnDatax = mTile.dataX;
                this.mnDatay = mTile.dataY;
                this.mnResType = mTile.resId;
                this.mnResLv = mTile.resLevel;
                // Server coordinates come from TileInfo, while mnDatax/mnDatay come from the
                // Tile's data coordinates.
                this.nCityDatax = mTileInfo.ServerX;
                this.nCityDatay = mTileInfo.ServerY;
                this.mnBuildType = (int)mTileInfo.CityType;
                // The terrain layer is read here and used by ShowTitleInfo, InitShareContent,
                // bCanAllianceBuild and the show-type choice below.
                this.mLayerType = mTile.GetTerrainType();
                this.mnRegionId = mTile.areaID;

                // Converted once per tile; UpdatePos and LookAtBuild both use this world position.
                this.mTileUIPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mTile.localPostion);
                if (lookAt != null)
                {
                    this.lookAt.UpdatePos(mTileUIPos);
                }


                // Attack flags restart for each tile before any detail or service reply arrives.
                this.bCanAttack = true;
                this.eCanAttatck = ArmyInfoService.eCanAttack.Init;

                // Detail comes from the tile cache when present. Otherwise the labels are drawn
                // without detail and a detail request is sent for the tile's server coordinates.
                TileDetailInfo tileDetailInfo = Helper.worldTileCache.GetTileDetailInfo((ushort)this.mnDatax, (ushort)this.mnDatay, true);
                if (tileDetailInfo == null)
                {
                    this.UpdateTileDetail(null);
                    // The request goes out after the null refresh, so the title is already drawn
                    // from the cached TileInfo.
                    Helper.worldTileCache.RequestTileDedailInfo(this.mTileInfo.ServerX, this.mTileInfo.ServerY);
                }
                else
                {
                    this.UpdateTileDetail(tileDetailInfo);
                }

                // Any open collect-position UI belongs to the previous tile and is closed.
                if (mCollectPosUI != null) mCollectPosUI.Close();

                // Both coordinate pairs are taken after ShowTitleInfo has rewritten them, so
                // another cell of the same building keeps the same anchor and does not clear the
                // tips or restart the tweens.
                if (tempX != mnDatax || tempY != mnDatay)
                {
                    if (mTipsManager != null)
                    {
                        mTipsManager.Clear();
                    }
                    if (mPanelTweenAlpha != null)
                    {
                        mPanelTweenAlpha.ResetToBeginning();
                        mPanelTweenAlpha.PlayForward();
                    }
                    if (mPanelTweenTransform != null)
                    {
                        mPanelTweenTransform.ResetToBeginning();
                        mPanelTweenTransform.PlayForward();
                    }
                }

                // Reset before the lookup, so the flag reads false when CollectPosService is not
                // running.
                mbCollected = false;
                if (API.DataService.StateRunning<CollectPosService>())
                {
                    mbCollected = API.DataService.Get<CollectPosService>().Contains(mnDatax, mnDatay);
                }

                // mImageCollect is used without a null check here.
                if (mbCollected)
                {
                    mImageCollect.ChangeSprite("UI_Main_Map_CancleFav");
                }
                else
                {
                    mImageCollect.ChangeSprite("UI_Main_Map_Fav");
                }

                // Resource type and level both at most 1 get extra handling. In region 0, layer 0
                // or lake, layer 0 tiles with a city type from 101 to 252 go through GetShowType,
                // other layer 0 tiles become Tile_Build, and every non-zero layer becomes Ocean.
                // All remaining tiles, in either branch, are classified by GetShowType.
                if (mnResType <= 1 && mnResLv <= 1)
                {
                    //山水图显示
                    if (mnRegionId == 0 || (int)mLayerType == 0 || mLayerType == LayerSetting.TypeEnum.Lake)
                    {
                        if ((int)mLayerType == 0)
                        {
                            // For example, a layer 0 tile with city type 120 goes through
                            // GetShowType and the fort check, while one with city type 0 gets the
                            // build buttons.
                            if ((int)this.mTileInfo.CityType >= 101 && (int)this.mTileInfo.CityType <= 252)
                            {
                                mCurrentShowType = GetShowType(mTileInfo, mnRegionId);
                            }
                            else
                            {
                                mCurrentShowType = ShowButtonType.Tile_Build;
                            }
                        }
                        else
                        {
                            // Lake tiles, and tiles of any other non-zero layer in region 0, land
                            // here.
                            mCurrentShowType = ShowButtonType.Ocean;
                        }
                        //解锁地图显示
                    }
                    else if (null != mTileInfo && ((int)mTileInfo.CityType == 148 || (int)mTileInfo.Adscription > 1))
                    {
                        // City type 148 or an adscription above 1 reaches the same GetShowType
                        // call as the branch below.
                        mCurrentShowType = GetShowType(mTileInfo, mnRegionId);
                    }
                    else
                    {
                        mCurrentShowType = GetShowType(mTileInfo, mnRegionId);
                    }
                }
                else
                {
                    mCurrentShowType = GetShowType(mTileInfo, mnRegionId);
                }
                // The button style is chosen after the title pass, so it sees mBuildInfo and the
                // rewritten coordinates from ShowTitleInfo.
                ShowButtonByType(varStore, mCurrentShowType);
                // The tips container is switched on after the button style is created.
                if (mTips != null)
                {
                    mTips.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Destroys the previous tips style, then looks up the next one. A CityType with no entry
        /// leaves mTipsStyle null, and UpdateTileDetailUI then skips its whole tips block. Share
        /// content is recomputed on every call, even when no style matched.
        /// </summary>
        private void ShowTipsInfo(VarStore varStore, CityType type)
        {
            if (mTipsStyle != null)
            {
                // The old style is destroyed even when the same CityType will map to the same
                // instance again, which is then re-created from the new VarStore.
                mTipsStyle.Destroy();
            }
            // TryGetValue writes mTipsStyle directly, so a failed lookup also clears it.
            if (ShowTipsStyleList != null && ShowTipsStyleList.TryGetValue(type, out mTipsStyle))
            {
                mTipsStyle.Create(varStore);
            }
            // Runs after the style switch so it reads the mBuildInfo that ShowTitleInfo has just
            // set.
            InitShareContent();
        }

        /// <summary>
        /// Derives the name, owner and level that share and collect send. It uses mBuildInfo when
        /// there is a building, otherwise the tile's layer, resource type and level.
        /// </summary>
        private void InitShareContent()
        {
            if (mBuildInfo != null)
            {
                //是主城
                if (mBuildInfo.CityType == CityType.CONF_CITY_TYPE_S)
                {
                    // For a type S city, the owner slot holds the alliance name instead of a
                    // player name.
                    mShareTileName = mBuildInfo.NativeName;
                    mShareTileOwnerName = mBuildInfo.AllianceName;
                    mShareTileLv = mBuildInfo.Level.ToString();
                }
                else if (string.IsNullOrEmpty(mBuildInfo.PlayerName))
                {
                    // A building without a player shares its native name, with the empty player
                    // name as the owner.
                    mShareTileName = mBuildInfo.NativeName;
                    mShareTileOwnerName = mBuildInfo.PlayerName;
                    mShareTileLv = mBuildInfo.Level.ToString();
                }
                else if (mBuildInfo.PlayerName == mBuildInfo.Name)
                {
                    // When the player name equals the building name, the share name becomes the
                    // text key UICityNameMain rather than the native name.
                    mShareTileName = "UICityNameMain";
                    mShareTileOwnerName = mBuildInfo.PlayerName;
                    mShareTileLv = mBuildInfo.Level.ToString();
                }
                else
                {
                    // Any other owned building shares its native name, the player name and its
                    // level.
                    mShareTileName = mBuildInfo.NativeName;
                    mShareTileOwnerName = mBuildInfo.PlayerName;
                    mShareTileLv = mBuildInfo.Level.ToString();
                }
            }
            else
            {
                // Reloads the block table if it is null, because the final branch below needs it.
                if (mBlockSer == null)
                {
                    mBlockSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }

                // The owner name is shared only once detail info has arrived and the tile's
                // adscription is not 0; otherwise the owner slot is empty.
                if (mTileDetailInfo != null && mTileInfo != null && (int)mTileInfo.Adscription != 0)
                {
                    mShareTileOwnerName = mTileDetailInfo.strOwnerName;
                }
                else
                {
                    mShareTileOwnerName = string.Empty;
                }

                // Bare tiles share the resource level, not a building level.
                mShareTileLv = mnResLv.ToString();

                // Water layers use the same text keys that ShowTitleInfo shows. Every other layer
                // asks the block table for a name by resource type and level.
                if (mLayerType == LayerSetting.TypeEnum.River)
                {
                    mShareTileName = "River";
                }
                else if ((int)mLayerType == 0)
                {
                    mShareTileName = "Redeploy_Tip_ResourceDesc4";
                }
                else if (mLayerType == LayerSetting.TypeEnum.Lake)
                {
                    mShareTileName = "Lake";
                }
                else
                {
                    // The block name comes from the table even for levels above 1 on any non-water
                    // layer.
                    mShareTileName = mBlockSer.GetBlockName(mnResType, mnResLv);
                }
            }
        }

        /// <summary>
        /// Range checks run before the switch: CityType 148 to 252 is Personal_Build, and 101 to
        /// 147 goes through GetFortShowType. For example, 120 gives Alliance_Build only if the
        /// building's alliance is the player's guild. The listed city, wonder and port types go to
        /// their own helpers, and anything else falls back to adscription.
        /// </summary>
        private ShowButtonType GetShowType(TileInfo info, int regionId)
        {
            // Checked first, so a personal building type never reaches the adscription switch.
            if ((int)info.CityType >= 148 && (int)info.CityType <= 252)
            {
                return ShowButtonType.Personal_Build;
            }
            else if ((int)info.CityType >= 101 && (int)info.CityType <= 147)
            {
                return GetFortShowType(info);
            }

            // Value 148 belongs to the personal range above, so the fort range ends at 147.
            switch (info.CityType)
            {
                case CityType.CONF_CITY_TYPE_C_0:
                case CityType.CONF_CITY_TYPE_C_1:
                case CityType.CONF_CITY_TYPE_C_2:
                case CityType.CONF_CITY_TYPE_C_3:
                case CityType.CONF_CITY_TYPE_C_4:
                case CityType.CONF_CITY_TYPE_A:
                case CityType.CONF_CITY_TYPE_B:
                case CityType.CONF_CITY_TYPE_S:
                // Abandoned-city tiles of type ISLAND are classified like the other city types.
                case CityType.CONF_CITY_TYPE_ISLAND://已放弃城市
                    {
                        return GetMainCityShowType(info);
                    }
                case CityType.CONF_CITY_TYPE_WONDER_1:
                case CityType.CONF_CITY_TYPE_WONDER_2:
                case CityType.CONF_CITY_TYPE_WONDER_3:
                case CityType.CONF_CITY_TYPE_WONDER_4:
                case CityType.CONF_CITY_TYPE_WONDER_5:
                case CityType.CONF_CITY_TYPE_WONDER_6:
                case CityType.CONF_CITY_TYPE_WONDER_7:
                case CityType.CONF_CITY_TYPE_WONDER_8:
                case CityType.CONF_CITY_TYPE_WONDER_9:
                case CityType.CONF_CITY_TYPE_WONDER_10:
                case CityType.CONF_CITY_TYPE_WONDER_11:
                case CityType.CONF_CITY_TYPE_WONDER_12:
                case CityType.CONF_CITY_TYPE_WONDER_13:
                case CityType.CONF_CITY_TYPE_WONDER_14:
                case CityType.CONF_CITY_TYPE_WONDER_15:
                case CityType.CONF_CITY_TYPE_WONDER_16:
                case CityType.CONF_CITY_TYPE_WONDER_17:
                case CityType.CONF_CITY_TYPE_WONDER_18:
                case CityType.CONF_CITY_TYPE_WONDER_19:
                case CityType.CONF_CITY_TYPE_WONDER_20:
                case CityType.CONF_CITY_TYPE_WONDER_21:
                case CityType.CONF_CITY_TYPE_WONDER_22:
                case CityType.CONF_CITY_TYPE_WONDER_23:
                case CityType.CONF_CITY_TYPE_WONDER_24:
                case CityType.CONF_CITY_TYPE_WONDER_25:
                case CityType.CONF_CITY_TYPE_WONDER_26:
                case CityType.CONF_CITY_TYPE_WONDER_27:
                case CityType.CONF_CITY_TYPE_WONDER_28:
                case CityType.CONF_CITY_TYPE_WONDER_29:
                case CityType.CONF_CITY_TYPE_WONDER_30:
                    {
                        // All thirty wonder types share one ownership rule.
                        return GetWonderShowType(info);
                    }

                case CityType.CONF_CITY_TYPE_BRIDGE:
                case CityType.CONF_CITY_TYPE_PORT:
                    {
                        // Bridges and ports share the port rule.
                        return GetShowPortType(info);
                    }
                default:
                    {
                        // Falls back to the tile's adscription for every CityType not listed
                        // above.
                        return GetAdscriptionShowType(info.Adscription, regionId);
                    }
            }
        }
        /// <summary>
        /// Returns Port for the player's own building or for one whose alliance is the player's
        /// guild. Any other owner, or a building that is not loaded, gives Tile_None.
        /// </summary>
        private ShowButtonType GetShowPortType(TileInfo info)
        {
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
            if (buildInfo == null)
            {
                return ShowButtonType.Tile_None;
            }
            if (buildInfo.PlayerUID.Equals(API.Role.UniqueId) ||
                (!string.IsNullOrEmpty(buildInfo.AllianceName) && buildInfo.AllianceName.Equals(API.Role.GuildName)))
            {
                return ShowButtonType.Port;
            }
            else
            {
                return ShowButtonType.Tile_None;
            }
        }
        /// <summary>
        /// No building gives Tile_None. A building owned by the player's guild gives
        /// AllianceWonder, and any other building, including an unowned one, gives Wonder.
        /// </summary>
        public ShowButtonType GetWonderShowType(TileInfo info)
        {
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
            if (buildInfo == null)
            {
                return ShowButtonType.Tile_None;
            }
            else if (!string.IsNullOrEmpty(buildInfo.AllianceName) && buildInfo.AllianceName.Equals(API.Role.GuildName))
            {
                return ShowButtonType.AllianceWonder;
            }
            else
            {
                return ShowButtonType.Wonder;
            }
        }

        /// <summary>
        /// Returns Alliance_Build only when the building's alliance name equals the player's guild
        /// name. An unloaded building, or one belonging to another alliance, gives Tile_None.
        /// </summary>
        public ShowButtonType GetFortShowType(TileInfo info)
        {
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
            if (buildInfo == null)
            {
                return ShowButtonType.Tile_None;
            }
            if (buildInfo.AllianceName.Equals(API.Role.GuildName))
            {
                return ShowButtonType.Alliance_Build;
            }
            else
            {
                return ShowButtonType.Tile_None;
            }
        }

        /// <summary>
        /// Maps an alliance building's CityType to its show type; types not listed default to
        /// Alliance_Fort.
        /// </summary>
        private ShowButtonType GetAllianceFortType(WorldBuildInfo buildInfo)
        {
            switch (buildInfo.CityType)
            {
                case CityType.CONF_CITY_TYPE_FORT:
                    return ShowButtonType.Alliance_Fort;
                case CityType.CONF_CITY_TYPE_PRODUCT:   //制作大师
                    return ShowButtonType.Product;
                case CityType.CONF_CITY_TYPE_CASTLE:    //诸葛神石
                    return ShowButtonType.Castle;
                case CityType.CONF_CITY_TYPE_INFO:  //情报机构
                    return ShowButtonType.Info;
                case CityType.CONF_CITY_TYPE_ARENA:     //竞技场
                    return ShowButtonType.Arena;
                case CityType.CONF_CITY_TYPE_WARNNING:  //警戒塔
                    return ShowButtonType.Guard;
                case CityType.CONF_CITY_TYPE_MILITARY:  //军营
                    return ShowButtonType.Base;
                case CityType.CONF_CITY_TYPE_BIGWARNNING://大型警戒塔
                    return ShowButtonType.BIGGuard;
                case CityType.CONF_CITY_TYPE_SPRING_HOLY:   //神水圣殿
                    return ShowButtonType.Spring_Holy;
                case CityType.CONF_CITY_TYPE_RES_HOLY:      //物资圣殿
                    return ShowButtonType.Res_Holy;
                case CityType.CONF_CITY_TYPE_WAR_WARNNING:      //哨塔
                    return ShowButtonType.Res_131;
                case CityType.CONF_CITY_TYPE_WAR_FORT:   //堡垒
                    return ShowButtonType.Res_132;
                case CityType.CONF_CITY_TYPE_CATAPULT:  //投石车
                    return ShowButtonType.Res_133;
                case CityType.CONF_CITY_TYPE_COMMAND_POST:  //战略资料馆
                    return ShowButtonType.Res_134;
                case CityType.CONF_CITY_TYPE_BARRACKS:  //兵营
                    return ShowButtonType.Res_BARRACKS;
                default:
                    return ShowButtonType.Alliance_Fort;
            }
        }

        /// <summary>
        /// Classifies a tile with no building type of its own by who owns it. The second argument
        /// is used only in the default branch.
        /// </summary>
        private ShowButtonType GetAdscriptionShowType(TileAds tileAds, int regionId)
        {
            // Friendly alliances, enemies, other players, players outside an alliance and neutral
            // alliances all get the same enemy-tile buttons.
            switch (tileAds)
            {
                case TileAds.GRID_BELONG_FRIEND_ALLIANCE://同盟
                case TileAds.GRID_BELONG_EMENY_ALLIANCE://敌对城市
                case TileAds.GRID_BELONG_OTHER://其他玩家
                case TileAds.GRID_BELONG_NOT_IN_ALLIANCE://同盟外玩家
                case TileAds.GRID_BELONG_NEUTRAL_ALLIANCE://中立同盟
                    {
                        return ShowButtonType.Tile_Enemy;
                    }
                case TileAds.GRID_BELONG_ALLIANCE:
                    {
                        //同盟金钱矿
                        if (mnResType == 100 && !string.IsNullOrEmpty(mTileInfo.AllianceName) && mTileInfo.AllianceName.Equals(API.Role.GuildName))
                        {
                            // Requires resource type 100 and a tile alliance name equal to the
                            // player's guild name; every other guild tile gets Tile_Ally.
                            return ShowButtonType.AllianceGold;
                        }
                        return ShowButtonType.Tile_Ally;
                    }
                case TileAds.GRID_BELONG_SELF:
                    {
                        return ShowButtonType.Tile_Mine;
                    }
                default:
                    {
                        // Unowned and unlisted adscriptions get the build menu only where
                        // bCanAllianceBuild allows it.
                        if (bCanAllianceBuild(regionId))
                        {
                            return ShowButtonType.Tile_Build;
                        }
                        else
                        {
                            return ShowButtonType.Tile_None;
                        }
                    }
            }
        }

        /// <summary>
        /// Layer 0 always qualifies. Otherwise the region must belong to the player or an ally and
        /// must not be in a ruins battle. The parameter has the same name as the field, and
        /// bRuinsBattle reads the field.
        /// </summary>
        private bool bCanAllianceBuild(int mnRegionId)
        {
            //海洋
            if ((int)mLayerType == 0)
            {
                return true;
            }
            // With WorldRegionService not running, any non-zero layer is refused.
            if (API.DataService.StateRunning<WorldRegionService>())
            {
                RegionAds ads = API.DataService.Get<WorldRegionService>().GetRegionAds(mnRegionId);
                if (ads == RegionAds.Ally || ads == RegionAds.Mine)
                {
                    if (bRuinsBattle())
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the parent of the current area for a ruins battle. It returns false when
        /// RuinsBattleDataService is not running or the area is unknown.
        /// </summary>
        private bool bRuinsBattle()
        {
            if (API.DataService.StateRunning<RuinsBattleDataService>())
            {
                Area area = WorldMapManager.Instance.GetArea(mnRegionId);
                if (area != null)
                {
                    return API.DataService.Get<RuinsBattleDataService>().bRuinsBattle(area.parent);
                }
            }
            return false;
        }

        /// <summary>
        /// Ownership means an adscription of self or a player name equal to the role's name. An
        /// owned city found in CityInfoService becomes main or sub by nMainCity, and an owned extra
        /// city becomes FuShuCity_Mine. Owned cities found in neither list fall through to the
        /// alliance and NPC checks. An unloaded building returns None, which has no button style.
        /// </summary>
        private ShowButtonType GetMainCityShowType(TileInfo info)
        {
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
            if (buildInfo == null)
            {
                return ShowButtonType.None;
            }
            //判断是否自家
            if (info.Adscription == TileAds.GRID_BELONG_SELF || buildInfo.PlayerName == API.Role.Name)
            {
                // Tries the TileInfo server coordinates first, then the building's own
                // coordinates, since the tapped cell may not be the anchor.
                City city = GetMineCity();
                if (city == null && API.DataService.StateRunning<CityInfoService>())
                {
                    city = API.DataService.Get<CityInfoService>().GetCityByPos(buildInfo.ServerX, buildInfo.ServerY);
                }

                if (city != null)
                {
                    if (city.nMainCity)
                    {
                        return ShowButtonType.MainCity_Mine;
                    }
                    else
                    {
                        return ShowButtonType.SubCity_Mine;
                    }
                }
                else
                {
                    //附属城
                    ExtraCity extraCity = GetMineExtraCity();
                    // Extra cities use the same two-step lookup as regular cities.
                    if (extraCity == null && API.DataService.StateRunning<CityInfoService>())
                    {
                        extraCity = API.DataService.Get<CityInfoService>().GetExtraCityByPos(buildInfo.ServerX, buildInfo.ServerY);
                    }
                    if (extraCity != null)
                    {
                        return ShowButtonType.FuShuCity_Mine;
                    }
                }
            }

            //判断是否同盟
            if (buildInfo != null && !string.IsNullOrEmpty(buildInfo.AllianceName) && buildInfo.AllianceName.Equals(API.Role.GuildName))
            {
                // Guild cities hidden by the ruins battle get the enemy buttons. Otherwise type S
                // gives Alliance_CitySA and every other type gives Alliance_City.
                RuinsBattleDataService ruinsService = API.DataService.Get<RuinsBattleDataService>();
                if (ruinsService != null && ruinsService.InvisiblePosInfo((int)info.ServerX, (int)info.ServerY))
                {
                    return ShowButtonType.MainCity_Enemy;
                }
                if (info.CityType == CityType.CONF_CITY_TYPE_S)
                {
                    return ShowButtonType.Alliance_CitySA;
                }
                return ShowButtonType.Alliance_City;
            }
            // A building with no player UID and no alliance is an NPC city: type S gives
            // NPC_CitySA, types C_2 and C_3 give NPC_City_Activity, and the rest give NPC_City.
            if (buildInfo != null && string.IsNullOrEmpty(buildInfo.PlayerUID) && string.IsNullOrEmpty(buildInfo.AllianceName))
            {
                if (info.CityType == CityType.CONF_CITY_TYPE_S)
                {
                    return ShowButtonType.NPC_CitySA;
                }
                else if (buildInfo.CityType == CityType.CONF_CITY_TYPE_C_2 ||
                        buildInfo.CityType == CityType.CONF_CITY_TYPE_C_3)
                {
                    return ShowButtonType.NPC_City_Activity;
                }
                return ShowButtonType.NPC_City;
            }
            // Every remaining case, including a building owned by a player outside the guild, gets
            // the enemy main-city buttons.
            return ShowButtonType.MainCity_Enemy;
        }

        /// <summary>
        /// Looks up by nCityDatax/nCityDatay, so the result depends on the TileInfo coordinates and
        /// not on any building anchor. Returns null when the service is not running.
        /// </summary>
        private City GetMineCity()
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                if (service != null)
                {
                    return service.GetCityByPos(this.nCityDatax, this.nCityDatay);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup rule as GetMineCity, but for extra cities.
        /// </summary>
        private ExtraCity GetMineExtraCity()
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                if (service != null)
                {
                    return service.GetExtraCityByPos(this.nCityDatax, this.nCityDatay);
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the current style, then creates the style for the new type from the same VarStore
        /// Update received.
        /// </summary>
        private void ShowButtonByType(VarStore varStore, ShowButtonType buttonType)
        {
            if (mStyle != null)
            {
                // An exception while hiding the old style is logged as a warning so that the new
                // style is still created.
                try
                {
                    mStyle.Hide();
                }
                catch (Exception ex)
                {
                    LogHelper.LogWarning("RedeployPanel::ShowButtonByType = " + ex.ToString());
                }
            }
            // A show type without a registered style leaves mStyle null and no buttons on screen.
            if (ShowStyleList.TryGetValue(buttonType, out mStyle))
            {
                mStyle.Create(varStore);
            }
        }

        /// <summary>
        /// Adds nothing beyond the base; styles stay alive until OnDestroy.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Hides the current style, then hides and destroys every button style and destroys every
        /// tips style before clearing both dictionaries. After that it destroys the tips manager,
        /// removes the button listeners and destroys LookAtBuild, and base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy()
        {
            if (mStyle != null)
            {
                try
                {
                    mStyle.Hide();
                }
                catch (Exception ex)
                {
                    LogHelper.LogWarning("RedeployPanel::OnDestroy = " + ex.ToString());
                }
            }

            // Each value is hidden before it is destroyed, matching the order ShowButtonByType
            // uses when switching styles.
            if (ShowStyleList != null)
            {
                foreach (var style in ShowStyleList)
                {
                    if (style.Value != null)
                    {
                        style.Value.Hide();
                        style.Value.Destroy();
                    }
                }
                ShowStyleList.Clear();
            }

            // Tips styles are only destroyed, not hidden.
            if (ShowTipsStyleList != null)
            {
                foreach (var style in ShowTipsStyleList)
                {
                    if (style.Value != null)
                    {
                        style.Value.Destroy();
                    }
                }
                ShowTipsStyleList.Clear();
            }

            // The tips manager is destroyed after the styles that were built on it.
            if (mTipsManager != null)
            {
                mTipsManager.Destroy();
            }
            if (mBtnCollect != null)
            {
                this.mBtnCollect.onClick.RemoveListener(
                    new UnityEngine.Events.UnityAction(OnClickCollect)
                );
                this.mBtnCollect = null;
            }
            if (mBtnShare != null)
            {
                this.mBtnShare.onClick.RemoveListener(
                    new UnityEngine.Events.UnityAction(OnClickShare)
                );
                this.mBtnCollect = null;
            }

            if (mBtnMail != null) {
                this.mBtnMail.onClick.RemoveListener(
                    new UnityEngine.Events.UnityAction(OnClickMail)
                    );
                this.mBtnMail = null;
            }

            if (mBtnOtherLord != null)
            {
                this.mBtnOtherLord.onClick.RemoveListener(
                     new UnityEngine.Events.UnityAction(OnClickOtherLord)
                 );
                this.mBtnOtherLord = null;
            }
            // Removes only the LookAtBuild component added in OnStart.
            if (lookAt != null)
            {
                GameObject.Destroy(lookAt);
            }
            // The base teardown runs after all listeners and styles are released.
            base.OnDestroy();
        }

        #region Event
        /// <summary>
        /// 点击队伍
        /// </summary>
        public void OnClickDuiWu()
        {
            // The uid comes from the CityRecord entry at the current coordinates and is empty when
            // those coordinates are not a recorded city.
            string uid = GetCityUid(mnDatax, mnDatay);
            VarStore var = VarStore.CreateVarStore();
            var.AddString(uid);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_DUIWU, var));
        }

        /// <summary>
        /// 点击主城
        /// </summary>
        public void OnClickZhuCheng()
        {
            // Dispatches only for a building, sending its anchor coordinates; nothing happens for
            // a bare tile.
            if (this.mBuildInfo != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(this.mBuildInfo.ServerX);
                varStore.AddInt(this.mBuildInfo.ServerY);
                this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ZHUCHENG, varStore));
            }
        }

        /// <summary>
        /// Sends the building's anchor coordinates with CLICK_SUBCITY_SETMAINCITY and logs them as
        /// a warning. It reads mBuildInfo directly.
        /// </summary>
        public void OnClickSetMainCity()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mBuildInfo.ServerX);
            var.AddInt(mBuildInfo.ServerY);
            // The coordinates are logged before the event is dispatched.
            LogHelper.LogWarning("mBuildInfo.ServerX = " + mBuildInfo.ServerX + ",mBuildInfo.ServerY = " + mBuildInfo.ServerY);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SUBCITY_SETMAINCITY, var));
        }

        /// <summary>
        /// Same payload as OnClickSetMainCity, under the CLICK_SUBCITY_SETFUSHUCITY id.
        /// </summary>
        public void OnClickSetFuShuCity()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mBuildInfo.ServerX);
            var.AddInt(mBuildInfo.ServerY);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SUBCITY_SETFUSHUCITY, var));
        }

        /// <summary>
        /// Same payload again, under the CLICK_FUSHUCITY_SUBCITY id.
        /// </summary>
        public void OnClickSetSubCity()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mBuildInfo.ServerX);
            var.AddInt(mBuildInfo.ServerY);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_FUSHUCITY_SUBCITY, var));
        }

        /// <summary>
        /// Builds the attack payload: command, two flags, coordinates, then garrison count and
        /// level. Buildings with an owner name or an alliance send -1 troops. Unowned buildings use
        /// the city NPC table, and bare tiles use the grid NPC table. Nothing is sent until detail
        /// info has arrived.
        /// </summary>
        public void OnClickSaoDang()
        {
            if (mTileDetailInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.ATTACK);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // Counts start at 0 here, unlike the confirm paths. A building whose table lookup
            // fails therefore sends 0 and 0.
            int nTroop = 0;
            int nLevel = 0;
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mTileDetailInfo.strOwnerName) ||
                    !string.IsNullOrEmpty(mBuildInfo.AllianceName))
                {
                    // The level stays 0 while the troop count becomes -1.
                    nTroop = -1;
                }
                else
                {
                    GetBuildTroops(ref nTroop, ref nLevel);
                }
            }
            else
            {
                // Bare tiles send the grid garrison for any adscription, with no avoid-war check
                // on this path.
                GetTileTroops(ref nTroop, ref nLevel);
            }
            var.AddInt(nTroop);
            var.AddInt(nLevel);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// 自动扫荡
        /// </summary>
        public void OnClickAutoSaoDang()
        {
            if (mTileDetailInfo == null)
            {
                return;
            }
            // Auto-assist must still be running. When its end date has passed, a notice shows and
            // the welfare panel opens with id 10 instead of sending anything.
            long temp = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            if (temp <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_auto_defend_4"), SystemType.Text, false);
                int _actID = 10;
                VarStore user_var = VarStore.CreateVarStore();
                user_var.AddInt(_actID);
                API.UIService.Open<WelfarePanelService>(user_var);
                return;
            }
            // The garrison rules match OnClickSaoDang.
            int nTroop = 0;
            int nLevel = 0;
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mTileDetailInfo.strOwnerName) ||
                    !string.IsNullOrEmpty(mBuildInfo.AllianceName))
                {
                    nTroop = -1;
                }
                else
                {
                    GetBuildTroops(ref nTroop, ref nLevel);
                }
            }
            else
            {
                GetTileTroops(ref nTroop, ref nLevel);
            }
            VarStore var = VarStore.CreateVarStore();
            // Uses the literal command 11 rather than an ArmyCommand member; the rest of the
            // layout matches OnClickSaoDang.
            var.AddInt(11);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(nTroop);
            var.AddInt(nLevel);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// Applies the same auto-assist check as OnClickAutoSaoDang, then the avoid-war and
        /// peace-protection checks of OnClickChuZheng, and ends in SureAutoExpedition.
        /// </summary>
        public void OnClickAutoExpedition()
        {
            long temp = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            if (temp <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_auto_defend_4"), SystemType.Text, false);
                int _actID = 10;
                VarStore user_var = VarStore.CreateVarStore();
                user_var.AddInt(_actID);
                API.UIService.Open<WelfarePanelService>(user_var);
                return;
            }
            // Bare tiles skip both checks here; SureAutoExpedition checks their avoid-war time.
            if (mBuildInfo != null)
            {
                //判断免战状态
                if (mBuildInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                    return;
                }

                //判断和平消退buff
                if (API.GameTime.GetServerTimestamp < API.Role.OccupyProtectTime
                        && API.DataService.StateRunning<WorldTrendDataService>())
                {
                    // While the player's occupy protection has not yet expired and the world is
                    // not at peace, a confirmation box is shown first, and its OK callback
                    // continues with SureAutoExpedition.
                    WorldTrendDataService worldTrendService = API.DataService.Get<WorldTrendDataService>();
                    if (worldTrendService != null && !worldTrendService.InPeaceWorld())
                    {
                        string strBoxText = string.Empty;
                        // Targets without a player UID get a different prompt.
                        if (string.IsNullOrEmpty(mBuildInfo.PlayerUID))
                        {
                            strBoxText = API.Text.GetUIString("Redeploy_Tip_ChuZhengNoPlayer");
                        }
                        else
                        {
                            strBoxText = API.Text.GetUIString("Redeploy_Tip_ChuZheng");
                        }
                        // Returns straight after opening the box, so the expedition is sent only
                        // through the callback.
                        API.CommonUI.ShowMsgBox(strBoxText, MessageBoxType.OK_CANCEL, this.SureAutoExpedition);
                        return;
                    }
                }
            }
            // Direct path when neither check applies; the VarStore argument is not used by the
            // callee.
            this.SureAutoExpedition(null);
        }

        /// <summary>
        /// Blocks buildings under avoid-war, asks for confirmation under the peace-protection rule,
        /// and otherwise calls SureChuZheng directly.
        /// </summary>
        public void OnClickChuZheng()
        {
            // Bare tiles go straight to SureChuZheng, which performs their avoid-war check.
            if (mBuildInfo != null)
            {
                //判断免战状态
                if (mBuildInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                    return;
                }

                //判断和平消退buff
                if (API.GameTime.GetServerTimestamp < API.Role.OccupyProtectTime
                        && API.DataService.StateRunning<WorldTrendDataService>())
                {
                    WorldTrendDataService worldTrendService = API.DataService.Get<WorldTrendDataService>();
                    if (worldTrendService != null && !worldTrendService.InPeaceWorld())
                    {
                        string strBoxText = string.Empty;
                        if (string.IsNullOrEmpty(mBuildInfo.PlayerUID))
                        {
                            strBoxText = API.Text.GetUIString("Redeploy_Tip_ChuZhengNoPlayer");
                        }
                        else
                        {
                            strBoxText = API.Text.GetUIString("Redeploy_Tip_ChuZheng");
                        }
                        API.CommonUI.ShowMsgBox(strBoxText, MessageBoxType.OK_CANCEL, this.SureChuZheng);
                        return;
                    }
                }
            }
            // Reached for bare tiles, and for buildings that pass both checks.
            this.SureChuZheng(null);
        }

        /// <summary>
        /// Needs the guild relationship-handling right before anything else, then opens the
        /// declare-war panel with the building's alliance and name and the current coordinates.
        /// </summary>
        public void OnClickDeclareWar()
        {
            // The right is checked before the building, so a player without it sees the error even
            // on a bare tile.
            if(!(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP)))
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("declarwar_error_01"), SystemType.Text, false);
                return;
            }
            // Without a building there is no alliance to declare on, so nothing opens.
            if (this.mBuildInfo == null)
            {
                return;
            }
            // The payload order is alliance name, building name, x, y.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(this.mBuildInfo.AllianceName);
            varStore.AddString(this.mBuildInfo.Name);
            varStore.AddInt(this.mnDatax);
            varStore.AddInt(this.mnDatay);
            API.UIService.Open<DeclaWarPanelService>(varStore);
        }

        /// <summary>
        /// Opens the stratagem panel with a false flag, the building's alliance and the current
        /// coordinates. It does nothing for a bare tile.
        /// </summary>
        public void OnStartagem()
        {
            if (this.mBuildInfo == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            // The flag comes before the alliance name in this payload.
            varStore.AddBool(false);
            varStore.AddString(this.mBuildInfo.AllianceName);
            varStore.AddInt(this.mnDatax);
            varStore.AddInt(this.mnDatay);
            API.UIService.Open<StratagemPanelService>(varStore);
        }

        /// <summary>
        /// 点击强制攻击
        /// </summary>
        public void OnClickForceAttack()
        {
            // Requires detail info, since the owner name decides the garrison.
            if (mTileDetailInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.FORCE_ATTACK);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // Counts start at -1. Buildings with an owner or alliance, and owned tiles, send -1.
            // Unowned buildings send the city NPC garrison, and tiles with GRID_BELONG_NULL send
            // the grid NPC garrison.
            int nTroop = -1;
            int nLevel = -1;
            // Buildings skip the avoid-war check here, unlike bare tiles below.
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mTileDetailInfo.strOwnerName) ||
                    !string.IsNullOrEmpty(mBuildInfo.AllianceName))
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    GetBuildTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            else
            {
                // A bare tile still under avoid-war is refused before anything is dispatched.
                if (mTileInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                    return;
                }

                //判断出征
                if (mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
                {
                    // GetTileTroops writes zeros when its table lookup fails, replacing the
                    // starting -1.
                    GetTileTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            //出征（野怪扫荡）
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// Builds the system text key from the error code's enum name, for example ThrowToneErr_
        /// followed by the member name.
        /// </summary>
        public void OnClickThrowToneErr(ThrowToneErrCode errCode)
        {
            API.CommonUI.ShowSystemText(API.Text.GetSysString("ThrowToneErr_" + errCode.ToString()), SystemType.Text, false);
        }

        //点击投石车
        public void OnClickThrowTone(int allOrderCount, long CDTime, int throwTonebuildLv)
        {
            // Looks up the catapult config by building level. Its Harm value is sent as the cost,
            // or 0 when that level has no row. The method returns silently when the serializer is
            // missing.
            DCatapultSer dCatapultSer = API.Serial.GetXmlSerializer<DCatapultSer>(string.Empty);
            if (dCatapultSer == null) return;
            int nCost = 0;
            // A missing row keeps nCost at 0 but the panel still opens.
            DCatapultInfo dCatapultInfo = dCatapultSer.GetInfo(throwTonebuildLv);
            if (dCatapultInfo != null)
            {
                nCost = dCatapultInfo.Harm;
            }
            // Payload order: coordinates, order count, cooldown as a 64-bit value, cost, building
            // level.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(allOrderCount);
            var.AddInt64(CDTime);
            var.AddInt(nCost);
            var.AddInt(throwTonebuildLv);
            API.UIService.Open<ThrowToneTipsPanelSvr>(var);
        }

        /// <summary>
        /// 确认自动出征
        /// </summary>
        private void SureAutoExpedition(VarStore varStore)
        {
            // Called directly or as a message box callback. It still requires detail info.
            if (mTileDetailInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            // Command literal 30; apart from this the method is identical to SureChuZheng.
            var.AddInt(30);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // Garrison rules match OnClickForceAttack, including the avoid-war refusal for bare
            // tiles.
            int nTroop = -1;
            int nLevel = -1;
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mTileDetailInfo.strOwnerName) ||
                    !string.IsNullOrEmpty(mBuildInfo.AllianceName))
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    GetBuildTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            else
            {
                if (mTileInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                    return;
                }

                if (mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
                {
                    GetTileTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// 确认出征
        /// </summary>
        private void SureChuZheng(VarStore varStore)
        {
            // Runs directly from OnClickChuZheng or as the message box callback. It returns
            // without sending when detail info is missing.
            if (mTileDetailInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            // Command 0, followed by the two flags and the coordinates used by the other army
            // commands.
            var.AddInt(0);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            int nTroop = -1;
            int nLevel = -1;
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mTileDetailInfo.strOwnerName) ||
                    !string.IsNullOrEmpty(mBuildInfo.AllianceName))
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    GetBuildTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            else
            {
                // Only bare tiles are checked for avoid-war here; OnClickChuZheng has already
                // checked buildings.
                if (mTileInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                    return;
                }

                if (mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
                {
                    GetTileTroops(ref nTroop, ref nLevel);
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
                else
                {
                    var.AddInt(nTroop);
                    var.AddInt(nLevel);
                }
            }
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// 获取格子守军
        /// </summary>
        private void GetTileTroops(ref int nTroops, ref int nLevel)
        {
            // Works on locals initialised to 0, so a failed lookup leaves the caller with 0 and 0
            // rather than its own starting values.
            int troops = 0;
            int level = 0;
            // The inner method writes only on success, which is why the locals exist.
            GetInnerTileTroops(ref troops, ref level);
            nTroops = troops;
            nLevel = level;
        }

        /// <summary>
        /// The grid NPC config id and count come from DSerMgr for the tile's resource type and
        /// level. Troops are soldiers times count: 200 soldiers with a count of 3 give 600, and a
        /// count of 0 gives 0. The method returns without writing if either table lookup fails.
        /// </summary>
        private void GetInnerTileTroops(ref int nTroops, ref int Level)
        {
            // Both lookups use mnResType and mnResLv as Update cached them, not any building data.
            int configId = DSerMgr.Ins.GetGridNpcRandConfigId(mnResType, mnResLv);
            int count = DSerMgr.Ins.GetGridNpcRandCount(mnResType, mnResLv);
            npc_army_confSerializer armySer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(configId);
            if (armySer == null)
            {
                return;
            }
            npc_army_confInfo armyInfo = armySer.GetNpcArmy(configId);
            if (armyInfo == null)
            {
                return;
            }
            nTroops = armyInfo.Soliders;
            Level = armyInfo.Level;
            // Multiplied unconditionally, unlike the city version.
            nTroops = nTroops * count;
        }

        /// <summary>
        /// 获取城市守军
        /// </summary>
        private void GetBuildTroops(ref int nTroops, ref int Level)
        {
            // Leaves the caller's values unchanged on a null building or a failed lookup, which is
            // how OnClickForceAttack can still send -1.
            if (mBuildInfo == null)
            {
                return;
            }
            // Uses the building's CityType and level instead of the tile's resource data.
            int configId = DSerMgr.Ins.GetCityNpcRandConfigId((int)mBuildInfo.CityType, mBuildInfo.Level);
            int count = DSerMgr.Ins.GetCityNpcRandCount((int)mBuildInfo.CityType, mBuildInfo.Level);
            npc_army_confSerializer armySer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(configId);
            if (armySer == null)
            {
                return;
            }
            npc_army_confInfo armyInfo = armySer.GetNpcArmy(configId);
            if (armyInfo == null)
            {
                return;
            }
            nTroops = armyInfo.Soliders;
            Level = armyInfo.Level;
            // The count multiplies only when positive, so a count of 0 keeps the per-army soldier
            // figure.
            if (count > 0)
            {
                nTroops = nTroops * count;
            }
        }

        //放弃格子
        public void OnClickAbandonTile()
        {
            // Sends only the current coordinates, which are the building anchor if ShowTitleInfo
            // resolved one.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ABANDON_TILE, var));
        }

        /// <summary>
        /// Opens the personal build panel with position, resource level, resource type and region,
        /// then closes this panel.
        /// </summary>
        public void OnClickNewPersonal()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(mnResLv);
            var.AddInt(mnResType);
            var.AddInt(mnRegionId);
            API.UIService.Open<PersonalBuildPanelSvr>(var);
            // Closed after the new panel is opened.
            API.UIService.Close<RedeployPanelService>();
        }

        /// <summary>
        /// Uses the construction command with the cached build type appended after the coordinates,
        /// on the CLICK_CHUZHEN event.
        /// </summary>
        public void OnClickBuildPersonal()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.CONTRUCT);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // mnBuildType is the TileInfo CityType as an int.
            var.AddInt(mnBuildType);
            //派遣
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// Asks for confirmation; the demolish request is sent only from the OK callback.
        /// </summary>
        public void OnClickDeletePersonal()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("Person_Delete"), MessageBoxType.OK_CANCEL, this.OnClickDeletePersonalSure);
        }

        /// <summary>
        /// Sends the personal-building destroy command with the current coordinates straight to the
        /// server as a custom message, without dispatching a UI event.
        /// </summary>
        private void OnClickDeletePersonalSure(VarStore var)
        {
            VarStore commandVar = VarStore.CreateVarStore();
            // The command id comes first, then x and y.
            commandVar.AddInt(PersonalBuildDataService.CS_PSBUILDING_DISTORY);
            commandVar.AddInt(this.mnDatax);
            commandVar.AddInt(this.mnDatay);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, commandVar);
        }

        //取消个人建筑拆除
        public void OnCancelDestroyPersonal()
        {
            // Same message shape as the destroy request, with the cancel-destroy command.
            VarStore commandVar = VarStore.CreateVarStore();
            commandVar.AddInt(PersonalBuildDataService.CS_PSBUILDING_CANCEL_DESTORY);
            commandVar.AddInt(this.mnDatax);
            commandVar.AddInt(this.mnDatay);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, commandVar);
        }

        //取消放弃格子
        public void OnClickCancelAbandonTile()
        {
            // Same payload as OnClickAbandonTile, under the cancel id.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CANCLE_ABANDON_TILE, var));
        }

        //采集
        public void OnClickCaiJi()
        {
            // The gather, search, train, salvage, PvP, treasure, secrets, addressing and probe
            // handlers below all send one ArmyCommand with two flags and the coordinates. Each
            // uses its own CLICK_ id, so listeners can tell them apart by event alone.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.GATHER);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CaiJi, var));
        }

        //搜索
        public void OnClickSearch()
        {
            // SIEZE is the command paired with CLICK_SEARCH.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.SIEZE);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SEARCH, var));
        }

        //训练
        public void OnClickTrain()
        {
            // TRAIN command, dispatched on CLICK_TRAIN.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.TRAIN);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_TRAIN, var));
        }

        //打捞
        public void OnClickSalvage()
        {
            // RELIEVE is the command paired with CLICK_SALVAGE.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.RELIEVE);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SALVAGE, var));
        }

        //切磋
        public void OnClickPVP()
        {
            // PVP command, dispatched on CLICK_PVP.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.PVP);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_PVP, var));
        }

        //寻找宝藏
        public void OnClickSearchTreasure()
        {
            // SEARCH_TREASURE command, dispatched on CLICK_SEARCH_TREASURE.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.SEARCH_TREASURE);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SEARCH_TREASURE, var));
        }

        //寻找秘密
        public void OnClickSecrets()
        {
            // SEARCH_SECRETS command, dispatched on CLICK_SECRETS.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.SEARCH_SECRETS);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_SECRETS, var));
        }

        //寻访名师
        public void OnClickAddressing()
        {
            // ADDRESSING command, dispatched on CLICK_ADDRESSING.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.ADDRESSING);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ADDRESSING, var));
        }

        //探测
        public void OnClickProbe()
        {
            // GTEFFECT is the command paired with CLICK_PROBE.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.GTEFFECT);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_PROBE, var));
        }

        /// <summary>
        /// 免战
        /// </summary>
        public void OnClickAvoid()
        {
            // For buildings, a cooldown that has not expired is shown as a formatted time and the
            // request is dropped; bare tiles skip the check.
            if (mBuildInfo != null)
            {
                long temp = mBuildInfo.AvoidWarCoolTime - API.GameTime.GetServerTimestamp;
                if (temp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("CityAvoidCoolTime", API.Tools.ConvertSecondToDate(temp)), SystemType.Text, false);
                    return;
                }
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // The trailing 2 separates this request from OnClickGuildMemberAvoid, which sends 1 on
            // the same CLICK_AVOID event.
            var.AddInt(2);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_AVOID, var));
        }

        /// <summary>
        /// Same cooldown check as OnClickAvoid, with 1 as the trailing value.
        /// </summary>
        public void OnClickGuildMemberAvoid()
        {
            if (mBuildInfo != null)
            {
                long temp = mBuildInfo.AvoidWarCoolTime - API.GameTime.GetServerTimestamp;
                if (temp > 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("CityAvoidCoolTime", API.Tools.ConvertSecondToDate(temp)), SystemType.Text, false);
                    return;
                }
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // 1 here against 2 in OnClickAvoid is the only difference between the two payloads.
            var.AddInt(1);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_AVOID, var));
        }

        /// <summary>
        /// 取消免战
        /// </summary>
        public void OnClickCancelAvoid()
        {
            // Sends only the coordinates, with no cooldown check.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CANCLE_AVOID, var));
        }

        /// <summary>
        /// Dispatches the same event and payload as OnClickCancelAvoid.
        /// </summary>
        public void OnClickGuildMemberCancelAvoid()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CANCLE_AVOID, var));
        }

        /// <summary>
        /// 放弃城市
        /// </summary>
        public void OnClickAbandonCity()
        {
            // Sends the current coordinates under CLICK_ABANDON_CITY.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ABANDON_CITY, var));
        }

        /// <summary>
        /// 取消放弃城市
        /// </summary>
        public void OnClickCancelAbandonCity()
        {
            // Sends the current coordinates under CLICK_CANCLE_ABANDON_CITY.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CANCLE_ABANDON_CITY, var));
        }

        /// <summary>
        /// 放弃是否伴随主城一起放弃
        /// </summary>
        /// <returns></returns>
        public bool bAbandonWithCity()
        {
            // Resolves the building anchor for the current tile, then reports whether that extra
            // city's abandon time is still in the future. Returns false if CityInfoService is not
            // running or no extra city is found; the latter is also logged.
            if (API.DataService.StateRunning<CityInfoService>())
            {
                int posX = mnDatax;
                int posY = mnDatay;
                // A non-zero BuildId redirects the lookup to the building's anchor coordinates.
                TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)posX, (ushort)posY);
                if (info.BuildId != 0)
                {
                    WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
                    if (buildInfo != null)
                    {
                        posX = buildInfo.ServerX;
                        posY = buildInfo.ServerY;
                    }
                }

                ExtraCity extraCity = API.DataService.Get<CityInfoService>()
                                        .GetExtraCityByPos(posX, posY);
                // A missing extra city logs the tapped coordinates, not the resolved anchor.
                if (extraCity == null)
                {
                    LogHelper.LogError("ExtraCity is NULL by x =" + mnDatax + ",y = " + mnDatay);
                    return false;
                }
                // An abandon time equal to the server time counts as not abandoning.
                long temp = extraCity.Abandon - API.GameTime.GetServerTimestamp;
                if (temp > 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 放弃是否正在放弃格子
        /// </summary>
        /// <returns></returns>
        public bool bAbandonWityTile()
        {
            // True only while the player's grid at the current coordinates has an abandon time
            // later than server time.
            if (API.DataService.StateRunning<PlayerGridInfoService>())
            {
                PlayerGridInfo gridInfo = API.DataService.Get<PlayerGridInfoService>().
                                            GetGridInfoByPos(mnDatax, mnDatay);
                // False when no grid record exists at these coordinates.
                if (gridInfo == null)
                {
                    return false;
                }
                // For example, an abandon time 60 seconds ahead gives 60 and returns true, while 0
                // or a past time returns false.
                long temp = gridInfo.mAbandonTime - API.GameTime.GetServerTimestamp;
                if (temp > 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 放弃是否正在放弃同盟格子
        /// </summary>
        /// <returns></returns>
        public bool bAbandonWityAllianceTile()
        {
            // Reads the abandon time cached on the TileInfo rather than asking a service; false
            // when there is no TileInfo.
            if (mTileInfo != null)
            {
                long temp = mTileInfo.AbandonTime - API.GameTime.GetServerTimestamp;
                if (temp > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 宣战
        /// </summary>
        public void OnDeclare(int consumealliOrderCount, int allianceOrder)
        {
            //古迹内核心城无法宣战
            if (this.mBuildInfo != null && API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
            {
                // With the ancient module switch on, a city whose area is flagged isCore 1 in the
                // ancient table cannot be declared on. With the switch off, or on a bare tile, the
                // check is skipped.
                int nAreaId = WorldMapManager.Instance.GetAreaId(this.mBuildInfo.ServerX, this.mBuildInfo.ServerY);
                DAncientCInfoSer dAncientCInfoSer = API.Serial.GetXmlSerializer<DAncientCInfoSer>(string.Empty);
                if (dAncientCInfoSer != null)
                {
                    DAncientCInfo dAncientCInfo = dAncientCInfoSer.GetData(nAreaId);
                    if (dAncientCInfo != null && dAncientCInfo.isCore == 1)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("system_cant_declare_ancient_core_city"), SystemType.Text, false);
                        return;
                    }
                }
            }
            // Opens the declare panel with the declare command, the coordinates and the two order
            // counts passed in by the caller.
            VarStore var = VarStore.CreateVarStore();

            var.AddInt((int)CityDelcareCommand_SVR.CITY_DECLARE_CMDSVR_DECLARE);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(consumealliOrderCount);
            var.AddInt(allianceOrder);

            API.UIService.Open<CityDeclarePanelSvr>(var);
        }

        /// <summary>
        /// Same payload as OnDeclare with the cancel command. It has no ancient-core check.
        /// </summary>
        public void OnCancelDeclare(int consumealliOrderCount, int allianceOrder)
        {
            VarStore var = VarStore.CreateVarStore();

            var.AddInt((int)CityDelcareCommand_SVR.CITY_DECLARE_CMDSVR_DECLARECANCEL);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(consumealliOrderCount);
            var.AddInt(allianceOrder);

            API.UIService.Open<CityDeclarePanelSvr>(var);
        }

        /// <summary>
        /// 驻军
        /// </summary>
        public void OnClickZhuJun()
        {
            // Sends the DEFEND command on CLICK_ZHUJUN.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.DEFEND);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ZHUJUN, var));
        }

        // 沿海防御
        public void OnClickSeaDefend()
        {
            // 获取该城区的中心坐标
            Area area = WorldMapManager.Instance.GetArea(this.mnDatax, this.mnDatay);
            // Targets the area centre rather than the tapped tile. If no area is found, the error
            // is logged and nothing is sent.
            if (area == null)
            {
                LogHelper.LogError(API.StringHelper.StringBuilder("Cant find out area, X: ", this.mnDatax, " Y:", this.mnDatay));
                return;
            }

            // The centre replaces the current coordinates only in this payload; mnDatax/mnDatay
            // are unchanged.
            int nX = area.center.x;
            int nY = area.center.y;

            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.SEA_DEFEND);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(nX);
            var.AddInt(nY);

            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ZHUJUN, var));
        }

        /// <summary>
        /// Applies the same auto-assist check as the other auto actions, then sends AUTODEFEND on
        /// the CLICK_ZHUJUN event.
        /// </summary>
        public void OnClickAutoZhujun()
        {
            long temp = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            if (temp <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_auto_defend_4"), SystemType.Text, false);
                int _actID = 10;
                VarStore user_var = VarStore.CreateVarStore();
                user_var.AddInt(_actID);
                API.UIService.Open<WelfarePanelService>(user_var);
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.AUTODEFEND);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);

            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ZHUJUN, var));
        }

        /// <summary>
        /// Refuses buildings under avoid-war, then opens the fort chooser with the coordinates, 0,
        /// and a name, and closes this panel.
        /// </summary>
        public void OnGroupClickAttack()
        {
            // Bare tiles are not checked for avoid-war on this path.
            if (mBuildInfo != null && mBuildInfo.AvoidWarTime - API.GameTime.GetServerTimestamp > 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy47"), SystemType.Text, false);
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(0);
            // The name comes from the building when there is one, otherwise from the tile.
            var.AddString(mBuildInfo == null ? mTileInfo.Name : mBuildInfo.Name);
            API.UIService.Open<ChooseFortPanelService>(var);
            API.UIService.Close<RedeployPanelService>();
        }

        public void OnArmyBuildPersonal()
        {

        }

        /// <summary>
        /// Requires a building, then opens the fort chooser with 2 where OnGroupClickAttack passes
        /// 0, and closes this panel.
        /// </summary>
        public void OnGroupDefense()
        {
            if (mBuildInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            // 2 here against 0 in OnGroupClickAttack is the difference between the two chooser
            // payloads.
            var.AddInt(2);
            var.AddString(mBuildInfo.Name);
            API.UIService.Open<ChooseFortPanelService>(var);
            API.UIService.Close<RedeployPanelService>();
        }

        /// <summary>
        /// Opens the conscript confirmation with the coordinates and closes this panel.
        /// </summary>
        public void OnGroupConscript()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            API.UIService.Open<ConfirmConscriptPanelService>(var);
            API.UIService.Close<RedeployPanelService>();
        }

        /// <summary>
        /// Opens the defence intensify selector with the coordinates and closes this panel.
        /// </summary>
        public void OnClickDefenseIntensify()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            API.UIService.Open<WarWarnSelPanelService>(var);
            API.UIService.Close<RedeployPanelService>();
        }

        /// <summary>
        /// Opens the attack intensify selector with the coordinates and closes this panel.
        /// </summary>
        public void OnClickAttackIntensify()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            API.UIService.Open<WarFortSelPanelService>(var);
            API.UIService.Close<RedeployPanelService>();
        }

        #region 堡垒相关
        //建造
        public void OnClickAllianceBuild()
        {
            // Payload order is x, y, level, type, region — the same order OnClickNewPersonal uses
            // for its panel.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(mnResLv);
            var.AddInt(mnResType);
            var.AddInt(mnRegionId);

            DispatchEvent(new UIEvent(CLICK_ALLINCEBUILD, var));
        }

        /// <summary>
        /// Sends the current coordinates under CLICK_EXTEND.
        /// </summary>
        public void OnClickExtend()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_EXTEND, var));
        }

        /// <summary>
        /// Same construction payload as OnClickBuildPersonal, including the cached build type.
        /// </summary>
        public void OnClickJianZao()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.CONTRUCT);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(mnBuildType);
            //派遣
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// Sends the coordinates, 0 and the building object on CLICK_ALLIANCEINFO, the same payload
        /// as OnClickAllianceArmy.
        /// </summary>
        public void OnClickFortInfo()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(0);
            var.AddObject(mBuildInfo);
            //点击堡垒入口
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ALLIANCEINFO, var));
        }


        /// <summary>
        /// Asks for confirmation; CLICK_DELETE is dispatched only from the OK callback.
        /// </summary>
        public void OnClickDelete()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceFortInfoPanel8"), MessageBoxType.OK_CANCEL, this.OnClickDeleteSure);
        }

        /// <summary>
        /// The callback ignores its VarStore argument and sends the current coordinates.
        /// </summary>
        private void OnClickDeleteSure(VarStore var)
        {
            VarStore deleteVar = VarStore.CreateVarStore();
            deleteVar.AddInt(mnDatax);
            deleteVar.AddInt(mnDatay);
            //点击拆除
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_DELETE, deleteVar));
        }

        /// <summary>
        /// Sends the province id from ShowTitleInfo and the marshall timers copied in
        /// UpdateTileDetailUI. Nothing is sent for a bare tile.
        /// </summary>
        public void OnClickAllianceMarshall()
        {
            if (mBuildInfo != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(mnSupRegionID);
                var.AddInt64(mBuildInfo.AllianceMarshall);
                var.AddInt64(mBuildInfo.AllianceMarshallCoolTime);
                DispatchEvent(new UIEvent(RedeployPanel.CLICK_ASSEMBLY, var));
            }
        }

        /// <summary>
        /// Same payload as OnClickAllianceMarshall, under the cancel id, and it reads mBuildInfo
        /// directly.
        /// </summary>
        public void OnClickCancelAllianceMarshall()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnSupRegionID);
            var.AddInt64(mBuildInfo.AllianceMarshall);
            var.AddInt64(mBuildInfo.AllianceMarshallCoolTime);
            DispatchEvent(new UIEvent(RedeployPanel.CLICK_CANCEL_ASSEMBLY, var));
        }

        //运粮
        public void OnClickAllianceTransport()
        {
            // The building object follows the coordinates in the transport payload.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.TRANSPORT);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddObject(mBuildInfo);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_YUNLIANG, var));
        }

        /// <summary>
        /// 0 is the value sent with CLICK_HELP_PEACE.
        /// </summary>
        public void OnClickHelpPeace()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(0);
            DispatchEvent(new UIEvent(CLICK_HELP_PEACE, var));
        }
        /// <summary>
        /// 1 is the value sent with CLICK_HELP_WAR.
        /// </summary>
        public void OnClickHelpWar()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(1);
            DispatchEvent(new UIEvent(CLICK_HELP_WAR, var));
        }

        /// <summary>
        /// Dispatches the same event and payload as OnClickFortInfo.
        /// </summary>
        public void OnClickAllianceArmy()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(0);
            var.AddObject(mBuildInfo);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ALLIANCEINFO, var));
        }
        #endregion
        #region 联盟城市
        /// <summary>
        /// The uid comes from GetCityUIDByPos and may be empty.
        /// </summary>
        public void OnClickChangeName()
        {
            string uid = GetCityUIDByPos();

            VarStore var = VarStore.CreateVarStore();
            var.AddString(uid);
            DispatchEvent(new UIEvent(CLICK_CHANGENAME, var));
        }

        /// <summary>
        /// Same uid lookup as OnClickChangeName.
        /// </summary>
        public void OnClickCityDefendUpgrade()
        {
            string uid = GetCityUIDByPos();

            VarStore var = VarStore.CreateVarStore();
            var.AddString(uid);
            // Dispatched as a BubbleEvent rather than a UIEvent.
            DispatchEvent(new BubbleEvent(CLICK_CITY_DEFEND_UPGRADE, var));
        }
        #endregion

        #region 个人建筑相关
        /// <summary>
        /// Requires a building. It sends the position, resource level and type, the building itself
        /// and the region as a BubbleEvent.
        /// </summary>
        public void OnClickPersonalBuildInfo()
        {
            if (mBuildInfo == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(1);//1:城市，2:战令，3:积分
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            var.AddInt(mnResLv);
            var.AddInt(mnResType);
            var.AddObject(this.mBuildInfo);
            var.AddInt(mnRegionId);
            DispatchEvent(new BubbleEvent(CLICK_PERSONAL_INFO, var));
        }

        /// <summary>
        /// Only shows a system notice; nothing is dispatched.
        /// </summary>
        public void OnClickAbandon()
        {
            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy52"), SystemType.Text, false);
        }
        #endregion
        #region 通用
        /// <summary>
        /// Resolves the building anchor for the current tile, then asks CityInfoService for a city
        /// uid and falls back to an extra city's uid. Returns empty when the tile, the service or
        /// the city is missing.
        /// </summary>
        public string GetCityUIDByPos()
        {
            TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDatax, (ushort)mnDatay);
            if (info != null)
            {
                string strAllianceName = string.Empty;
                int posX = mnDatax;
                int posY = mnDatay;
                // BuildId 0 means the tapped coordinates are used as they are.
                if (info.BuildId != 0)
                {
                    WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
                    if (buildInfo != null)
                    {
                        posX = buildInfo.ServerX;
                        posY = buildInfo.ServerY;
                    }
                }
                // Without CityInfoService the method falls through to the final empty return.
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    CityInfoService service = API.DataService.Get<CityInfoService>();
                    if (service != null)
                    {
                        strAllianceName = service.GetCityUidByPos(posX, posY);
                        // The extra-city list is consulted only when the regular city lookup
                        // returns nothing.
                        if (string.IsNullOrEmpty(strAllianceName))
                        {
                            var extraCity = service.GetExtraCityByPos(posX, posY);
                            if (extraCity != null)
                            {
                                strAllianceName = extraCity.CityUID;
                            }
                        }
                        return strAllianceName;
                    }
                }
            }
            return string.Empty;
        }


        //点击城市状态
        public void OnClickCityState()
        {
            // Payload: a leading 2, then the building's coordinates when the tile and building are
            // found, then mCurrentShowType as an int.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(2);
            TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDatax, (ushort)mnDatay);
            // Coordinates are added only when both lookups succeed; each failure is logged
            // instead.
            if (info != null)
            {
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(info.BuildId);
                if (buildInfo != null)
                {
                    //设置城市坐标
                    var.AddInt(buildInfo.ServerX);
                    var.AddInt(buildInfo.ServerY);
                }
                else
                {
                    LogHelper.LogError("WorldBuildInfo is null !   buildId: " + info.BuildId);
                }
            }
            else
            {
                LogHelper.LogError("TileInfo is null !   mnDatax:   mnDatay:" + mnDatax + " " + mnDatay);
            }
            //设置关闭按钮显示
            var.AddInt((int)mCurrentShowType);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CITYSTATE, var));
        }
        //点击购买通行证
        public void OnClickBuyPass()
        {
            // Sends only the region id; the coordinates are not included.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnRegionId);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_BUY_PASS, var));
        }
        #endregion
        #region 同盟相关
        public void OnClickCitySUpgrade()
        {
            // Sends the building object when there is one; nothing is sent for a bare tile.
            if (mBuildInfo != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(mBuildInfo);
                this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CITYS_UPGRADE, var));
            }
        }

        //点击查看占领城市效果
        public void OnClickCitySOccupationEffect()
        {
            // Payload: building name, the buff title and description or an empty string, then the
            // region name. Nothing is dispatched when the area table has no row for mnRegionId.
            string tempgrid = WorldMapManager.Instance.GetRegionCityName(mnDatax, mnDatay);
            tempgrid = API.Text.GetRegionString(tempgrid);
            VarStore var = VarStore.CreateVarStore();
            // mBuildInfo.Name is read before the area lookup, so this handler expects a building
            // target.
            var.AddWideStr(mBuildInfo.Name);
            if (mWorldAreaSer == null)
            {
                mWorldAreaSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            }
            // Reloads the area table if it is null before the lookup.
            WorldAreaInfo worldAreaInfo = mWorldAreaSer.GetWorldAreaInfo(mnRegionId);
            if (worldAreaInfo == null)
            {
                LogHelper.LogError("WorldAreaInfo is NULL at RedeployPanel.OnClickCitySOccupationEffect()");
                return;
            }

            // Whether the buffer table is missing or the buff id has no row, an empty string keeps
            // the same slot, so the region name always ends up third.
            var bufferSer = API.Serial.GetSerializer<BufferSerializer>();
            if (bufferSer != null)
            {
                BufferInfo buffInfo = bufferSer.GetBufferInfo(worldAreaInfo.OccupyBuffID);
                if (buffInfo != null)
                {
                    string BuffName = API.Text.GetUIString("BuffDesTitle");
                    string BuffDes = API.Text.GetBuffString(buffInfo.BuffDes);
                    var.AddWideStr(API.StringHelper.StringBuilder(BuffName, "\n", BuffDes));
                }
                else
                {
                    var.AddWideStr(string.Empty);
                }
            }
            else
            {
                var.AddWideStr(string.Empty);
            }
            // The region name was resolved through GetRegionString at the top of the method.
            var.AddWideStr(tempgrid);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_OCCUPOTION_CITYS, var));
        }

        //点击迁城
        public void OnClickMoveCity()
        {
            // Sends the current coordinates under CLICK_MOVECITY.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_MOVECITY, var));
        }

        //点击迁城活动
        public void OnClickActivityMoveCity()
        {
            // Sends the current coordinates under CLICK_MOVECITY_ACTIVITY.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_MOVECITY_ACTIVITY, var));
        }
        //点击堡垒入口
        public void OnClickAllianceFort()
        {
            // Sends the current coordinates under CLICK_ALLIANCEFORTENTRANCE.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_ALLIANCEFORTENTRANCE, var));
        }
        #endregion
        #region 格子
        //点击悬挂
        public void OnClickDiaoDong()
        {
            // Sends the HANG command on CLICK_DIAODONG.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)ArmyCommand.HANG);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);

            // The city uid is looked up at the TileInfo server coordinates, not the possibly
            // rewritten mnDatax/mnDatay, and may be empty.
            var.AddString(GetCityUid(nCityDatax, nCityDatay));
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_DIAODONG, var));
        }

        /// <summary>
        /// 点击收藏
        /// </summary>
        public void OnClickCollect()
        {
            // If the position is already a favourite, a region message with operation 3 and the
            // favourite's index is sent. Otherwise the collect sub-panel opens with the share
            // fields. Both branches close this panel.
            if (mbCollected)
            {
                VarStore var = VarStore.CreateVarStore();
                int nIndex = 0;
                // The index stays 0 when CollectPosService is not running.
                if (API.DataService.StateRunning<CollectPosService>())
                {
                    nIndex = API.DataService.Get<CollectPosService>().GetIndex(mnDatax, mnDatay);
                }
                // Payload order for removal: operation, index, x, y.
                var.AddInt(3);
                var.AddInt(nIndex);
                var.AddInt(mnDatax);
                var.AddInt(mnDatay);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REGION, var);
                API.UIService.Close<RedeployPanelService>();
            }
            else
            {
                // The share fields come from the last InitShareContent call.
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(mnDatax);
                var.AddInt(mnDatay);
                var.AddString(mShareTileName);
                var.AddString(mShareTileLv);
                var.AddString(mShareTileOwnerName);
                API.UIService.Open<CollectPosSubPanelService>(var);
                API.UIService.Close<RedeployPanelService>();
            }
        }
        /// <summary>
        /// 分享
        /// </summary>
        public void OnClickShare()
        {
            // Sharing is blocked while the player is in the ISP_ENTER island state.
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }
            // It is also blocked at a position the ruins battle reports as invisible; both checks
            // show the same text.
            RuinsBattleDataService ruinsService = API.DataService.Get<RuinsBattleDataService>();
            if (ruinsService != null && ruinsService.InvisiblePosInfo(mnDatax, mnDatay))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }
            // The leading 0 is followed by the coordinates and the three share fields.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(0);
            var.AddInt(this.mnDatax);
            var.AddInt(this.mnDatay);
            var.AddString(this.mShareTileName);
            var.AddString(this.mShareTileLv);
            var.AddString(this.mShareTileOwnerName);
            API.UIService.Open<SharePosSubPanelService>(var);
        }

        /// <summary>
        /// Dispatches a trade task only after a chain of checks: detail info present, shipyard cap
        /// at least 300, trade count under the limit, and no army or task already tied to this
        /// trade post. Each failure shows its own system text.
        /// </summary>
        public void OnClickTrade_HomeToSrc()
        {
            if (mTileDetailInfo == null)
            {
                return;
            }

            // For example, a cap of 299 is refused, while 300 passes.
            if (API.Role.TradeShipyardLevelUpCap < 300)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_4"), SystemType.Text, false);
                return;
            }

            // The trade house base table is read here and fetched again further down.
            DTradeHouseBaseDataSer baseInfoSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            SearborneTradeDataService searborneSer = API.DataService.Get<SearborneTradeDataService>();
            ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();

            // If any of the services or the base table is missing, all availability checks are
            // skipped and the dispatch goes ahead.
            if (armyInfoService != null && searborneSer != null && searborneSer.tradeHouseTaskRecord != null && baseInfoSer != null)
            {
                DTradeHouseBaseDataInfo curDataInfo = baseInfoSer.GetByPos(mnDatax, mnDatay);
                if (curDataInfo == null)
                {
                    return;
                }
                int nTradeCount = searborneSer.tradeHouseTaskRecord.GetTradeCount();
                // At or above the dispatch limit the request is refused.
                if (nTradeCount >= API.Role.TradeHouseTaskMaxDispatchCount)
                {
                    // Error 9 shows only when both the month and quarter cards are held; error 8
                    // shows otherwise.
                    if (!API.Role.HasMonthCard || !API.Role.HasQuarterCard)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_8"), SystemType.Text, false);
                        return;
                    }
                    else
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_9"), SystemType.Text, false);
                        return;
                    }
                }

                // Any army whose trade source id matches this post blocks the dispatch.
                DictionaryEx<int, ArmyInfo> armyDict = armyInfoService.ArmyList;
                bool canGoHome = true;

                if (armyDict != null)
                {
                    foreach (var item in armyDict)
                    {
                        if (item.Value != null && item.Value.TradeHouseSrcID == curDataInfo.TradeID)
                        {
                            canGoHome = false;
                            break;
                        }
                    }
                }

                // Armies at this position block it when they are moving in one of the four trade
                // statuses, or when they have a task in any state other than
                // TH_TASK_STATE_NO_MONEY.
                List<ArmyInfo> armyList = armyInfoService.GetArmyBySeaborneTradePos(mnDatax, mnDatay);
                if (canGoHome && armyList != null)
                {
                    ArmyInfo armyInfo = null;
                    for (int i = 0; i < armyList.Count; i++)
                    {
                        armyInfo = armyList[i];
                        if (armyInfo == null)
                        {
                            continue;
                        }
                        // The four trade movement statuses are compared one after another on the
                        // same army.
                        if (armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC
                            || armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC
                            || armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST
                            || armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC)
                        {
                            canGoHome = false;
                            break;
                        }
                        // Task data is looked up by the army uid.
                        TradeHouseTaskData taskData = searborneSer.tradeHouseTaskRecord.GetDataByArmyUID(armyInfo.strUID);
                        if (taskData != null && taskData.TaskState != SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY)
                        {
                            canGoHome = false;
                            break;
                        }
                    }
                }
                // Finally, any task record whose source trade id is this post blocks the dispatch.
                DTradeHouseBaseDataSer baseSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                if (baseSer != null)
                {
                    DTradeHouseBaseDataInfo pickDataInfo = baseSer.GetByPos(mnDatax, mnDatay);
                    List<TradeHouseTaskData> dataList = searborneSer.tradeHouseTaskRecord.Data;
                    if (dataList != null)
                    {
                        // Stops at the first matching record.
                        for (int i = 0; i < dataList.Count; ++i)
                        {
                            if (dataList[i].SrcTradeID == pickDataInfo.TradeID)
                            {
                                canGoHome = false;
                                break;
                            }
                        }
                    }
                }
                // A single failed check anywhere above shows error 7 and ends the method.
                if (!canGoHome)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_7"), SystemType.Text, false);
                    return;
                }
            }
            // The payload begins with a trade troop command instead of an ArmyCommand, followed by
            // the two flags and the coordinates.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(ArmyInfoMsg.TRROP_CMD.A_TroopHandleCmd_PreDispatchTradeTask);
            var.AddBool(false);
            var.AddBool(true);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            this.DispatchEvent(new UIEvent(RedeployPanel.CLICK_CHUZHEN, var));
        }

        /// <summary>
        /// Hands the coordinates straight to the common trade UI.
        /// </summary>
        public void OnClickTrade_Trade()
        {
            API.CommonUI.OpenTrade(mnDatax, mnDatay);
        }

        /// <summary>
        /// Opens the repay panel with the trade id of the post at the current coordinates; it does
        /// nothing if the table or the row is missing.
        /// </summary>
        public void OnClickTrade_Repay()
        {
            DTradeHouseBaseDataSer baseInfoSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            if (baseInfoSer != null)
            {
                // Rows are keyed by position, so mnDatax/mnDatay must be the post's coordinates.
                DTradeHouseBaseDataInfo curDataInfo = baseInfoSer.GetByPos(mnDatax, mnDatay);
                if (curDataInfo != null)
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(curDataInfo.TradeID);
                    API.UIService.Open<BourseRepayPanelService>(var);
                }
            }
        }

        /// <summary>
        /// 点击其它领主
        /// </summary>
        private void OnClickOtherLord()
        {
            // Nothing is sent before detail info arrives, since the owner name comes from it.
            if (mTileDetailInfo == null)
            {
                return;
            }
            // Only the owner name is sent.
            VarStore var = VarStore.CreateVarStore();
            var.AddString(mTileDetailInfo.strOwnerName);
            DispatchEvent(new UIEvent(CLICK_OHTER_LORD, var));
        }

        /// <summary>
        /// 点击发送邮件
        /// </summary>
        private void OnClickMail()
        {
            // Mail is blocked in both the ISP_ENTER and the ISP_DROP island states; sharing blocks
            // only ISP_ENTER.
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER
                || API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_DROP)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                return;
            }
            // The island check runs first, so the notice shows even before detail info arrives.
            if (mTileDetailInfo == null)
            {
                return;
            }
            // Payload: a leading 1, owner name, alliance name, then the coordinates.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(1);
            var.AddString(mTileDetailInfo.strOwnerName);
            var.AddString(this.mTileDetailInfo.strAllianceName);
            var.AddInt(this.mnDatax);
            var.AddInt(this.mnDatay);
            DispatchEvent(new UIEvent(CLICK_WRITE_MAIL, var));
        }
        #endregion
        #endregion
    }
}
