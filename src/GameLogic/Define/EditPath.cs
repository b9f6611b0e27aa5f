/*
 * Central tables of strings the game uses: relative resource folders and asset names in
 * ResourceDefine, named keys in SerializerDefine and UISoundCode, and reusable separator arrays in
 * SplitChars. ResourceDefine's properties have private setters and start out null. InitAllPath
 * runs three private initialisers that assign them from literals, and the language-dependent ones
 * splice in Language.LanguageVersion as read during that call. So InitAllPath must run before any
 * path is read, and again after the language version changes. The other classes are plain field
 * initialisers and need no setup call.
 */
namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Paths are relative and use forward slashes. A trailing slash marks a folder to which a
    /// caller appends an asset name; entries without one already name a single asset or a file-name
    /// prefix. Reading a property before InitAllPath yields null. C# concatenation treats null as
    /// empty, so ItemIcon + "x" would then quietly give just "x".
    /// </summary>
    public class ResourceDefine
    {
        //过滤词汇之亚洲区源文件
        public static string FilterAsiaPath
        {
            // Assigned by InitXmlPath with a fixed location shared by every language, unlike
            // UIStringPath and LanguagePath, which embed the language version.
            get;
            private set;
        }
        //过滤词汇之欧洲区源文件
        public static string FilterEuropePath
        {
            // Sibling of FilterAsiaPath in the same Languages folder, and likewise independent of
            // the language version.
            get;
            private set;
        }
        //UI 字符串
        public static string UIStringPath
        {
            // Names a complete file, extension included. It equals LanguagePath followed by
            // "UIString.txt", so for a version value V it reads Languages/V/Language/UIString.txt.
            get;
            private set;
        }
        //语言包路径
        public static string LanguagePath
        {
            // Folder form of the per-language directory, ending in a slash so file names can be
            // appended; built in InitXmlPath from the version as read at that moment.
            get;
            private set;
        }
        //Xml预加载参数
        public static string XMLPath
        {
            // Folder for config XML. RelationSerializerPath points inside it (Config/Xml/Relation)
            // but is written as its own literal in InitSinglPath, so moving this folder means
            // editing both.
            get;
            private set;
        }
        /// <summary>
        /// Separate sibling folder Config/ExtendsXml/, set alongside XMLPath; neither is derived
        /// from the other.
        /// </summary>
        public static string XMLEX_Path
        {
            get;
            private set;
        }
        /// <summary>
        /// Texture folder for buildings. BuildModelPath is the matching prefab folder, and both are
        /// set in InitSinglPath.
        /// </summary>
        public static string BuildPath
        {
            get;
            private set;
        }
        public static string BuildModelPath
        {
            get;
            private set;
        }
        /// <summary>
        /// Panel prefab folder set in InitResourcePath. PropItemPath and TalentIconItemPath are
        /// full asset names inside this same folder, written out as separate literals.
        /// </summary>
        public static string UIPath
        {
            get;
            private set;
        }
        /// <summary>
        /// Prefab folder under Prefabs/UI, distinct from the HeroTalentTreeIconPath and
        /// HeroTalentTreeTypeIconPath texture folders.
        /// </summary>
        public static string TalentTreePath
        {
            get;
            private set;
        }
        public static string HeroSkillIcon
        {
            get;
            private set;
        }
        //大头像路径
        public static string HeroPhotoPath
        {
            // Textures/Card/. GeneralPicPathMid uses the separate Textures/CardMid/ folder, and
            // Hero2048PhotoPath uses Textures/2048/.
            get;
            private set;
        }
        //2048头像路径
        public static string Hero2048PhotoPath
        {
            get;
            private set;
        }
        /// <summary>
        /// Textures/Item/. HeroTalentTreeIconPath is assigned the same literal, so both resolve to
        /// one folder, yet changing one assignment does not move the other.
        /// </summary>
        public static string ItemIcon
        {
            get;
            private set;
        }
        public static string BuffIcon
        {
            get;
            private set;
        }
        /// <summary>
        /// Prefab folder under Prefabs/Map, while SoldierTexturePath holds the soldier texture
        /// folder under Textures.
        /// </summary>
        public static string SoldierModel
        {
            get;
            private set;
        }
        //旗帜模型路径
        public static string FlagModel
        {
            get;
            private set;
        }
        public static string ArmyModel
        {
            get;
            private set;
        }
        /// <summary>
        /// Prefabs/Npc/, outside Prefabs/Map, unlike the soldier, flag and army folders.
        /// </summary>
        public static string SceneNpcModel
        {
            get;
            private set;
        }
        //UI-Effect路径
        public static string EffectsUIPath
        {
            // Folder Prefabs/Effects/UI/; Lock_Effect_Path names one asset directly inside it.
            get;
            private set;
        }
        //战图模型旗帜特效
        public static string BattleFlagEffectsPath
        {
            // Set in InitResourcePath under the language tree, giving
            // Languages/V/Prefab/BattleFlag/ for version V, so each language supplies its own
            // files here.
            get;
            private set;
        }
        //战斗技能特效路径
        public static string EffectSkillPathNew
        {
            // Prefabs/Effects/Battle/, a different folder from EffectsSkillPath's
            // Prefabs/Effects/Skill/; the two are set independently.
            get;
            private set;
        }
        //技能特效-路径
        public static string EffectsSkillPath
        {
            get;
            private set;
        }
        //战斗贴图文件夹
        public static string BattleTexture
        {
            get;
            private set;
        }

        //音效
        public static string Sound_Path
        {
            get;
            private set;
        }
        /// <summary>
        /// Battle/NavMesh/ sits in a top-level Battle folder. FightConfigPath and FightGuidePath
        /// are in the same folder, though those two are assigned in InitXmlPath rather than
        /// InitSinglPath.
        /// </summary>
        public static string FightNavMesh
        {
            get;
            private set;
        }
        //战图配置路径
        public static string FightConfigPath
        {
            get;
            private set;
        }
        //战图引导配置路径
        public static string FightGuidePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Prefab folder Prefabs/Battle/Background/, unrelated to BackgroundPath's texture folder.
        /// </summary>
        public static string FightBackgroundPath
        {
            get;
            private set;
        }
        //非主战NPC预设路径
        public static string WorldResNPCPath
        {
            get;
            private set;
        }
        public static string FormationPath
        {
            get;
            private set;
        }
        //大地图资源路径
        public static string MAPFRAGMENTRES
        {
            // Ends in a file-name prefix rather than a slash, so callers append the rest of the
            // name. For example, appending "12" gives
            // Textures/Map/WorldMap/MapFragments/world_map_12.
            get;
            private set;
        }
        /// <summary>
        /// Full asset name with no trailing slash. The start movie and the win, loss and draw
        /// movies all sit in the Movies folder.
        /// </summary>
        public static string FIGHT_GAMEOVER_WIN_ANIMATION
        {
            get;
            private set;
        }
        public static string FIGHT_GAMEOVER_LOSS_ANIMATION
        {
            get;
            private set;
        }
        public static string FIGHT_GAMEOVER_DRAW_ANIMATION
        {
            get;
            private set;
        }
        public static string FIGHT_GAMESTART_ANIMATION
        {
            get;
            private set;
        }
        /// <summary>
        /// Shared atlas folder, set in InitResourcePath with no language part, whereas
        /// FONT_ATLAS_PATH is per language.
        /// </summary>
        public static string UI_ATLAS_PATH
        {
            get;
            private set;
        }
        /// <summary>
        /// Languages/V/Font/ for language version V, fixed at the moment InitResourcePath ran.
        /// </summary>
        public static string FONT_ATLAS_PATH
        {
            get;
            private set;
        }
        public static string PropItemPath
        {
            get;
            private set;
        }
        public static string TalentIconItemPath
        {
            get;
            private set;
        }
        public static string HeroItemPath
        {
            get;
            private set;
        }
        public static string SoldierTexturePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Texture folder Textures/Item/, while HeroTalentTreeTypeIconPath uses
        /// Textures/TalentTreeIcon/.
        /// </summary>
        public static string HeroTalentTreeIconPath
        {
            get;
            private set;
        }
        public static string HeroTalentTreeTypeIconPath
        {
            get;
            private set;
        }
        /// <summary>
        /// Names the prefab asset VideoMovie/CreateRoleVideoButton; CreateRoleVideoPath names
        /// another asset in the same VideoMovie folder.
        /// </summary>
        public static string CreateRoleVideoPrefabPath
        {
            get;
            private set;
        }
        public static string CreateRoleVideoPath
        {
            get;
            private set;
        }
        public static string CreateRoleTexturePath
        {
            get;
            private set;
        }
        /// <summary>
        /// Prefabs/Map/UIAtlas/, a map-side counterpart of UI_ATLAS_PATH's Prefabs/UI/UIAtlas/.
        /// </summary>
        public static string Map_LineAtlas_Path
        {
            get;
            private set;
        }
        //背景图
        public static string BackgroundPath
        {
            get;
            private set;
        }
        /// <summary>
        /// Prefab folder for map effects, while ReLoad_Map_Effect_Path is a texture folder under
        /// Textures/Map/Effect/.
        /// </summary>
        public static string WorldMap_Effect_Path
        {
            get;
            private set;
        }
        //对话图文件路径
        public static string CDialoguePanel_Model_Path
        {
            get;
            private set;
        }
        //对话人物文件路径
        public static string DialoguePanel_TPModel_Path
        {
            get;
            private set;
        }
        //对话背景路径
        public static string DialoguePanel_Model_Path
        {
            get;
            private set;
        }
        /// <summary>
        /// Single asset name inside EffectsUIPath's folder, written as its own literal rather than
        /// built from that property.
        /// </summary>
        public static string Lock_Effect_Path
        {
            get;
            private set;
        }
        //地图特效贴图路径
        public static string ReLoad_Map_Effect_Path
        {
            get;
            private set;
        }
        public static string AlliancePosition
        {
            get;
            private set;
        }
        /// <summary>
        /// 序列化Xml
        /// </summary>
        public static string Serializer_Path
        {
            get;
            private set;
        }
        /// <summary>
        /// Top-level Config/ folder. XMLPath, XMLEX_Path and RelationSerializerPath all begin with
        /// this text but are independent literals, so a rename here must be repeated in each.
        /// </summary>
        public static string Config_Path
        {
            get;
            private set;
        }
        //地图上区域图片资源路径 
        public static string WorldMap_StateTexture
        {
            get;
            private set;
        }
        public static string WorldMap_Material
        {
            get;
            private set;
        }
        /// <summary>
        /// File-name prefix AreaIndexMap in the AreaMapIndexs4444 folder; callers append the rest
        /// of the name. AREAFRAGSIDEINDEX uses a parallel folder with the prefix AreaIndexMapSide.
        /// </summary>
        public static string AREAFRAGINDEX
        {
            get;
            private set;
        }
        public static string AREAFRAGSIDEINDEX
        {
            get;
            private set;
        }
        /// <summary>
        /// Holds the same string as AREA_BIG_SIDE_FRAGINDEX, so both give identical names for the
        /// same suffix. In the smaller pair above, the two prefixes differ.
        /// </summary>
        public static string AREABIGFRAGINDEX
        {
            get;
            private set;
        }
        public static string AREA_BIG_SIDE_FRAGINDEX
        {
            get;
            private set;
        }
        //外交配置表
        public static string RelationSerializerPath
        {
            get;
            private set;
        }
        public static string ChinaActivityTexPath
        {
            get;
            private set;
        }
        public static string TalentTreeIconPath
        {
            get;
            private set;
        }
        public static string AllianceCityPath
        {
            get;
            private set;
        }
        public static string AllianceBuildPath
        {
            get;
            private set;
        }
        public static string TexturesPaths
        {
            get;
            private set;
        }
        /// <summary>
        /// Languages/V/Textures/BattleResult/, one of the per-language paths built in
        /// InitResourcePath; LanguageTexPath is its sibling folder.
        /// </summary>
        public static string TextBattleResult
        {
            get;
            private set;
        }
        public static string LanguageTexPath
        {
            get;
            private set;
        }
        public static string GeneralPicPathMid
        {
            get;
            private set;
        }
        /// <summary>
        /// Full prefab asset name in Prefabs/UI/BuildHead/, the same folder as CharacterItem_Path.
        /// </summary>
        public static string BuildHeadItem_Path
        {
            get;
            private set;
        }
        public static string CharacterItem_Path
        {
            get;
            private set;
        }
        public static string ResourceResearchPath
        {
            get;
            private set;
        }
        public static string RuinsBattlePath
        {
            get;
            private set;
        }
        public static string MoneyIconPath
        {
            get;
            private set;
        }

        /// <summary>
        /// The three initialisers assign disjoint sets of properties, so their order does not
        /// change any value. Calling this again rebuilds the language-dependent paths from the
        /// current Language.LanguageVersion and re-assigns the fixed ones to the same strings.
        /// </summary>
        public static void InitAllPath()
        {
            InitSinglPath();
            InitResourcePath();
            InitXmlPath();
        }

        /// <summary>
        /// Assigns only fixed literals with no language part. The parentheses around some of them
        /// do not affect the value.
        /// </summary>
        private static void InitSinglPath()
        {

            BuildPath = "Textures/Build/";
            ItemIcon = "Textures/Item/";
            BuffIcon = "Textures/Buff/";
            BattleTexture = "Textures/Battle/";

            SoldierModel = "Prefabs/Map/Soldier/";
            FlagModel = "Prefabs/Map/Flag/";
            ArmyModel = "Prefabs/Map/Army/";
            SceneNpcModel = "Prefabs/Npc/";
            WorldMap_Effect_Path = "Prefabs/Effects/Map/";
            BuildModelPath = "Prefabs/Build/";

            EffectsUIPath = "Prefabs/Effects/UI/";
            EffectsSkillPath = "Prefabs/Effects/Skill/";
            EffectSkillPathNew = "Prefabs/Effects/Battle/";
            Sound_Path = "Sounds/";

            FightNavMesh = "Battle/NavMesh/";
            FightBackgroundPath = "Prefabs/Battle/Background/";
            FIGHT_GAMESTART_ANIMATION = "Movies/GameStart";
            FIGHT_GAMEOVER_WIN_ANIMATION = "Movies/GameOver_Win";
            FIGHT_GAMEOVER_LOSS_ANIMATION = "Movies/GameOver_Loss";
            FIGHT_GAMEOVER_DRAW_ANIMATION = "Movies/GameOver_Draw";
            CreateRoleVideoPrefabPath = "VideoMovie/CreateRoleVideoButton";
            CreateRoleVideoPath = "VideoMovie/movie";
            CreateRoleTexturePath = "Textures/CreatRoleMap/";
            Map_LineAtlas_Path = "Prefabs/Map/UIAtlas/";
            Serializer_Path = "Serializer/";
            Config_Path = "Config/";

            BackgroundPath = "Textures/Background/";

            CDialoguePanel_Model_Path = "Textures/Background/";
            DialoguePanel_TPModel_Path = "Textures/Heros_TP/";
            DialoguePanel_Model_Path = "Textures/Guide/";

            AlliancePosition = "Textures/AllianceOffice/";
            Lock_Effect_Path = ("Prefabs/Effects/UI/UI_xingxing_0827");
            ChinaActivityTexPath = ("Textures/RawImage/");

            AllianceCityPath = "Textures/AllianceCity/";
            AllianceBuildPath = ("Textures/AllianceBuild/");

            MoneyIconPath = ("Textures/MoneyIcon/");
            SoldierTexturePath = "Textures/Soldier/";
            HeroTalentTreeTypeIconPath = ("Textures/TalentTreeIcon/");
            HeroTalentTreeIconPath = ("Textures/Item/");
            ReLoad_Map_Effect_Path = ("Textures/Map/Effect/");
            WorldMap_StateTexture = ("Textures/Map/StateInfoTexture/");
            WorldMap_Material = ("Textures/Map/Material/");
            HeroSkillIcon = ("Textures/HeroSkillIcon/");
            HeroPhotoPath = ("Textures/Card/");
            Hero2048PhotoPath = ("Textures/2048/");
            MAPFRAGMENTRES = ("Textures/Map/WorldMap/MapFragments/world_map_");
            AREAFRAGINDEX = ("Textures/Map/AreaMapIndexs4444/AreaIndexMap");
            AREAFRAGSIDEINDEX = ("Textures/Map/AreaMapSideIndexs4444/AreaIndexMapSide");
            AREABIGFRAGINDEX = ("Textures/Map/ProvinceIndexs4444/AreaIndexMap");
            AREA_BIG_SIDE_FRAGINDEX = ("Textures/Map/ProvinceIndexs4444/AreaIndexMap");
            RelationSerializerPath = "Config/Xml/Relation";
            WorldResNPCPath = "Textures/WorldResNpc/";
            FormationPath = ("Textures/Formation/");
            TexturesPaths = "Textures/Paths/";
            GeneralPicPathMid = "Textures/CardMid/";
            ResourceResearchPath = "Textures/ResourceResearch/";
            RuinsBattlePath = "Textures/RuinsBattle/";
        }

        /// <summary>
        /// Sets UI prefab paths and four per-language paths. Each of those reads
        /// Language.LanguageVersion separately; with version V, the font folder becomes
        /// Languages/V/Font/.
        /// </summary>
        private static void InitResourcePath()
        {
            // UI界面路径
            UIPath = "Prefabs/UI/UIPanel/";
            TalentTreePath = "Prefabs/UI/TalentTree/";
            FONT_ATLAS_PATH = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Font/";
            UI_ATLAS_PATH = "Prefabs/UI/UIAtlas/";
            HeroItemPath = "Prefabs/UI/HeroItem/";
            PropItemPath = "Prefabs/UI/UIPanel/PropItem";
            TalentIconItemPath = "Prefabs/UI/UIPanel/TalentIconItem";
            //战斗结果字体路径
            TextBattleResult = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Textures/BattleResult/";
            LanguageTexPath = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Textures/LanguageTex/";
            BuildHeadItem_Path = "Prefabs/UI/BuildHead/BuildHeadItem";
            CharacterItem_Path = "Prefabs/UI/BuildHead/CharacterTempItem";
            BattleFlagEffectsPath = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Prefab/BattleFlag/";
        }

        /// <summary>
        /// Sets the filter sources, the per-language string file and folder, the two XML folders,
        /// and the Battle config and guide folders.
        /// </summary>
        private static void InitXmlPath()
        {
            FilterAsiaPath = "Languages/FilterAsia";
            FilterEuropePath = "Languages/FilterEurope";
            UIStringPath = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Language/UIString.txt";
            LanguagePath = "Languages/" + Civilization.Launch.Language.Language.LanguageVersion + "/Language/";
            XMLPath = "Config/Xml/";
            XMLEX_Path = "Config/ExtendsXml/";

            FightConfigPath = "Battle/Config/";
            FightGuidePath = "Battle/Guide/";
        }

        // Panels are registered under their full class name; this is the namespace part of it.
        public const string UI_SCPIRT_NAME_FULL = "Civilization.GameLogic.UI.";
        /// <summary>
        /// Combined with the prefix above, it gives Civilization.GameLogic.UI.HeadInfoPanel.
        /// </summary>
        public const string HEAD_INFO_PANEL = "HeadInfoPanel";
    }

    /// <summary>
    /// Compile-time constants, so their values are copied into the code that uses them when that
    /// code is compiled.
    /// </summary>
    public class SerializerDefine
    {
        public const string Hero = "Hero";
        public const string Formation = "Formation";
        public const string GameConfig = "GameConfig";
        /// <summary>
        /// The value reads ResourcesIcon while the field is named ResouresIcon, so searches for
        /// this key must go by the value.
        /// </summary>
        public const string ResouresIcon = "ResourcesIcon";
        public const string Redeploy = "Redeploy";
        public const string ResourcesBlock = "ResourcesBlock";
        public const string SkillInfo = "SkillInfo";
        public const string AllianceBuild = "AllianceBuild";

    }

    /// <summary>
    /// Ready-made separator arrays for string.Split, each a single shared instance; writing to an
    /// element would change every later split that uses it. The two-character arrays split on
    /// either character: "a,1:b" with gchDotAndColon gives a, 1 and b, and "x\y/z" with gchBSAndFS
    /// gives x, y and z.
    /// </summary>
    public static class SplitChars
    {
        /// <summary>
        /// 逗号
        /// </summary>
        public static char[] chDot = new char[] { ',' };

        /// <summary>
        /// 分号
        /// </summary>
        public static char[] chSemon = new char[] { ';' };

        /// <summary>
        /// 冒号
        /// </summary>
        public static char[] chColon = new char[] { ':' };

        /// <summary>
        /// 下划线
        /// </summary>
        public static char[] chLine = new char[] { '_' };

        /// <summary>
        /// Hyphen separator. Splitting "1-2-3" gives 1, 2 and 3, and a leading minus sign would
        /// produce an empty first element.
        /// </summary>
        public static char[] chSplit = new char[] { '-' };

        /// <summary>
        /// 数字标识符
        /// </summary>
        public static char[] chNum = new char[] { '#' };

        /// <summary>
        /// 竖线
        /// </summary>
        public static char[] chAnd = new char[] { '|' };

        /// <summary>
        /// 斜线
        /// </summary>
        public static char[] chBS = new char[] { '/' };

        /// <summary>
        /// 与符号
        /// </summary>
        public static char[] chAnd2 = new char[] { '&' };

        /// <summary>
        /// 空格
        /// </summary>
        public static char[] chSpace = new char[] { ' ' };

        /// <summary>
        /// 等于号
        /// </summary>
        public static char[] chEqual = new char[] { '=' };

        /// <summary>
        /// 波浪线
        /// </summary>
        public static char[] chWave = new char[] { '~' };

        /// <summary>
        /// Splits on line feed only, so text with CRLF endings keeps a trailing carriage return on
        /// each piece: "a\r\nb" gives "a\r" and "b".
        /// </summary>
        public static char[] chEnter = new char[] { '\n' };

        /// <summary>
        /// @
        /// </summary>
        public static char[] chAIT = new char[] { '@' };

        /// <summary>
        /// 逗号和冒号
        /// </summary>
        public static char[] gchDotAndColon = new char[] { ',', ':' };

        /// <summary>
        /// 斜线和反斜线
        /// </summary>
        public static char[] gchBSAndFS = new char[] { '/', '\\' };
    }

    /// <summary>
    /// Sound keys as static string fields whose values repeat their field names. They are not
    /// readonly, so an assignment anywhere changes the key for every later reader.
    /// </summary>
    public class UISoundCode
    {
        /// <summary>
        /// Instances carry no state; every member is static.
        /// </summary>
        public UISoundCode() { }

        //普通点击
        public static string NormalClick = "NormalClick";
        //点击关闭窗口
        public static string ViewClosed = "ViewClosed";
        //登录
        public static string Login = "Login";
        //领取奖励
        public static string Award = "Award";
        //随机添加音效
        public static string RANDOM = "RANDOM";
        //升级技能
        public static string SKILL = "SKILL";

        //按钮
        public static string Button = "Button";
        //游戏按钮
        public static string GameButton = "GameButton";
        //窗口弹框
        public static string ViewEject = "ViewEject";
        //弹窗Ectip
        public static string TipsEject = "TipsEject";
        //下拉菜单

        public static string Dropdown = "Dropdown";
        //类型变化
        public static string Putaway = "Putaway";
        //功能弹框
        public static string FunctionEject = "FunctionEject";
        //功能獲得
        public static string FunctionIncome = "FunctionIncome";
        //功能切換
        public static string FunctionSwitch = "FunctionSwitch";
        //兌換金幣
        public static string ForGold = "ForGold";
        //换装
        public static string DressUp = "DressUp";
        //强化
        public static string Strengthen = "Strengthen";
        //镶嵌
        public static string JewelSet = "JewelSet";
        //合成
        public static string JewelSynthesis = "JewelSynthesis";
        //卸装
        public static string EquipRemove = "EquipRemove";
        //熔炼
        public static string Smelting = "Smelting";
        //技能升级
        public static string SkillUpgrade = "SkillUpgrade";
        //魂魄升级
        public static string SoulUpgrade = "SoulUpgrade";
        //开启界面
        public static string ScreenOPen = "ScreenOPen";
        //界面关闭
        public static string ScreenClose = "ScreenClose";
        //召唤意见
        public static string createshow_yijian = "createshow_yijian";
        //充值界面获得金币
        public static string AddMoney = "AddMoney";
        /// <summary>
        /// 通用钱不足确认
        /// </summary>
        public static string system_button_all_8 = "system_button_all_8";
        /// <summary>
        /// 通用钱不足确认
        /// </summary>
        public static string system_button_all_9 = "system_button_all_9";
        /// <summary>
        /// 召唤意见 1
        /// </summary>
        public static string createshow_yijian_1 = "createshow_yijian_1";
        /// <summary>
        /// 召唤八荒配音
        /// </summary>
        public static string createshow_bahuang = "createshow_bahuang";
        /// <summary>
        /// 召唤八荒配音1
        /// </summary>
        public static string createshow_bahuang_1 = "createshow_bahuang_1";
        /// <summary>
        /// 召唤太清配音
        /// </summary>
        public static string createshow_taiqing = "createshow_taiqing";
        /// <summary>
        /// 召唤太清配音1
        /// </summary>
        public static string createshow_taiqing_1 = "createshow_taiqing_1";

        /// <summary>
        /// The Button_ variants are separate keys from the plain ones; for example,
        /// Button_Strengthen and Strengthen are different strings.
        /// </summary>
        public static string Button_Arrange = "Button_Arrange";
        public static string Button_Bottle_of_HP = "Button_Bottle_of_HP";
        public static string Button_Draw = "Button_Draw";

        public static string Button_Mix = "Button_Mix";
        public static string Button_Strengthen = "Button_Strengthen";
        public static string Button_Horse = "Button_Horse";
        public static string Button_Country = "Button_Country";
        public static string Button_Skill = "Button_Skill";
        public static string Button_TenDraw = "Button_TenDraw";
        public static string EquipUp = "EquipUp";
        
        public static string taskcomplete = "taskcomplete";
        public static string scene_Fail = "scene_Fail";
        public static string Arena_01 = "Arena_01";
        /// <summary>
        /// 战报界面一
        /// </summary>
        public static string system_remind_all_18 = "system_remind_all_18";
        /// <summary>
        /// 战报界面二
        /// </summary>
        public static string system_remind_all_19 = "system_remind_all_19";
        /// <summary>
        /// 领取记录界面三
        /// </summary>
        public static string system_remind_all_20 = "system_remind_all_20";
        /// <summary>
        /// 领取记录界面四
        /// </summary>
        public static string system_remind_all_21 = "system_remind_all_21";
        /// <summary>
        /// 领取记录界面五
        /// </summary>
        public static string system_remind_all_22 = "system_remind_all_22";
        /// <summary>
        /// 购买物品确认
        /// </summary>
        public static string system_buy_sure = "system_buy_sure";
        public static string system_huoban_001 = "system_huoban_001";
        /// <summary>
        /// 战查看界面
        /// </summary>
        public static string system_remind_shen = "system_remind_shen";
        public static string system_remind_001 = "system_remind_001";
        public static string system_remind_002 = "system_remind_002";

        public static string system_remind_003 = "system_remind_003";

        public static string system_remind_004 = "system_remind_004";

        public static string system_remind_005 = "system_remind_005";

        public static string system_remind_006 = "system_remind_006";

        /// <summary>
        /// 登录交互效果一
        /// </summary>
        public static string Playertalk_01_m = "Playertalk_01_m";
        /// <summary>
        /// 登录交互效果一
        /// </summary>
        public static string Playertalk_01_f = "Playertalk_01_f";
        /// <summary>
        /// 登录交互效果二
        /// </summary>
        public static string Playertalk_02_m = "Playertalk_02_m";
        /// <summary>
        /// 登录交互效果二
        /// </summary>
        public static string Playertalk_02_f = "Playertalk_02_f";
        /// <summary>
        /// 登录交互效果三
        /// </summary>
        public static string Playertalk_03_m = "Playertalk_03_m";
        /// <summary>
        /// 登录交互效果三
        /// </summary>
        public static string Playertalk_03_f = "Playertalk_03_f";
        /// <summary>
        /// 请求加好友
        /// </summary>
        public static string system_remind_all_30 = "system_remind_all_30";
        /// <summary>
        /// 请求被批准
        /// </summary>
        public static string system_remind_all_31 = "system_remind_all_31";
        /// <summary>
        /// 对方发来的聊天
        /// </summary>
        public static string system_remind_all_32 = "system_remind_all_32";
        /// <summary>
        /// 玩家收到礼物
        /// </summary>
        public static string system_remind_all_33 = "system_remind_all_33";
        /// <summary>
        /// 组队邀请请求
        /// </summary>
        public static string system_remind_all_34 = "system_remind_all_34";
        /// <summary>
        /// 组队邀请被批准
        /// </summary>
        public static string system_remind_all_35 = "system_remind_all_35";
        /// <summary>
        /// 请求好友函的时候对方回应接受
        /// </summary>
        public static string system_remind_all_36 = "system_remind_all_36";
        /// <summary>
        /// 拒绝客户请求弹出动画
        /// </summary>
        public static string system_remind_all_37 = "system_remind_all_37";
        /// <summary>
        /// 单挑动画
        /// </summary>
        public static string system_remind_all_38 = "system_remind_all_38";
        /// <summary>
        /// 单挑成功动画
        /// </summary>
        public static string system_remind_all_39 = "system_remind_all_39";
        /// <summary>
        /// 对方加好友界面
        /// </summary>
        public static string system_remind_all_40 = "system_remind_all_40";
        /// <summary>
        /// 搞笑的那个片段
        /// </summary>
        public static string system_remind_all_41 = "system_remind_all_41";




        /// <summary>
        /// 登录设置
        /// </summary>
        public static string Npctalk0007 = "Npctalk0007";
        /// <summary>
        /// 注册设置
        /// </summary>
        public static string Npctalk0008 = "Npctalk0008";
        /// <summary>
        /// 流主存模式提醒
        /// </summary>
        public static string Npctalk0009 = "Npctalk0009";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0010 = "Npctalk0010";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0011 = "Npctalk0011";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0012 = "Npctalk0012";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0013 = "Npctalk0013";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0014 = "Npctalk0014";
        /// <summary>
        /// 战役开始的提示
        /// </summary>
        public static string Npctalk0015 = "Npctalk0015";
        /// <summary>
        /// 战役
        /// </summary>
        public static string system_remind_item_18 = "system_remind_item_18";
        /// <summary>
        /// 邀请助战发送
        /// </summary>
        public static string system_remind_all_43 = "system_remind_all_43";
        /// <summary>
        /// 邀请助战查看
        /// </summary>
        public static string system_remind_all_44 = "system_remind_all_44";
        /// <summary>
        /// 加盟邀请发送
        /// </summary>
        public static string system_remind_all_45 = "system_remind_all_45";
        /// <summary>
        /// 加盟邀请查看
        /// </summary>
        public static string system_remind_all_47 = "system_remind_all_47";
        /// <summary>
        /// 成员认命发送
        /// </summary>
        public static string system_remind_all_48 = "system_remind_all_48";
        /// <summary>
        /// 成员任命查看
        /// </summary>
        public static string system_remind_all_49 = "system_remind_all_49";
        /// <summary>
        /// 获得俸禄
        /// </summary>
        public static string system_remind_all_50 = "system_remind_all_50";
        /// <summary>
        /// 贩卖预约成功
        /// </summary>
        public static string system_remind_all_51 = "system_remind_all_51";

        public static string GuildTrainingClick = "GuildTrainingClick";
        public static string GuildTrainingBGM = "GuildTrainingBGM";


    }
}
