/*
 * Shows one hero card full-screen: the large hero art, name, stars, title and a set of action
 * buttons, plus two sub views (hero info on the right and legend info) that are built on first use
 * and fed the hero and the source type the card was opened from. An opener passes a VarStore with
 * the hero, the source type and optionally a list to page through. UpdateGeneral then swaps in the
 * service's current copy of the hero, loads the art with a photo fallback, and recomputes buttons,
 * red points and the art effect. Button clicks and sub view events leave the panel as UIEvent ids
 * through DispatchEvent. Tapping the art area toggles between the full layout and an art-only
 * view, driven by two repeat timers that share one alpha value and move elements in fixed steps.
 * Destroy undoes the bindings made in OnStart and UpdateHeroInfoSubUI and frees the loaded art and
 * effect.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using System.Collections.Generic;
using static Civilization.GameLogic.ServerData.General;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Tools;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using System;

namespace Civilization.GameLogic.UI
{
    public class NewHeroCardInfoPanel : IPanel
    {
        /// <summary>
        /// Event ids that this panel sends as UIEvent types or uses as listener keys on the hero
        /// info sub UI. Receivers tell them apart only by value, so each id must stay unique within
        /// this list.
        /// </summary>
        public const int GET_WAY = 1444;
        public const int ON_QUERY_TREE_INFO = 1311;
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
        public const int SWITCH_HERO = 1012;//左右切换点击英雄
        public const int CLICK_HERO_PROP_ICON = 1013;
        public const int CLICK_EVO_PREVIEW = 1014;
        public const int CLICK_AJ = 1015;
        public const int SOLDIER_EVO = 1020;
        public const int HERO_LEGEND = 1025;

        private enum BtnState
        {
            None = 0,
            Selected = 1,
            Lock = 2
        }

        private Button mFaceBookBtn = null;
        private RectTransform mFFRectTrans = null;
        private CText mTitleTxt = null;
        private Button mBtnClose = null;
        private CImage mMaskImg = null;
        private CRawImage mHeroRawImage = null;
        private CRawImage mMirHeroRawImage = null;//镜像图
        private RectTransform mHeroImgRectTrans = null;
        private RectTransform mMirHeroImgRectTrans = null;
        private CPhotoImage mHeroPhotoImage = null;
        private CText mHeroNameTxt = null;
        private LayoutGroup mStarsLayout = null;
        /// <summary>
        /// Created by UpdateHeroInfoSubUI over "FF/RightHeroInfo" the first time a hero is shown.
        /// Its listeners are attached at creation and removed in Destroy.
        /// </summary>
        private HeroInfoSubUI mHeroInfoSubUI = null;
        private GameObject mHeroLegendRedPoint = null;
        private GameObject mHeroAjRedPoint = null;
        private GameObject mHeroAdvancedRedpoint = null;
        private GameObject mHeroEvoRedpoint = null;

        private CButton mHeroColliderBtn = null;
        private CButton mHeroEvoBtn = null;
        private CButton mHeroAdvanceBtn = null;
        private CText mHeroAJText = null;
        private CButton mHeroAJBtn = null;
        private CButton mHeroFormationBtn = null;
        private CButton mHeroLegendBtn = null;
        private CButton mHeroEvoPreviewBtn = null;
        private CButton mLeftHeroBtn = null;
        private CButton mRightHeroBtn = null;
        private RectTransform mControlsRectTrans1 = null;
        private CanvasGroup mControlsGroup1 = null;
        private CanvasGroup mNameAreaGroup = null;
        private RectTransform mNameAreaRectTrans = null;
        /// <summary>
        /// The loaded effect prefab and its instance under the hero art. UpdateHeroEffect sets them
        /// together and UnloadHeroPanelEffect clears them together.
        /// </summary>
        private GameObject mHeroEffectAsset = null;
        private GameObject mHeroEffectGo = null;
        private RectTransform mHeroChoiceRectTrans = null;
        private NewHeroLegendSubUI mHeroLegendSubUI = null;
        private TweenTransform mHeroInfoTransTween = null;
        private UTweenAlpha mHeroInfoAlphaTween = null;

        /// <summary>
        /// Paging list supplied by the opener, used only for HERO_LIST and ILLUSTRATED sources.
        /// When it is null, both switch arrows are disabled.
        /// </summary>
        private List<General> mGeneralList = null;
        /// <summary>
        /// The hero shown before the latest UpdateGeneral. OnShowHeroInfo compares it with mGeneral
        /// to decide whether to reload the art, and ReleasePrevHeroRes compares it to decide
        /// whether the previous 2048 image can be freed.
        /// </summary>
        private General mPrevGeneral = null;
        private General mGeneral = null;
        /// <summary>
        /// Config row for the current hero id, refreshed only when the id changes. The photo
        /// fallback in OnLoadHeroRawImageReturn reads its ImgBg.
        /// </summary>
        private DSuperItemInfo mItemCfgInfo = null;
        /// <summary>
        /// Filled by SetSoldierInfo. It starts as an empty array so UpdateEvoRedPoint can pass it
        /// before any soldier data has arrived.
        /// </summary>
        private Soldier[] mSoldiers = new Soldier[] { };

        /// <summary>
        /// Decides which buttons and red points appear. HERO_LIST is the only source that shows the
        /// advance, evo and AJ buttons and lights the red points.
        /// </summary>
        private HeroCardPhoto.Type mFromType;//显示来源
        /// <summary>
        /// -2 means no paging. SetHeroSwitchBtnColor disables both arrows for it, and both switch
        /// handlers reject it because -3 and -1 fall outside the list.
        /// </summary>
        private int mnCurGeneralIndex = -2; //当前英雄武将
        /// <summary>
        /// Whether the legend view is meant to be visible. SwitchLegendSubUI flips it on every
        /// call, even when the legend sub UI does not exist.
        /// </summary>
        private bool bShowLegendInfo = false;
        /// <summary>
        /// True while the full control layout is shown. OnClickHeroColliderHandler chooses fade out
        /// or fade in from this value and flips it afterwards.
        /// </summary>
        public bool mbControlsShow1 = true;

        // Timer variables
        private const string CONTROLSFADEOUTHANDLER1 = "ControlsFadeOutHandler1";
        /// <summary>
        /// Timer names used as handles. The collider click checks for and destroys both timers by
        /// name before starting one, so the two fades never run at the same time.
        /// </summary>
        private const string CONTROLSFADEINHANDLER1 = "ControlsFadeInHandler1";
        /// <summary>
        /// Alpha shared by both fade handlers. A reversed fade therefore continues from wherever
        /// the other fade stopped instead of jumping to 0 or 1.
        /// </summary>
        private float mFadeAlpha = 1.0f;
        /// <summary>
        /// Set while the "NewHeroUpPanel" sub panel reports a state below Loaded. While it is set,
        /// fade in keeps the close button hidden.
        /// </summary>
        private bool mbIsShowingUpgradeSubPanel = false;

        /// <summary>
        /// Aspect ratio taken at construction. OnClickHeroColliderHandler recomputes and clamps it
        /// before each use.
        /// </summary>
        private float mScreenRatio = (float)Screen.width / (float)Screen.height;

        private const float mRightHeroInfoMoveDis = 40f;

        /// <summary>
        /// Per-step offset for the art. Fade out computes it as (destination − current position) /
        /// mTransCount, and fade in subtracts the same step to go back.
        /// </summary>
        private Vector2 mHeroPicMoveDis;
        private Vector2 mHeroPicMoveDst = Vector2.zero;
        private Vector3 mHeroPicScaleDis;
        /// <summary>
        /// Art scale target for fade out. It differs from one only when the aspect ratio is above
        /// 2:1.
        /// </summary>
        private Vector3 mHeroPicScaleDst = (Vector3)Vector2.one;
        /// <summary>
        /// The initial step of (15, 10) is replaced on the first collider tap by (mNameAreaMoveDst
        /// − mNameAreaMoveFrom) / 6, which is about (39.17, 0).
        /// </summary>
        private Vector2 mNameAreaMoveDis = new Vector2(15f, 10f);
        private Vector2 mNameAreaMoveFrom = Vector2.zero;
        private Vector2 mNameAreaMoveDst = new Vector2(235f, 0f);

        /// <summary>
        /// Vertical step per timer tick for the choice button row. The row slides down to -180 on
        /// fade out and back to 0 on fade in, which takes 12 ticks from 0.
        /// </summary>
        private const float mHeroChoiceMoveDis = 15f;
        /// <summary>
        /// Number of steps that the art and name area moves are divided into.
        /// </summary>
        private const int mTransCount = 6;

        /// <summary>
        /// Starts at zero so the first OnScreenChanged always sees a different size and reruns
        /// ScreenAdaption.
        /// </summary>
        private float mPrevScreenWidth = 0f;
        private float mPrevScreenHeight = 0f;



        public NewHeroCardInfoPanel() : base("NewHeroCardInfoPanel", true)
        {

        }

        /// <summary>
        /// UpdateGeneral uses controls bound in OnStart without null checks (the switch arrows, the
        /// advance and evo buttons). OnStart must therefore have run before the first show that
        /// passes a VarStore.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            this.UpdateGeneral(varStore);
        }

        /// <summary>
        /// Removes every listener added in OnStart and UpdateHeroInfoSubUI and nulls the fields. A
        /// repeated call finds the fields null and skips them.
        /// </summary>
        public override void Destroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mHeroAdvanceBtn != null)
            {
                mHeroAdvanceBtn.onClick.RemoveListener(OnClickHeroAdvanceHandler);
                mHeroAdvanceBtn = null;
            }
            if (mHeroEvoBtn != null)
            {
                mHeroEvoBtn.onClick.RemoveListener(OnClickHeroEvoHandler);
                mHeroEvoBtn = null;
            }
            if (mHeroEvoPreviewBtn != null)
            {
                mHeroEvoPreviewBtn.onClick.RemoveListener(OnClickEvoPreviewHandler);
                mHeroEvoPreviewBtn = null;
            }
            if (mHeroColliderBtn != null)
            {
                mHeroColliderBtn.onClick.RemoveListener(OnClickHeroColliderHandler);
                mHeroColliderBtn = null;
            }
            if (mHeroAJBtn != null)
            {
                mHeroAJBtn.onClick.RemoveListener(OnClickHeroAJHandler);
                mHeroAJBtn = null;
            }
            if (mHeroFormationBtn != null)
            {
                mHeroFormationBtn.onClick.RemoveListener(OnClickHeroFormationHandler);
                mHeroFormationBtn = null;
            }
            if (mHeroLegendBtn != null)
            {
                mHeroLegendBtn.onClick.RemoveListener(OnClickHeroLegendHandler);
                mHeroLegendBtn = null;
            }
            if (mLeftHeroBtn != null)
            {
                mLeftHeroBtn.onClick.RemoveListener(OnClickLeftHeroHandler);
                mLeftHeroBtn = null;
            }
            if (mRightHeroBtn != null)
            {
                mRightHeroBtn.onClick.RemoveListener(OnClickRightHeroHandler);
                mRightHeroBtn = null;
            }

            if (this.mHeroLegendSubUI != null)
            {
                this.mHeroLegendSubUI.OnDestroy();
                this.mHeroLegendSubUI = null;
            }

            // This removal list mirrors the AddEventListener calls in UpdateHeroInfoSubUI. Any
            // event added there needs a matching removal here.
            if (this.mHeroInfoSubUI != null)
            {
                mHeroInfoSubUI.RemoveEventListener(SOLDIER_CHANGE, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(SOLDIER_EVO, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(SOLDIER_UPGRADE, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(SOLDIER_SHOWINFO, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(CLICK_HERO_PROP_ICON, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(LEVEL_UP, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(TALENTTREE, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(SKILL_UP, DispatchEventToUISvr);
                mHeroInfoSubUI.RemoveEventListener(HERO_LEGEND, OnClickHeroLegendHandler);
                this.mHeroInfoSubUI.OnDestroy();
                this.mHeroInfoSubUI = null;
            }

            if (this.mGeneralList != null)
            {
                this.mGeneralList = null;
            }

            // Removed with the same handler methods that OnStart passed to API.Event.Add.
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Remove(EventDefine.Reserved_Message_Define_14, OnSubPanelStateHandler);
            API.Event.Remove(EventDefine.Reserved_Message_Define_16, OnHeroBondDataChangeHandler);


            // Textures are detached from both raw images before the current hero's pooled 2048
            // image is destroyed. The previous hero's image is released separately by
            // ReleasePrevHeroRes when a new load finishes.
            UnloadHeroPanelEffect();
            ReleaseHeroTex();
            ReleaseHeroRes(mGeneral);

            base.Destroy();
        }

        /// <summary>
        /// Frees the previous hero's 2048 image only when the hero id changed and the two heroes
        /// use different ImgBg art. Heroes that share a background keep the pooled image, which the
        /// current card is showing again.
        /// </summary>
        private void ReleasePrevHeroRes()
        {
            if (mPrevGeneral != null && mGeneral != null)
            {
                if (mPrevGeneral.strID != mGeneral.strID)
                {
                    DSuperItemInfo prevItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mPrevGeneral.strID);
                    DSuperItemInfo currItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);
                    if (prevItemInfo.ImgBg != currItemInfo.ImgBg)
                    {
                        ReleaseHeroRes(mPrevGeneral);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the path OnShowHeroInfo loads from, Hero2048PhotoPath + ImgBg + "_2048", and
        /// asks the global pool to destroy that image. For ImgBg "abc" the path is
        /// Hero2048PhotoPath + "abc_2048". Both places must build the path the same way, or this
        /// call misses the loaded image.
        /// </summary>
        private void ReleaseHeroRes(General general)
        {
            if (general == null)
                return;

            var itemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(general.strID);
            if (itemCfgInfo != null)
            {
                var rawImgName = API.StringHelper.StringBuilder(itemCfgInfo.ImgBg, "_2048");

                var rawImgPath = API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.Hero2048PhotoPath, rawImgName);
                API.GlobalPool.DestroyImg(rawImgPath);
            }
        }

        /// <summary>
        /// Drops only the texture references. The pooled image itself is released by
        /// ReleaseHeroRes.
        /// </summary>
        private void ReleaseHeroTex()
        {
            if (mHeroRawImage != null)
            {
                mHeroRawImage.texture = null;
            }

            if (mMirHeroRawImage != null)
            {
                mMirHeroRawImage.texture = null;
            }
        }

        /// <summary>
        /// Binds child controls by their paths under the prefab root and hooks their clicks. Most
        /// of these buttons are used later without null checks, so the prefab must contain these
        /// paths.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            mMaskImg = GetChild<CImage>("Mask");
            if (mMaskImg != null)
            {
                // The mask starts fully transparent. OnLoadHeroRawImageReturn turns it opaque
                // black once the art load ends, whether the load succeeded or failed.
                mMaskImg.color = new Color(0f, 0f, 0f, 0f);
            }

            mHeroChoiceRectTrans = GetChild<RectTransform>("FF/Controls1/Choice");
            mControlsGroup1 = GetChild<CanvasGroup>("FF/Controls1");
            mControlsRectTrans1 = GetChild<RectTransform>("FF/Controls1");
            mNameAreaGroup = GetChild<CanvasGroup>("FF/NameArea");
            mNameAreaRectTrans = GetChild<RectTransform>("FF/NameArea");
            mFFRectTrans = GetChild<RectTransform>("FF");
            mBtnClose = GetChild<Button>("FF/btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mHeroRawImage = GetChild<CRawImage>("HeroRawImg");
            mMirHeroRawImage = GetChild<CRawImage>("HeroRawImg/HeroRawImg2");

            mHeroImgRectTrans = GetChild<RectTransform>("HeroRawImg");
            mMirHeroImgRectTrans = GetChild<RectTransform>("HeroRawImg/HeroRawImg2");
            mHeroPhotoImage = GetChild<CPhotoImage>("FF/HeroPhotoImg");

            mHeroNameTxt = GetChild<CText>("FF/NameArea/Name");
            mStarsLayout = GetChild<LayoutGroup>("FF/NameArea/HeroStars");

            mHeroColliderBtn = GetChild<CButton>("FF/ColliderArea");
            mHeroColliderBtn.onClick.AddListener(OnClickHeroColliderHandler);
            mTitleTxt = GetChild<CText>("FF/Title/Text");
            mHeroEvoBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/Evo");
            mHeroAdvanceBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/Advanced");
            mHeroAJBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/AJJob");
            mHeroFormationBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/Formation");
            mHeroLegendBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/Legend");
            mHeroEvoPreviewBtn = GetChild<CButton>("FF/Controls1/Choice/SubBtns/EvoPreview");
            mHeroAJText = GetChild<CText>("FF/Controls1/Choice/SubBtns/AJJob/content");

            mHeroEvoPreviewBtn.onClick.AddListener(OnClickEvoPreviewHandler);
            mHeroEvoBtn.onClick.AddListener(OnClickHeroEvoHandler);
            mHeroAdvanceBtn.onClick.AddListener(OnClickHeroAdvanceHandler);
            mHeroAJBtn.onClick.AddListener(OnClickHeroAJHandler);
            mHeroFormationBtn.onClick.AddListener(OnClickHeroFormationHandler);
            mHeroLegendBtn.onClick.AddListener(OnClickHeroLegendHandler);
            mHeroAjRedPoint = GetChild("FF/Controls1/Choice/SubBtns/AJJob/redpoint");
            mHeroAdvancedRedpoint = GetChild("FF/Controls1/Choice/SubBtns/Advanced/redpoint");
            mHeroEvoRedpoint = GetChild("FF/Controls1/Choice/SubBtns/Evo/redpoint");
            mHeroLegendRedPoint = GetChild("FF/Controls1/Choice/SubBtns/Legend/redpoint");

            mLeftHeroBtn = GetChild<CButton>("FF/BtnLeft");
            mRightHeroBtn = GetChild<CButton>("FF/BtnRight");

            mLeftHeroBtn.onClick.AddListener(OnClickLeftHeroHandler);
            mRightHeroBtn.onClick.AddListener(OnClickRightHeroHandler);

            mFaceBookBtn = GetChild<Button>("FF/btnFacebook");
            mHeroInfoTransTween = GetChild<TweenTransform>("FF/RightHeroInfo");
            mHeroInfoAlphaTween = GetChild<UTweenAlpha>("FF/RightHeroInfo");

            // The share button is optional in the prefab and starts hidden.
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                mFaceBookBtn.gameObject.SetActive(false);
            }

            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);    //Screen width and height change
            // Sub panel state changes and hero bond data changes. All three global events are
            // removed in Destroy.
            API.Event.Add(EventDefine.Reserved_Message_Define_14, OnSubPanelStateHandler);
            API.Event.Add(EventDefine.Reserved_Message_Define_16, OnHeroBondDataChangeHandler);

            // Lays out "FF" once for the current screen. Later size changes arrive through
            // OnScreenChanged.
            ScreenAdaption();
        }

        /// <summary>
        /// Expected layout: slot 0 is the hero, slot 1 is the HeroCardPhoto.Type source as an int,
        /// and slot 2 is a List&lt;General&gt; used for paging only when the source is HERO_LIST or
        /// ILLUSTRATED. A null VarStore changes nothing.
        /// </summary>
        public void UpdateGeneral(VarStore varStore)
        {
            if (varStore != null)
            {
                General curGeneral = varStore.GetObject(0) as General;
                // When slot 1 is absent, the source type stays as it was from the previous show.
                if (varStore.GetCount() > 1)
                {
                    mFromType = (HeroCardPhoto.Type)varStore.GetInt(1);
                }

                if (varStore.GetCount() > 2 && (mFromType == HeroCardPhoto.Type.HERO_LIST || mFromType == HeroCardPhoto.Type.ILLUSTRATED))
                {
                    List<General> list = varStore.GetObject(2) as List<General>;
                    // Finds the shown hero's position by strID. For a list [A, B, C] opened on B,
                    // mnCurGeneralIndex becomes 1, and SetHeroSwitchBtnColor later enables both
                    // arrows because 1 equals Count − 2.
                    if (list != null && !string.IsNullOrEmpty(curGeneral.strID))
                    {
                        mGeneralList = list;
                        for (int i = 0; i < mGeneralList.Count; i++)
                        {
                            if (curGeneral.strID.Equals(mGeneralList[i].strID))
                            {
                                mnCurGeneralIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without a paging list, the index is reset to the -2 value and both arrows
                    // are disabled.
                    mGeneralList = null;
                    mnCurGeneralIndex = -2;
                    mLeftHeroBtn.interactable = mRightHeroBtn.interactable = false;
                }
                UpdateGeneral(curGeneral);
            }
        }

        /// <summary>
        /// Prefers the service's copy of the hero with the same strUID, so an outdated object from
        /// the caller is replaced by current data. If the service has no match, the passed object
        /// is shown as is.
        /// </summary>
        public void UpdateGeneral(General general)
        {
            GeneralInfoService generalSrv = API.DataService.Get<GeneralInfoService>();
            if (general != null && generalSrv != null)
            {
                General newGen = generalSrv.GetGeneralByUID(general.strUID);
                if (newGen != null)
                {
                    general = newGen;
                }
            }

            // Keeps the previous hero so OnShowHeroInfo and the art-load callback can compare ids.
            // This shift has to happen before OnShowHeroInfo runs.
            mPrevGeneral = mGeneral;
            mGeneral = general;
            OnShowHeroInfo(general);

            // Requests bond records for the hero's objIndex. OnHeroBondDataChangeHandler refreshes
            // the info view and red points when a change for the same objIndex is reported.
            HeroBondDataService bondSrv = API.DataService.Get<HeroBondDataService>();
            if (bondSrv != null && mGeneral != null)
            {
                bondSrv.QueryHeroBondRecordData(mGeneral.objIndex);
            }
        }

        /// <summary>
        /// Fills every visible part of the card from the hero; a null hero leaves the panel
        /// untouched. The name and stars are read from mGeneral, which UpdateGeneral has just set
        /// to this same hero.
        /// </summary>
        private void OnShowHeroInfo(General general)
        {
            if (general == null)
                return;

            // The art is reloaded only when there is no previous hero or the hero id changed.
            // Refreshing the same hero keeps its current picture.
            if (mPrevGeneral == null || mGeneral == null || mPrevGeneral.strID != mGeneral.strID)
            {
                mItemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(general.strID);
                if (mItemCfgInfo != null)
                {
                    if (mHeroPhotoImage != null)
                    {
                        // The photo fallback is hidden while the large image loads. It comes back
                        // only if that load fails.
                        mHeroPhotoImage.gameObject.SetActive(false);
                    }
                    if (mHeroRawImage != null)
                    {
                        var rawImgName = API.StringHelper.StringBuilder(mItemCfgInfo.ImgBg, "_2048");

                        // The load result arrives in OnLoadHeroRawImageReturn, which also frees
                        // the previous hero's image.
                        API.UITools.SetRawImage(mHeroRawImage, Civilization.GameLogic.Define.ResourceDefine.Hero2048PhotoPath, rawImgName, "default", false, OnLoadHeroRawImageReturn);
                    }
                }
            }
            if (mTitleTxt != null)
            {
                // The title key is "HeroSuit_" followed by the suit id; for example, suit 3 gives
                // "HeroSuit_3".
                mTitleTxt.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
            }

            if (mHeroNameTxt != null)
            {
                string name = API.Text.GetNameString(mGeneral.strID);
                // If the lookup yields nothing or returns the raw id unchanged, the previous name
                // text stays in place.
                if (!string.IsNullOrEmpty(name) && name != mGeneral.strID)
                {
                    mHeroNameTxt.text = name;
                }
            }

            HeroManager.Instance.SetHereStar(mStarsLayout, mGeneral.nColor, mGeneral.nStage, mGeneral.nCardType);


            // Only heroes opened from the hero list get the AJ, advance and evo buttons. Every
            // other source hides all three.
            if (mFromType == HeroCardPhoto.Type.HERO_LIST)
            {
                if (mHeroAJBtn != null)
                {
                    mHeroAJBtn.gameObject.SetActive(true);
                }
                if (mHeroAJText != null)
                {
                    switch (mGeneral.AssistJob)
                    {
                        case HeroAssistDef.AssistJobType.AJT_OFFICER:
                            mHeroAJText.text = API.Text.GetNameString("AJT_OFFICER");
                            break;
                        case HeroAssistDef.AssistJobType.AJT_MERCHANT:
                            mHeroAJText.text = API.Text.GetNameString("AJT_MERCHANT");
                            break;
                        case HeroAssistDef.AssistJobType.AJT_EXPLORER:
                            mHeroAJText.text = API.Text.GetNameString("AJT_EXPLORER");
                            break;
                        default:
                            mHeroAJText.text = API.Text.GetUIString("UI_AJ_ShortName");
                            break;
                    }
                }
                // Stage equal to color counts as fully advanced: advance is hidden, and evo
                // appears only if HeroManager allows it. For color 5, stage 3 shows advance; stage
                // 5 hides advance and runs the evo check.
                if (general.nStage == general.nColor)
                {
                    mHeroAdvanceBtn.gameObject.SetActive(false);//满阶
                    mHeroEvoBtn.gameObject.SetActive(HeroManager.Instance.HeroCanEvo(general.strID));
                }
                else
                {
                    mHeroAdvanceBtn.gameObject.SetActive(true);
                    mHeroEvoBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                if (mHeroAJBtn != null)
                {
                    mHeroAJBtn.gameObject.SetActive(false);
                }
                mHeroAdvanceBtn.gameObject.SetActive(false);
                mHeroEvoBtn.gameObject.SetActive(false);
            }

            // For these browse sources in the new world, the evo preview button is shown when the
            // hero has evolution config.
            if (mFromType == HeroCardPhoto.Type.ILLUSTRATED || mFromType == HeroCardPhoto.Type.PUB_RECRUIT || mFromType == HeroCardPhoto.Type.NPCCARD)
            {
                if (API.Role.IsNewWorld)
                {
                    var evoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(general.strID);
                    if (evoInfo != null && mHeroEvoPreviewBtn != null)
                    {
                        mHeroEvoPreviewBtn.gameObject.SetActive(true);
                    }
                }
            }


            //setup sub ui
            UpdateHeroInfoSubUI();
            // The sub views receive the hero first, then the arrows, red points and art effect are
            // updated. All of them read the mGeneral and mFromType set above.
            this.UpdateLegendSubUI();
            this.SetHeroSwitchBtnColor();
            UpdateRedPoint();
            UpdateHeroEffect();
        }

        /// <summary>
        /// Runs when the 2048 image load ends, so the previous hero's image is freed after the new
        /// load rather than before it. On failure, both raw images are hidden and the smaller photo
        /// for the same ImgBg is requested. On success, the mirror raw image reuses the main
        /// texture so both show the same picture.
        /// </summary>
        private void OnLoadHeroRawImageReturn(bool isLoad, VarStore varStore)
        {
            ReleasePrevHeroRes();

            if (!isLoad)
            {
                if (mHeroRawImage != null)
                {
                    mHeroRawImage.gameObject.SetActive(false);
                }

                if (mMirHeroRawImage != null)
                {
                    mMirHeroRawImage.gameObject.SetActive(false);
                }

                if (mHeroPhotoImage != null)
                {
                    mHeroPhotoImage.SetTexture(mItemCfgInfo.ImgBg, "Default", OnLoadedHeroPhotoImageCallBack);
                }
            }
            else
            {
                if (mHeroRawImage != null)
                {
                    mHeroRawImage.color = Color.white;
                    mHeroRawImage.gameObject.SetActive(true);

                    if (mMirHeroRawImage != null)
                    {
                        mMirHeroRawImage.color = Color.white;
                        mMirHeroRawImage.texture = mHeroRawImage.texture;
                        mMirHeroRawImage.gameObject.SetActive(true);
                    }
                }
            }

            // The mask becomes opaque black in both the success and the failure case.
            if (mMaskImg != null)
            {
                mMaskImg.color = new Color(0f, 0f, 0f, 1f);
            }
        }

        /// <summary>
        /// The photo is shown only once its texture has actually loaded.
        /// </summary>
        private void OnLoadedHeroPhotoImageCallBack(bool isLoad, VarStore varStore)
        {
            if (isLoad && mHeroPhotoImage != null)
            {
                mHeroPhotoImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reads a count and then that many (type, state, level) int triples, in exactly that
        /// order. For example, [2, 5,1,3, 7,0,1] yields soldier 0 with type 5, state 1, level 3 and
        /// soldier 1 with type 7, state 0, level 1. The new array replaces the old one and is what
        /// UpdateEvoRedPoint checks next time it runs. SetSoldierInfo itself does not refresh the
        /// red points.
        /// </summary>
        public void SetSoldierInfo(VarStore args)
        {
            int nArrayLen = args.GetInt();
            mSoldiers = new Soldier[nArrayLen];
            for (int i = 0; i < nArrayLen; ++i)
            {
                Soldier info = new Soldier();
                info.type = args.GetInt();
                info.state = (Soldier.State)args.GetInt();
                info.level = args.GetInt();
                info.index = i;

                mSoldiers[i] = info;
            }

            if (this.mHeroInfoSubUI != null)
                this.mHeroInfoSubUI.ShowAllSoldierInfo(this.mSoldiers);
        }

        //update sub ui
        private void UpdateHeroInfoSubUI()
        {
            // Builds the right-side info view on the first call that has a hero. Its soldier,
            // level, talent, skill and prop icon events are re-raised from this panel, and its
            // legend event goes to the legend toggle. Every call reopens the view with the current
            // hero and source type.
            if (this.mGeneral == null)
                return;

            if (this.mHeroInfoSubUI == null)
            {
                var child = GetChild("FF/RightHeroInfo");
                if (child != null)
                {
                    // Listeners are attached only when the view is created, so each one is added
                    // once per panel.
                    this.mHeroInfoSubUI = new HeroInfoSubUI(child, this.Deep);
                    mHeroInfoSubUI.AddEventListener(SOLDIER_CHANGE, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(SOLDIER_EVO, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(SOLDIER_UPGRADE, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(SOLDIER_SHOWINFO, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(CLICK_HERO_PROP_ICON, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(LEVEL_UP, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(TALENTTREE, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(SKILL_UP, DispatchEventToUISvr);
                    mHeroInfoSubUI.AddEventListener(HERO_LEGEND, OnClickHeroLegendHandler);
                }
            }
            if (this.mHeroInfoSubUI != null)
            {
                // Payload: slot 0 is the hero and slot 1 is the source type as an int. The legend
                // view receives the same layout.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(this.mGeneral);
                varStore.AddInt((int)this.mFromType);
                this.mHeroInfoSubUI.Open(varStore);
            }
        }

        /// <summary>
        /// Toggles the legend view. If it is not marked as shown and it exists, it is activated,
        /// filled with the current hero and faded in; otherwise it is faded out. The flag flips
        /// afterwards in every case.
        /// </summary>
        private void SwitchLegendSubUI()
        {
            if (this.mGeneral == null)
                return;

            if (!bShowLegendInfo && this.mHeroLegendSubUI != null)
            {
                this.mHeroLegendSubUI.Active = true;
                this.UpdateLegendSubUI();
                this.mHeroLegendSubUI.FadeIn();
            }
            else
            {
                if (this.mHeroLegendSubUI != null)
                {
                    this.mHeroLegendSubUI.FadeOut();
                }
            }

            bShowLegendInfo = !bShowLegendInfo;
        }

        /// <summary>
        /// Creates the legend view over "FF/LegendInfo" on the first call, then refreshes it only
        /// while Active. OnShowHeroInfo therefore does not fill a hidden legend view, and
        /// SwitchLegendSubUI sets Active before calling this method.
        /// </summary>
        private void UpdateLegendSubUI()
        {
            if (this.mHeroLegendSubUI == null)
            {
                var child = GetChild("FF/LegendInfo");
                this.mHeroLegendSubUI = new NewHeroLegendSubUI(child, this.Deep);
            }

            if (this.mHeroLegendSubUI != null && this.mHeroLegendSubUI.Active)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(this.mGeneral);
                varStore.AddInt((int)this.mFromType);
                this.mHeroLegendSubUI.UpdateUI(varStore);
            }
        }

        /// <summary>
        /// Each red point can light up only for HERO_LIST heroes; any other source forces it off.
        /// </summary>
        public void UpdateRedPoint()
        {
            UpdateUpAdvancedRedPoint();
            UpdateEvoRedPoint();
            UpdateAJRedPoint();
            UpdateLegendRedPoint();
        }

        private void UpdateUpAdvancedRedPoint()
        {
            if (mHeroAdvancedRedpoint == null)
                return;

            if (mGeneral == null || mFromType != HeroCardPhoto.Type.HERO_LIST)
            {
                mHeroAdvancedRedpoint.SetActive(false);
            }
            else
            {
                // If GeneralInfoService is missing, the advance dot keeps its current state.
                GeneralInfoService generalSrv = API.DataService.Get<GeneralInfoService>();
                if (generalSrv != null)
                {
                    mHeroAdvancedRedpoint.SetActive(generalSrv.HeroCanPromote(mGeneral));
                }
            }
        }

        private void UpdateEvoRedPoint()
        {
            if (mHeroEvoRedpoint == null)
                return;

            if (mGeneral == null || mFromType != HeroCardPhoto.Type.HERO_LIST)
            {
                mHeroEvoRedpoint.SetActive(false);
            }
            else
            {
                // Uses the soldier array from the last SetSoldierInfo call, which may still be
                // empty.
                mHeroEvoRedpoint.SetActive(HeroManager.Instance.HeroCanEvo(mGeneral, mSoldiers));
            }
        }

        private void UpdateAJRedPoint()
        {
            if (mHeroAjRedPoint == null)
                return;

            if (mGeneral == null || mFromType != HeroCardPhoto.Type.HERO_LIST)
            {
                mHeroAjRedPoint.SetActive(false);
            }
            else
            {
                GeneralInfoService generalSrv = API.DataService.Get<GeneralInfoService>();
                // If the service is missing, the AJ dot keeps its current state.
                if (generalSrv == null)
                {
                    return;
                }

                mHeroAjRedPoint.gameObject.SetActive(generalSrv.ShowAJRedPoint(mGeneral));
            }
        }

        private void UpdateLegendRedPoint()
        {
            HeroBondDataService bondSrv = API.DataService.Get<HeroBondDataService>();
            // Unlike the other dots, a missing bond service returns before the non-list case can
            // turn this dot off.
            if (mHeroLegendRedPoint == null || bondSrv == null)
            {
                return;
            }

            if (mGeneral == null || mFromType != HeroCardPhoto.Type.HERO_LIST)
            {
                mHeroLegendRedPoint.SetActive(false);
            }
            else
            {
                List<int> legends = null;
                var hasRedPoint = bondSrv.CanActiveOrUpgradeBond(mGeneral, ref legends);
                mHeroLegendRedPoint.SetActive(hasRedPoint);
            }
        }

        /// <summary>
        /// Releases the loaded prefab and destroys its instance. It does nothing when neither is
        /// set.
        /// </summary>
        private void UnloadHeroPanelEffect()
        {
            if (mHeroEffectAsset != null)
            {
                Helper.Asset.UnLoadAsset(mHeroEffectAsset);
                mHeroEffectAsset = null;
            }
            if (mHeroEffectGo != null)
            {
                Helper.Asset.Destroy(mHeroEffectGo);
                mHeroEffectGo = null;
            }
        }

        /// <summary>
        /// Keeps one effect instance on the hero art. The effect is not reloaded when the current
        /// instance's name already contains the configured EffectName. When switching to another
        /// effect, the old one is unloaded first.
        /// </summary>
        private void UpdateHeroEffect()
        {
            var effectSer = API.Serial.GetXmlSerializer<DHeroPanelEffectSer>(string.Empty);
            // A missing hero, a missing config table or no entry for this hero id each remove any
            // current effect.
            if (mGeneral == null || effectSer == null)
            {
                UnloadHeroPanelEffect();
                return;
            }

            var effectInfo = effectSer.GetByID(mGeneral.strID);
            if (effectInfo == null)
            {
                UnloadHeroPanelEffect();
                return;
            }

            if (mHeroEffectGo != null)
            {
                if (mHeroEffectGo.name.Contains(effectInfo.EffectName))
                {
                    return;
                }
            }

            // The path is EffectsUIPath + EffectName. Unloading before loading keeps at most one
            // effect on the panel.
            string path = API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.EffectsUIPath, effectInfo.EffectName);

            UnloadHeroPanelEffect();
            mHeroEffectAsset = Helper.Asset.LoadAsset(path, null) as GameObject;
            mHeroEffectGo = Helper.Asset.Instantiate(mHeroEffectAsset, Vector3.zero, Quaternion.identity) as GameObject;
            // Parented under the hero art so the effect follows the art's movement and scaling
            // during the fade transitions. A local position of zero places it at the art's origin.
            mHeroEffectGo.transform.SetParent(mHeroImgRectTrans);
            mHeroEffectGo.transform.localPosition = Vector2.zero;
            mHeroEffectGo.transform.localScale = Vector2.one;
        }

        #region Event Handler
        /// <summary>
        /// Payload is read in order: record mode, uid, changed record. When no hero is shown, only
        /// the mode is read. The info view and red points are refreshed only when the uid matches
        /// the shown hero's objIndex.
        /// </summary>
        private void OnHeroBondDataChangeHandler(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null)
            {
                int idx = 0;
                RecordMode recordMode = (RecordMode)varStore.GetInt(idx++);
                if (mGeneral != null)
                {
                    int uid = varStore.GetInt(idx++);
                    HeroBondRecordInfo changedDara = varStore.GetObject(idx++) as HeroBondRecordInfo;
                    if (mGeneral.objIndex == uid)
                    {
                        UpdateHeroInfoSubUI();
                        UpdateRedPoint();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles between the full layout and the art-only view. The aspect ratio is clamped to
        /// [1.7777, 2.5], and both fade timers are ended before one is started, so a rapid second
        /// tap reverses a running fade from its current state.
        /// </summary>
        private void OnClickHeroColliderHandler()
        {
            mScreenRatio = (float)Screen.width / (float)Screen.height;
            mScreenRatio = Mathf.Clamp(mScreenRatio, 1.7777f, 2.5f);

            mNameAreaMoveDis = (mNameAreaMoveDst - mNameAreaMoveFrom) / mTransCount;

            if (Helper.Timer.IsHaveTimer(CONTROLSFADEOUTHANDLER1))
            {
                Helper.Timer.DestroyTimer(CONTROLSFADEOUTHANDLER1);
            }

            if (Helper.Timer.IsHaveTimer(CONTROLSFADEINHANDLER1))
            {
                Helper.Timer.DestroyTimer(CONTROLSFADEINHANDLER1);
            }

            if (mbControlsShow1)
            {
                // Above 2:1 the art slides down and grows. At ratio 2.4 the target is (0, -72) at
                // scale 1.2, reached in six steps of about 0.033 scale each. At or below 2:1 the
                // art heads for the origin and keeps scale one.
                if (mScreenRatio > 2f)
                {
                    mHeroPicMoveDst = new Vector2(0, -(mScreenRatio - 2f) / 4f * 720f);
                    mHeroPicScaleDst = new Vector2(mScreenRatio / 2f, mScreenRatio / 2f);
                    mHeroPicScaleDis = new Vector2((mHeroPicScaleDst.x - 1f) / mTransCount, (mHeroPicScaleDst.y - 1f) / mTransCount);
                }
                else
                {
                    mHeroPicMoveDst = Vector2.zero;
                    mHeroPicScaleDst = Vector2.one;
                    mHeroPicScaleDis = Vector2.zero;
                }
                if (mHeroImgRectTrans != null)
                {
                    // Each step is one sixth of the remaining distance. From the resting position
                    // (-207, 0) toward (0, -72), a step is (34.5, -12). Fade in later subtracts
                    // this same step.
                    mHeroPicMoveDis = (mHeroPicMoveDst - mHeroImgRectTrans.anchoredPosition) / mTransCount;
                }
                if (mHeroInfoTransTween != null)
                {
                    // Hiding plays the right-side info tweens backwards; showing plays them
                    // forwards.
                    mHeroInfoTransTween.enabled = true;
                    mHeroInfoTransTween.PlayReverse();
                }
                if (mHeroInfoAlphaTween != null)
                {
                    mHeroInfoAlphaTween.enabled = true;
                    mHeroInfoAlphaTween.Cache();
                    mHeroInfoAlphaTween.PlayReverse();
                }
                if (mBtnClose != null)
                {
                    // The close button is hidden while the controls are hidden.
                    mBtnClose.gameObject.SetActive(false);
                }
                // Repeat timer with a 0.001 s interval. It is stopped by the next tap or when the
                // controls group is missing; once every target is reached, its steps change
                // nothing.
                Helper.Timer.CreateRepeatTimer(CONTROLSFADEOUTHANDLER1, 0.001f, ControlsFadeOutHandler1);
            }
            else
            {
                Helper.Timer.CreateRepeatTimer(CONTROLSFADEINHANDLER1, 0.001f, ControlsFadeInHandler1);

                // Showing the controls again also closes the legend view if it is open.
                if (bShowLegendInfo)
                {
                    SwitchLegendSubUI();
                }

                if (mHeroInfoTransTween != null)
                {
                    mHeroInfoTransTween.enabled = true;
                    mHeroInfoTransTween.PlayForward();
                }
                if (mHeroInfoAlphaTween != null)
                {
                    mHeroInfoAlphaTween.enabled = true;
                    mHeroInfoAlphaTween.Cache();
                    mHeroInfoAlphaTween.PlayForward();

                }
                if (mBtnClose != null)
                {
                    // The close button stays hidden while the upgrade sub panel is open.
                    mBtnClose.gameObject.SetActive(mbIsShowingUpgradeSubPanel == false);
                }
                if (mFaceBookBtn != null)
                {
                    mFaceBookBtn.gameObject.SetActive(false);
                }
            }

            mbControlsShow1 = !mbControlsShow1;
        }

        /// <summary>
        /// One fade-out tick. Alpha drops by 0.1, so ten ticks take it from 1 to 0. The choice row
        /// moves down 15 until it passes -180. The art and name area step toward their targets and
        /// snap onto them once they are less than one step away.
        /// </summary>
        private void ControlsFadeOutHandler1(VarStore var)
        {
            LogHelper.Log(CONTROLSFADEOUTHANDLER1);

            mFadeAlpha -= 0.1f;
            mFadeAlpha = Mathf.Clamp(mFadeAlpha, 0f, 1f);

            if (mControlsGroup1 != null)
            {
                mControlsGroup1.alpha = mFadeAlpha;
            }
            else
            {
                Helper.Timer.DestroyTimer(CONTROLSFADEOUTHANDLER1);
            }

            if (mHeroChoiceRectTrans != null)
            {
                if (mHeroChoiceRectTrans.anchoredPosition.y > -180f)
                {
                    mHeroChoiceRectTrans.anchoredPosition -= new Vector2(0, mHeroChoiceMoveDis);
                }
            }

            if (mHeroImgRectTrans != null && mMirHeroImgRectTrans != null && mMirHeroRawImage != null)
            {
                mMirHeroRawImage.color = new Color(1f, 1f, 1f, 1f);

                // The art moves only while its x is left of 0. With the example step of 34.5 from
                // -207, it reaches the target on about the sixth tick, together with the 1.2
                // scale.
                if (mHeroImgRectTrans.anchoredPosition.x < 0f)
                {
                    if (mHeroImgRectTrans.anchoredPosition.x > 0f - mHeroPicMoveDis.x)
                    {
                        mHeroImgRectTrans.anchoredPosition = mHeroPicMoveDst;
                        mHeroImgRectTrans.localScale = mHeroPicScaleDst;
                    }
                    else
                    {
                        mHeroImgRectTrans.anchoredPosition += mHeroPicMoveDis;
                        mHeroImgRectTrans.localScale += mHeroPicScaleDis;
                    }
                }
            }
            if (mNameAreaRectTrans != null)
            {
                // The name area advances toward x 235 by mNameAreaMoveDis. At about 39.17 per step
                // this takes six ticks.
                if (mNameAreaRectTrans.anchoredPosition.x < mNameAreaMoveDst.x)
                {
                    if (mNameAreaRectTrans.anchoredPosition.x > mNameAreaMoveDst.x - mNameAreaMoveDis.x)
                    {
                        mNameAreaRectTrans.anchoredPosition = mNameAreaMoveDst;
                    }
                    else
                    {
                        mNameAreaRectTrans.anchoredPosition += new Vector2(mNameAreaMoveDis.x, mNameAreaMoveDis.y);
                    }
                }
            }
        }

        /// <summary>
        /// One fade-in tick, mirroring fade out. Alpha rises by 0.07, about 15 ticks from 0 to 1.
        /// The choice row climbs back to 0, the art returns to (-207, 0) at scale one, and the name
        /// area returns to its start, each snapping into place when less than one step away.
        /// </summary>
        private void ControlsFadeInHandler1(VarStore var)
        {
            LogHelper.Log(CONTROLSFADEINHANDLER1);

            mFadeAlpha += 0.07f;
            mFadeAlpha = Mathf.Clamp(mFadeAlpha, 0f, 1f);

            if (mControlsGroup1 != null)
            {
                mControlsGroup1.alpha = mFadeAlpha;
            }
            else
            {
                Helper.Timer.DestroyTimer(CONTROLSFADEINHANDLER1);
            }

            if (mHeroChoiceRectTrans != null)
            {
                if (mHeroChoiceRectTrans.anchoredPosition.y < 0)
                {
                    if (mHeroChoiceRectTrans.anchoredPosition.y > -mHeroChoiceMoveDis)
                    {
                        mHeroChoiceRectTrans.anchoredPosition = Vector2.zero;
                    }
                    else
                    {
                        mHeroChoiceRectTrans.anchoredPosition += new Vector2(0, mHeroChoiceMoveDis);
                    }
                }
            }

            if (mHeroImgRectTrans != null && mMirHeroImgRectTrans != null && mMirHeroRawImage != null)
            {
                if (mHeroImgRectTrans.anchoredPosition.x > -207)
                {
                    if (mHeroImgRectTrans.anchoredPosition.x < -207 + mHeroPicMoveDis.x)
                    {
                        mHeroImgRectTrans.anchoredPosition = new Vector2(-207, 0f);
                        mHeroImgRectTrans.localScale = Vector2.one;
                    }
                    else
                    {
                        // Uses the step computed at fade-out time, so position and scale retrace
                        // the same path in reverse.
                        mHeroImgRectTrans.anchoredPosition -= mHeroPicMoveDis;
                        mHeroImgRectTrans.localScale -= mHeroPicScaleDis;
                    }
                }
            }
            if (mNameAreaRectTrans != null)
            {
                if (mNameAreaRectTrans.anchoredPosition.x > mNameAreaMoveFrom.x)
                {
                    if (mNameAreaRectTrans.anchoredPosition.x < mNameAreaMoveFrom.x + mNameAreaMoveDis.x)
                    {
                        mNameAreaRectTrans.anchoredPosition = mNameAreaMoveFrom;
                    }
                    else
                    {
                        mNameAreaRectTrans.anchoredPosition -= new Vector2(mNameAreaMoveDis.x, mNameAreaMoveDis.y);
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises sub UI events from this panel unchanged, so outside listeners receive them as
        /// panel events.
        /// </summary>
        private void DispatchEventToUISvr(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        // Sub panel state changed handler
        private void OnSubPanelStateHandler(ObjectEvent oEvent)
        {
            // Payload: slot 0 is the sub panel name and slot 1 is an ISubUI.StatusEnum as an int.
            // Names are matched by substring.
            if (oEvent == null || oEvent.data == null)
            {
                return;
            }

            string name = oEvent.data.GetString(0);
            var state = (ISubUI.StatusEnum)oEvent.data.GetInt(1);

            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains("NewHeroUpPanel"))
                {
                    // Any state at or after Loaded in enum order counts as ready and brings the
                    // close button back. A state below Loaded treats the upgrade panel as open and
                    // hides the button.
                    if (state >= ISubUI.StatusEnum.Loaded)
                    {
                        mbIsShowingUpgradeSubPanel = false;
                        if (mBtnClose != null)
                        {
                            mBtnClose.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        mbIsShowingUpgradeSubPanel = true;
                        if (mBtnClose != null)
                        {
                            mBtnClose.gameObject.SetActive(false);
                        }
                    }
                }
                else if (name.Contains("NewHeroLegendSubUI"))
                {
                    // When the legend sub UI reaches Loaded, the layout toggle runs as if the art
                    // had been tapped.
                    if (state >= ISubUI.StatusEnum.Loaded)
                    {
                        OnClickHeroColliderHandler();
                    }
                }
            }
        }

        /// <summary>
        /// Layout is rerun only when the size actually changed, so repeated events for the same
        /// size are ignored.
        /// </summary>
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            if (Screen.width != mPrevScreenWidth || Screen.height != mPrevScreenHeight)
            {
                LogHelper.Log("NerHeroCardInfo OnScreenChanged : " + Screen.width + " , " + Screen.height);

                mPrevScreenWidth = Screen.width;
                mPrevScreenHeight = Screen.height;

                ScreenAdaption();
            }
        }

        /// <summary>
        /// Below an aspect ratio of 2.1, the "FF" root stretches across the full width with a
        /// height of 720, and its anchored position is reset to the anchor. At 2.1 and above it is
        /// anchored at the center with height 720 and width ratio × 720 − 100, capped at 1728.
        /// Ratio 2.2 gives a width of 1484; ratio 2.6 gives 1772, which is capped to 1728.
        /// </summary>
        private void ScreenAdaption()
        {
            if (mFFRectTrans == null)
                return;

            float screenRatio = (float)Screen.width / (float)Screen.height;

            if (screenRatio < 2.1f)
            {
                mFFRectTrans.anchorMin = new Vector2(0f, 0.5f);
                mFFRectTrans.anchorMax = new Vector2(1f, 0.5f);

                mFFRectTrans.offsetMax = new Vector2(0f, 720f);
                mFFRectTrans.offsetMin = Vector2.zero;

                mFFRectTrans.anchoredPosition = Vector2.zero;
            }
            else if (screenRatio >= 2.1f)
            {
                //比值高于2.1

                float offsetMaxX = screenRatio * 720f - 100f;

                if (offsetMaxX > 1728f)
                {
                    offsetMaxX = 1728f;
                }

                mFFRectTrans.anchorMin = Vector2.one / 2f;
                mFFRectTrans.anchorMax = Vector2.one / 2f;


                mFFRectTrans.sizeDelta = new Vector2(offsetMaxX, 720f);
                mFFRectTrans.anchoredPosition = Vector2.zero;


            }
        }

        /// <summary>
        /// Takes a screenshot and passes its path to the Facebook share call.
        /// </summary>
        private void OnFaceBookBtnClick()
        {
            API.UITools.ScreenShot(ShareFaceBook);
        }

        private void ShareFaceBook(string url, params object[] args)
        {
            Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
        }

        /// <summary>
        /// Closing is requested from the owner through a UIEvent rather than done directly here.
        /// </summary>
        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Payload: slot 0 is the current hero.
        /// </summary>
        private void OnClickHeroAdvanceHandler()
        {
            if (mGeneral == null)
                return;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(this.mGeneral);
            DispatchEvent(new UIEvent(HERO_ADVANCE, varStore));
        }

        /// <summary>
        /// Opens the evo panel directly with the hero's evolution config instead of dispatching an
        /// event. Nothing happens when the hero has no such config.
        /// </summary>
        private void OnClickHeroEvoHandler()
        {
            if (this.mGeneral == null)
                return;

            DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(this.mGeneral.strID);
            if (evoInfo != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(evoInfo);
                API.UIService.Open<Civilization.GameLogic.Service.HeroEvoPanelService>(varStore);
            }
        }

        private void OnClickHeroAJHandler()
        {
            if (this.mGeneral == null)
                return;
            // Heroes marked InHandBook are ignored. Otherwise the payload is int 0 followed by the
            // hero.
            if (mGeneral.InHandBook)
            {
                return;
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            varStore.AddObject(this.mGeneral);
            DispatchEvent(new UIEvent(CLICK_AJ, varStore));
        }

        private void OnClickHeroFormationHandler()
        {
            if (this.mGeneral == null)
                return;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(this.mGeneral);
            this.DispatchEvent(new UIEvent(FORMATION_CLICK, varStore));
        }

        /// <summary>
        /// Adapter so the legend event from the info sub UI and the legend button share one code
        /// path.
        /// </summary>
        private void OnClickHeroLegendHandler(BubbleEventBase bEvent)
        {
            OnClickHeroLegendHandler();
        }

        /// <summary>
        /// Toggles the legend view, then toggles the layout. Opening the legend from the full
        /// layout therefore also hides the controls.
        /// </summary>
        private void OnClickHeroLegendHandler()
        {
            SwitchLegendSubUI();
            OnClickHeroColliderHandler();
        }

        /// <summary>
        /// Sets the arrows' interactable state from the index. With a list of 5: index 4 turns
        /// right off and left on; index 3 turns both on; index 0 turns left off and leaves right
        /// unchanged; index 1 turns left on and leaves right unchanged; index 2 matches no branch,
        /// so both arrows keep their previous state.
        /// </summary>
        private void SetHeroSwitchBtnColor()
        {
            if (mGeneralList == null || mGeneralList.Count == 1 || mnCurGeneralIndex == -2)
            {
                mLeftHeroBtn.interactable = mRightHeroBtn.interactable = false;
            }
            else if (mnCurGeneralIndex == mGeneralList.Count - 1)
            {
                mRightHeroBtn.interactable = false;
                mLeftHeroBtn.interactable = mnCurGeneralIndex == 0 ? false : true;
            }
            else if (mnCurGeneralIndex == mGeneralList.Count - 2)
            {
                mRightHeroBtn.interactable = true;
                mLeftHeroBtn.interactable = mnCurGeneralIndex == 0 ? false : true;
            }
            else if (mnCurGeneralIndex == 0)
            {
                mLeftHeroBtn.interactable = false;
            }
            else if (mnCurGeneralIndex == 1)
            {
                mLeftHeroBtn.interactable = true;
            }
        }

        /// <summary>
        /// Sends the evolved hero's id as a string for the receiver to preview.
        /// </summary>
        private void OnClickEvoPreviewHandler()
        {
            if (mGeneral == null)
                return;

            DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(this.mGeneral.strID);
            if (evoInfo != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddString(evoInfo.NewHeroID);

                this.DispatchEvent(new UIEvent(CLICK_EVO_PREVIEW, varStore));
            }
        }

        private void OnClickLeftHeroHandler()
        {
            if (API.ButtonCool.Click(mLeftHeroBtn.gameObject, 0.3f))
            {
                if (mGeneralList != null && mGeneralList.Count > 1)
                {
                    // Moving left from index 0, or from the -2 value, is rejected before the index
                    // changes.
                    if (mnCurGeneralIndex - 1 > mGeneralList.Count - 1 || mnCurGeneralIndex - 1 < 0)
                    {
                        return;
                    }
                    mnCurGeneralIndex = mnCurGeneralIndex - 1;
                    var switchGeneral = mGeneralList[mnCurGeneralIndex];
                    if (switchGeneral == null)
                        return;

                    GeneralInfoService generalSrv = API.DataService.Get<GeneralInfoService>();
                    if (generalSrv == null)
                    {
                        return;
                    }

                    // Clears the info view's data before the next hero is shown.
                    if (this.mHeroInfoSubUI != null)
                    {
                        this.mHeroInfoSubUI.ClearData();
                    }

                    // Entries from the hero list are replaced by the service's current copy; other
                    // sources keep the list object.
                    if (mFromType == HeroCardPhoto.Type.HERO_LIST)
                    {
                        switchGeneral = generalSrv.GetGeneralByUID(switchGeneral.strUID);
                    }

                    // The new hero is shown first, then SWITCH_HERO carries it out so the owner
                    // can follow the switch.
                    UpdateGeneral(switchGeneral);

                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(switchGeneral);
                    DispatchEvent(new UIEvent(SWITCH_HERO, varStore));
                }
            }
        }

        private void OnClickRightHeroHandler()
        {
            if (API.ButtonCool.Click(mRightHeroBtn.gameObject, 0.3f))
            {
                if (mGeneralList != null && mGeneralList.Count > 1)
                {
                    // From the last index, index + 1 exceeds Count − 1, so the click is ignored.
                    if (mnCurGeneralIndex + 1 > mGeneralList.Count - 1 || mnCurGeneralIndex + 1 < 0)
                    {
                        return;
                    }

                    mnCurGeneralIndex = mnCurGeneralIndex + 1;
                    var switchGeneral = mGeneralList[mnCurGeneralIndex];
                    if (switchGeneral == null)
                        return;

                    GeneralInfoService generalSrv = API.DataService.Get<GeneralInfoService>();
                    if (generalSrv == null)
                    {
                        return;
                    }

                    if (mFromType == HeroCardPhoto.Type.HERO_LIST)
                    {
                        switchGeneral = generalSrv.GetGeneralByUID(switchGeneral.strUID);
                    }

                    if (switchGeneral == null)
                        return;

                    if (this.mHeroInfoSubUI != null)
                    {
                        this.mHeroInfoSubUI.ClearData();
                    }
                    UpdateGeneral(switchGeneral);

                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(switchGeneral);
                    DispatchEvent(new UIEvent(SWITCH_HERO, varStore));
                }
            }
        }
        #endregion
    }
}
