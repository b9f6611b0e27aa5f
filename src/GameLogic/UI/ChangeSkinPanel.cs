/*
 * Drives the skin-changing panel. Each STYLE_TYPE tab lists entries from StyleConfSerializer in a
 * LoopGrid, and the entry the grid settles on is passed to ShowSel, which fills the preview,
 * title, prices, buff text and the use, buy, upgrade and reset buttons. Assigning TabIndex is what
 * starts a refresh: OnShow and the toggle group both set it, and the setter swaps preview areas,
 * sets the notice text and rebuilds the list through UpdateUI. ShowSel stores the shown entry in
 * mLastOuterStyleConfInfo and mStyleConfInfoId, and the button handlers read those fields to build
 * UI events or network messages, mostly after a confirm box. The nested SoldierFormationUI draws a
 * grid of animated soldier sprites plus an optional flag for the flag preview. The role property
 * bindings made in OnStart call UpdateSel so the buttons follow equipped-style changes, and
 * OnDestroy releases those bindings, listeners, the timer and the formation objects.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ChangeSkinPanel : IPanel
    {
        /// <summary>
        /// Builds a small troop-formation preview under its "Parent" child. Open computes a grid of
        /// local positions from the soldier type's data and starts an async model load,
        /// OnLoadComplete creates one animated sprite per position, and ChangeFlag adds a flag
        /// sprite sorted above them. Created objects are tracked so a later Open or OnDestroy can
        /// remove them.
        /// </summary>
        public class SoldierFormationUI : ISubUI
        {
            /// <summary>
            /// Size of the formation area in the spacing units Open uses; fOffRow is the extra
            /// sideways shift per row, which staggers the rows.
            /// </summary>
            private const float fWidth = 5.5f;
            private const float fHeight = 4.9f;
            private const float fOffRow = 0.2f;

            /// <summary>
            /// Multipliers that turn formation units into local positions under mParent, applied to
            /// x and y separately.
            /// </summary>
            private const float fScaleX = 50;
            private const float fScaleY = 30;


            private int nSubSoldierType;
            private GameObject mSoldierModle;
            private Transform mParent;
            /// <summary>
            /// Local positions filled by Open. The z component carries a sprite sorting order
            /// rather than depth, and CreateSoldierModle moves it into sortingOrder before setting
            /// z to 0.
            /// </summary>
            private List<Vector3> mSoldierPositions;
            /// <summary>
            /// Every soldier instance made from the loaded model, kept so ClearSoldiers can destroy
            /// them before a new layout.
            /// </summary>
            private List<GameObject> mSodiers;
            private GameObject mFlagObj;
            /// <summary>
            /// Base sorting order for soldiers and flag, passed in by the owning panel.
            /// </summary>
            int Deep;
            /// <summary>
            /// Asset path of the most recent model load; OnLoadComplete ignores a callback whose
            /// file name differs, so a load started by an earlier Open with another soldier type
            /// adds nothing.
            /// </summary>
            string battleMode = string.Empty;

            public SoldierFormationUI(GameObject go, int deep)
                : base(go, 0, false, false)
            {
                Deep = deep;
            }


            /// <summary>
            /// Type read from the first int of the store given to Open; it stays 0 until Open gets
            /// that far.
            /// </summary>
            public int SubSoldierType
            {
                get { return nSubSoldierType; }
            }

            /// <summary>
            /// Children are looked up here, before any Open; Open returns early when "Parent" was
            /// not found.
            /// </summary>
            public override void OnStart()
            {
                mSoldierModle = GetChild("Soldier");
                mParent = GetChild<Transform>("Parent");
            }

            public override void Open(VarStore store)
            {
                // Returns before touching anything when the soldier serializer or parent is
                // missing, and again below when the type has no data; in both cases the previous
                // soldiers stay in place.
                if (DSerMgr.Ins.SubSoldierTypeInfoSer == null || mParent == null)
                {
                    return;
                }

                base.Open(store);
                nSubSoldierType = store.GetInt(0);
                DSubSoldierTypeInfo soldier = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierDataByType(nSubSoldierType);

                if (soldier == null)
                {
                    return;
                }

                // Sprite scale for the model: 10 unless the data gives a positive UISoldierScale.
                // It reaches OnLoadComplete through the store passed to the loader.
                float fSoldierScale = 10;

                if (soldier.UISoldierScale > 0)
                {
                    fSoldierScale = soldier.UISoldierScale;
                }

                // Ratios of the current screen to 1280 by 720. At exactly that size both are 1 and
                // the "- 1f * scale + 1f" terms in StartX and StartY cancel out.
                float fScreenScaleX = (float)Screen.width / 1280f;
                float fScreenScaleY = (float)Screen.height / 720f;
                // Spacing per soldier, capped at 2.45. With ActorNumsMul 1.5: RowLength =
                // (int)(4.9 / 1.5) = 3 and ColumnLength = (int)((5.5 - 0.2 * 3) / 1.5) = (int)3.27
                // = 3, so nine positions. A larger spacing gives fewer soldiers.
                float fMaxNum = soldier.ActorNumsMul > 2.45f ? 2.45f : soldier.ActorNumsMul;
                int RowLength = (int)(fHeight / fMaxNum);
                int ColumnLength = (int)((fWidth - fOffRow * RowLength) / fMaxNum);

                // Grid origin: moved back by half a spacing, shifted by the type's ActorUIOffset,
                // plus the screen-ratio term.
                float StartX = -0.5f * fMaxNum + soldier.ActorUIOffset.x - 1f * fScreenScaleX + 1f;
                float StartY = -0.5f * fMaxNum + soldier.ActorUIOffset.y - 1f * fScreenScaleY + 1f;

                // Lists survive between Opens; on reuse the positions are cleared and the old
                // soldier instances destroyed.
                if (mSoldierPositions == null)
                {
                    mSoldierPositions = new List<Vector3>(RowLength * ColumnLength);
                }
                else
                {
                    mSoldierPositions.Clear();
                }

                if (mSodiers == null)
                {
                    mSodiers = new List<GameObject>(RowLength * ColumnLength);
                }
                else
                {
                    ClearSoldiers();
                }

                // Rows outer, columns inner. Each column moves x back one spacing, each row moves
                // x back a further 0.2 and y by one spacing; y is negated and scaled by 30. z gets
                // Deep + (RowLength - i), so with Deep 0 and 3 rows, rows 0, 1, 2 get sorting
                // orders 3, 2, 1 and the first row draws on top.
                for (int i = 0; i < RowLength; i++)
                {
                    for (int j = 0; j < ColumnLength; j++)
                    {
                        Vector3 posSoldier = Vector3.zero;

                        posSoldier.x = (StartX - j * fMaxNum - i * fOffRow) * fScaleX;
                        posSoldier.y = -(StartY - i * fMaxNum) * fScaleY;
                        posSoldier.z = Deep + (RowLength - i);
                        mSoldierPositions.Add(posSoldier);
                    }
                }

                // Path is the soldier model folder, BattleModel and "_Blue"; the same string is
                // compared with strFileName in OnLoadComplete.
                battleMode = API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, soldier.BattleModel, "_Blue");
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddFloat(fSoldierScale);
                Helper.Asset.LoadAssetAsync(battleMode, OnLoadComplete, varStore);
            }


            /// <summary>
            /// Replaces the flag: the old one is destroyed at once, and a new one is loaded only
            /// for a non-empty image name, so an empty name just removes it. Its sorting order Deep
            /// + mSoldierPositions.Count needs Open to have filled the positions; in the 3 by 3
            /// example that is Deep + 9, above soldier orders Deep + 1 to Deep + 3.
            /// </summary>
            public void ChangeFlag(string img, Vector3 pos)
            {
                if (mFlagObj != null)
                {
                    Helper.Asset.Destroy(mFlagObj);
                    mFlagObj = null;
                }

                if (!string.IsNullOrEmpty(img))
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(Deep + mSoldierPositions.Count);
                    varStore.AddVector3(pos);
                    Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.FlagModel, img), OnLoadFlagComplete, varStore);
                }
            }

            void OnLoadFlagComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
            {
                if (oAsset != null)
                {
                    // Reads back the sorting order and local position packed by ChangeFlag.
                    int index = varStore.GetInt(0);
                    Vector3 pos = varStore.GetVector3(1);
                    float fScaleX = (float)Screen.width / 1280f;
                    mFlagObj = Helper.Asset.Instantiate(oAsset) as GameObject;

                    if (mFlagObj != null)
                    {
                        // Flag prefabs carrying NonoDirData get a FlagController that plays
                        // "Idle"; others are placed without animation.
                        NonoDirData flagData = mFlagObj.GetComponent<NonoDirData>();

                        if (flagData != null)
                        {
                            FlagController flagController = new FlagController(flagData);
                            flagController.Init();
                            flagController.Play(Vector3.zero, Vector3.zero, "Idle");
                        }

                        // Parented without keeping world position, so pos is local to mParent; the
                        // flag is turned 180 degrees about Y and scaled by 70 times the screen
                        // width ratio.
                        mFlagObj.transform.SetParent(mParent,false);
                        mFlagObj.transform.localPosition = pos;
                        mFlagObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                        mFlagObj.transform.localScale = mFlagObj.transform.localScale * 70 * fScaleX;
                        SpriteRenderer spriteRenderer = mFlagObj.GetComponent<SpriteRenderer>();
                        spriteRenderer.sortingOrder = index;
                        // Sorting layer "Normal" and object layer "UI", the same as each soldier.
                        spriteRenderer.sortingLayerName = "Normal";
                        API.Tools.SetLayer(mFlagObj, "UI");
                    }
                    else
                    {
                        Helper.Asset.Destroy(mFlagObj);
                    }
                }
            }

            void OnLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
            {
                // Only the load whose path matches the latest Open is used. Positions are walked
                // from last to first, so the back rows are created first; drawing order still
                // comes from each sprite's sorting order.
                if (oAsset != null && battleMode == strFileName)
                {
                    GameObject model = oAsset as GameObject;
                    MultidireData soldierData = model.GetComponent<MultidireData>();
                    float fScale = 10f;

                    // Falls back to 10 when the store is missing or empty.
                    if (varStore != null && varStore.GetCount() > 0)
                    {
                        fScale = varStore.GetFloat(0);
                    }

                    for (int i = mSoldierPositions.Count - 1; i >= 0; i--)
                    {
                        CreateSoldierModle(mSoldierPositions[i], model, fScale);
                    }
                }
            }

            /// <summary>
            /// Drops the child references, destroys the soldiers and destroys the flag, clearing
            /// its reference.
            /// </summary>
            public override void OnDestroy()
            {
                mSoldierModle = null;
                mParent = null;

                ClearSoldiers();


                if (mFlagObj != null)
                {
                    Helper.Asset.Destroy(mFlagObj);
                    mFlagObj = null;
                }
            }


            /// <summary>
            /// Destroys each soldier through Helper.Asset and empties the list, keeping the list
            /// object for reuse.
            /// </summary>
            void ClearSoldiers()
            {
                if (mSodiers != null)
                {
                    for (int i = 0; i < mSodiers.Count; i++)
                    {
                        Helper.Asset.Destroy(mSodiers[i]);
                    }

                    mSodiers.Clear();
                }
            }
            /// <summary>
            /// Takes the sorting order from pos.z, then flattens z to 0 before placing. Each
            /// soldier gets an ActorController playing "Stand", sorting layer "Normal", object
            /// layer "UI", is activated and is recorded in mSodiers.
            /// </summary>
            void CreateSoldierModle(Vector3 pos, GameObject model, float scale)
            {
                float fScaleX = (float)Screen.width / 1280f;
                int index = (int)pos.z;
                pos.z = 0;
                GameObject soldier = Helper.Asset.Instantiate(model) as GameObject;
                // SetParent here keeps world position, so local rotation and position are then set
                // explicitly.
                soldier.transform.SetParent(mParent);
                soldier.transform.localRotation = Quaternion.identity;
                soldier.transform.localPosition = pos;
                // Scaled by the type's scale times the screen width ratio, for example 10 * 1.5 =
                // 15 on a 1920-wide screen.
                soldier.transform.localScale = soldier.transform.localScale * scale * fScaleX;
                MultidireData soldierData = soldier.GetComponent<MultidireData>();
                ActorController actorController = new ActorController(soldierData);
                actorController.Init();
                actorController.Play("Stand");
                SpriteRenderer spriteRenderer = soldier.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = index;
                spriteRenderer.sortingLayerName = "Normal";
                API.Tools.SetLayer(soldier, "UI");
                soldier.SetActive(true);
                mSodiers.Add(soldier);
            }
        }

        /// <summary>
        /// Current tab, starting at inner city; assign through TabIndex so the view refreshes.
        /// </summary>
        private STYLE_TYPE mTabIndex = STYLE_TYPE.STYLE_TYPE_INNER;

        /// <summary>
        /// The setter switches the preview area (Photo1 for inner, outer, ship and march tabs,
        /// Photo2 with the soldier formation for the war flag tab), sets the notice text, then
        /// rebuilds the list through UpdateUI. Assigning the same value again still runs the full
        /// refresh.
        /// </summary>
        private STYLE_TYPE TabIndex
        {
            get { return mTabIndex; }
            set
            {
                mTabIndex = value;

                switch (value)
                {
                    case STYLE_TYPE.STYLE_TYPE_INNER:
                    case STYLE_TYPE.STYLE_TYPE_OUTER:
                    case STYLE_TYPE.STYLE_TYPE_SHIPFLAG:
                    case STYLE_TYPE.STYLE_TYPE_MARCHFLAG:
                        if (mPhoto1 != null)
                        {
                            mPhoto1.SetActive(true);
                        }
                        if (mPhoto2 != null)
                        {
                            mPhoto2.SetActive(false);
                        }
                        break;
                    case STYLE_TYPE.STYLE_TYPE_WARFLAG:
                        if (mPhoto1 != null)
                        {
                            mPhoto1.SetActive(false);
                        }

                        if (mPhoto2 != null)
                        {
                            mPhoto2.SetActive(true);
                        }
                        break;
                }

                if (mNoticeText != null)
                {
                    // War, march and ship flag tabs have their own notice keys; inner and outer
                    // share the default key.
                    switch (mTabIndex)
                    {
                        case STYLE_TYPE.STYLE_TYPE_WARFLAG:

                            mNoticeText.text = API.Text.GetUIString("ChangeSkinPanel003");
                            break;
                        case STYLE_TYPE.STYLE_TYPE_MARCHFLAG:
                            mNoticeText.text = API.Text.GetUIString("ChangeSkinPanel011");
                            break;
                        case STYLE_TYPE.STYLE_TYPE_SHIPFLAG:
                            mNoticeText.text = API.Text.GetUIString("ChangeSkinPanel012");
                            break;
                        default:
                            mNoticeText.text = API.Text.GetUIString("UI_ChangeSkin_04");
                            break;
                    }
                }

                UpdateUI();
            }
        }
        #region UI控件

        private LoopGridItem mLoopGridItem;
        private CButton mBtnLeftArrow;
        private CButton mBtnRightArrow;
        private CButton mBtnBuy;
        private CButton mBtnUse;
        private CButton mBtnUpgrade;
        private CButton mBtnReset;
        /// <summary>
        /// Ids of events this panel dispatches: BUY_EVENT from the buy confirm, USE_EVENT from
        /// OnClickUse, and CLICK_INNER_CITY as a bubble event after using an inner-city style in
        /// the main scene.
        /// </summary>
        public const int BUY_EVENT = 1000;
        public const int USE_EVENT = 1001;
        public const int CLICK_INNER_CITY = 2000;
        private CButton mCloseBtn; //关闭按钮
        private CText mResetNoticeTxt;
        private CToggleGroup mSkinToggle;
        private ScrollRect mDisplayLoopRect;
        private LoopGrid mLoopGird;

        /// <summary>
        /// 实时显示所拥有的皮肤
        /// </summary>
        //	图片
        private CRawImage mCityImg;
        //	标题
        private CText mTitleText;

        //	buff
        private Transform mbuffTransParent;
        /// <summary>
        /// One value text per "Item1", "Item2", ... child of the buff node, collected in OnStart;
        /// ShowSel writes only the first.
        /// </summary>
        private List<CText> mBuffTextList;

        //	价格
        private CText mCostText;
        private CImage mCostImg;
        private CText mUpgradeText;

        /// <summary>
        /// 背景图
        /// </summary>
        private CRawImage mBgImg;
        private CRawImage mMaskImg;


        /// <summary>
        /// Entry last shown by ShowSel on any tab; UpdateSel, buy, upgrade and reset all act on it.
        /// Null until the first selection.
        /// </summary>
        private StyleConfInfo mLastOuterStyleConfInfo;
        /// <summary>
        /// ID of that entry, sent in use, buy, upgrade and reset messages.
        /// </summary>
        private int mStyleConfInfoId;

        private CText mNoticeText;

        private GameObject msoilderPhoto;
        private GameObject mPhoto1;
        private GameObject mPhoto2;
        private CRawImage mPhotoRawImage;
        private CText mTips;
        /// <summary>
        /// Name of the reset cooldown timer, so ShowSel can replace it and OnDestroy can remove it.
        /// </summary>
        private const string ResetTimerHandler = "ResetTimerHandler";
        /// <summary>
        ///  形阵UI
        /// </summary>
        private SoldierFormationUI mSoldierFormationUI;

        #endregion

        public ChangeSkinPanel()
            : base("ChangeSkinPanel", true)
        { }

        #region UI事件

        /// <summary>
        /// “官邸”—“官邸外形”—“换肤”界面中，“内城”“外城”“城内小兵皮肤”等页签点击调用此方法。
        /// </summary>
        /// <param name="toggle"></param>
        private void OnToggleGroupChanged(CToggle toggle)
        {
            // The toggle index is cast straight to STYLE_TYPE, so the toggle order in the group
            // must match the enum values.
            TabIndex = (STYLE_TYPE)toggle.ToggleIndex;
        }

        public override void OnStart()
        {
            // Looks up children, wires button and grid callbacks and binds role properties. Later
            // methods use the buttons, mLoopGird and mBuffTextList directly, so those children are
            // assumed to exist.
            mPhoto1 = GetChild("MainPart/DisplayNode/Photo1");
            mPhoto2 = GetChild("MainPart/DisplayNode/Photo2");
            msoilderPhoto = GetChild("MainPart/DisplayNode/Photo2/soilderPhoto");
            mPhotoRawImage = GetChild<CRawImage>("MainPart/DisplayNode/Photo2/RawImage");
            if (mPhotoRawImage != null)
            {
                API.UITools.SetRawImage(mPhotoRawImage, ResourceDefine.HeroPhotoPath, "Battle3", "default");
            }

            if (msoilderPhoto != null)
            {
                // The formation preview lives under Photo2 and is opened with soldier type 16004
                // at once; SubSoldierType is still 0 after construction, so the check passes the
                // first time.
                mSoldierFormationUI = new SoldierFormationUI(msoilderPhoto, Deep);

                if (mSoldierFormationUI != null && mSoldierFormationUI.SubSoldierType != 16004)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(16004);
                    mSoldierFormationUI.Open(varStore);
                }
            }

            mNoticeText = GetChild<CText>("MainPart/Notice");

            // Bg and Mask receive the same background texture.
            mBgImg = GetChild<CRawImage>("Bg");
            if (mBgImg != null)
            {
                API.UITools.SetRawImage(mBgImg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mMaskImg = GetChild<CRawImage>("Mask");
            if (mMaskImg != null)
            {
                API.UITools.SetRawImage(mMaskImg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }


            //左按钮
            mBtnLeftArrow = GetChild<CButton>("MainPart/DisplayNode/ArrowLeft");
            mBtnLeftArrow.onClick.AddListener(OnClickLeft);

            mBtnUse = GetChild<CButton>("MainPart/Prop/BtnChange");
            mBtnUse.onClick.AddListener(OnClickUse);

            mBtnBuy = GetChild<CButton>("MainPart/Prop/BtnGoTo");
            mBtnBuy.onClick.AddListener(OnClickBuy);

            mBtnUpgrade = GetChild<CButton>("MainPart/Prop/BtnUpgrade");
            mBtnUpgrade.onClick.AddListener(OnUpgrade);

            mBtnReset = GetChild<CButton>("MainPart/Prop/BtnReset");
            mBtnReset.onClick.AddListener(OnClickReset);

            mResetNoticeTxt = GetChild<CText>("MainPart/Prop/ResetNotice");

            mCostText = GetChild<CText>("MainPart/Prop/BtnGoTo/txtNum");
            mCostImg = GetChild<CImage>("MainPart/Prop/BtnGoTo/imgDiamond");
            mUpgradeText = GetChild<CText>("MainPart/Prop/BtnUpgrade/txtNum");

            mCloseBtn = GetChild<CButton>("UIFrame/Close");
            mCloseBtn.onClick.AddListener(OnClickClose);

            mSkinToggle = GetChild<CToggleGroup>("UIFrame/ToggleGroup");
            mSkinToggle.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);

            mDisplayLoopRect = GetChild<ScrollRect>("MainPart/DisplayNode/List");
            mLoopGird = GetChild<LoopGrid>("MainPart/DisplayNode/List/Viewport/Content/loopGrid");
            // Grid callbacks: UpdateRollView fills each item it refreshes, drag start and
            // click-move start call StartDrag, and both stops call RollStoped, which shows the
            // settled item.
            mLoopGird.Init();
            mLoopGird.BindUpdateCall(UpdateRollView);
            mLoopGird.DragRollStopCall = RollStoped;
            mLoopGird.DragRollStartCall = StartDrag;
            mLoopGird.ClickMoveStopCall = RollStoped;
            mLoopGird.ClickMoveStarCall = StartDrag;

            mCityImg = GetChild<CRawImage>("MainPart/DisplayNode/Photo1/CityIcon");

            mTitleText = GetChild<CText>("MainPart/TitleBg/Desc");

            mbuffTransParent = GetChild<Transform>("MainPart/Prop/Buff");
            mTips = GetChild<CText>("MainPart/Prop/Notice");
            mBuffTextList = new List<CText>();
            // Buff rows are numbered from 1, so i runs from 1 to childCount inclusive.
            for (int i = 1; i <= mbuffTransParent.childCount; i++)
            {
                mBuffTextList.Add(GetChild<CText>("MainPart/Prop/Buff/Item" + i + "/val"));
            }

            // OuterCityStyle is bound twice, once to refresh the world map and once to refresh the
            // selection; the other style properties refresh the selection only. OnDestroy unbinds
            // exactly these pairs.
            API.Role.BindProp("OuterCityStyle", OuterCityStyleChange);
            API.Role.BindProp("WarStyle", UpdateSel);
            API.Role.BindProp("InnerCityStyle", UpdateSel);
            API.Role.BindProp("OuterCityStyle", UpdateSel);
            API.Role.BindProp("BoatStyle", UpdateSel);
            API.Role.BindProp("MarchStyle", UpdateSel);
        }

        /// <summary>
        /// 打开UI调用
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            // The store argument is not forwarded. Each show resets to the inner tab, which
            // reloads the list through the setter.
            base.OnShow();

            TabIndex = STYLE_TYPE.STYLE_TYPE_INNER;
        }

        public void UpdateUI()
        {
            // Rebuilds the grid for the current tab. Entries with IsInit 2 are listed only when
            // ChangeSkinPanelService.CanUse accepts their ID; all other entries are listed. If the
            // serializer or its data is missing, the grid keeps its old items.
            StyleConfSerializer mStyleConfSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>();

            if (mStyleConfSerializer != null)
            {
                List<StyleConfInfo> mAllStyleConfInfo = mStyleConfSerializer.GetData(TabIndex);

                if (mAllStyleConfInfo != null)
                {
                    List<object> listData = AllocHelper.CreateList<object>(0);


                    for (int i = 0; i < mAllStyleConfInfo.Count; i++)
                    {
                        if (mAllStyleConfInfo[i].IsInit == 2)
                        {
                            if (!API.UIService.Get<ChangeSkinPanelService>().CanUse(mAllStyleConfInfo[i].ID))
                            {
                                continue;
                            }
                        }

                        listData.Add(mAllStyleConfInfo[i]);
                    }

                    // index ends as the list position of the style the role has equipped for this
                    // tab, or -1 when none matches, and is handed to AddDataList with the data.
                    mLoopGird.ClearData();
                    int index = -1;

                    //根据道具数量动态生成	
                    for (int i = 0; i < listData.Count; i++)
                    {
                        StyleConfInfo mTempInfo = listData[i] as StyleConfInfo;
                        if (mTempInfo != null)
                        {
                            // Each tab compares with its own role property; if an ID repeats, the
                            // last match wins.
                            if (TabIndex == STYLE_TYPE.STYLE_TYPE_INNER)
                            {
                                if (mTempInfo.ID == API.Role.InnerCityStyle)
                                {
                                    index = i;
                                }
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_OUTER)
                            {
                                if (mTempInfo.ID == API.Role.OuterCityStyle)
                                {
                                    index = i;
                                }
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_WARFLAG)
                            {
                                if (mTempInfo.ID == API.Role.WarStyle)
                                {
                                    index = i;
                                }
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_SHIPFLAG)
                            {
                                if (mTempInfo.ID == API.Role.BoatStyle)
                                {
                                    index = i;
                                }
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_MARCHFLAG)
                            {
                                if (mTempInfo.ID == API.Role.MarchStyle)
                                {
                                    index = i;
                                }
                            }
                        }
                    }

                    mLoopGird.AddDataList(listData, index);
                }
            }
        }

        private void UpdateRollView(LoopGridItem item, bool bFirstMid)
        {
            // Called by the grid for each item it refreshes. When bFirstMid is set the item
            // becomes the selection and is shown in full by ShowSel; in every case the item's
            // "icon" child gets the entry's image for its level.
            if (item == null)
            {
                return;
            }

            StyleConfInfo mTempInfo = item.oData as StyleConfInfo;
            if (mTempInfo != null)
            {
                if (bFirstMid)
                {
                    mLoopGridItem = item;
                    ShowSel(mTempInfo);
                }

                CRawImage CityImg = item.transform.Find("icon").GetComponent<CRawImage>();
                if (CityImg != null)
                {
                    string imgToPath = string.Empty;

                    {
                        //构造图片
                        string[] imgs = mTempInfo.Img.Split(',');
                        if (imgs != null)
                        {
                            // Img is a comma list by level. CurrentLevel is used when it is
                            // positive and above the base Level, otherwise Level, and the index is
                            // level minus 1. With Img "a,b,c", Level 1 and CurrentLevel 2 the icon
                            // is "b". When the list is too short the path stays empty.
                            if (mTempInfo.CurrentLevel > mTempInfo.Level && mTempInfo.CurrentLevel > 0)
                            {
                                if (imgs.Length >= mTempInfo.CurrentLevel)
                                {
                                    imgToPath = imgs[mTempInfo.CurrentLevel - 1];
                                }
                            }
                            else
                            {
                                if (imgs.Length >= mTempInfo.Level && mTempInfo.Level > 0)
                                {
                                    imgToPath = imgs[mTempInfo.Level - 1];
                                }
                            }
                        }
                    }


                    // Types 1 and 2 take the texture of a UIAtlas under the tile-map prefab
                    // folder; other types load a raw texture under ChinaActivityTexPath.
                    if (mTempInfo.Type == 1 || mTempInfo.Type == 2)
                    {
                        string strAltasPath = "TileMap/TileMapNGUI/Perfabs/" + imgToPath;
                        UIAtlas cityImg = Helper.Asset.LoadAsset<UIAtlas>(strAltasPath);

                        if (cityImg != null)
                        {
                            CityImg.texture = cityImg.texture;
                        }
                    }
                    else
                    {
                        API.UITools.SetRawImage(CityImg, API.StringHelper.StringBuilder(ResourceDefine.ChinaActivityTexPath, imgToPath));
                    }
                }
            }
        }

        /// <summary>
        ///  更新当前显示皮肤
        /// </summary>
        public void UpdateSel()
        {
            // Re-shows the last entry so the buttons follow role property changes; before the
            // first selection it does nothing.
            if (mLastOuterStyleConfInfo == null)
            {
                return;
            }
            ShowSel(mLastOuterStyleConfInfo);
        }

        /// <summary>
        /// 点击按钮或背景图，弹出“城内皮肤”等皮肤信息页面。
        /// </summary>
        /// <param name="tempInfo"></param>
        private void ShowSel(StyleConfInfo tempInfo)
        {
            // Fills the preview and every control for one entry. When CitySkinDataService is not
            // running it returns before storing anything, so mLastOuterStyleConfInfo and
            // mStyleConfInfoId keep their old values.
            if (tempInfo == null)
            {
                return;
            }

            if (!API.DataService.StateRunning<CitySkinDataService>())
            {
                return;
            }

            // These two fields are what the use, buy, upgrade and reset handlers act on.
            mLastOuterStyleConfInfo = tempInfo;
            mStyleConfInfoId = tempInfo.ID;


            // Picks the image by level with the same comma-list rule as UpdateRollView.
            string ImgPath = string.Empty;
            string[] imgs = tempInfo.Img.Split(',');
            if (imgs != null)
            {
                if (tempInfo.CurrentLevel > tempInfo.Level)
                {
                    if (imgs.Length >= tempInfo.CurrentLevel)
                    {
                        ImgPath = imgs[tempInfo.CurrentLevel - 1];
                    }
                }
                else
                {
                    if (imgs.Length >= tempInfo.Level)
                    {
                        ImgPath = imgs[tempInfo.Level - 1];
                    }
                }
            }

            // Type 3 entries are flags placed on the soldier formation at the entry's Pos; types 1
            // and 2 use atlas textures; other types use a raw texture. The preview scale is 2
            // unless ImageScale is positive.
            if (tempInfo.Type == 3)
            {
                if (mSoldierFormationUI != null)
                {
                    mSoldierFormationUI.ChangeFlag(ImgPath, tempInfo.Pos);
                }
            }
            else if (tempInfo.Type == 2 || tempInfo.Type == 1)
            {
                string strAltasPath = "TileMap/TileMapNGUI/Perfabs/" + ImgPath;
                UIAtlas cityImg = Helper.Asset.LoadAsset<UIAtlas>(strAltasPath);

                if (cityImg != null)
                {
                    mCityImg.texture =  cityImg.texture;
                }

                Vector2 vSize = Vector2.one * 2;

                if (tempInfo.ImageScale > 0)
                {
                    vSize = Vector2.one * tempInfo.ImageScale;
                }

                mCityImg.rectTransform.localScale = vSize;
            }
            else
            {
                API.UITools.SetRawImage(mCityImg, API.StringHelper.StringBuilder(ResourceDefine.ChinaActivityTexPath, ImgPath));

                Vector2 vSize = Vector2.one * 2;

                if (tempInfo.ImageScale > 0)
                {
                    vSize = Vector2.one * tempInfo.ImageScale;
                }

                mCityImg.rectTransform.localScale = vSize;
            }

            ChangeSkinPanelService mTemp = API.UIService.Get<ChangeSkinPanelService>();

            if (mTemp != null)
            {
                // An entry counts as owned when it is initial (IsInit 1) or the service allows its
                // ID; owned entries show Use, others show Buy.
                bool isUse = tempInfo.IsInit == 1 || mTemp.CanUse(tempInfo.ID);

                mBtnUse.gameObject.SetActive(isUse);
                mBtnBuy.gameObject.SetActive(!isUse);

                WorldTrendDataService mService = API.DataService.Get<WorldTrendDataService>();

                if (mTips != null)
                {
                    // The tip appears only for entries not owned whose Epoch is set (not -1) and
                    // at or below the current age.
                    if (mService != null && tempInfo.Epoch != -1 && tempInfo.Epoch <= (int)mService.CurAgeId)
                    {
                        mTips.gameObject.SetActive(!isUse);
                    }
                    else
                    {
                        mTips.gameObject.SetActive(false);
                    }
                }

                // Use is disabled when the entry is already equipped for this tab.
                if (TabIndex == STYLE_TYPE.STYLE_TYPE_INNER)
                {
                    mBtnUse.interactable = (API.Role.InnerCityStyle != tempInfo.ID);
                }
                else if (TabIndex == STYLE_TYPE.STYLE_TYPE_OUTER)
                {
                    mBtnUse.interactable = (API.Role.OuterCityStyle != tempInfo.ID);
                }
                else if (TabIndex == STYLE_TYPE.STYLE_TYPE_WARFLAG)
                {
                    mBtnUse.interactable = (API.Role.WarStyle != tempInfo.ID);
                }
                else if (TabIndex == STYLE_TYPE.STYLE_TYPE_SHIPFLAG)
                {
                    mBtnUse.interactable = (API.Role.BoatStyle != tempInfo.ID);
                }
                else if (TabIndex == STYLE_TYPE.STYLE_TYPE_MARCHFLAG)
                {
                    mBtnUse.interactable = (API.Role.MarchStyle != tempInfo.ID);
                }

                bool showupgrade = false;
                // Upgrade appears for owned, upgradable entries below MaxLevel.
                if (isUse && tempInfo.BeUpgrade && tempInfo.CurrentLevel < tempInfo.MaxLevel)
                {
                    showupgrade = true;
                }
                mBtnUpgrade.gameObject.SetActive(showupgrade);

                // Reset needs an owned, upgradable entry at level 2 or higher that is not the
                // equipped one; the last test reads the interactable flag set just above, so that
                // block has to stay before this one.
                if (isUse
                    && tempInfo.BeUpgrade
                    && tempInfo.CurrentLevel >= 2
                    && mBtnUse.interactable)
                {
                    // Remaining cooldown, the reset time minus the server timestamp;
                    // OnResetTimerHandler treats the count as seconds.
                    long time = API.Role.StyleResetCDTime - API.GameTime.GetServerTimestamp;

                    if (time > 0)
                    {
                        mResetNoticeTxt.gameObject.SetActive(true);
                        mBtnReset.gameObject.SetActive(true);
                        mBtnReset.interactable = false;
                        // The notice text is filled at once, then any old timer of the same name
                        // is removed so only one countdown drives OnResetTimerHandler. Reset stays
                        // disabled until the count drops to 1 or less.
                        OnResetTimerHandler((int)time, null);

                        if (Helper.Timer.IsHaveTimer(ResetTimerHandler))
                        {
                            Helper.Timer.DestroyTimer(ResetTimerHandler);
                        }

                        Helper.Timer.CreateCountTimer(ResetTimerHandler, time, OnResetTimerHandler);
                    }
                    else
                    {
                        mResetNoticeTxt.gameObject.SetActive(false);
                        mBtnReset.gameObject.SetActive(true);
                        mBtnReset.interactable = true;
                    }
                }
                else
                {
                    mResetNoticeTxt.gameObject.SetActive(false);
                    mBtnReset.gameObject.SetActive(false);
                }
            }

            // Title key is Name followed by the level, with level 0 written as "1"; the key is
            // then localised.
            string mTempTitle = API.StringHelper.StringBuilder(tempInfo.Name, tempInfo.CurrentLevel == 0 ? "1" : tempInfo.CurrentLevel.ToString());
            mTitleText.text = API.Text.GetUIString(mTempTitle);

            {
                string cost = string.Empty;
                // Price is a comma list by level. The upgrade text is the last price when the list
                // has exactly CurrentLevel entries, otherwise the next price, price[CurrentLevel],
                // when one exists. With "100,300,600": level 1 shows "300", level 3 shows "600",
                // level 0 shows "100".
                string[] price = API.StringHelper.Split(tempInfo.Price, ',', StringSplitOptions.RemoveEmptyEntries);
                if (price != null && price.Length > 0)
                {
                    if (price.Length == tempInfo.CurrentLevel && tempInfo.CurrentLevel > 0)
                    {
                        cost = price[tempInfo.CurrentLevel - 1];
                    }
                    else if (price.Length > tempInfo.CurrentLevel)
                    {
                        cost = price[tempInfo.CurrentLevel];
                    }
                }


                mUpgradeText.text = cost.ToString();

                // The buy text starts from that value and is overwritten by the price at the base
                // Level when the list is long enough; with Level 1 that gives "100".
                if (price != null && price.Length >= tempInfo.Level)
                {
                    cost = price[tempInfo.Level - 1];
                }

                mCostText.text = cost.ToString();
            }

            // Every buff text is cleared first, so the early return below leaves them empty.
            for (int i = 0; i < mBuffTextList.Count; i++)
            {
                mBuffTextList[i].text = string.Empty;
            }

            BufferSerializer mBufferSerializer = API.Serial.GetSerializer<BufferSerializer>();

            if (mBufferSerializer == null)
            {
                return;
            }

            //buff               
            {
                string buffStr = string.Empty;
                // Buff is a comma list by level; only the CurrentLevel entry is shown, in the
                // first row, whose parent is resized to width 300 and height 20 plus the text's
                // preferred height. Level 0 or a short list gives an empty key.
                string[] buffsCount = tempInfo.Buff.Split(',');
                if (buffsCount != null
                    && tempInfo.CurrentLevel >= 1 && tempInfo.CurrentLevel <= buffsCount.Length)
                {
                    buffStr = buffsCount[tempInfo.CurrentLevel - 1];
                }
                BufferInfo mTempBufferInfo = mBufferSerializer.GetBufferInfo(buffStr);
                if (mTempBufferInfo != null)
                {
                    {
                        mBuffTextList[0].text = API.Text.GetBuffString(mTempBufferInfo.BuffDes);

                        RectTransform rt = mBuffTextList[0].transform.parent.GetComponent<RectTransform>();
                        if (rt != null)
                        {
                            rt.sizeDelta = new Vector2(300, 20 + mBuffTextList[0].preferredHeight);
                        }
                    }
                }
            }


            // The buff node is switched off and on again after the text and size changes.
            mbuffTransParent.gameObject.SetActive(false);
            mbuffTransParent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called when a drag or click-move starts.
        /// </summary>
        private void StartDrag(LoopGridItem item)
        {
            SetScollDisclick(true);
        }

        private void RollStoped(LoopGridItem item)
        {
            // The settled item becomes mLoopGridItem even when null; only an item holding style
            // data is shown.
            mLoopGridItem = item;

            SetScollDisclick(false);

            if (item == null)
            {
                return;
            }

            StyleConfInfo tempInfo = item.oData as StyleConfInfo;
            if (tempInfo != null)
            {
                ShowSel(tempInfo);
            }
        }

        private void OnClickLeft()
        {
            int count = mLoopGird.transform.childCount;
            int index = mLoopGridItem.GetIndex();
            if (index == 0)
            {
            }
        }

        /// <summary>
        /// Button entry point; acts on the current tab.
        /// </summary>
        public void OnClickUse() {
            OnClickUse(TabIndex);
        }

        /// <summary>
        /// 点击换肤按钮回调
        /// </summary>
        private void OnClickUse(STYLE_TYPE type)
        {
            // USE_EVENT store holds 1, the tab as an int, then the shown entry ID.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
            varStore.AddInt((int)type);
            varStore.AddInt(mStyleConfInfoId);
            DispatchEvent(new UIEvent(USE_EVENT, varStore));
            // Closes the LordPanelService UI if it is running.
            if (API.UIService.StateRunning<LordPanelService>())
            {
                API.UIService.Close<LordPanelService>();
            }

            // For inner-city styles in the main scene a bubble event with CLICK_INNER_CITY
            // follows.
            if (type == STYLE_TYPE.STYLE_TYPE_INNER)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    BubbleEvent bubbleEvent = new BubbleEvent(CLICK_INNER_CITY);
                    DispatchEvent(bubbleEvent);
                }
            }
            // Disabled at once; ShowSel sets it again, for example when a bound style property
            // change calls UpdateSel.
            mBtnUse.interactable = false;
        }

        private void OnClickBuy()
        {
            // Shows a confirm box with the price, fragment deduction and buff for the shown entry.
            // On OK a BUY_EVENT is dispatched whose first int depends on the tab (2 outer, 3 war
            // flag, 5 ship flag, 6 march flag) and second is the entry ID; the inner tab
            // dispatches nothing. No box appears without WorldTrendDataService and
            // BufferSerializer.
            if (mLastOuterStyleConfInfo != null)
            {
                int originalPrice = 0;
                string[] prices = API.StringHelper.Split(mLastOuterStyleConfInfo.Price, ',', StringSplitOptions.RemoveEmptyEntries);

                // The price at CurrentLevel is read when the list has an entry for that level.
                // Otherwise the price shown is 0.
                if (prices != null && mLastOuterStyleConfInfo.CurrentLevel >= 1 && prices.Length >= mLastOuterStyleConfInfo.CurrentLevel)
                {
                    int price = API.StringHelper.IntParse(prices[mLastOuterStyleConfInfo.CurrentLevel - 1]);
                    originalPrice = price;

                }
                // Title key uses CurrentLevel as it is, without the 0-to-"1" change ShowSel makes.
                string mTempTitle = API.StringHelper.StringBuilder(mLastOuterStyleConfInfo.Name, mLastOuterStyleConfInfo.CurrentLevel);
                WorldTrendDataService trendService = API.DataService.Get<WorldTrendDataService>();

                if (trendService != null)
                {
                    // Stays empty when MaterialInfoService is missing, so the box then shows only
                    // the buff.
                    string strText = string.Empty;

                    //	检测碎片
                    MaterialInfoService matService = API.DataService.Get<MaterialInfoService>();

                    if (matService != null)
                    {
                        int count = matService.GetMaterialCardCount("AppearanceFragment");

                        // Fragments lower the price when the Epoch is set and reached and some are
                        // held. With price 300 and 120 fragments the text shows 120 used and 180
                        // left; with 500 fragments it shows 300 used and 0 left, because count is
                        // capped at the price.
                        if (mLastOuterStyleConfInfo.Epoch != -1 && mLastOuterStyleConfInfo.Epoch <= (int)trendService.CurAgeId && count > 0)
                        {
                            int price = originalPrice - count;
                            if (price < 0)
                            {
                                price = 0;
                                count = originalPrice;
                            }
                            strText = API.Text.GetUIString("ChangeSkinPanel006", count, price, API.Text.GetUIString(mTempTitle));
                        }
                        else
                        {
                            strText = API.Text.GetUIString("ChangeSkinPanel007", originalPrice, API.Text.GetUIString(mTempTitle));
                        }
                    }

                    BufferSerializer mBufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
                    if (mBufferSerializer != null)
                    {
                        string buffStr = string.Empty;
                        // Buff for CurrentLevel by the same rule as ShowSel; when no buff info is
                        // found, the buff key itself (or an empty string) is appended.
                        string[] buffsCount = mLastOuterStyleConfInfo.Buff.Split(',');
                        if (buffsCount != null
                            && mLastOuterStyleConfInfo.CurrentLevel >= 1 && buffsCount.Length >= mLastOuterStyleConfInfo.CurrentLevel)
                        {
                            buffStr = buffsCount[mLastOuterStyleConfInfo.CurrentLevel - 1];
                        }
                        BufferInfo mTempBufferInfo = mBufferSerializer.GetBufferInfo(buffStr);
                        if (mTempBufferInfo != null)
                        {
                            buffStr = API.Text.GetBuffString(mTempBufferInfo.BuffDes);
                        }

                        API.CommonUI.ShowMsgBox(API.StringHelper.StringBuilder(strText, buffStr),
                        MessageBoxType.OK_CANCEL,
                        (temp) =>
                        {
                            if (TabIndex == STYLE_TYPE.STYLE_TYPE_OUTER)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(2);
                                varStore.AddInt(mStyleConfInfoId);
                                DispatchEvent(new UIEvent(BUY_EVENT, varStore));
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_WARFLAG)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(3);
                                varStore.AddInt(mStyleConfInfoId);
                                DispatchEvent(new UIEvent(BUY_EVENT, varStore));
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_SHIPFLAG)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(5);
                                varStore.AddInt(mStyleConfInfoId);
                                DispatchEvent(new UIEvent(BUY_EVENT, varStore));
                            }
                            else if (TabIndex == STYLE_TYPE.STYLE_TYPE_MARCHFLAG)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(6);
                                varStore.AddInt(mStyleConfInfoId);
                                DispatchEvent(new UIEvent(BUY_EVENT, varStore));
                            }
                        });
                    }
                }
            }
        }

        private void OnUpgrade()
        {
            // When CurrentLevel is at or above Level, levels 1, 2 and 3 need ages 3, 4 and 5;
            // below that, a system text names the required era and nothing else happens. On OK the
            // message goes straight out through Helper.Net as CLIENT_CUSTOMMSG_STYLE with 4, the
            // entry ID and the tab.
            if (mLastOuterStyleConfInfo != null)
            {
                WorldTrendDataService mService = API.DataService.Get<WorldTrendDataService>();
                if (mService != null)
                {
                    if (mLastOuterStyleConfInfo.CurrentLevel >= mLastOuterStyleConfInfo.Level)
                    {
                        int curId = (int)mService.CurAgeId;

                        if (mLastOuterStyleConfInfo.CurrentLevel == 1)
                        {
                            if (curId < 3)
                            {
                                string strEra = mService.GetTrendName(3);
                                string strText = API.Text.GetUIString("ChangeSkinPanel004", strEra);

                                API.CommonUI.ShowSystemText(strText, SystemType.Text);

                                return;
                            }
                        }
                        else if (mLastOuterStyleConfInfo.CurrentLevel == 2)
                        {
                            if (curId < 4)
                            {
                                string strEra = mService.GetTrendName(4);
                                string strText = API.Text.GetUIString("ChangeSkinPanel004", strEra);
                                API.CommonUI.ShowSystemText(strText, SystemType.Text);
                                return;
                            }
                        }
                        else if (mLastOuterStyleConfInfo.CurrentLevel == 3)
                        {
                            if (curId < 5)
                            {
                                string strEra = mService.GetTrendName(5);
                                string strText = API.Text.GetUIString("ChangeSkinPanel004", strEra);
                                API.CommonUI.ShowSystemText(strText, SystemType.Text);
                                return;
                            }
                        }
                    }

                    string mTempTitle = API.StringHelper.StringBuilder(mLastOuterStyleConfInfo.Name, mLastOuterStyleConfInfo.CurrentLevel);
                    int cost = 0;
                    string[] costs = API.StringHelper.Split(mLastOuterStyleConfInfo.Price, ',', StringSplitOptions.RemoveEmptyEntries);

                    // Cost is the price step to the next level. With "100,300,600" and
                    // CurrentLevel 1 it is 300 - 100 = 200; at the last level or level 0 it stays
                    // 0.
                    if (costs != null && mLastOuterStyleConfInfo.CurrentLevel >= 1 && mLastOuterStyleConfInfo.CurrentLevel < costs.Length && costs.Length > mLastOuterStyleConfInfo.CurrentLevel)
                    {
                        int price = API.StringHelper.IntParse(costs[mLastOuterStyleConfInfo.CurrentLevel]);
                        int price1 = API.StringHelper.IntParse(costs[mLastOuterStyleConfInfo.CurrentLevel - 1]);

                        cost = price - price1;
                    }

                    string strMsg = string.Empty;
                    MaterialInfoService matService = API.DataService.Get<MaterialInfoService>();
                    if (matService != null)
                    {
                        int count = matService.GetMaterialCardCount("AppearanceFragment");

                        // Same fragment deduction as OnClickBuy: cost 200 with 50 fragments shows
                        // 50 used and 150 left. Only Epoch at or below the current age is tested
                        // here.
                        if (mLastOuterStyleConfInfo.Epoch <= (int)mService.CurAgeId && count > 0)
                        {
                            int price = cost - count;

                            if (price < 0)
                            {
                                price = 0;
                                count = cost;
                            }
                            strMsg = API.Text.GetUIString("ChangeSkinPanel005", count, price, API.Text.GetUIString(mTempTitle));
                        }
                        else
                        {
                            strMsg = API.Text.GetUIString("ChangeSkinPanel002", cost, API.Text.GetUIString(mTempTitle));
                        }
                    }

                    BufferSerializer mBufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
                    if (mBufferSerializer != null)
                    {
                        string buffStr = string.Empty;
                        // Shows the buff of the next level, index CurrentLevel.
                        string[] buffsCount = mLastOuterStyleConfInfo.Buff.Split(',');
                        if (buffsCount != null
                            && buffsCount.Length > mLastOuterStyleConfInfo.CurrentLevel)
                        {
                            buffStr = buffsCount[mLastOuterStyleConfInfo.CurrentLevel];
                        }
                        BufferInfo mTempBufferInfo = mBufferSerializer.GetBufferInfo(buffStr);
                        if (mTempBufferInfo != null)
                        {
                            buffStr = API.Text.GetBuffString(mTempBufferInfo.BuffDes);
                        }
                        API.CommonUI.ShowMsgBox(API.StringHelper.StringBuilder(strMsg, buffStr), MessageBoxType.OK_CANCEL, (temp) =>
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(4);
                            varStore.AddInt(mStyleConfInfoId);
                            varStore.AddInt((int)TabIndex);
                            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_STYLE, varStore);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 时间回调
        /// </summary>
        /// <param name="iCount"></param>
        private void OnResetTimerHandler(int iCount, VarStore varStore)
        {
            // iCount is the remaining seconds. At 1 or less the countdown text hides and Reset
            // becomes clickable.
            if (iCount <= 1)
            {
                if (mResetNoticeTxt != null)
                {
                    mResetNoticeTxt.gameObject.SetActive(false);
                }

                if (mBtnReset != null)
                {
                    mBtnReset.gameObject.SetActive(true);
                    mBtnReset.interactable = true;
                }
            }
            else
            {
                // Splits seconds into days, hours and minutes. 3725 seconds is 1 h 2 m and uses
                // TimeType6; days use TimeType9 with hours and minutes; 45 seconds shows TimeType7
                // with 1, so anything under a minute reads as one minute.
                System.TimeSpan tempTiem = new TimeSpan(0, 0, Convert.ToInt32(iCount));
                string notice = string.Empty;

                if (tempTiem.Days > 0)
                {
                    notice = API.Text.GetUIString("TimeType9", tempTiem.Days, tempTiem.Hours, tempTiem.Minutes);
                }
                else if (tempTiem.Hours > 0)
                {
                    notice = API.Text.GetUIString("TimeType6", tempTiem.Hours, tempTiem.Minutes);
                }
                else if (tempTiem.Hours == 0 && tempTiem.Minutes > 0)
                {
                    notice = API.Text.GetUIString("TimeType7", tempTiem.Minutes);
                }
                else if (tempTiem.Hours == 0 && tempTiem.Minutes == 0)
                {
                    notice = API.Text.GetUIString("TimeType7", 1);
                }

                if (mResetNoticeTxt != null)
                {
                    mResetNoticeTxt.text = API.Text.GetUIString("UIRedeployCD", notice);
                }
            }
        }

        private void OnClickReset()
        {
            if (mLastOuterStyleConfInfo == null)
            {
                return;
            }

            // The amount shown is 90% of the price gap between CurrentLevel and level 1, rounded
            // up. With IntPrice {100, 300, 600} at level 3: 600 - 100 = 500, giving 450. ShowSel
            // only shows Reset at level 2 or above.
            int[] price = mLastOuterStyleConfInfo.IntPrice;

            int cash = price[mLastOuterStyleConfInfo.CurrentLevel - 1] - price[0];

            cash = Mathf.CeilToInt(cash * 0.9f);

            // The message store (7, entry ID, tab) is built now, so OK sends the values from the
            // moment Reset was clicked.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(7);
            varStore.AddInt(mStyleConfInfoId);
            varStore.AddInt((int)TabIndex);

            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_TrainGeneral_11", cash),
                MessageBoxType.OK_CANCEL,
                OnSureReset, varStore, null, null, API.Text.GetUIString("HeroCardInfoPanel_Reset"), API.Text.GetUIString("UICancel"));
        }

        private void OnSureReset(VarStore var)
        {
            // Sends the store built in OnClickReset unchanged.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_STYLE, var);
        }

        private void SetScollDisclick(bool hasRay)
        {
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        private void OuterCityStyleChange()
        {
            // After an outer-city style change in the main scene, asks WorldMapManager to query
            // range info at its current data coordinate with the flag set; in other scenes it does
            // nothing.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.QueryRangInfo(WorldMapManager.Instance.CurDataCoord.x, WorldMapManager.Instance.CurDataCoord.y, true);
            }
        }

        public override void OnDestroy()
        {
            // Unbinds exactly the pairs bound in OnStart, then removes the cooldown timer,
            // listeners, grid and formation objects before calling base.OnDestroy last.
            API.Role.UnBindProp("OuterCityStyle", OuterCityStyleChange);
            API.Role.UnBindProp("WarStyle", UpdateSel);
            API.Role.UnBindProp("InnerCityStyle", UpdateSel);
            API.Role.UnBindProp("OuterCityStyle", UpdateSel);
            API.Role.UnBindProp("BoatStyle", UpdateSel);
            API.Role.UnBindProp("MarchStyle", UpdateSel);

            if (Helper.Timer.IsHaveTimer(ResetTimerHandler))
            {
                Helper.Timer.DestroyTimer(ResetTimerHandler);
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }

            if (mSkinToggle != null)
            {
                mSkinToggle.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mSkinToggle = null;
            }

            if (mLoopGird != null)
            {
                mLoopGird.ClearData();
                mLoopGird.DestroyLoopGrid();
                mLoopGird = null;
            }

            if (mBuffTextList != null)
            {
                mBuffTextList.Clear();
                mBuffTextList = null;
            }

            if (mBtnUse != null)
            {
                mBtnUse.onClick.RemoveListener(OnClickUse);
            }

            if (mBtnBuy != null)
            {
                mBtnBuy.onClick.RemoveListener(OnClickBuy);
            }

            if (mBtnUpgrade != null)
            {
                mBtnUpgrade.onClick.RemoveListener(OnUpgrade);
            }

            if (mBtnReset != null)
            {
                mBtnReset.onClick.RemoveListener(OnClickReset);
            }

            if (mBtnLeftArrow != null)
            {
                mBtnLeftArrow.onClick.RemoveListener(OnClickLeft);
            }

            if (mSoldierFormationUI != null)
            {
                mSoldierFormationUI.OnDestroy();
                mSoldierFormationUI = null;
            }

            base.OnDestroy();
        }

        #endregion

        #region 系统函数

        void OnClickClose()
        {
            // Asks the owner to close this panel through the generic close event.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        #endregion
    }
}
