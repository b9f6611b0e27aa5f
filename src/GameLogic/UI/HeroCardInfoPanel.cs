/*
 * Shows one general in a detail panel: its four attributes, skill, equipment, talent tree type,
 * soldier slots and formation list, on a card that flips between a photo front and a suit back.
 * OnStart binds the UI children and click listeners once. OnShow then reads the general, its
 * source type and an optional list of generals from the VarStore and passes the general to
 * UpdateGeneral. UpdateGeneral rebuilds the soldier slots, card back, equipment and photo only
 * when the general's identity changes; otherwise it plays level or stage effects. Most buttons do
 * no work themselves: they pack mGeneral and the current selection into a VarStore and dispatch a
 * UIEvent with an integer ID, and results come back through public methods such as SetTalent,
 * SetSoldierInfo and RefreshEquipByRecord. mGeneral is the shared state nearly every handler
 * reads, and OnHide clears it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Xml.Serializer;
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
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HeroCardInfoPanel : IPanel
    {
        /// <summary>
        /// Integer event IDs passed to UIEvent. Both also appear in EventType below, so the panel's
        /// service can match the raw number or the enum member.
        /// </summary>
        public const int GET_WAY = 1444;
        public const int ON_QUERY_TREE_INFO = 1311;

        /// <summary>
        /// Soldier sub-type level table, fetched once in OnStart. It supplies slot icons in
        /// SetSoldierObj, the next-level check and the soldier stats in SetCurSoldierInfo, so it
        /// must exist before any soldier data arrives.
        /// </summary>
        private SoldierSubTypeLvSerializer mSerializer;
        /// <summary>
        /// Sub view built over the soldier photo object in OnStart. SetCurSoldierInfo reopens it
        /// only when the derived sub soldier type differs from the one it already shows, and
        /// OnDestroy releases it.
        /// </summary>
        private SoldierFormaSubUI mSoldierFormaSubUI;
        /// <summary>
        /// Prefab loaded synchronously in OnStart. SetSoldierObj instantiates one copy for each
        /// slot in the Lock state, and a timer destroys that copy after showEffectTime.
        /// </summary>
        private GameObject effectAsset;
        /// <summary>
        /// Talent property totals keyed by property name, built by RefreshPropDetails and
        /// CollectProps. It stays null until the first talent refresh, and the attribute and policy
        /// click handlers pass it on as it stands, null included.
        /// </summary>
        private Dictionary<string, float> mTalentProps;
        private Button mFaceBookBtn;

        #region Window
        /// <summary>
        /// The base constructor receives the name "HeroCardInfoPanel" and true; the children looked
        /// up in OnStart are found relative to that panel through GetChild.
        /// </summary>
        public HeroCardInfoPanel()
            : base("HeroCardInfoPanel", true)
        {
        }

        /// <summary>
        /// IDs sent by the click handlers. EventType reuses these values, so each number must stay
        /// unique among the panel's events, including GET_WAY, ON_QUERY_TREE_INFO and CLOSE.
        /// </summary>
        public const int HERO_ADVANCE = 1001;
        public const int HERO_RESET = 1002;
        public const int HERO_LOCK = 1003;
        public const int SKILL_UP = 1004;
        public const int SOLDIER_UPGRADE = 1005;
        public const int SOLDIER_CHANGE = 1006;
        public const int SOLDIER_UNLOCK = 1007;
        public const int FORMATION_CLICK = 1008;
        public const int SOLDIER_SHOWINFO = 1009;
        public const int LEVEL_UP = 1010;
        public const int TALENTTREE = 1011;
		public const int SWITCH_HERO = 1012; //切换武将

		public const int CLICK_ICON = 1013;//属性点击
		public const int CLICK_EVO_PREVIEW = 1014;
        public const int CLICK_POLICY = 1015; //政策
        public const int SOLDIER_EVO = 1020; //新兵种进化

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// CLOSE has no matching constant. OnClickCloseHandler and OnClickBtnEvoHandler cast it
            /// to int when they dispatch it.
            /// </summary>
            CLOSE = 99001,
            ON_ADVANCE = HERO_ADVANCE,
            ON_RESET_HERO = HERO_RESET,
            ON_LOCK_HERO = HERO_LOCK,
            ON_SKILL_UP = SKILL_UP,
            ON_SOLDIER_UPGRADE = SOLDIER_UPGRADE,
            ON_SOLDIER_CHANGE = SOLDIER_CHANGE,
            ON_SOLDIER_UNLOCK = SOLDIER_UNLOCK,
            ON_FORMATION_INFO = FORMATION_CLICK,
            ON_SHOW_SOLDIER_INFO = SOLDIER_SHOWINFO,
            ON_LEVEL_UP = LEVEL_UP,
            ON_TALENT_TREE = TALENTTREE,
            SWITCH_HERO = HeroCardInfoPanel.SWITCH_HERO,
            ON_PROP_ICON = CLICK_ICON,
            ON_PREVIEW = CLICK_EVO_PREVIEW,
            ON_CLICK_POLICY = CLICK_POLICY,
            ON_SOLDIER_EVO = SOLDIER_EVO,
            ON_GETTHINGWAY = GET_WAY,
            ON_QUERY_INFO = ON_QUERY_TREE_INFO,
        }

        /// <summary>
        /// Bg and Mask both receive the same default background in OnStart. Both lookups are
        /// null-checked there, so either child may be absent from the prefab.
        /// </summary>
        private RawImage mBgTex;
        private RawImage mMask;
        private CText mLevel;
        private Slider mSliderLevel;
        private CText mSliderStrengthText;
        private Slider mSliderStrength;
        private CText mSliderLevelText;

        private CText mattackValue;
        private CText mattackplus;
        private CButton mattackIcon;
        private GameObject mattackDesc;
        private CText mdefendValue;
        private CText mdefendplus;
        private CButton mdefendIcon;
        private GameObject mdefendDesc;
        private CText mdevelopValue;
        private CText mdevelopplus;
        private CButton mdevelopIcon;
        private GameObject mdevelopDesc;
        private CText mpoliticsValue;
        private CText mpoliticsplus;
        private CButton mpoliticsIcon;
        private GameObject mpoliticsDesc;

        private RawImage mskillIcon;
        private CText mskillName;
        private CText mskillLv;
        private CPressButton mskillIconBtn;
        private GameObject mskillInfo;

		private RawImage mEquipIcon;
        private CPhotoImage mEquipPhoto;
        private CText mEquipNameTxt;
        private CButton mEquipBtn;
		private CText mtxtTalent;
		private Button mbtnTalent;
        private CRawImage mRawImageTalent;
		private Button mbtnLevelUp;
        private CButton mPolicyBtnShow;
		private GameObject mTalentRed;
        private GameObject mUpgradeRedpoint;
        private GameObject mSkillRedpoint;
        private GameObject mSoldierUpgradeRedpoint;

		private Button mbtnLock;
		private CText mLockText;
		private Button mbtnReset;
        private Button mBtnGetWay;
        private Button mbtnAdvanced;
        private Button mbtnEvo;
        private Button mbtnEvoPreview;
        private string mEvoHeroStrID;

        private Slider msoilderValue;
        private CText msoldierCost;
        private CText msoilderValueText;
        private CText msoldierName;
        private CText msoldierAttackValue;
        private CText msoldierDefendValue;
        private GameObject msoilderPhoto;
        private Button mbtnUpgrade;
        private Button mbtnChange;
        private Button mbtnShowSoldier;
        private CText minfomation;

        /// <summary>
        /// Four fixed slot objects and their buttons. SetSoldierState loops over these four, so
        /// soldiers past index 3 in mSoldiers are never drawn, and slots past the end of mSoldiers
        /// are hidden.
        /// </summary>
        private GameObject[] mSoldierObj;
        private Button[] mSoldierButton;

        /// <summary>
        /// Both learn buttons call OnLearnSoldierClick. SetSoldierState decides which one, if any,
        /// is visible, and OnDestroy strips all their listeners.
        /// </summary>
        private Button mSoldierLearnBtn1;
        private Button mSoldierLearnBtn2;

        private CRawImage mSoldierLearnBg1;
        private CRawImage mSoldierLearnIcon1;
        private CRawImage mSoldierLearnBg2;
        private CRawImage mSoldierLearnIcon2;
        private Button mBtnClose;

        /// <summary>
        /// Formation list. OnStart gives it HeroCardInfoCell cells, and InitHeroCardInfo and
        /// ShowFormationChangeEffect fill it.
        /// </summary>
        private LoopVerticalScrollRect mScrollRect;

        private Button mBtnLeft;
        private Button mBtnRight;
        private Image mImageLeft;
        private Image mImageRight;

        /// <summary>
        /// List browsed by the left and right arrows. OnShow replaces it only for HASGET or
        /// ILLUSTRATED sources that pass a third VarStore entry; otherwise the list from OnStart or
        /// from an earlier show remains.
        /// </summary>
        private List<General> generals;
        /// <summary>
        /// Source of the shown general. OnShow sets it only when the VarStore holds at least two
        /// entries, so a show with one entry keeps the previous value. It decides the buttons, the
        /// talent queries and whether browsing re-fetches by UID.
        /// </summary>
        private HeroCardPhoto.Type mFromType;

        /// <summary>
        /// Position of the shown general inside generals. -2 means no match. With -2, the right
        /// arrow tests -1 and the left tests -3; both are below zero, so both arrows return without
        /// moving.
        /// </summary>
        private int nCurGeneralIndex = -2;

        public override void OnStart()
        {
            // GetChild results for Bg, Mask, the talent icon, the equip button and the share
            // button are null-checked. Most other children are used at once, so the prefab must
            // contain those paths.
            mBgTex = this.GetChild<RawImage>("Bg");
            if (mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mMask = this.GetChild<RawImage>("Mask");
            if (null != mMask)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            // Red points found by path. UpdateRedpoint and UpdateUpStageRedPoint toggle them
            // later, and both expect them to be present.
            mUpgradeRedpoint = GetChild("btnAdvanced/redpoint");
            mTalentRed = GetChild("KBG/talentbg/TalentBtn/redpoint");
            mSkillRedpoint = GetChild("KBG/skillbg/skillIcon/redpoint");
            mSoldierUpgradeRedpoint = GetChild("soilder/btnUpgrade/redpoint");

            mBtnClose = this.GetChild<Button>("btnClose");
            mBtnClose.onClick.AddListener(new UnityAction(OnClickCloseHandler));

            mLevel = this.GetChild<CText>("Level");
            mSliderLevel = this.GetChild<Slider>("SliderLevel");
            mSliderLevelText = this.GetChild<CText>("SliderLevel/SliderText");
            mSliderStrength = this.GetChild<Slider>("SliderStrength");
            mSliderStrengthText = this.GetChild<CText>("SliderStrength/SliderText");
            mattackValue = this.GetChild<CText>("attackbg/attackValue");
            mattackplus = this.GetChild<CText>("attackbg/attackplus");
            mattackIcon = this.GetChild<CButton>("attackbg");
            mattackIcon.onClick.AddListener(new UnityAction(OnClickAttackIcon));
            mattackDesc = GetChild("attackbg/attact");
            mdefendValue = this.GetChild<CText>("defendbg/defendValue");
            mdefendplus = this.GetChild<CText>("defendbg/defendplus");
            mdefendIcon = this.GetChild<CButton>("defendbg");
            mdefendIcon.onClick.AddListener(new UnityAction(OnClickDefIcon));
            mdefendDesc = GetChild("defendbg/defend");
            mdevelopValue = this.GetChild<CText>("speedbg/speedValue");
            mdevelopplus = this.GetChild<CText>("speedbg/speedplus");
            mdevelopIcon = this.GetChild<CButton>("speedbg");
            mdevelopIcon.onClick.AddListener(new UnityAction(OnClickDevelopIcon));
            mdevelopDesc = GetChild("speedbg/speed");
            mpoliticsValue = this.GetChild<CText>("politicsbg/politicsValue");
            mpoliticsplus = this.GetChild<CText>("politicsbg/politicsplus");
            mpoliticsIcon = this.GetChild<CButton>("politicsbg");
            mpoliticsIcon.onClick.AddListener(new UnityAction(OnClickShowPolicy));
            mpoliticsDesc = GetChild("politicsbg/politics");
            mPolicyBtnShow = this.GetChild<CButton>("politicsbg/policyBtnShow");
            mPolicyBtnShow.onClick.AddListener(new UnityAction(OnClickPolicyIcon));
            mskillIcon = this.GetChild<RawImage>("KBG/skillbg/skillIcon");
            mskillName = this.GetChild<CText>("KBG/skillbg/skillName");
            mskillLv = this.GetChild<CText>("KBG/skillbg/skillLv");
            mskillIconBtn = this.GetChild<CPressButton>("KBG/skillbg/skillIcon");
            mskillIconBtn.onClick.AddListener(new UnityAction(OnClickBtnSkillUpHandler));
            mskillInfo = GetChild("KBG/skillbg/skillInfo");
            mEquipIcon = this.GetChild<CRawImage>("KBG/Equip/Icon");
            mEquipPhoto = this.GetChild<CPhotoImage>("KBG/Equip/AvatarImg");
            // The talent icon starts as tree type 1. FreshTalentTreeType replaces it once talent
            // points arrive.
            mRawImageTalent = this.GetChild<CRawImage>("KBG/talentbg/TalentBtn");
            if (mRawImageTalent != null)
            {
                API.UITools.SetRawImage(mRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType1");
            }
            mEquipBtn = this.GetChild<CButton>("KBG/Equip");
            if (mEquipBtn != null)
            {
                mEquipBtn.onClick.AddListener(new UnityAction(OnClickEquipHandler));
            }
            mEquipNameTxt = this.GetChild<CText>("KBG/Equip/Name");
            mtxtTalent = this.GetChild<CText>("KBG/talentbg/TalentState");
            mbtnTalent = this.GetChild<Button>("KBG/talentbg/TalentBtn");
            mbtnTalent.onClick.AddListener(new UnityAction(OnClickBtnTalentHandler));
            mbtnLevelUp = this.GetChild<Button>("ExpBtn");
            mbtnLevelUp.onClick.AddListener(new UnityAction(OnClickBtnLevelUpHandler));
            mbtnLock = this.GetChild<Button>("btnLock");
            mbtnLock.onClick.AddListener(new UnityAction(OnClickBtnLockHandler));
            mLockText = this.GetChild<CText>("btnLock/Text");
            mbtnReset = this.GetChild<Button>("btnReset");
            mbtnReset.onClick.AddListener(new UnityAction(OnClickBtnResetHandler));
            mbtnAdvanced = this.GetChild<Button>("btnAdvanced");
            mbtnAdvanced.onClick.AddListener(new UnityAction(OnClickBtnAdvancedHandler));
            mbtnEvo = this.GetChild<Button>("btnEvo");
            mbtnEvo.onClick.AddListener(new UnityAction(OnClickBtnEvoHandler));
            mbtnEvoPreview = this.GetChild<Button>("btnEvoReview");
            mbtnEvoPreview.onClick.AddListener(new UnityAction(OnClickBtnEvoPreviewHandler));
            msoldierCost = this.GetChild<CText>("soilder/cost");
            msoilderValue = this.GetChild<Slider>("soilder/soilderValue");
            msoilderValueText = this.GetChild<CText>("soilder/soilderValue/SliderText");
            msoilderPhoto = GetChild("soilder/soilderPhoto");
            msoldierName = this.GetChild<CText>("soilder/SoldierTypeName");
            msoldierAttackValue = this.GetChild<CText>("soilder/Attack");
            msoldierDefendValue = this.GetChild<CText>("soilder/Defend");
            mbtnShowSoldier = this.GetChild<Button>("soilder/btnShow");
            mbtnShowSoldier.onClick.AddListener(new UnityAction(OnShowSoldierInfoHandler));
            // Passes the soldier photo object and the panel's Deep value. The sub view opens
            // later, when SetCurSoldierInfo finds a new sub soldier type.
            mSoldierFormaSubUI = new SoldierFormaSubUI(msoilderPhoto, Deep);

            mBtnGetWay = this.GetChild<Button>("tips/Btn");
            mBtnGetWay.onClick.AddListener(new UnityAction(OnClickBtnGetWayHandler));

            mbtnUpgrade = this.GetChild<Button>("soilder/btnUpgrade");
            mbtnUpgrade.onClick.AddListener(new UnityAction(OnClickBtnUpgradeHandler));
            mbtnChange = this.GetChild<Button>("soilder/btnChange");
            mbtnChange.onClick.AddListener(new UnityAction(OnClickBtnChangeHandler));

            // Both effects start hidden. PlayHeroLevelUp and PlayHeroUpgrade reset and activate
            // them when UpdateGeneral sees a higher level or stage.
            LevelUpEffect = this.GetChild<EffectWatcher>("Effect_UI_HeroLvlUp");
            LevelUpEffect.gameObject.SetActive(false);
            HeroUpgradeEffect = this.GetChild<EffectWatcher>("Effect_UI_HeroUpgrade");
            HeroUpgradeEffect.gameObject.SetActive(false);
            minfomation = this.GetChild<CText>("soilder/infomation");

            // Each of the four slots gets its own handler, passing index 0, 1, 2 or 3 to
            // SetCurSoldierInfo.
            mSoldierObj = new GameObject[4];
            mSoldierButton = new Button[4];

            mSoldierObj[0] = GetChild("soilderType/Soldier1");
            mSoldierButton[0] = this.GetChild<Button>("soilderType/Soldier1/baseIcon");
            mSoldierButton[0].onClick.AddListener(new UnityAction(OnSoldierClickZoreHandler));
            mSoldierObj[1] = GetChild("soilderType/Soldier2");
            mSoldierButton[1] = this.GetChild<Button>("soilderType/Soldier2/baseIcon");
            mSoldierButton[1].onClick.AddListener(new UnityAction(OnSoldierClickOneHandler));
            mSoldierObj[2] = GetChild("soilderType/Soldier3");
            mSoldierButton[2] = this.GetChild<Button>("soilderType/Soldier3/baseIcon");
            mSoldierButton[2].onClick.AddListener(new UnityAction(OnSoldierClickTwoHandler));
            mSoldierObj[3] = GetChild("soilderType/Soldier4");
            mSoldierButton[3] = this.GetChild<Button>("soilderType/Soldier4/baseIcon");
            mSoldierButton[3].onClick.AddListener(new UnityAction(OnSoldierClickThreeHandler));

            // Both learn slots start with a plus icon and background from the soldier texture
            // path.
            mSoldierLearnBtn1 = this.GetChild<Button>("soilderType/LearnSoldier/baseIcon");
            mSoldierLearnBtn1.onClick.AddListener(OnLearnSoldierClick);
            mSoldierLearnBtn2 = this.GetChild<Button>("soilderType/LearnSoldier2/baseIcon");
            mSoldierLearnBtn2.onClick.AddListener(OnLearnSoldierClick);
            mSoldierLearnIcon1 = this.GetChild<CRawImage>("soilderType/LearnSoldier/baseIcon");
            mSoldierLearnBg1 = this.GetChild<CRawImage>("soilderType/LearnSoldier/Image");
            API.UITools.SetRawImage(mSoldierLearnIcon1, ResourceDefine.SoldierTexturePath, "SoldierPlus");
            API.UITools.SetRawImage(mSoldierLearnBg1, ResourceDefine.SoldierTexturePath, "SoldierPlusBg");
            mSoldierLearnIcon2 = this.GetChild<CRawImage>("soilderType/LearnSoldier2/baseIcon");
            mSoldierLearnBg2 = this.GetChild<CRawImage>("soilderType/LearnSoldier2/Image");
            API.UITools.SetRawImage(mSoldierLearnIcon2, ResourceDefine.SoldierTexturePath, "SoldierPlus");
            API.UITools.SetRawImage(mSoldierLearnBg2, ResourceDefine.SoldierTexturePath, "SoldierPlusBg");

            mScrollRect = this.GetChild<LoopVerticalScrollRect>("formation/ScrollRect");
            mScrollRect.SetCellClass<HeroCardInfoCell>();
            // Cells raise HERO_ADVANCE as a bubble event. OnSelectedFormationHandler forwards it
            // as FORMATION_CLICK with the general added.
            mScrollRect.AddEventListener(HERO_ADVANCE, OnSelectedFormationHandler);
            // The card's rotate helper flips between front and back. Its front transform is set
            // only after the photo prefab loads, in InitHeroCardPhoto.
            mRotateHelper = this.GetChild<RotateHelper>("card");

            mCardBackBtn = this.GetChild<Button>("card/Back");
            mCardBackBtn.onClick.AddListener(OnCardBackClickHandler);
            mHeroNameBack = this.GetChild<CText>("card/Back/namesuitbg/name");

            mBtnLeft = this.GetChild<Button>("card/BtnLeft");
            mBtnLeft.onClick.AddListener(new UnityAction(OnClickBtnLeft));
            mImageLeft = this.GetChild<Image>("card/BtnLeft/imgArrow");

            mBtnRight = this.GetChild<Button>("card/BtnRight");
            mBtnRight.onClick.AddListener(new UnityAction(OnClickBtnRight));
            mImageRight = this.GetChild<Image>("card/BtnRight/imgArrow");
            // An empty list, so the arrow handlers can read Count before the first OnShow supplies
            // a list.
            generals = new List<General>();
            mSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();

            // Loaded once and kept for the panel's life; SetSoldierObj instantiates from it for
            // every Lock slot.
            effectAsset = Helper.Asset.LoadAsset(string.Concat(ResourceDefine.EffectsUIPath, "UI_xingxing_0827"), null) as GameObject;

            //分享
            mFaceBookBtn = this.GetChild<Button>("btnFacebook");
            // The share button is bound but starts hidden.
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                mFaceBookBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Takes a screenshot; the callback receives the saved image path.
        /// </summary>
        private void OnFaceBookBtnClick()
        {
            API.UITools.ScreenShot(ShareFaceBook);
        }

        /// <summary>
        /// The url argument is the local screenshot path from ScreenShot, handed straight to the
        /// SDK share call; args is not read.
        /// </summary>
        private void ShareFaceBook(string url, object[] args)
        {
            Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
        }

        /// <summary>
        /// Moves to the next general in generals. ButtonCool.Click with 1.0f throttles repeated
        /// taps, and browsing needs at least two entries. With 3 entries at index 2, the next index
        /// 3 is past Count - 1 and the click returns. For HASGET the list entry is swapped for the
        /// service's copy found by strUID before it is shown. SetBtnColor recolours the arrows, and
        /// SWITCH_HERO tells the service which general is now shown.
        /// </summary>
        private void OnClickBtnRight()
        {
            if (API.ButtonCool.Click(mBtnRight.gameObject, 1.0f) && generals != null && generals.Count > 1)
            {
                if (nCurGeneralIndex + 1 > generals.Count - 1 ||
                    nCurGeneralIndex + 1 < 0)
                {
                    return;
                }

                nCurGeneralIndex = nCurGeneralIndex + 1;
                General oGeneral = generals[nCurGeneralIndex];
                if (oGeneral == null)
                {
                    return;
                }

                GeneralInfoService serivce = API.DataService.Get<GeneralInfoService>();
                if (serivce == null)
                {
                    return;
                }

                if (mFromType == HeroCardPhoto.Type.HASGET)
                {
                    oGeneral = serivce.GetGeneralByUID(oGeneral.strUID);
                }

                if (oGeneral == null)
                {
                    return;
                }

                UpdateGeneral(oGeneral);
                SetBtnColor();
                VarStore data = VarStore.CreateVarStore();
                data.AddObject(oGeneral);
                DispatchEvent(new UIEvent(SWITCH_HERO, data));
            }
        }

        /// <summary>
        /// Mirror of OnClickBtnRight going backwards: at index 0 the candidate -1 fails the range
        /// check, so nothing changes. The rest of the sequence (live copy for HASGET,
        /// UpdateGeneral, SetBtnColor, SWITCH_HERO) is the same.
        /// </summary>
        private void OnClickBtnLeft()
        {
            if (API.ButtonCool.Click(mBtnLeft.gameObject, 1.0f) && generals != null && generals.Count > 1)
            {
                if (nCurGeneralIndex - 1 > generals.Count - 1 ||
                    nCurGeneralIndex - 1 < 0)
                {
                    return;
                }

                nCurGeneralIndex = nCurGeneralIndex - 1;
                General oGeneral = generals[nCurGeneralIndex];
                if (oGeneral == null)
                {
                    return;
                }

                GeneralInfoService serivce = API.DataService.Get<GeneralInfoService>();
                if (serivce == null)
                {
                    return;
                }

                if (mFromType == HeroCardPhoto.Type.HASGET)
                {
                    oGeneral = serivce.GetGeneralByUID(oGeneral.strUID);
                }

                if (oGeneral == null)
                {
                    return;
                }

                UpdateGeneral(oGeneral);

                SetBtnColor();
                VarStore data = VarStore.CreateVarStore();
                data.AddObject(oGeneral);
                DispatchEvent(new UIEvent(SWITCH_HERO, data));
            }
        }

        /// <summary>
        /// Recolours the arrow images: gray marks an end that cannot be passed. A missing list, one
        /// entry or the -2 index grays both. The left arrow is only set when the index is 0 or 1,
        /// and the right arrow only at the last two positions. For example, with 5 entries at index
        /// 3 the right arrow turns white and the left keeps its earlier colour.
        /// </summary>
        private void SetBtnColor()
        {
            if (generals == null || generals.Count == 1 || nCurGeneralIndex == -2)
            {
                mImageLeft.color = Color.gray;
                mImageRight.color = Color.gray;
            }
            else if (nCurGeneralIndex == generals.Count - 1)
            {
                mImageRight.color = Color.gray;
                if (nCurGeneralIndex == 1)
                {
                    mImageLeft.color = Color.white;
                }

                if (nCurGeneralIndex == 0)
                {
                    mImageLeft.color = Color.gray;
                }
            }
            else if (nCurGeneralIndex == generals.Count - 2)
            {
                mImageRight.color = Color.white;
                if (nCurGeneralIndex == 0)
                {
                    mImageLeft.color = Color.gray;
                }

                if (nCurGeneralIndex == 1)
                {
                    mImageLeft.color = Color.white;
                }
            }
            else if (nCurGeneralIndex == 0)
            {
                mImageLeft.color = Color.gray;
            }
            else if (nCurGeneralIndex == 1)
            {
                mImageLeft.color = Color.white;
            }
        }

        /// <summary>
        /// Entry 0 is the general. When the general info service exists, the general is replaced by
        /// its copy found by strUID, if there is one. Entry 1 is the HeroCardPhoto.Type source, and
        /// entry 2 is the browse list. The index is found by strID, first match: with list ids [a,
        /// b, c] and the general's id b, nCurGeneralIndex becomes 1.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            General general = varStore.GetObject(0) as General;
            GeneralInfoService serivce = API.DataService.Get<GeneralInfoService>();
            if (general != null && serivce != null)
            {
                General newGeneral = serivce.GetGeneralByUID(general.strUID);
                if (newGeneral != null)
                {
                    general = newGeneral;
                }
            }

            // Reset before the search so that a general missing from the new list leaves the
            // arrows disabled instead of reusing the previous position.
            nCurGeneralIndex = -2;
            if (varStore.GetCount() > 1)
            {
                mFromType = (HeroCardPhoto.Type)varStore.GetInt(1);
                if (varStore.GetCount() > 2)
                {
                    if (mFromType == HeroCardPhoto.Type.HASGET ||
                        mFromType == HeroCardPhoto.Type.ILLUSTRATED)
                    {
                        generals = varStore.GetObject(2) as List<General>;
                        if (generals != null && !string.IsNullOrEmpty(general.strID))
                        {
                            for (int i = 0; i < generals.Count; ++i)
                            {
                                if (general.strID.Equals(generals[i].strID))
                                {
                                    nCurGeneralIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        mImageLeft.color = Color.gray;
                        mImageRight.color = Color.gray;
                    }
                }
                else
                {
                    mImageLeft.color = Color.gray;
                    mImageRight.color = Color.gray;
                }
            }

            // Arrows are recoloured before UpdateGeneral, so they reflect the new index even if
            // the refresh stops early.
            SetBtnColor();
            UpdateGeneral(general);
        }

        /// <summary>
        /// Puts a general back to starting values: level 1, then exp 0, max exp from the level-1
        /// table row, stamina 100, max soldiers 200 and current soldiers 1. The level is set
        /// whenever the serializer exists, but the other fields change only when the level-1 row is
        /// found.
        /// </summary>
        private void ResetHeroInfo(ref General general)
        {
            HeroLevelSerializer serializer = API.Serial.GetSerializer<HeroLevelSerializer>();
            if (serializer != null)
            {
                general.nLevel = 1;
                HeroLevelInfo heroLevelInfo = serializer.GetHeroLevelInfo(general.nLevel);
                if (heroLevelInfo != null)
                {
                    general.lExp = 0L;
                    general.lMaxExp = heroLevelInfo.Exp;
                    general.nStamina = 100f;
                    general.nMaxSoldiers = 200;
                    general.nCurSoldiers = 1;
                }
            }
        }

        /// <summary>
        /// With the general info service not running, all four red points are hidden and nothing
        /// else happens. Otherwise the talent point shows when the service reports a usable talent
        /// point or the caller passes true. Stage, soldier and skill points come from their own
        /// service checks on mGeneral.
        /// </summary>
        public void UpdateRedpoint(bool showRedPointByFreeTalent = false)
        {
            if(!API.DataService.StateRunning<GeneralInfoService>())
			{
                mTalentRed.SetActive(false);
                mUpgradeRedpoint.SetActive(false);
                mSoldierUpgradeRedpoint.SetActive(false);
                mSkillRedpoint.SetActive(false);
                return;
			}

            GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
            mTalentRed.SetActive(service.NormalTalentPointCanUse(mGeneral) || showRedPointByFreeTalent);
            UpdateUpStageRedPoint();
            mSoldierUpgradeRedpoint.SetActive(service.SoldierCanUpgradeOrEvo(mGeneral));
            mSkillRedpoint.SetActive(service.HeroSkillCanUpgrade(mGeneral));
		}

        /// <summary>
        /// Clears cached talent points and requests trees 1, 2 and 3. Replies return through
        /// SetTalent. Until they arrive, FreshTalentTreeType sees an empty dictionary and falls
        /// back to tree type 1.
        /// </summary>
        public void QueryAllTreeInfo()
        {
            if (mTalentPointDic != null)
            {
                mTalentPointDic.Clear();
            }
            QueryTreeInfo(1);
            QueryTreeInfo(2);
            QueryTreeInfo(3);
        }

        /// <summary>
        /// No request goes out without a general UID. The payload order is UID string, then page
        /// number, and the service must read it in that order.
        /// </summary>
        private void QueryTreeInfo(int page)
        {
            if (mGeneral == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(mGeneral.strUID))
            {
                return;
            }
			#region 创建命令
			VarStore var = VarStore.CreateVarStore();
			var.AddString(mGeneral.strUID);
            var.AddInt(page);
			DispatchEvent(new UIEvent(ON_QUERY_TREE_INFO, var));
            #endregion
        }



        /// <summary>
        /// ResetEffect runs before activation so the effect replays from the start even if it was
        /// left active by an earlier level-up.
        /// </summary>
        private void PlayHeroLevelUp()
        {
            if (LevelUpEffect != null)
            {
                LevelUpEffect.ResetEffect();
                LevelUpEffect.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_HeroLvlUp");
            }
        }

        /// <summary>
        /// When the card is not mid-turn, PlayReverse turns it the same way the back-side click
        /// does, then the upgrade effect and sound play.
        /// </summary>
        private void PlayHeroUpgrade()
        {
            if (HeroUpgradeEffect != null)
            {
                if (mRotateHelper != null && !mRotateHelper.Rotating)
                {
                    mRotateHelper.PlayReverse();
                }
                HeroUpgradeEffect.ResetEffect();
                HeroUpgradeEffect.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_Hero_Upgrade");
            }
        }

        /// <summary>
        /// Attribute index 0 is attack; the defend and develop handlers send 1 and 2 in the same
        /// payload order: general, index, talent props. Handbook generals ignore the click.
        /// mGeneral is read without a null check, so this relies on a general being shown.
        /// </summary>
        private void OnClickAttackIcon()
        {
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mGeneral);
            var.AddInt(0);
            var.AddObject(mTalentProps);
            DispatchEvent(new UIEvent(CLICK_ICON, var));
        }

        private void OnClickDefIcon()
        {
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mGeneral);
            var.AddInt(1);
            var.AddObject(mTalentProps);
            DispatchEvent(new UIEvent(CLICK_ICON, var));
        }

        private void OnClickDevelopIcon()
        {
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mGeneral);
            var.AddInt(2);
            var.AddObject(mTalentProps);
            DispatchEvent(new UIEvent(CLICK_ICON, var));
        }

        /// <summary>
        /// 政策
        /// </summary>
        private void OnClickPolicyIcon()
        {
            // Both policy handlers send the same payload, with the int 0 first, then the general
            // and the talent props. That is a different order from the attribute handlers'
            // CLICK_ICON payload.
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(0);
            var.AddObject(mGeneral);
            var.AddObject(mTalentProps);
            DispatchEvent(new UIEvent(CLICK_POLICY, var));
        }

        /// <summary>
        /// Bound to the whole politics background, while OnClickPolicyIcon is bound to the show
        /// button inside it; both dispatch identical CLICK_POLICY data.
        /// </summary>
        private void OnClickShowPolicy()
        {
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(0);
            var.AddObject(mGeneral);
            var.AddObject(mTalentProps);
            DispatchEvent(new UIEvent(CLICK_POLICY, var));
        }

        /// <summary>
        /// Clearing mGeneral makes the next UpdateGeneral treat any general as changed, so the
        /// soldier slots, card back, equipment and photo are rebuilt on the next show.
        /// </summary>
        public override void OnHide()
        {
            mGeneral = null;
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removes the lock-effect timers from SetSoldierObj, whose names all begin with
            // lockEffectNamePrefix, before the panel's objects go away.
            Helper.Timer.DestroyTimerPrefix(lockEffectNamePrefix);
            mGeneral = null;
            if (mTalentPointDic != null)
            {
                // Each cached point list is emptied before the dictionary is dropped. SetTalent
                // rebuilds a dictionary if it is called after this.
                foreach(KeyValuePair<int, List<Service.HeroCardInfoPanelService.PointServerDate>> kv in mTalentPointDic)
                {
                    if(kv.Value != null)
					{
                        kv.Value.Clear();
					}
                }
                mTalentPointDic.Clear();
                mTalentPointDic = null;
			}

            if (mHeroCardBackSubUI != null)
            {
                mHeroCardBackSubUI.OnDestroy();
                mHeroCardBackSubUI = null;
            }

            if (mbtnTalent != null)
            {
                mbtnTalent.onClick.RemoveListener(OnClickBtnTalentHandler);
                mbtnTalent = null;
            }
            if (mbtnLevelUp != null)
            {
                mbtnLevelUp.onClick.RemoveListener(OnClickBtnLevelUpHandler);
                mbtnLevelUp = null;
            }

            if (mBtnGetWay != null)
            {
                mBtnGetWay.onClick.RemoveListener(OnClickBtnGetWayHandler);
                mBtnGetWay = null;
            }

            // The learn buttons lose every listener but keep their field references.
            if(mSoldierLearnBtn1 != null)
            {
                mSoldierLearnBtn1.onClick.RemoveAllListeners();
            }

            if (mSoldierLearnBtn2 != null)
            {
                mSoldierLearnBtn2.onClick.RemoveAllListeners();
            }

            if (mbtnLock != null)
            {
                mbtnLock.onClick.RemoveListener(OnClickBtnLockHandler);
                mbtnLock = null;
            }
            if (mbtnReset != null)
            {
                mbtnReset.onClick.RemoveListener(OnClickBtnResetHandler);
                mbtnReset = null;
            }
            if (mbtnAdvanced != null)
            {
                mbtnAdvanced.onClick.RemoveListener(OnClickBtnAdvancedHandler);
                mbtnAdvanced = null;
            }
            if (mbtnEvo != null)
            {
                mbtnEvo.onClick.RemoveListener(OnClickBtnEvoHandler);
                mbtnEvo = null;
            }
            if (mbtnEvoPreview != null)
            {
                mbtnEvoPreview.onClick.RemoveListener(OnClickBtnEvoPreviewHandler);
                mbtnEvoPreview = null;
            }
            if (mbtnUpgrade != null)
            {
                mbtnUpgrade.onClick.RemoveListener(OnClickBtnUpgradeHandler);
                mbtnUpgrade = null;
            }
            if (mbtnChange != null)
            {
                mbtnChange.onClick.RemoveListener(OnClickBtnChangeHandler);
                mbtnChange = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mbtnShowSoldier != null)
            {
                mbtnShowSoldier.onClick.RemoveListener(OnShowSoldierInfoHandler);
                mbtnShowSoldier = null;
            }
            if (mskillIconBtn != null)
            {
                mskillIconBtn.onClick.RemoveListener(OnClickBtnSkillUpHandler);
                mskillIconBtn = null;
            }
            if (mEquipBtn != null)
            {
                mEquipBtn.onClick.RemoveListener(OnClickEquipHandler);
                mEquipBtn = null;
            }

            if (mattackIcon != null)
            {
                mattackIcon.onClick.RemoveListener(OnClickAttackIcon);
				mattackIcon = null;
			}
            if (mdefendIcon != null)
            {
                mdefendIcon.onClick.RemoveListener(OnClickDefIcon);
				mdefendIcon = null;
			}
            if (mdevelopIcon != null)
            {
                mdevelopIcon.onClick.RemoveListener(OnClickDevelopIcon);
				mdevelopIcon = null;
			}
            if (mpoliticsIcon != null)
            {
                mpoliticsIcon.onClick.RemoveListener(OnClickShowPolicy);
				mpoliticsIcon = null;
			}
            if (mPolicyBtnShow != null)
            {
                mPolicyBtnShow.onClick.RemoveListener(OnClickPolicyIcon);
            }

            if(mCardBackBtn != null)
            {
                mCardBackBtn.onClick.RemoveListener(OnCardBackClickHandler);
                mCardBackBtn = null;
            }

            // mScrollRect is used without a null check, so this relies on OnStart having found the
            // formation list.
            mScrollRect.RemoveEventListener(HERO_ADVANCE, OnSelectedFormationHandler);
            // The photo exists only if the asynchronous load in LoadHeroCardPhoto finished; its
            // click listener is removed before it is destroyed.
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.OnClickPhotoEvent.RemoveListener(OnCardFrontClickHandler);
                mHeroCardPhoto.Destory();
                mHeroCardPhoto = null;
            }

            if(mSoldierFormaSubUI != null)
            {
                mSoldierFormaSubUI.OnDestroy();
                mSoldierFormaSubUI = null;
            }

            if (null != mBtnLeft)
            {
                // A new UnityAction wrapping the same method on the same instance matches the
                // listener added in OnStart, so the removal takes effect.
                mBtnLeft.onClick.RemoveListener(new UnityAction(OnClickBtnLeft));
                mBtnLeft = null;
            }

            if (null != mBtnRight)
            {
                mBtnRight.onClick.RemoveListener(new UnityAction(OnClickBtnRight));
                mBtnRight = null;
            }

            if(null != mFaceBookBtn)
            {
                mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtnClick);
                mFaceBookBtn = null;
            }

            base.OnDestroy();
        }

        #endregion

        #region HeroCardPhoto
        private HeroCardPhoto mHeroCardPhoto;

        /// <summary>
        /// Asynchronous. The photo reads mGeneral when it is initialised in InitHeroCardPhoto, so
        /// it shows the general current at load completion, not the one at request time.
        /// </summary>
        private void LoadHeroCardPhoto()
        {
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroCardPhoto"), OnLoadHeroCardPhotoComplete);
        }

        /// <summary>
        /// The instance is placed under the rotate helper with identity rotation, zero position and
        /// unit scale, so it sits on the card's origin at its authored size.
        /// </summary>
        private void OnLoadHeroCardPhotoComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            var asset = oAsset as GameObject;
            if (asset != null)
            {
                GameObject prefab = Helper.Asset.Instantiate(asset) as GameObject;
                prefab.transform.SetParent(mRotateHelper.transform);
                prefab.transform.localRotation = Quaternion.identity;
                prefab.transform.localPosition = Vector3.zero;
                prefab.transform.localScale = Vector3.one;

                mHeroCardPhoto = prefab.AddComponent<HeroCardPhoto>();
                InitHeroCardPhoto();
            }
        }

        /// <summary>
        /// Registering the photo as mRectFront makes RotateHelper turn it. A click on the front
        /// then flips to the back through OnCardFrontClickHandler.
        /// </summary>
        private void InitHeroCardPhoto()
        {
            if (mHeroCardPhoto != null)
            {
                mRotateHelper.mRectFront = mHeroCardPhoto.transform;
                mHeroCardPhoto.Init();
                mHeroCardPhoto.OnClickPhotoEvent.AddListener(OnCardFrontClickHandler);
                mHeroCardPhoto.InitData(mGeneral, HeroCardPhoto.Type.HERO_CARD_INFO);
            }
        }
        #endregion

        #region Button State and Info
        /// <summary>
        /// 刷新武将的天赋树类型
        /// </summary>
        /// <returns></returns>
        private int FreshTalentTreeType()
        {
            string text = "TalentTreeType1";
            int index = 1;
            // Picks the tree with the largest sum of nPointValue; trees with null lists or
            // negative keys are skipped. With {1: [3, 2], 2: [4, 4], 3: []} the sums are 5, 8 and
            // 0, so index becomes 2 and the key is "TalentTreeType2". Only a strictly larger sum
            // replaces the current best, so on a tie the tree met first in enumeration wins. If
            // every sum is 0, index stays 1.
            if(mTalentPointDic != null && mTalentPointDic.Count >= 1)
			{
                int max = 0;
                foreach (KeyValuePair<int, List<Service.HeroCardInfoPanelService.PointServerDate>> kv in mTalentPointDic)
                {
                    if(kv.Value == null || kv.Key < 0)
					{
                        continue;
					}

                    int value = 0;
                    for (int i = 0; i < kv.Value.Count; ++i)
                    {
                        value += kv.Value[i].nPointValue;
                    }

                    if (value > max)
                    {
                        index = kv.Key;
                        max = value;
                    }
                }
                text = API.StringHelper.StringBuilder("TalentTreeType", index);
            }

			// The chosen key names both the label text and the icon texture. The returned index is
			// what OnClickBtnTalentHandler sends with TALENTTREE.
			if(mtxtTalent != null)
			{
				mtxtTalent.text = API.Text.GetUIString(text);
			}

            if (mRawImageTalent != null)
            {
                API.UITools.SetRawImage(mRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, text);
            }
            return index;
        }

		//通过纪录数据设置装备正常
        public void RefreshEquipByRecord(HeroEquipRecordInfo recordInfo)
        {
			// With a record, the equipment is looked up by EquipID. An empty ImgAvatarSprite
			// selects the plain raw icon; otherwise the photo image shows ImgBg. If the lookup
			// returns null, the display is left as it was. RefreshEquip clears it first for that
			// reason.
			if (recordInfo != null)
            {
                DSuperItemInfo dSuperItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(recordInfo.EquipID);
                if (dSuperItemInfo != null)
                {
                    if (mEquipIcon != null)
                    {
                        if (string.IsNullOrEmpty(dSuperItemInfo.ImgAvatarSprite))
                        {
                            API.UITools.SetRawImage(mEquipIcon, ResourceDefine.ItemIcon, dSuperItemInfo.ImgBg);
                            mEquipIcon.gameObject.SetActive(true);
                            mEquipPhoto.gameObject.SetActive(false);
                        }
                        else
                        {
                            mEquipPhoto.SetTexture(dSuperItemInfo.ImgBg);
                            mEquipIcon.gameObject.SetActive(false);
                            mEquipPhoto.gameObject.SetActive(true);
                        }
                    }
                    if (mEquipNameTxt != null)
                    {
                        mEquipNameTxt.text = API.Text.GetNameString(dSuperItemInfo.Name);
                    }
                }
            }
			else
			{

				// No record means no equipment: both images are hidden. The name text then depends
				// on the general's level, with one key at level 31 or above and another below.
				if (mEquipIcon != null)
				{
					mEquipIcon.gameObject.SetActive(false);
				}
				if (mEquipPhoto != null)
				{
                    mEquipPhoto.gameObject.SetActive(false);
				}
				if (mGeneral != null && mEquipNameTxt != null)
				{
                    mEquipNameTxt.text = API.Text.GetUIString(mGeneral.nLevel >= 31 ? "UI_Equip09" : "UI_Unequiped");
				}
			}
        }

        //允许从服务器取值刷新装备
        private void RefreshEquip()
        {
            // Cleared first so that a general without a record never shows the previous general's
            // equipment.
            RefreshEquipByRecord(null);
            if (mGeneral == null)
            {
                return;
            }

            HeroEquipDataService service = API.DataService.Get<HeroEquipDataService>();
            if (service == null)
            {
                return;
            }
            // The cached record is read right after the query call. Only the first entry of its
            // Data list is displayed.
            service.QueryHeroEquipRecordData(mGeneral.objIndex);
            HeroEquipRecord serverRecord = service.GetEquipRecord(mGeneral.objIndex);
            if(serverRecord != null)
			{
                List<HeroEquipRecordInfo> serverDatas = serverRecord.Data;
                if(serverDatas != null && serverDatas.Count > 0)
				{

                    RefreshEquipByRecord(serverDatas[0]);
                }
			}
        }

        private void InitSoldierType(General generel)
        {
            // A general without nChangeType takes an API.Tools.DeepCopy of the hero table's
            // ChangeType, so later edits to the general are kept apart from the table entry.
            if (generel.nChangeType == null)
            {
                HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
                if (serializer != null)
                {
                    generel.nChangeType = API.Tools.DeepCopy(serializer.GetHeroInfoByHeroId(generel.strID).ChangeType);
                }
            }

            if (generel.nChangeType == null)
            {
                return;
            }

            // Builds the layout SetSoldierInfo reads: a count, then a type, state and level for
            // each slot. All slots start as Lock with level 0. For ChangeType [a, b] the store
            // holds 2, a, Lock, 0, b, Lock, 0. Since every slot is Lock, SetSoldierObj plays the
            // lock effect on each of them.
            VarStore data = VarStore.CreateVarStore();
            int length = generel.nChangeType.Length;
            data.AddInt(length);
            for (int i = 0; i < length; i++)
            {
                data.AddInt(generel.nChangeType[i]);
                data.AddInt((int)Soldier.State.Lock);
                data.AddInt(0);
            }
            SetSoldierInfo(data);
        }

        /// <summary>
        /// Shows or hides the lock, reset, advance, upgrade, change and level-up buttons together
        /// from one flag.
        /// </summary>
        private void InitButtonState(bool InGereralData)
        {
            mbtnLock.gameObject.SetActive(InGereralData);
            mbtnReset.gameObject.SetActive(InGereralData);
            mbtnAdvanced.gameObject.SetActive(InGereralData);
            mbtnUpgrade.gameObject.SetActive(InGereralData);
            mbtnChange.gameObject.SetActive(InGereralData);
            mbtnLevelUp.gameObject.SetActive(InGereralData);
        }

        /// <summary>
        /// mSelectSoldierType is still -1 if no slot has been selected. The payload order is type,
        /// general, source type.
        /// </summary>
        private void OnShowSoldierInfoHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mSelectSoldierType);
            var.AddObject(mGeneral);
            var.AddInt((int)mFromType);
            DispatchEvent(new UIEvent(SOLDIER_SHOWINFO, var));
        }

        /// <summary>
        /// Each slot handler passes its slot index and the general's current soldier type, so
        /// SetCurSoldierInfo can tell whether the chosen slot is the one in use.
        /// </summary>
        private void OnSoldierClickThreeHandler()
        {
            if (mGeneral != null)
            {
                SetCurSoldierInfo(3, mGeneral.nSoldierLvType);
            }
        }

        private void OnSoldierClickTwoHandler()
        {
            if (mGeneral != null)
            {
                SetCurSoldierInfo(2, mGeneral.nSoldierLvType);
            }
        }

        private void OnSoldierClickOneHandler()
        {
            if (mGeneral != null)
            {
                SetCurSoldierInfo(1, mGeneral.nSoldierLvType);
            }
        }

        private void OnSoldierClickZoreHandler()
        {
            if (mGeneral != null)
            {
                SetCurSoldierInfo(0, mGeneral.nSoldierLvType);
            }
        }

        #endregion

        #region Event
        /// <summary>
        /// Selection state written by SetCurSoldierInfo and read by the upgrade, change, unlock and
        /// info handlers; -1 until a slot is selected.
        /// </summary>
        private int mSelectSoldierType = -1;
        private int mSelectSoldierLv = -1;
        private int mSelectSoldierColor = -1;

        /// <summary>
        /// Opens the learn panel directly, without dispatching to this panel's service; the payload
        /// is 0, then the general.
        /// </summary>
        private void OnLearnSoldierClick()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            varStore.AddObject(mGeneral);
            API.UIService.Open<SoldierLearnPanelService>(varStore);
        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent((int)EventType.CLOSE, null));
        }

        /// <summary>
        /// Flips to the back only when no rotation is running, which stops overlapping turns from
        /// repeated taps.
        /// </summary>
        private void OnCardFrontClickHandler()
        {
            if (mRotateHelper != null && !mRotateHelper.Rotating)
            {
                mRotateHelper.PlayForward();
                API.Sound.PlayUIAudio("ButtonClick");
            }
        }

        private void OnCardBackClickHandler()
        {
            if (mRotateHelper != null && !mRotateHelper.Rotating)
            {
                mRotateHelper.PlayReverse();
            }
        }

        /// <summary>
        /// The cell's own VarStore is extended with the general and forwarded unchanged as
        /// FORMATION_CLICK, so the cell's data comes first and the general last.
        /// </summary>
        private void OnSelectedFormationHandler(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null)
            {
                ev.data.AddObject(mGeneral);
                DispatchEvent(new UIEvent(FORMATION_CLICK, ev.data));
            }
        }

        /// <summary>
        /// FreshTalentTreeType also refreshes the talent label and icon, then returns the tree
        /// index sent with the general.
        /// </summary>
        private void OnClickBtnTalentHandler()
        {
            if (mGeneral != null)
            {
                VarStore varData = VarStore.CreateVarStore();
                varData.AddObject(mGeneral);
                varData.AddInt(FreshTalentTreeType());
                DispatchEvent(new UIEvent(TALENTTREE, varData));
            }
        }

        private void OnClickBtnLevelUpHandler()
        {
            if (mGeneral != null)
            {
                VarStore varData = VarStore.CreateVarStore();
                varData.AddObject(mGeneral);
                DispatchEvent(new UIEvent(LEVEL_UP, varData));
            }
        }
        /// <summary>
        /// For sources other than HASGET, the payload carries the general and the source type. For
        /// HASGET it carries only the general, and only when InGeneralData is true; otherwise the
        /// click does nothing. A missing general shows a system message instead.
        /// </summary>
        private void OnClickBtnSkillUpHandler()
        {
            if (mGeneral != null)
            {
                if (mFromType != HeroCardPhoto.Type.HASGET)
                {
                    VarStore varData = VarStore.CreateVarStore();
                    varData.AddObject(mGeneral);
                    varData.AddInt((int)mFromType);
                    DispatchEvent(new UIEvent(SKILL_UP, varData));
                }
                else if (mGeneral.InGeneralData)
                {
                    VarStore varData = VarStore.CreateVarStore();
                    varData.AddObject(mGeneral);
                    DispatchEvent(new UIEvent(SKILL_UP, varData));
                }
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroCardInfoPanel_SkillInfoNull"), SystemType.Text);
            }
        }
		private void OnClickEquipHandler()
        {
            // The serializers are checked before the general so that every lookup below can use
            // them without further checks.
            HeroSerializer heroSerial = API.Serial.GetSerializer<HeroSerializer>();
            DEquipmentEffectSer equipSer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>();
            if (mGeneral == null || equipSer == null || heroSerial == null)
            {
                return;
            }

            HeroEquipDataService service = API.DataService.Get<HeroEquipDataService>();
            if (service != null)
            {
                // An existing equipment record takes priority: its EquipID is resolved through the
                // hero table and opens the item use panel with a MaterialCard of that info and 1.
                // The method returns without reaching the level and inventory checks.
                HeroEquipRecord serverRecord = service.GetEquipRecord(mGeneral.objIndex);
                if (serverRecord != null)
                {
                    List<HeroEquipRecordInfo> serverDatas = serverRecord.Data;
                    if (serverDatas != null && serverDatas.Count > 0)
                    {
                        HeroEquipRecordInfo info = serverDatas[0];
                        if (info != null && !string.IsNullOrEmpty(info.EquipID))
                        {
                            HeroInfo heroInfo = heroSerial.GetHeroInfoByHeroId(info.EquipID);
                            if (heroInfo != null)
                            {
                                VarStore varData = VarStore.CreateVarStore();
                                varData.AddObject(new MaterialCard(heroInfo, 1));
                                varData.AddObject(mGeneral);
                                API.UIService.Open<ItemUsePanelService>(varData);
                                return;
                            }

                        }
                    }
                }
            }

            // Without equipment, the wear level gate applies. With minWearLv 30 and level 20, the
            // message is filled with "30" and nothing opens.
            if (mGeneral.nLevel < equipSer.minWearLv)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Equip10", equipSer.minWearLv.ToString()), SystemType.Text);
                return;
            }

            // Cards of filter type 8 must exist before the equipment panel opens; an empty or null
            // list shows a message instead.
            List<MaterialCard> oEquipList = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByFilterType(8);
            if (oEquipList == null || oEquipList.Count < 1)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Equip16"), SystemType.Text);
                return;
            }

            VarStore eqirpStore = VarStore.CreateVarStore();
            eqirpStore.AddObject(mGeneral);
            API.UIService.Open<HeroEquipPanelService>(eqirpStore);
        }
        /// <summary>
        /// Lock and reset carry no payload, so the service acts on whatever general it is tracking.
        /// </summary>
        private void OnClickBtnLockHandler()
        {
            DispatchEvent(new UIEvent(HERO_LOCK, null));
        }

        private void OnClickBtnResetHandler()
        {
            DispatchEvent(new UIEvent(HERO_RESET, null));
        }

        private void OnClickBtnAdvancedHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mGeneral);
            DispatchEvent(new UIEvent(HERO_ADVANCE, var));
        }

        /// <summary>
        /// Opens the evolution panel for the general's evolution entry, then closes this panel
        /// through the CLOSE event; nothing happens when the general has no entry.
        /// </summary>
        private void OnClickBtnEvoHandler()
        {
            if (mGeneral == null)
            {
                return;
            }

            DHeroEvoInfo info = DSerMgr.Ins.GetEvoInfoByHeroID(mGeneral.strID);
            if (info != null)
            {
                VarStore data = VarStore.CreateVarStore();
                data.AddObject(info);
                API.UIService.Open<HeroEvoPanelService>(data);
                DispatchEvent(new UIEvent((int)EventType.CLOSE, null));
            }
        }

        /// <summary>
        /// mEvoHeroStrID is set in UpdateGeneral. The preview button is hidden while it is empty,
        /// so this sends a non-empty id whenever the button can be pressed.
        /// </summary>
        private void OnClickBtnEvoPreviewHandler()
        {
            VarStore data = VarStore.CreateVarStore();
            data.AddString(mEvoHeroStrID);
            DispatchEvent(new UIEvent(CLICK_EVO_PREVIEW, data));
        }

        private void OnClickBtnUpgradeHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The checks run in order. Colour 3 or lower with level 3 or above only shows a
            // message; for example, colour 2 at level 3 stops here. Level 7 goes to evolution only
            // when the evolution table has an entry for the selected type. Every other case is a
            // normal upgrade.
            if (mSelectSoldierColor <= 3 && mSelectSoldierLv >= 3)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SoldierEvoTips_10"), MessageBoxType.OK, null);
                return;
            }
            else if (mSelectSoldierLv == 7)
            {
                DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
                if (soldierEvoSer != null && soldierEvoSer.GetBySoldierLvType(mSelectSoldierType) != null)
                {
                    varStore.AddObject(mGeneral);
                    varStore.AddInt(mSelectSoldierType);
                    DispatchEvent(new UIEvent(SOLDIER_EVO, varStore));
                    return;
                }
            }

            varStore.AddObject(mGeneral);
            varStore.AddInt(mSelectSoldierType);
            DispatchEvent(new UIEvent(SOLDIER_UPGRADE, varStore));
        }

        /// <summary>
        /// Change and unlock send the same payload as upgrade: general first, then the selected
        /// soldier type.
        /// </summary>
        private void OnClickBtnChangeHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mGeneral);
            varStore.AddInt(mSelectSoldierType);
            DispatchEvent(new UIEvent(SOLDIER_CHANGE, varStore));
        }

        private void OnClickBtnUnlockHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mGeneral);
            varStore.AddInt(mSelectSoldierType);
            DispatchEvent(new UIEvent(SOLDIER_UNLOCK, varStore));
        }

        private void OnClickBtnGetWayHandler()
        {
            // When the shown general is the result of an evolution and the service holds the card
            // it consumes, the event is sent with 3 and that card. Otherwise it is sent with 2 and
            // the general itself.
            if (mGeneral != null)
            {
                GeneralInfoService serivce = API.DataService.Get<GeneralInfoService>();
                if (serivce != null)
                {
                    DHeroEvoInfo info = DSerMgr.Ins.GetEvoInfoByNewHeroID(mGeneral.strID);
                    if (info != null)
                    {
                        General oCard = serivce.GetCard(info.ConsumeCardID);
                        if (oCard != null)
                        {
                            VarStore data = VarStore.CreateVarStore();
                            data.AddInt(3);
                            data.AddObject(oCard);
                            DispatchEvent(new UIEvent(GET_WAY, data));
                            return;
                        }
                    }
                }
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(2);
                var.AddObject(mGeneral);
                DispatchEvent(new UIEvent(GET_WAY, var));
            }
        }
        #endregion

        #region 

        private void InitHeroCardInfo(General general)
        {
            if (general != null)
            {
                // The policy button shows only for HASGET generals whose Policy is at least 80 and
                // who have no assist job. It reads mGeneral, which UpdateGeneral has already set
                // to the same general.
                if (mFromType == HeroCardPhoto.Type.HASGET && mGeneral.Policy >= 80f && mGeneral.AssistJob == HeroAssistDef.AssistJobType.AJT_NONE)
                {
                    mPolicyBtnShow.gameObject.SetActive(true);
                }
                else
                {
                    mPolicyBtnShow.gameObject.SetActive(false);
                }

                var propPackSeri = API.Serial.GetSerializer<HeroPropPackSerializer>();
                if (propPackSeri != null)
                {
                    HeroPropPackInfo info = propPackSeri.GetProppackInfoById(general.nGrowthAddID);
                    if (info != null)
                    {
                        float attackAdd = 0f;
                        float defendAdd = 0f;
                        float developAdd = 0f;
                        float policyAdd = 0f;
                        // Bonus values come from HeroManager. A positive bonus splits the display
                        // into base plus bonus: Attack 125.4 with a bonus of 20 prints ceil(105.4)
                        // = 106, then "+", then 20. Without a bonus, the rounded-up total is
                        // shown.
                        HeroManager.Instance.GetAddProp(general, ref attackAdd, ref defendAdd, ref developAdd, ref policyAdd);
                        if (attackAdd > 0)
                        {
                            mattackValue.text = API.StringHelper.StringBuilder(Mathf.CeilToInt(general.Attack - attackAdd).ToString(), "+", attackAdd);
                        }
                        else
                        {
                            mattackValue.text = Mathf.CeilToInt(general.Attack).ToString();
                        }
                        if (defendAdd > 0)
                        {
                            mdefendValue.text = API.StringHelper.StringBuilder(Mathf.CeilToInt(general.Defense - defendAdd).ToString(), "+", defendAdd);
                        }
                        else
                        {
                            mdefendValue.text = Mathf.CeilToInt(general.Defense).ToString();
                        }
                        if (developAdd > 0)
                        {
                            mdevelopValue.text = API.StringHelper.StringBuilder(Mathf.CeilToInt(general.Develop - developAdd).ToString(), "+", developAdd);
                        }
                        else
                        {
                            mdevelopValue.text = Mathf.CeilToInt(general.Develop).ToString();
                        }
                        if (policyAdd > 0)
                        {
                            mpoliticsValue.text = API.StringHelper.StringBuilder(Mathf.CeilToInt(general.Policy - policyAdd).ToString(), "+", policyAdd);
                        }
                        else
                        {
                            mpoliticsValue.text = Mathf.CeilToInt(general.Policy).ToString();
                        }

                        // The growth lines show the prop pack's per-attribute additions. All four
                        // attribute texts are set only when the general's prop pack is found.
                        mattackplus.text = API.Text.GetUIString("UIHeroBoardPanel10", info.AtkAdd);
                        mdefendplus.text = API.Text.GetUIString("UIHeroBoardPanel10", info.DefAdd);
                        mdevelopplus.text = API.Text.GetUIString("UIHeroBoardPanel10", info.DevelopAdd);
                        mpoliticsplus.text = API.Text.GetUIString("UIHeroBoardPanel10", info.PolicyAdd);
                    }
                    else
                    {
                        LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. PropPackInfo is nil");
                    }
                }
                else
                {
                    LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. propPackSeri is nil or cant get GeneralInfoService");
                }

                var skillSeri = API.Serial.GetSerializer<SkillInfoSerializer>();
                if (skillSeri != null)
                {
                    // Handbook generals take their skill from the hero table's Skill string, split
                    // on ':', so "abc:2" becomes skill "abc" at level 2.
                    if (general.InHandBook)
                    {
                        HeroSerializer heroSeri = API.Serial.GetSerializer<HeroSerializer>();
                        if (heroSeri != null)
                        {
                            HeroInfo heroInfo = heroSeri.GetHeroInfoByHeroId(general.strID);
                            if (heroInfo != null)
                            {
                                string skill = heroInfo.Skill;
                                string[] skillParts = API.StringHelper.Split(skill, ':', System.StringSplitOptions.RemoveEmptyEntries);
                                if (skillParts != null && skillParts.Length >= 2)
                                {
                                    general.strSkill = skillParts[0];
                                    general.skillLevel = API.StringHelper.IntParse(skillParts[1]);
                                }
                            }
                        }
                    }

                    SkillInfo skillInfo = null;
                    // A strSkill still holding a ':' is split the same way. The general is
                    // rewritten in place, so later refreshes find a bare id and skip the split.
                    if (general.strSkill != null && general.strSkill.Contains(":"))
                    {
                        string[] skillParts = API.StringHelper.Split(general.strSkill, ':', System.StringSplitOptions.RemoveEmptyEntries);
                        if (skillParts != null && skillParts.Length >= 2)
                        {
                            general.strSkill = skillParts[0];
                            general.skillLevel = API.StringHelper.IntParse(skillParts[1]);
                        }
                    }

                    skillInfo = skillSeri.GetSkillInfoById(general.strSkill);
                    if (skillInfo != null)
                    {
                        mskillName.text = API.Text.GetUIString("HeroCardInfoPanel_SkillName", skillInfo.Name);
                        mskillLv.text = API.Text.GetUIString("HeroCardInfoPanel_SkillLevel", general.skillLevel);
                        API.UITools.SetSkillImage(mskillIcon, skillInfo.TextureName);
                    }
                }

                mLevel.text = API.Text.GetUIString("HeroCardInfoPanel_Level", general.nLevel);

                SetHeroLockState(general.ProtectState);

                // For owned generals, the advance button shows while stage differs from colour.
                // Once they are equal, the evolve button replaces it when HeroCanEvo allows. Other
                // sources hide both.
                if (mFromType == HeroCardPhoto.Type.HASGET)
                {
                    if (general.nStage == general.nColor)
                    {
                        mbtnAdvanced.gameObject.SetActive(false);
                        mbtnEvo.gameObject.SetActive(HeroManager.Instance.HeroCanEvo(general.strID));
                    }
                    else
                    {
                        mbtnAdvanced.gameObject.SetActive(true);
                        mbtnEvo.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mbtnAdvanced.gameObject.SetActive(false);
                    mbtnEvo.gameObject.SetActive(false);
                }

                // The bars show current over maximum: 50 soldiers of 200 sets the slider to 0.25
                // and the text to 50 and 200.
                if (general.nMaxSoldiers >= 0)
                {
                    msoilderValue.value = (float)general.nCurSoldiers / (float)general.nMaxSoldiers;
                    msoilderValueText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", general.nCurSoldiers, general.nMaxSoldiers);
                }

                if (general.nMaxStamina >= 0)
                {
                    mSliderStrength.value = general.nStamina / general.nMaxStamina;
                    mSliderStrengthText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", (int)(general.nStamina), general.nMaxStamina);
                }

                if (general.lMaxExp >= 0)
                {
                    mSliderLevel.value = (float)general.lExp / (float)general.lMaxExp;
                    // The font size is set back to 18 on every refresh, so the smaller size used
                    // for the breakthrough text does not carry over to a general without one.
                    mSliderLevelText.fontSize = 18;
                    mSliderLevelText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", general.lExp, general.lMaxExp);
                }

                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                HeroLevelBreachSerializer heroLevelBreachSeri = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
                if(general.mShowCardType == General.ShowCardsType.Hero || general.mShowCardType == General.ShowCardsType.None)
                {
                    // For hero or unset card types, once the level has reached BreachLevel and
                    // BreachLevel is still below the world's player level cap, the exp text
                    // becomes the next breakthrough level at size 16.
                    if (general.nLevel >= general.BreachLevel && heroLevelBreachSeri != null && worldTrendDataService != null
                         && mGeneral.BreachLevel < worldTrendDataService.MaxPlayerLevelLimit)
                    {
                        mSliderLevelText.fontSize = 16;
                        mSliderLevelText.text = API.Text.GetUIString("UI_BreakthroughLv", heroLevelBreachSeri.GetNewBreakLevel(mGeneral.BreachLevel));
                    }
                }
                
                if (mScrollRect != null)
                {
                    DFormationSer formationSer = API.Serial.GetXmlSerializer<DFormationSer>();
                    // strFormationID is a comma-separated id list. Each id becomes one cell, with
                    // the change flag off because no before and after ids are passed.
                    string formationDatas = general.strFormationID;
                    int[] formations = API.Tools.ParseIntArray(formationDatas, ',');
                    mScrollRect.SetObjectsToFill(FormatArray(ref formationSer, formations));
                    mScrollRect.RefreshCells();
                }
            }
            else
            {
                LogHelper.LogWarning("HeroCardInfoPanel::InitHeroCardInfo general is null.");
            }
        }

        /// <summary>
        /// Rebuilds the formation cells from mGeneral, marking the cell whose id equals
        /// afterFormationID when it differs from beforeFormationID. With before 3 and after 5, cell
        /// 5 is marked; when both are 5, none is.
        /// </summary>
        public void ShowFormationChangeEffect(int beforeFormationID, int afterFormationID)
        {
            if (mScrollRect != null)
            {
                DFormationSer formationSer = API.Serial.GetXmlSerializer<DFormationSer>();
                string formationDatas = mGeneral.strFormationID;
                int[] formations = API.Tools.ParseIntArray(formationDatas, ',');
                mScrollRect.SetObjectsToFill(FormatArray(ref formationSer, formations, beforeFormationID, afterFormationID));
                mScrollRect.RefreshCells();
            }
        }

        private Button mCardBackBtn;
        private RotateHelper mRotateHelper;

        private CText mHeroNameBack;
        private HeroCardBackSubUI mHeroCardBackSubUI;
        private void InitHeroBackInfo(General general)
        {
            // The back title is the name string for "HeroSuit_" plus the suit id.
            mHeroNameBack.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
            VarStore varData = VarStore.CreateVarStore();
            varData.AddObject(general);

            GameObject parent = GetChild("card/Back/Scroll/Viewport/Content");
            // The previous back sub view is destroyed before a new one is built on the same
            // content object, so only one instance fills it.
            if(mHeroCardBackSubUI != null)
            {
                mHeroCardBackSubUI.OnDestroy();
            }
            mHeroCardBackSubUI = new HeroCardBackSubUI(parent);
            mHeroCardBackSubUI.Open(varData);
        }

        private EffectWatcher LevelUpEffect;
        private EffectWatcher HeroUpgradeEffect;
        private General mGeneral;
        public void UpdateGeneral(General general)
        {
            // Identity is strID plus strUID; a null mGeneral always counts as a change. For the
            // same general, recruit and illustrated sources are reset to level 1 first, so the
            // level comparison below never plays the level-up effect for them. For owned generals,
            // level 5 going to 6 plays the level-up effect, and a higher stage plays the upgrade
            // effect.
            bool generalNotChanged = true;
            if (general != null)
            {
                if (mGeneral == null ||
                     general.strID != mGeneral.strID ||
                     general.strUID != mGeneral.strUID)
                {
                    generalNotChanged = false;
                }
                else
                {
                    if (mFromType == HeroCardPhoto.Type.PUB_RECRUIT ||
                        mFromType == HeroCardPhoto.Type.ILLUSTRATED)
                    {
                        ResetHeroInfo(ref general);
                    }

                    if (mGeneral.nLevel < general.nLevel)
                    {
                        PlayHeroLevelUp();
                    }

                    if (mGeneral.nStage < general.nStage)
                    {
                        PlayHeroUpgrade();
                    }
                }
            }

            // A null general is stored too and then skips every refresh below, leaving the panel
            // showing its last content.
            mGeneral = general;

            if (mGeneral != null)
            {
                // 武将ID改变时，才会重新刷新的部分
                if (!generalNotChanged)
                {
                    InitSoldierType(mGeneral);
                    InitHeroBackInfo(mGeneral);

                    RefreshEquip();

                    if (mHeroCardPhoto != null)
                    {
                        mHeroCardPhoto.InitData(mGeneral, HeroCardPhoto.Type.HERO_CARD_INFO);
                    }
                    else
                    {
                        LoadHeroCardPhoto();
                    }
                }

                // Runs on every update, while the block above runs only when the general changed,
                // because stats, skill, bars and formations can change for the same general.
                InitHeroCardInfo(mGeneral);

                // Talent queries and red points run only for generals that can be owned. Recruit
                // and illustrated views hide the upgrade button instead.
                if (mFromType != HeroCardPhoto.Type.PUB_RECRUIT &&
                    mFromType != HeroCardPhoto.Type.ILLUSTRATED)
                {
                    QueryAllTreeInfo();
                    UpdateRedpoint();
                }
                else
                {
                    if (mbtnUpgrade != null)
                    {
                        mbtnUpgrade.gameObject.SetActive(false);
                    }
                }

                // The preview id is cleared on every update and filled only for illustrated
                // generals in the new world that have an evolution entry. The preview button's
                // visibility follows it.
                mEvoHeroStrID = string.Empty;
                if(mFromType == HeroCardPhoto.Type.ILLUSTRATED && API.Role.IsNewWorld)
                {
                    DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(general.strID);
                    if(evoInfo != null)
                    {
                        mEvoHeroStrID = evoInfo.NewHeroID;
                    }
                }
                mbtnEvoPreview.gameObject.SetActive(!string.IsNullOrEmpty(mEvoHeroStrID));
            }
        }

		/// <summary>
		/// Shows the stage red point when the service reports the general can be promoted; without
		/// a general, service or red point it leaves the point as it is.
		/// </summary>
		public void UpdateUpStageRedPoint()
		{
			GeneralInfoService geneService = API.DataService.Get<GeneralInfoService>();
            if(mGeneral != null && geneService != null && mUpgradeRedpoint != null)
			{
				mUpgradeRedpoint.SetActive(geneService.HeroCanPromote(mGeneral));
			}	
		}


        public void SetHeroStageLevel(HeroManager.Card_Type cardType, int stageLv)
        {
            // Forwarded to the photo; a call before the asynchronous photo load completes changes
            // nothing.
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.SetHeroStageLevel(cardType, stageLv);
            }
        }
        #endregion

        #region 士兵
        public void SetHeroLockState(int state)
        {
            // State 0 selects the "HeroCardInfoPanel_Lock" text and any other value selects
            // "HeroCardInfoPanel_UnLock".
            if (state == 0)
            {
                mLockText.text = API.Text.GetUIString("HeroCardInfoPanel_Lock");
            }
            else
            {
                mLockText.text = API.Text.GetUIString("HeroCardInfoPanel_UnLock");
            }
        }

        /// <summary>
        /// Slot looks used by SetSoldierButtonState: Lock adds the lock icon, and Selected swaps in
        /// the current-slot background.
        /// </summary>
        private enum BtnState
        {
            None,
            Selected,
			Lock,
        }

        /// <summary>
        /// Lock and None share the plain background and differ only in the lock icon; Selected
        /// hides the lock and uses the current-slot sprite. SetSoldierObj passes the slot's "Image"
        /// child as the background.
        /// </summary>
        private void SetSoldierButtonState(CImage Bgimage, CImage Lockimage, BtnState state)
        {
            switch (state)
            {
                case BtnState.Lock:
                    Lockimage.gameObject.SetActive(true);
                    Bgimage.ChangeSprite("UI_CardInfo_IconBG");
                    Bgimage.SetNativeSize();
                    break;
                case BtnState.None:
                    Lockimage.gameObject.SetActive(false);
                    Bgimage.ChangeSprite("UI_CardInfo_IconBG");
                    Bgimage.SetNativeSize();
                    break;
                case BtnState.Selected:
                    Lockimage.gameObject.SetActive(false);
                    Bgimage.ChangeSprite("UI_CardInfo_Current");
                    Bgimage.SetNativeSize();
                    break;
            }
        }

        public void SetSoldierInfo(VarStore args)
        {
            // Reads the layout built by InitSoldierType or sent by the service: a count, then a
            // type, state and level for each slot. The slot index is the read order. The layout
            // must match exactly, because each GetInt takes the next value.
            int length = args.GetInt();
            mSoldiers = new Soldier[length];

            for (int i = 0; i < length; i++)
            {
                Soldier soldier = new Soldier();
                soldier.type = args.GetInt();
                soldier.state = (Soldier.State)args.GetInt();
                soldier.level = args.GetInt();
                soldier.index = i;
                mSoldiers[i] = soldier;
            }
            if (mGeneral != null)
            {
                // SetSoldierState runs first and can select the slot of the general's current type
                // through SetSoldierObj. That also overwrites the remembered index before it is
                // checked here.
                SetSoldierState(mGeneral.nSoldierLvType);
                // The remembered slot index is reused after a rebuild. If the new soldier list is
                // shorter than that index, the first slot is used instead.
                if (mSetCurSoldierInfoiIndex >= mSoldiers.Length)
                {
                    // For example, with index 3 remembered and a new list of two soldiers, the
                    // selection falls back to slot 0.
                    mSetCurSoldierInfoiIndex = 0;
                }
                if (mSoldiers.Length > mSetCurSoldierInfoiIndex)
                {
                    SetCurSoldierInfo(mSetCurSoldierInfoiIndex, mSoldiers[mSetCurSoldierInfoiIndex].type);
                }

            }
        }

        /// <summary>
        /// Last slot passed to SetCurSoldierInfo. SetSoldierInfo and RefreshPropDetails reuse it to
        /// redraw the same selection.
        /// </summary>
        private int mSetCurSoldierInfoiIndex = 0;
        public void SetSoldierState(int generalSoldierType)
        {
            // Slots within mSoldiers are drawn, and the rest of the four are hidden.
            for (int i = 0; i < mSoldierObj.Length; i++)
            {
                if (mSoldiers.Length > i)
                {
                    SetSoldierObj(mSoldierObj[i], mSoldiers[i], i, generalSoldierType);
                }
                else
                {
                    mSoldierObj[i].gameObject.SetActive(false);
                }
            }
            // Both learn slots are hidden first, so at most one is shown afterwards.
            mSoldierLearnBtn2.transform.parent.gameObject.SetActive(false);
            mSoldierLearnBtn1.transform.parent.gameObject.SetActive(false);
            // Only colour-5 generals that are the result of an evolution get a learn slot: two
            // soldiers or fewer shows the second learn button, and exactly three shows the first.
            // With four soldiers, neither appears.
            if (mGeneral.nColor == 5 && mSoldiers.Length <= 2)
            {
                if (DSerMgr.Ins != null)
                {
                    DHeroEvoInfo info = DSerMgr.Ins.GetEvoInfoByNewHeroID(mGeneral.strID);
                    if (info != null)
                    {
                        mSoldierLearnBtn2.transform.parent.gameObject.SetActive(true);
                    }
                }
            }
            else if (mGeneral.nColor == 5 && mSoldiers.Length <= 3)
            {
                if (DSerMgr.Ins != null)
                {
                    DHeroEvoInfo info = DSerMgr.Ins.GetEvoInfoByNewHeroID(mGeneral.strID);
                    if (info != null)
                    {
                        mSoldierLearnBtn1.transform.parent.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// 设置士兵的状态
        /// </summary>
        /// <param name="gameObject">需要设置物体</param>
        /// <param name="soldier">信息</param>
        private void SetSoldierObj(GameObject gameObject, Soldier soldier, int index, int generalSoldierType)
        {
            CText lv = API.UITools.GetChild<CText>("lv", gameObject);
            CImage Bgimage = API.UITools.GetChild<CImage>("baseIcon", gameObject);
            CImage image = API.UITools.GetChild<CImage>("Image", gameObject);
            CImage lockimage = API.UITools.GetChild<CImage>("Lock", gameObject);

            // The level label is built from "SoldierLv" plus the level and appears only for levels
            // above 0.
            if (soldier.level > 0)
            {
                lv.gameObject.SetActive(true);
                lv.text = API.Text.GetUIString(API.StringHelper.StringBuilder("SoldierLv", soldier.level));
            }
            else
            {
                lv.gameObject.SetActive(false);
            }
            Bgimage.ChangeSprite(mSerializer.GetSoldierIcon(soldier.type));
            // The slot holding the general's current type becomes the selected slot before its
            // look is set.
            if (soldier.type == generalSoldierType)
            {
                SetCurSoldierInfo(index, generalSoldierType);
            }
            if (soldier.state == Soldier.State.Condition)
            {
                SetSoldierButtonState(image, lockimage, BtnState.Lock);

            }
            else if (soldier.state == Soldier.State.UnLock || soldier.state == Soldier.State.Lock)
            {
                if (soldier.state == Soldier.State.Lock)
                {
                    // A Lock slot gets a copy of the effect prefab under its "effect" child. The
                    // timer name joins the prefix, slot index and frame count, so names stay
                    // distinct across slots and frames. An existing timer of the same name is
                    // destroyed first. The slot state then becomes UnLock.
                    GameObject effectObj = API.UITools.GetChild("effect", gameObject);
                    GameObject go = Helper.Asset.Instantiate(effectAsset, Vector3.zero, Quaternion.identity) as GameObject;
                    go.transform.SetParent(effectObj.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    string strTimeName = API.StringHelper.StringBuilder(lockEffectNamePrefix, index, Time.frameCount);
                    VarStore varData = VarStore.CreateVarStore();
                    varData.AddObject(go);
                    varData.AddString(strTimeName);
                    if (Helper.Timer.IsHaveTimer(strTimeName))
                    {
                        Helper.Timer.DestroyTimer(strTimeName);
                    }
                    Helper.Timer.CreateNormalTimer(strTimeName, showEffectTime, DestoryLockEffect, varData);
                    soldier.state = Soldier.State.UnLock;
                }
                // After the lock effect, Lock and UnLock slots look the same: selected if they
                // hold the general's current type, plain otherwise.
                if (soldier.type == generalSoldierType)
                {
                    SetSoldierButtonState(image, lockimage, BtnState.Selected);
                }
                else
                {
                    SetSoldierButtonState(image, lockimage, BtnState.None);
                }
            }
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Reads the payload in the order SetSoldierObj stored it: object, then timer name. It
        /// destroys the effect copy and then its timer.
        /// </summary>
        private void DestoryLockEffect(VarStore varStore)
        {
            GameObject go = varStore.GetObject(0) as GameObject;
            string tiemName = varStore.GetString(1);
            GameObject.DestroyImmediate(go);
            Helper.Timer.DestroyTimer(tiemName);
        }

        /// <summary>
        /// 设置当前选择的士兵状态
        /// </summary>
        /// <param name="index"></param>
        /// <param name="generalSoldierType">武将当前的士兵类型 如果等于士兵就没必要展示更换。</param>
        private void SetCurSoldierInfo(int index, int generalSoldierType)
        {
            // The index is stored even when it is out of range, but the display only changes for
            // an index within mSoldiers.
            mSetCurSoldierInfoiIndex = index;
            if (mSoldiers.Length > index)
            {
                Soldier soldier = mSoldiers[index];
                SetSoldierIconSelected(index);
                if (soldier != null)
                {
                    mSelectSoldierType = soldier.type;
                    mSelectSoldierLv = soldier.level;
                    var soldierInfo = mSerializer.GetSoldierInfoByType(mSelectSoldierType);
                    mSelectSoldierColor = soldierInfo.Color;
                    // For UnLock slots, the current type offers upgrade when a next level exists
                    // and the general is in general data; another type offers change under the
                    // same data condition. For Condition slots both buttons are hidden. For Lock
                    // slots change or upgrade shows by type alone, with no data check.
                    if (soldier.state == Soldier.State.UnLock)
                    {
						if (mSelectSoldierType == generalSoldierType)
						{
							mbtnUpgrade.gameObject.SetActive(this.mSerializer.ConatinerNextLvSoldier(mSelectSoldierType) && mGeneral.InGeneralData);
                            mbtnChange.gameObject.SetActive(false);
						}
						else
						{
                            mbtnChange.gameObject.SetActive(mGeneral.InGeneralData);
                            mbtnUpgrade.gameObject.SetActive(false);
						}

                    }
                    else if (soldier.state == Soldier.State.Condition)
                    {
                        mbtnChange.gameObject.SetActive(false);
                        mbtnUpgrade.gameObject.SetActive(false);
                    }
                    else
                    {
                        mbtnChange.gameObject.SetActive(mSelectSoldierType != generalSoldierType);
                        mbtnUpgrade.gameObject.SetActive(mSelectSoldierType == generalSoldierType);
                    }
                    minfomation.gameObject.SetActive(soldier.state == Soldier.State.Condition);

                    if (mSoldierFormaSubUI != null)
                    {
                        // The sub soldier type is the level type's decimal text with its last two
                        // characters dropped: 10203 becomes "102", then 102. The sub view reopens
                        // only when that number differs from what it shows.
                        string soldierTypeId = soldierInfo.SoldierLvType.ToString();
                        soldierTypeId = soldierTypeId.Substring(0, soldierTypeId.Length - 2);
                        int subSoldierType = API.Tools.IntParse(soldierTypeId);
                        if (mSoldierFormaSubUI.SubSoldierType != subSoldierType)
                        {
                            VarStore varData = VarStore.CreateVarStore();
                            varData.AddInt(subSoldierType);
                            mSoldierFormaSubUI.Open(varData);
                        }
                    }

                    // Displayed values are the table value plus the general's bonus, rounded up:
                    // 12.2 + 3 becomes 16.
                    float soldierAttack = soldierInfo.SubAttack + mGeneral.SubAttackAdd;
                    float soldierDef = soldierInfo.SubDef + mGeneral.SubDefAdd;

                    msoldierCost.text = API.Text.GetUIString("HeroCardInfoPanel_SoldierCost", soldierInfo.SubCost);
                    msoldierAttackValue.text = Mathf.CeilToInt(soldierAttack).ToString();
                    msoldierDefendValue.text = Mathf.CeilToInt(soldierDef).ToString();
                    msoldierName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", soldierInfo.SubType));

                    if (soldier.state == Soldier.State.Condition)
                    {
                        // Condition slots explain their unlock requirement using the same trimmed
                        // id as the name key suffix.
                        string soldierTypeId = soldierInfo.SoldierLvType.ToString();
                        if (soldierTypeId != string.Empty)
                        {
                            soldierTypeId = soldierTypeId.Remove(soldierTypeId.Length - 2, 2);
                            minfomation.text = API.Text.GetUIString("SoldierSubType_Unlock", API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", soldierTypeId)));
                        }
                    }
                }
            }
        }
        private void SetSoldierModleFormation()
        {
        }

        /// <summary>
        /// An index within the four slots shows only that slot's "Select" marker. An out-of-range
        /// index leaves every marker unchanged.
        /// </summary>
        private void SetSoldierIconSelected(int index)
        {
            if (mSoldierObj.Length > index)
            {
                for (int i = 0; i < mSoldierObj.Length; i++)
                {
                    CImage image = API.UITools.GetChild<CImage>("Select", mSoldierObj[i]);
                    if (image != null)
                    {
                        image.gameObject.SetActive(index == i);
                    }
                }
            }
        }
        #endregion

        #region 效果参数设置区
        /// <summary>
        /// Lifetime passed to CreateNormalTimer for each lock effect copy.
        /// </summary>
        private float showEffectTime = 2.0f;
        /// <summary>
        /// Starts empty so the Length checks in SetSoldierState and SetCurSoldierInfo work before
        /// the first SetSoldierInfo.
        /// </summary>
        private Soldier[] mSoldiers = new Soldier[0];
        /// <summary>
        /// Shared by timer creation in SetSoldierObj and prefix cleanup in OnDestroy; changing one
        /// without the other would leave timers behind.
        /// </summary>
        private string lockEffectNamePrefix = "HeroCardInfoPanelLockeffect";
        #endregion
        #region 阵形部分
        private ArrayList FormatArray(ref DFormationSer zer, int[] formations, int beforeFormationID = 0, int afterFormationID = 0)
        {
            List<HeroFormationCellClass> list = new List<HeroFormationCellClass>();
            for (int i = 0; i < formations.Length; i++)
            {
                // A cell is marked changed only when its id equals afterFormationID and that
                // differs from beforeFormationID; with both defaults of 0, no cell is marked.
                bool change = afterFormationID == formations[i] ? beforeFormationID != afterFormationID : false;
                list.Add(new HeroFormationCellClass(zer.GetFormationById(formations[i]), change));
            }
            return new ArrayList(list);
        }
        #endregion

        #region talent

        /// <summary>
        /// Talent points cached by tree id, filled by SetTalent and cleared by QueryAllTreeInfo.
        /// FreshTalentTreeType and RefreshPropDetails read it.
        /// </summary>
        private Dictionary<int, List<Service.HeroCardInfoPanelService.PointServerDate>> mTalentPointDic = new Dictionary<int, List<Service.HeroCardInfoPanelService.PointServerDate>>();

        public void SetTalent(Service.HeroCardInfoPanelService.PointServerDate pointData, bool refreshUI = true)
        {
            // The dictionary is recreated after OnDestroy or any other reset to null, so replies
            // arriving late still have somewhere to go.
            if (mTalentPointDic == null)
            {
                mTalentPointDic = new Dictionary<int, List<Service.HeroCardInfoPanelService.PointServerDate>>();
            }

            // A new tree id gets its own list. For example, point 7 arriving twice for tree 2
            // leaves one entry holding the later data, while point 8 is appended.
            List<Service.HeroCardInfoPanelService.PointServerDate> listTemp = null;
            if (!mTalentPointDic.ContainsKey(pointData.nTreeID))
            {
                listTemp = new List<Service.HeroCardInfoPanelService.PointServerDate>();
                mTalentPointDic.Add(pointData.nTreeID, listTemp);
            }
            else
            {
                listTemp = mTalentPointDic[pointData.nTreeID];
            }
            bool find = false;
            for (int i = 0; i < listTemp.Count; i++)
            {
                // An entry with the same point ID is replaced by the new data, so each point is
                // stored once.
                if (listTemp[i].nPointID == pointData.nPointID)
                {
                    listTemp[i] = pointData;
                    find = true;
                }
            }

            if (!find)
            {
                listTemp.Add(pointData);
            }

            // Single updates refresh the tree type and props by default; the list overload passes
            // false and refreshes once at the end.
            if (refreshUI)
            {
                FreshTalentTreeType();
                RefreshPropDetails();
            }
        }

        /// <summary>
        /// Unlike the single-point overload, refreshUI defaults to false here, so callers must pass
        /// true to see the tree type and props update.
        /// </summary>
        public void SetTalent(List<Service.HeroCardInfoPanelService.PointServerDate> serverData, bool refreshUI = false)
        {
            foreach (var item in serverData)
            {
                SetTalent(item, false);
            }

            if (refreshUI)
            {
                FreshTalentTreeType();
                RefreshPropDetails();
            }
        }

        private void RefreshPropDetails()
        {
            PointPropSerializer pointPropSer = API.Serial.GetSerializer<PointPropSerializer>();
            if (mTalentPointDic == null || pointPropSer == null)
            {
                return;
            }

            // Counts how many point rows give each effect. A row counts only when its PointID
            // matches and its CurLevel equals the point's nPointValue. For point 7 at value 2 with
            // rows at levels 1, 2 and 3 all giving effect E, only the level-2 row counts, so E
            // maps to 1.
            Dictionary<int, int> effectAndMultiDic = new Dictionary<int, int>();
            foreach (KeyValuePair<int, List<Service.HeroCardInfoPanelService.PointServerDate>> kv in mTalentPointDic)
            {
                if (kv.Value != null)
                {
                    foreach (Service.HeroCardInfoPanelService.PointServerDate serverData in kv.Value)
                    {
                        List<PointPropInfo> pointPropInfo = pointPropSer.GetPointPropInfoByID(serverData.nPointID);
                        if (pointPropInfo == null || pointPropInfo.Count == 0)
                        {
                            continue;
                        }

                        for (int i = 0; i < pointPropInfo.Count; ++i)
                        {
                            if (pointPropInfo[i].PointID == serverData.nPointID && serverData.nPointValue == pointPropInfo[i].CurLevel)
                            {
                                if (effectAndMultiDic.ContainsKey(pointPropInfo[i].Effect))
                                {
                                    effectAndMultiDic[pointPropInfo[i].Effect]++;
                                }
                                else
                                {
                                    effectAndMultiDic.Add(pointPropInfo[i].Effect, 1);
                                }
                            }
                        }
                    }
                }
            }

            // The props are rebuilt from the new total, so keys from earlier talents or heroes
            // are not kept.
            if (mTalentProps != null)
            {
                Dictionary<string, float> tempProps = CollectProps(effectAndMultiDic);
                mTalentProps = new Dictionary<string, float>();
                foreach (var temp in tempProps)
                {
                    if (mTalentProps.ContainsKey(temp.Key))
                    {
                        mTalentProps[temp.Key] = temp.Value;
                    }
                    else
                    {
                        mTalentProps.Add(temp.Key, temp.Value);
                    }
                }
            }
            else
            {
                mTalentProps = CollectProps(effectAndMultiDic);
            }
            // The totals are pushed to the assist service under the general's strID, and the
            // selected soldier is redrawn because its shown values include the general's bonuses.
            // An open prop detail panel is updated too. mGeneral is read without a null check
            // here.
            HeroAssistDataService service = API.DataService.Get<HeroAssistDataService>();
            if (service != null)
            {
                service.SetTalentProps(mGeneral.strID, mTalentProps);
            }

            SetCurSoldierInfo(mSetCurSoldierInfoiIndex, mGeneral.nSoldierLvType);

            if (API.UIService.StateRunning<HeroPropDetailService>())
            {
                API.UIService.Get<HeroPropDetailService>().UpdateUI(mTalentProps);
            }
        }

        /// <summary>
        /// Each effect id is looked up as a prop pack; packs not found are skipped. Each prop value
        /// is multiplied by its effect count and summed by property name: effect A counted twice
        /// with ATK 5, plus effect B once with ATK 3, gives ATK 13.
        /// </summary>
        private Dictionary<string, float> CollectProps(Dictionary<int, int> effectAndMultiDic)
        {
            Dictionary<string, float> result = new Dictionary<string, float>();
            HeroPropPackSerializer heroPropPackSeri = API.Serial.GetSerializer<HeroPropPackSerializer>();
            foreach (int key in effectAndMultiDic.Keys)
            {
                HeroPropPackInfo propPackInfo = heroPropPackSeri.GetProppackInfoById(key);
                if (propPackInfo == null)
                {
                    continue;
                }

                int multi = effectAndMultiDic[key];
                for (int i = 0; i < propPackInfo.PropList.Count; ++i)
                {
                    PropInfo info = propPackInfo.PropList[i];
                    if (result.ContainsKey(info.PropName))
                    {
                        result[info.PropName] += info.PropVaule * multi;
                    }
                    else
                    {
                        result.Add(info.PropName, info.PropVaule * multi);
                    }
                }
            }
            heroPropPackSeri = null;
            return result;
        }
        #endregion
    }
}
