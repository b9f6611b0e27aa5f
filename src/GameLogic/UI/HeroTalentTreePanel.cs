/*
 * Runs a hero talent screen with three point-based talent trees, a free talent tree, a row of
 * special points, and detail and overview side panels. OnShow reads the hero from its var store
 * and starts async loads of four tree prefabs. Each loaded clone is announced through a
 * load-complete UI event, and the matching InitTreeXX call wires up its group; the first of trees
 * 1–3 to arrive builds the special points and marks the panel initialised. Server results come in
 * through InitPointValues, SetPointValue, SetFreeTalentUI and OnRefreshTalentPoint, which rebuild
 * the overview text through CollectAllProps. User actions leave as UIEvents carrying the hero's
 * strUID, and the nested sub UIs read positional VarStore payloads, so the order a writer adds
 * values must match the order its reader takes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using System;
using Civilization.GameLogic.Xml.Serializer;
using System.Linq;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel that owns the tree groups, the special group and three sub UIs. Every request it makes
    /// goes out through DispatchEvent with one of the ids declared below.
    /// </summary>
    public class HeroTalentTreePanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// Load-complete event ids, one per tree. LoadTalentTree stores the matching id next to the
        /// parent transform, and OnLoadTalentTreeComplete dispatches it with the instantiated clone
        /// as slot 0.
        /// </summary>
        public const int ON_TALENTTREE01_LOADCOMPLETE = 1001;
        public const int ON_TALENTTREE02_LOADCOMPLETE = 1002;
        public const int ON_TALENTTREE03_LOADCOMPLETE = 1003;
        public const int ON_TALENTTREE04_LOADCOMPLETE = 1004;

        /// <summary>
        /// Outgoing request ids for the point trees. PointDetailSubUI raises ON_CLICK_UPGRADE to
        /// this panel, which re-dispatches it with the hero's strUID put in front.
        /// </summary>
        public const int ON_CLICK_UPGRADE = 1010;
        public const int ON_QUERY_TREE_INFO = 1011;
        public const int ON_CLEAR_TREE = 1012;
        public const int ON_QUERY_FREE_TALENT_REDPOINT = 1013;

        /// <summary>
        /// Ids for the free talent tree. FreeDetailSubUI raises ON_FORGET_FREE_TREE, and
        /// OnFortFreeTree forwards it outward under the same id with strUID added first.
        /// </summary>
        public const int ON_CLICK_FREE_TALENT_ITEM = 1109;
        public const int ON_QUERY_FREE_TREE_INFO = 1111;
        public const int ON_FORGET_FREE_TREE = 1112;

        /// <summary>
        /// Upgrade effect clones that SetPointValue parents under upgraded cells. OnDestroy walks
        /// this list to destroy them.
        /// </summary>
        private List<GameObject> mUpgradeEffectList = new List<GameObject>();
        /// <summary>
        /// Template found under "Effect_UI_Talent_Unlock" in OnStart. A copy is instantiated for
        /// each non-init upgrade.
        /// </summary>
        private GameObject mUpgradeEffect;

        private RawImage mBgTex;
        private Button mBtnClose;
        private Button mMaskBtn;
        private Button mBtnReset;
        private Button mBtnOverview;
        private CText mPointValue;
        private Transform mTalentTreeTrans01;
        /// <summary>
        /// Tree groups 1–3 share the TalentTreeGroup type; tree 4 uses FreeTalentGroup, which has
        /// its own chosen-index and refresh API.
        /// </summary>
        private TalentTreeGroup mTalentTreeGroup01;
        private Transform mTalentTreeTrans02;
        private TalentTreeGroup mTalentTreeGroup02;
        private Transform mTalentTreeTrans03;
        private TalentTreeGroup mTalentTreeGroup03;
        private Transform mTalentTreeTrans04;
        private FreeTalentGroup mTalentTreeGroup04;
        private Transform mTalentTreeCursor01;
        private Transform mTalentTreeCursor02;
        private Transform mTalentTreeCursor03;
        private Transform mTalentTreeCursor04;
        /// <summary>
        /// Red-point marker on the tree 4 toggle, switched by ShowFreeTalentRedPoint.
        /// </summary>
        private GameObject mFreeTalentRedPoint;

        private Transform mTalentSpecialTrans;
        /// <summary>
        /// Template cell for special points. CreateSpecialPoint clones it once per id in mSpecials
        /// under mTalentSpecialTrans.
        /// </summary>
        private GameObject mTalentPointModel;
        private TalentSpecialGroup mTalentSpecialGroup;
        private PointDetailSubUI mDetailSubUI;
        private FreeDetailSubUI mFreeDetailSubUI;
        private PropOverViewSubUI mOverviewSubUI;
        /// <summary>
        /// Shared link-effect group. It is passed to each TalentTreeGroup.Init and cleared by the
        /// TabState setter before the visible tree changes.
        /// </summary>
        private TalentEffectGroup mTalentEffectGroup;

        /// <summary>
        /// Hero shown by the panel, set in OnShow. Its strUID goes into every outgoing request, and
        /// InGeneralData gates server queries and the upgrade button state.
        /// </summary>
        private General mGeneral;
        private int mTreeID;
        /// <summary>
        /// Point ids from heroInfo.LegalPoint. InitSpecial makes one special cell per id and skips
        /// the whole special group when this is null or empty.
        /// </summary>
        private List<int> mSpecials;
        /// <summary>
        /// Fetched at the end of OnShow. OpenTalentPointDetail returns early while it is still
        /// null.
        /// </summary>
        private TalentTreeSerializer mTalentTreeSerial;
        private HeroPropPackSerializer mPropPackSerial;

        /// <summary>
        /// Starts at TREESPE (-1), so the first assignment in OnShow to a tab from 1 to 4 differs
        /// from it and runs the setter body, which shows the right tree.
        /// </summary>
        private int mTabState = TREESPE;
        private RawImage mTreeIcon1;
        private RawImage mTreeIcon2;
        private RawImage mTreeIcon3;
        private RawImage mTreeIcon4;
        private RawImage mBgMask;
        /// <summary>
        /// Per-tree loaded flags. InitTree01–03 compare them to learn whether they are the first of
        /// the three trees to be wired, which decides who calls InitSpecial.
        /// </summary>
        private bool bTree01Loaded = false;
        private bool bTree02Loaded = false;
        private bool bTree03Loaded = false;
        private bool bTree04Loaded = false;
        /// <summary>
        /// Set by InitSpecial. Until it is true, tab changes only switch visibility and send no
        /// query.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// PointID of the last cell chosen in trees 1–3 or the specials. SetPointValue compares
        /// incoming point ids to it to refresh an open detail panel.
        /// </summary>
        private int mChosenCellId;

        /// <summary>
        /// Tab and tree ids. TREESPE is also the tree id used for special points in QueryTreeInfo
        /// and SetPointValue.
        /// </summary>
        public const int TREESPE = -1;
        public const int TREE01 = 1;
        public const int TREE02 = 2;
        public const int TREE03 = 3;
        public const int TREE04 = 4;

        /// <summary>
        /// Toggle row under "BtnToggles". OnToggleGroupChanged turns a toggle's ToggleIndex
        /// straight into TabState, so the toggle indices must match TREE01–TREE04.
        /// </summary>
        private CToggleGroup mBtnToggles;

        /// <summary>
        /// Passes the panel name to the IPanel base; the second argument is a flag whose meaning is
        /// defined there.
        /// </summary>
        public HeroTalentTreePanel() : base("HeroTalentTreePanel", true)
        {
        }

        public int TabState
        {
            get { return mTabState; }
            set
            {
                // Reassigning the current tab is a no-op, so no duplicate query is sent and the
                // detail panel stays as it is.
                if (mTabState == value)
                {
                    return;
                }
                // Clears link effects first, so effects drawn for the old tree do not remain over
                // the new one.
                mTalentEffectGroup.DisactiveAll();
                mTabState = value;
                // Exactly one tree and one cursor are active for tabs 1–4. TREESPE hides all four.
                mTalentTreeTrans01.gameObject.SetActive(mTabState == TREE01);
                mTalentTreeTrans02.gameObject.SetActive(mTabState == TREE02);
                mTalentTreeTrans03.gameObject.SetActive(mTabState == TREE03);
                mTalentTreeTrans04.gameObject.SetActive(mTabState == TREE04);

                mTalentTreeCursor01.gameObject.SetActive(mTabState == TREE01);
                mTalentTreeCursor02.gameObject.SetActive(mTabState == TREE02);
                mTalentTreeCursor03.gameObject.SetActive(mTabState == TREE03);
                mTalentTreeCursor04.gameObject.SetActive(mTabState == TREE04);

                // After init, switching tabs asks the server for that tree's data (for tree 4,
                // also its red point) and returns the side area to the overview with all
                // selections cleared.
                if (bInit)
                {
                    QueryTreeInfo(mTabState);
                    OnClickOverHandler();
                }
            }
        }

        public override void OnStart()
        {
            // Looks up all children once. Later code relies on these references, and several of
            // the lookups further down are used without null checks.
            mUpgradeEffect = GetChild("Effect_UI_Talent_Unlock");

            mBgTex = GetChild<RawImage>("Bg/Image");
            if (mBgTex != null)
            {
                // The background and the mask get the same image from ViewData.Background_Path.
                // The mask is also a button below.
                API.UITools.SetRawImage(mBgTex, Define.ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mBgMask = GetChild<RawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, Define.ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mTreeIcon1 = GetChild<RawImage>("BtnToggles/Tree01/Icon");
            if (mTreeIcon1 != null)
            {
                API.UITools.SetRawImage(mTreeIcon1, Define.ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType1");
            }

            mTreeIcon2 = GetChild<RawImage>("BtnToggles/Tree02/Icon");
            if (mTreeIcon2 != null)
            {
                API.UITools.SetRawImage(mTreeIcon2, Define.ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType2");
            }

            mTreeIcon3 = GetChild<RawImage>("BtnToggles/Tree03/Icon");
            if (mTreeIcon3 != null)
            {
                API.UITools.SetRawImage(mTreeIcon3, Define.ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType3");
            }

            mTreeIcon4 = GetChild<RawImage>("BtnToggles/Tree04/Icon");
            if (mTreeIcon4 != null)
            {
                API.UITools.SetRawImage(mTreeIcon4, Define.ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType4");
            }

            mBtnClose = GetChild<Button>("BtnClose");
            // The close button and the clickable mask both dispatch UIEVENT_CLOSE through
            // OnClickCloseHandler.
            mBtnClose.onClick.AddListener(OnClickCloseHandler);
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mBtnReset = GetChild<Button>("btnReset");
            mBtnReset.onClick.AddListener(OnClickResetHandler);
            mBtnOverview = GetChild<Button>("btnOverview");
            mBtnOverview.onClick.AddListener(OnClickOverHandler);
            mPointValue = GetChild<CText>("PointValue");

            mTalentTreeTrans01 = GetChild<Transform>("TalentTree01");
            mTalentTreeTrans02 = GetChild<Transform>("TalentTree02");
            mTalentTreeTrans03 = GetChild<Transform>("TalentTree03");
            mTalentTreeTrans04 = GetChild<Transform>("TalentTree04");

            mTalentTreeCursor01 = GetChild<Transform>("BtnToggles/Tree01/Cursor");
            mTalentTreeCursor02 = GetChild<Transform>("BtnToggles/Tree02/Cursor");
            mTalentTreeCursor03 = GetChild<Transform>("BtnToggles/Tree03/Cursor");
            mTalentTreeCursor04 = GetChild<Transform>("BtnToggles/Tree04/Cursor");
            mFreeTalentRedPoint = GetChild("BtnToggles/Tree04/redpoint");

            mTalentSpecialTrans = GetChild<Transform>("Special");
            mTalentPointModel = GetChild("Special/TalentPoint");
            mBtnToggles = GetChild<CToggleGroup>("BtnToggles");
            // Toggle changes come back through OnToggleGroupChanged and set TabState.
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);
            mTalentEffectGroup = GetChild<TalentEffectGroup>("Effect_UI_Talent_Link");
            // Reuses a TalentEffectGroup already on the prefab, or adds one to the
            // "Effect_UI_Talent_Link" object. Init runs afterwards without a null check, so that
            // child must exist.
            if (mTalentEffectGroup == null)
            {
                var eff = GetChild("Effect_UI_Talent_Link");
                if (eff != null)
                {
                    mTalentEffectGroup = eff.AddComponent<TalentEffectGroup>();
                }
            }
            mTalentEffectGroup.Init();

            // Both detail sub UIs start closed; the overview is left as the prefab has it. The
            // listeners forward the sub UIs' events outward with the hero id.
            GameObject detailSub = GetChild("Detail");
            mDetailSubUI = new PointDetailSubUI(detailSub);
            mDetailSubUI.Close();
            mDetailSubUI.AddEventListener(ON_CLICK_UPGRADE, OnClickUpgrade);

            GameObject freeDetailSub = GetChild("FreeTalentDetail");
            mFreeDetailSubUI = new FreeDetailSubUI(freeDetailSub);
            mFreeDetailSubUI.Close();
            mFreeDetailSubUI.AddEventListener(ON_FORGET_FREE_TREE, OnFortFreeTree);

            GameObject overSub = GetChild("Overview");
            mOverviewSubUI = new PropOverViewSubUI(overSub);
        }

        /// <summary>
        /// Slot 0 of varStore must hold the General, and an optional slot 1 holds the starting tab,
        /// which defaults to TREE01.
        /// </summary>
        public override void OnShow(Core.Var.VarStore varStore = null)
        {
            base.OnShow(varStore);
            mGeneral = varStore.GetObject(0) as General;
            int tabIndex = TREE01;
            if (varStore.GetCount() > 1)
            {
                tabIndex = varStore.GetInt(1);
            }

            // With no hero, or no HeroInfo for its strID, the panel shows empty: no trees are
            // loaded and no serializers are fetched.
            if (mGeneral == null)
            {
                return;
            }

            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(mGeneral.strID);
            if (heroInfo == null)
            {

                return;
            }

            // Runs before any tree loads. On the first show bInit is false, so the setter only
            // switches visibility; the toggle row is then synced to the same index.
            TabState = tabIndex;
            mBtnToggles.SelectedIndex(TabState);
            // Must be set before the loads, because InitSpecial reads mSpecials once the first
            // tree arrives.
            mSpecials = heroInfo.LegalPoint;
            // Starts all four async loads. Completion order is not fixed, which is why
            // InitTree01–03 check the loaded flags.
            LoadTalentTree(TREE01);
            LoadTalentTree(TREE02);
            LoadTalentTree(TREE03);
            LoadTalentTree(TREE04);
            SetGeneralPointValue(mGeneral);

            mTalentTreeSerial = API.Serial.GetSerializer<TalentTreeSerializer>();
            mPropPackSerial = API.Serial.GetSerializer<HeroPropPackSerializer>();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Releases listeners, groups, sub UIs and effect clones before the base teardown. The tree
        /// 1–3 flags are cleared so the next load can run InitSpecial again.
        /// </summary>
        public override void OnDestroy()
        {
            bTree01Loaded = false;
            bTree02Loaded = false;
            bTree03Loaded = false;

            if (mBtnToggles != null)
            {
                mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mBtnToggles = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }
            if (mBtnReset != null)
            {
                mBtnReset.onClick.RemoveListener(OnClickResetHandler);
                mBtnReset = null;
            }
            if (mBtnOverview != null)
            {
                mBtnOverview.onClick.RemoveListener(OnClickOverHandler);
                mBtnOverview = null;
            }
            if (mTalentTreeGroup01 != null)
            {
                mTalentTreeGroup01.Destroy();
                mTalentTreeGroup01 = null;
            }
            if (mTalentTreeGroup02 != null)
            {
                mTalentTreeGroup02.Destroy();
                mTalentTreeGroup02 = null;
            }
            if (mTalentTreeGroup03 != null)
            {
                mTalentTreeGroup03.Destroy();
                mTalentTreeGroup03 = null;
            }
            if (mTalentTreeGroup04 != null)
            {
                mTalentTreeGroup04.Destroy();
                mTalentTreeGroup04 = null;
            }
            if (mTalentSpecialGroup != null)
            {
                mTalentSpecialGroup.OnDestroy();
                mTalentSpecialGroup = null;
            }
            if (mDetailSubUI != null)
            {
                mDetailSubUI.OnDestroy();
                mDetailSubUI = null;
            }
            if (mFreeDetailSubUI != null)
            {
                mFreeDetailSubUI.OnDestroy();
                mFreeDetailSubUI = null;
            }
            if (mOverviewSubUI != null)
            {
                mOverviewSubUI.OnDestroy();
                mOverviewSubUI = null;
            }
            if (mTalentEffectGroup != null)
            {
                mTalentEffectGroup.Destroy();
                mTalentEffectGroup = null;
            }
            // Each effect clone is destroyed through the asset helper. The list is then set to
            // null, so SetPointValue cannot add to it after this.
            if (mUpgradeEffectList != null)
            {
                for (var i = 0; i < mUpgradeEffectList.Count; i++)
                {
                    if (mUpgradeEffectList[i] != null)
                    {
                        Core.Helpers.Helper.Asset.Destroy(mUpgradeEffectList[i]);
                    }
                }
                mUpgradeEffectList.Clear();
                mUpgradeEffectList = null;
            }

            base.OnDestroy();
        }

        private void OnToggleGroupChanged(CToggle toggle)
        {
            // ToggleIndex is taken as a tab id directly, so index 1 shows TalentTree01, and so on.
            TabState = toggle.ToggleIndex;
        }

        // ------------------------ method -------------------------
        /// <summary>
        /// set general pointvalue
        /// </summary>
        /// <param name="general"></param>
        public void SetGeneralPointValue(General general)
        {
            // Formats "HeroTalentTree011" with the hero's current TalentPoint and AllTalentPoint.
            if (mPointValue != null)
            {
                mPointValue.text = API.Text.GetUIString("HeroTalentTree011", general.TalentPoint, general.AllTalentPoint);
            }
        }

        /// <summary>
        /// set general pointvalue
        /// </summary>
        /// <param name="pointValue"></param>
        /// <param name="allPointValue"></param>
        public void SetGeneralPointValue(int pointValue, int allPointValue)
        {
            // Same text as the General overload, for callers that already hold the two numbers.
            if (mPointValue != null)
            {
                mPointValue.text = API.Text.GetUIString("HeroTalentTree011", pointValue, allPointValue);
            }
        }

        /// <summary>
        /// initialize the talenttree
        /// </summary>
        /// <param name="TreeID"></param>
        private void LoadTalentTree(int TreeID)
        {
            // ToString("00") pads the id, so TreeID 3 gives "TalentTree03". The same string names
            // both the child slot in the panel and the prefab under TalentTreePath.
            string strPath = API.StringHelper.StringBuilder("TalentTree", TreeID.ToString("00"));
            Transform parent = GetChild<Transform>(strPath);
            if (parent != null)
            {
                // Payload for the callback: slot 0 is the parent transform and slot 1 the
                // load-complete event id. Only ids 1–4 add slot 1.
                var varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddObject(parent);
                switch (TreeID)
                {
                    case TREE01:
                        varStore.AddInt(ON_TALENTTREE01_LOADCOMPLETE);
                        break;
                    case TREE02:
                        varStore.AddInt(ON_TALENTTREE02_LOADCOMPLETE);
                        break;
                    case TREE03:
                        varStore.AddInt(ON_TALENTTREE03_LOADCOMPLETE);
                        break;
                    case TREE04:
                        varStore.AddInt(ON_TALENTTREE04_LOADCOMPLETE);
                        break;
                    default:
                        break;
                }

                // Asynchronous. The clone is made in OnLoadTalentTreeComplete, and nothing is
                // loaded when the child slot is missing.
                Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(Define.ResourceDefine.TalentTreePath, strPath), OnLoadTalentTreeComplete, varStore);
            }
        }

        /// <summary>
        /// Talenttree loaded finished callback
        /// </summary>
        /// <param name="oAsset"></param>
        /// <param name="strFileName"></param>
        private void OnLoadTalentTreeComplete(UnityEngine.Object oAsset, string strFileName, Core.Var.VarStore varStore)
        {
            // Reads the payload in the order LoadTalentTree wrote it.
            GameObject obj = oAsset as GameObject;
            Transform parentTrans = varStore.GetObject(0) as Transform;
            int id = varStore.GetInt(1);
            if (obj != null && parentTrans != null)
            {
                // The clone is reset to identity under the tree slot, so its layout comes from the
                // prefab. The load-complete event then hands the clone to whoever wires that tree.
                GameObject clone = Core.Helpers.Helper.Asset.Instantiate(obj) as GameObject;
                clone.transform.SetParent(parentTrans);
                clone.transform.localRotation = Quaternion.identity;
                clone.transform.localPosition = Vector3.zero;
                clone.transform.localScale = Vector3.one;

                var rvarStore = Core.Var.VarStore.CreateVarStore();
                rvarStore.AddObject(clone);
                DispatchEvent(new Core.Event.UIEvent(id, rvarStore));
            }
            else
            {
                Debug.LogError("TalentTree Load Error " + strFileName);
            }

            // Runs on success and on failure, so the reset button follows the latest group state
            // either way.
            UpdateResetBtn();
        }

        public void InitTree01(GameObject TreeObject)
        {
            // Queries the server only when InGeneralData is set. The group below is wired after
            // the query is sent.
            if (mGeneral.InGeneralData)
            {
                QueryTreeInfo(TREE01);
            }
            // Reuses a TalentTreeGroup already on the prefab, or adds one.
            mTalentTreeGroup01 = TreeObject.GetComponent<TalentTreeGroup>();
            if (mTalentTreeGroup01 == null)
            {
                mTalentTreeGroup01 = TreeObject.AddComponent<TalentTreeGroup>();
            }
            if (mTalentTreeGroup01 != null)
            {
                mTalentTreeGroup01.Init(1, mTalentEffectGroup);
                mTalentTreeGroup01.OnClickTalentPointEvent.AddListener(OnClickTalentPointCell);
                // Tree 1 builds the special points only when trees 2 and 3 are not yet loaded,
                // that is, when it is the first of the three to finish.
                bTree01Loaded = true;
                if (bTree01Loaded && !bTree02Loaded && !bTree03Loaded)
                {
                    InitSpecial();
                }
            }
        }

        public void InitTree02(GameObject TreeObject)
        {
            if (mGeneral.InGeneralData)
            {
                QueryTreeInfo(TREE02);
            }
            mTalentTreeGroup02 = TreeObject.GetComponent<TalentTreeGroup>();
            if (mTalentTreeGroup02 == null)
            {
                mTalentTreeGroup02 = TreeObject.AddComponent<TalentTreeGroup>();
            }
            if (mTalentTreeGroup02 != null)
            {
                mTalentTreeGroup02.Init(2, mTalentEffectGroup);
                mTalentTreeGroup02.OnClickTalentPointEvent.AddListener(OnClickTalentPointCell);
                bTree02Loaded = true;
                // Same first-of-three check from tree 2's side.
                if (!bTree01Loaded && bTree02Loaded && !bTree03Loaded)
                {
                    InitSpecial();
                }
            }
        }

        public void InitTree03(GameObject TreeObject)
        {
            if (mGeneral.InGeneralData)
            {
                QueryTreeInfo(TREE03);
            }
            mTalentTreeGroup03 = TreeObject.GetComponent<TalentTreeGroup>();
            if (mTalentTreeGroup03 == null)
            {
                mTalentTreeGroup03 = TreeObject.AddComponent<TalentTreeGroup>();
            }
            if (mTalentTreeGroup03 != null)
            {
                mTalentTreeGroup03.Init(3, mTalentEffectGroup);
                mTalentTreeGroup03.OnClickTalentPointEvent.AddListener(OnClickTalentPointCell);
                bTree03Loaded = true;
                // Same first-of-three check from tree 3's side.
                if (!bTree01Loaded && !bTree02Loaded && bTree03Loaded)
                {
                    InitSpecial();
                }
            }
        }

        /// <summary>
        /// Tree 4 never triggers InitSpecial, and its FreeTalentGroup is given the General instead
        /// of the effect group.
        /// </summary>
        public void InitTree04(GameObject TreeObject)
        {
            if (mGeneral.InGeneralData)
            {
                QueryTreeInfo(TREE04);
            }
            mTalentTreeGroup04 = TreeObject.GetComponent<FreeTalentGroup>();
            if (mTalentTreeGroup04 == null)
            {
                mTalentTreeGroup04 = TreeObject.AddComponent<FreeTalentGroup>();
            }
            if (mTalentTreeGroup04 != null)
            {
                mTalentTreeGroup04.Init(TREE04, mGeneral);
                // Free cells go to their own handler, which closes the point detail and clears
                // choices in the other trees.
                mTalentTreeGroup04.OnClickTalentPointEvent.AddListener(OnClickFreeTalentPointCell);
                bTree04Loaded = true;
            }
        }

        /// <summary>
        /// 初始化特殊天赋树
        /// </summary>
        private void InitSpecial()
        {
            // Sends a special-point query when InGeneralData is set, before the cells exist.
            if (mGeneral.InGeneralData)
            {
                QueryTreeInfo(TREESPE);
            }
            // With no special ids the panel is still marked initialised, so tab switching starts
            // querying.
            if (mSpecials == null || mSpecials.Count < 1)
            {
                bInit = true;
                return;
            }
            mTalentSpecialGroup = new TalentSpecialGroup();
            List<TalentPointCell> specialPoints = new List<TalentPointCell>();
            for (int i = 0; i < mSpecials.Count; i++)
            {
                // CreateSpecialPoint returns null when the template lacks a TalentPointCell, and
                // such entries are left out of the group.
                TalentPointCell cell = CreateSpecialPoint(mSpecials[i], mTalentPointModel, mTalentSpecialTrans);
                if (cell != null)
                {
                    specialPoints.Add(cell);
                }
            }
            mTalentSpecialGroup.Init(specialPoints);
            mTalentSpecialGroup.OnClickTalentPointEvent.AddListener(OnClickSpecialPointCell);
            // Asks for the current tab and the specials again after the cells exist, whatever
            // InGeneralData is, then opens tab-driven querying by setting bInit.
            QueryTreeInfo(TabState);
            QueryTreeInfo(TREESPE);
            bInit = true;
        }

        /// <summary>
        /// 创建天赋点
        /// </summary>
        /// <param name="pointID"></param>
        /// <param name="model"></param>
        /// <param name="speicalParent"></param>
        /// <returns></returns>
        private TalentPointCell CreateSpecialPoint(int pointID, GameObject model, Transform speicalParent)
        {
            // Clones the template under the special parent with an identity local transform. Every
            // clone starts at local zero, so any spreading out is left to TalentSpecialGroup.
            GameObject pointObj = Core.Helpers.Helper.Asset.Instantiate(model) as GameObject;
            pointObj.transform.SetParent(speicalParent);
            pointObj.transform.localRotation = Quaternion.identity;
            pointObj.transform.localPosition = Vector3.zero;
            pointObj.transform.localScale = Vector3.one;

            TalentPointCell pointCell = pointObj.GetComponent<TalentPointCell>();
            if (pointCell != null)
            {
                // The point id and activation are set only when the component is present.
                pointCell.PointID = pointID;
                pointObj.SetActive(true);
            }

            return pointCell;
        }

        public void SetFreeTalentUI(List<FreeTalentPointCellData> cellDataList)
        {
            // Ignored until tree 4 has been wired or when no list is given. Otherwise the group
            // redraws and the overview is rebuilt.
            if (cellDataList == null || mTalentTreeGroup04 == null)
            {
                return;
            }
            mTalentTreeGroup04.ShowTalentPoint(cellDataList);
            CollectAllProps();
        }

        /// <summary>
        /// 刷新一个天赋
        /// </summary>
        /// <param name="cellData"></param>
        public void OnRefreshTalentPoint(FreeTalentPointCellData cellData)
        {
            // Refreshes one free cell, then the overview text.
            if (cellData == null)
            {
                return;
            }
            mTalentTreeGroup04.OnRefreshTalentPoint(cellData);
            CollectAllProps();
            // If the refreshed cell is the chosen one and is no longer learnt, its free detail is
            // closed, the overview returns and the choice is cleared, so no detail is shown for an
            // empty slot.
            if (mTalentTreeGroup04.ChoseTalentIndex == cellData.pointIndex && !cellData.learnt)
            {
                if (mOverviewSubUI != null)
                {
                    mOverviewSubUI.Active = true;
                }
                if (mFreeDetailSubUI != null)
                {
                    mFreeDetailSubUI.Close();
                }
                if (mTalentTreeGroup04 != null)
                {
                    mTalentTreeGroup04.ClearChosen();
                }
            }
        }

        /// <summary>
        /// 显示自由天赋的红点
        /// </summary>
        /// <param name="showRedPoint"></param>
        public void ShowFreeTalentRedPoint(bool showRedPoint)
        {
            // Shows or hides the red point on the tree 4 toggle.
            if (mFreeTalentRedPoint != null)
            {
                mFreeTalentRedPoint.SetActive(showRedPoint);
            }
        }


        // --------------------- Event ---------------------
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="pointServerData"></param>
        public void InitPointValues(List<Service.HeroTalentTreePanelService.PointServerDate> pointServerData)
        {
            // Init mode: every point is applied without upgrade effects or a per-point overview
            // rebuild. CollectAllProps then runs once for the whole batch.
            for (int i = 0; i < pointServerData.Count; i++)
            {
                var serverInfo = pointServerData[i];
                SetPointValue(serverInfo.nTreeID, serverInfo.nPointID, serverInfo.nPointValue, true);
            }
            CollectAllProps();
            // The overview returns unless the user currently has a point detail open.
            if (!mDetailSubUI.Active)
            {
                mOverviewSubUI.Active = true;
            }
        }

        /// <summary>
        /// set point value
        /// </summary>
        /// <param name="treeID"></param>
        /// <param name="pointID"></param>
        /// <param name="pointValue"></param>
        /// <param name="init"></param>
        public void SetPointValue(int treeID, int pointID, int pointValue, bool init = false)
        {
            // Routes by tree id to the special group or to tree group 1–3. TREE04 and unwired
            // groups match no branch, so upgradedPoint stays null.
            TalentPointCell upgradedPoint = null;
            if (treeID == TREESPE && mTalentSpecialGroup != null)
            {
                upgradedPoint = mTalentSpecialGroup.SetPointValue(pointID, pointValue);
            }
            else if (treeID == TREE01 && mTalentTreeGroup01 != null)
            {
                upgradedPoint = mTalentTreeGroup01.SetPointValue(pointID, pointValue);
            }
            else if (treeID == TREE02 && mTalentTreeGroup02 != null)
            {
                upgradedPoint = mTalentTreeGroup02.SetPointValue(pointID, pointValue);
            }
            else if (treeID == TREE03 && mTalentTreeGroup03 != null)
            {
                upgradedPoint = mTalentTreeGroup03.SetPointValue(pointID, pointValue);
            }

            // Point ids are compared without the tree id. An open detail for the chosen point
            // shows the new level straight away.
            if (treeID != TREE04 && mDetailSubUI != null && mDetailSubUI.Active && mChosenCellId == pointID)
            {
                mDetailSubUI.RefreshTalent(pointValue);
            }

            // Outside init, the overview is rebuilt. An unlock effect is attached to the cell the
            // group returned, which is the group's signal that the point was upgraded.
            if (!init)
            {
                CollectAllProps();
                if (upgradedPoint != null)
                {
                    // The clone is parented at the cell's local origin and tracked in
                    // mUpgradeEffectList for OnDestroy.
                    GameObject clone = Core.Helpers.Helper.Asset.Instantiate(mUpgradeEffect) as GameObject;
                    clone.transform.SetParent(upgradedPoint.transform);
                    clone.transform.localPosition = Vector3.zero;
                    clone.gameObject.SetActive(true);
                    mUpgradeEffectList.Add(clone);
                }
            }

            // Runs in every case, because learnt points change the reset price and therefore
            // whether the reset button shows.
            UpdateResetBtn();
        }

        private void CollectAllProps()
        {
            // Rebuilds the overview from scratch. dic0 collects special points and dic1–dic3
            // collect trees 1–3; the free tree gives description strings.
            if (mOverviewSubUI == null)
            {
                return;
            }
            Dictionary<int, int> dic0 = new Dictionary<int, int>();
            Dictionary<int, int> dic1 = new Dictionary<int, int>();
            Dictionary<int, int> dic2 = new Dictionary<int, int>();
            Dictionary<int, int> dic3 = new Dictionary<int, int>();
            // Groups that are not wired leave their dictionary empty, and SetData still gets a
            // non-null argument for each.
            if (mTalentSpecialGroup != null)
            {
                mTalentSpecialGroup.CollectEffetAndMulti(dic0);
            }
            if (mTalentTreeGroup01 != null)
            {
                mTalentTreeGroup01.CollectEffetAndMulti(dic1);
            }
            if (mTalentTreeGroup02 != null)
            {
                mTalentTreeGroup02.CollectEffetAndMulti(dic2);
            }
            if (mTalentTreeGroup03 != null)
            {
                mTalentTreeGroup03.CollectEffetAndMulti(dic3);
            }
            List<string> freeBuffList = null;
            if (mTalentTreeGroup04 != null)
            {
                freeBuffList = mTalentTreeGroup04.CollectEffetAndMulti();
            }
            // SetData rejects null lists, so an empty list stands in when tree 4 is missing or
            // returns null.
            if (freeBuffList == null)
            {
                freeBuffList = new List<string>();
            }

            mOverviewSubUI.SetData(dic0, dic1, dic2, dic3, freeBuffList);
        }

        /// <summary>
        /// 重置天赋树
        /// </summary>
        public void ResetTalentPoints()
        {
            // Clears the local view of every tree: trees 1–3 and the specials drop their points
            // and choices, and tree 4 only drops its choice.
            if (mTalentTreeGroup01 != null)
            {
                mTalentTreeGroup01.ResetTalentTree(TREE01);
                mTalentTreeGroup01.SetChosen(null);
            }
            if (mTalentTreeGroup02 != null)
            {
                mTalentTreeGroup02.ResetTalentTree(TREE02);
                mTalentTreeGroup02.SetChosen(null);
            }
            if (mTalentTreeGroup03 != null)
            {
                mTalentTreeGroup03.ResetTalentTree(TREE03);
                mTalentTreeGroup03.SetChosen(null);
            }
            if (mTalentSpecialGroup != null)
            {
                mTalentSpecialGroup.Reset();
                mTalentSpecialGroup.SetChosen(null);
            }
            if (mTalentTreeGroup04 != null)
            {
                mTalentTreeGroup04.ClearChosen();
            }
            if (mDetailSubUI != null && mDetailSubUI.Active)
            {
                mDetailSubUI.Close();
            }
            if (mFreeDetailSubUI != null && mFreeDetailSubUI.Active)
            {
                mFreeDetailSubUI.Close();
            }
            // Clearing the overview destroys its section widgets. They are rebuilt on the next
            // SetData, and the overview is shown empty until then.
            if (mOverviewSubUI != null)
            {
                mOverviewSubUI.Reset();
                mOverviewSubUI.Active = true;
            }

            UpdateResetBtn();
        }

        /// <summary>
        /// 初始化和清除 同放一个通信
        /// </summary>
        /// <param name="TreeID"></param>
        private void QueryTreeInfo(int TreeID = TREE01)
        {
            // Tree 4 sends two events: the free tree query with strUID, and the red point query
            // with no payload. Every other id, including TREESPE (-1), sends strUID and the tree
            // id under ON_QUERY_TREE_INFO.
            var varStore = Core.Var.VarStore.CreateVarStore();
            if (TreeID == TREE04)
            {
                varStore.AddString(mGeneral.strUID);
                DispatchEvent(new Core.Event.UIEvent(ON_QUERY_FREE_TREE_INFO, varStore));
                DispatchEvent(new Core.Event.UIEvent(ON_QUERY_FREE_TALENT_REDPOINT, null));
            }
            else
            {
                varStore.AddString(mGeneral.strUID);
                varStore.AddInt(TreeID);
                DispatchEvent(new Core.Event.UIEvent(ON_QUERY_TREE_INFO, varStore));
            }
        }

        private Dictionary<int, int> GetResetPrice()
        {
            // && binds tighter than ||, so the early branch covers a null hero or a hero of level
            // 1–40. It returns a single entry {2: 0}, so the reset button still shows.
            Dictionary<int, int> costDic = new Dictionary<int, int>();
            if (mGeneral == null || mGeneral.nLevel >= 1 && mGeneral.nLevel <= 40)
            {
                costDic.Add(2, 0);
                return costDic;
            }
            // Past the early return the level is below 1 or above 40. Cells of trees 1–3 are
            // gathered; special and free cells are not priced.
            List<TalentPointCell> allPointCells = new List<TalentPointCell>();
            if (mTalentTreeGroup01 != null)
            {
                allPointCells.AddRange(mTalentTreeGroup01.TalentPointsList);
            }
            if (mTalentTreeGroup02 != null)
            {
                allPointCells.AddRange(mTalentTreeGroup02.TalentPointsList);
            }
            if (mTalentTreeGroup03 != null)
            {
                allPointCells.AddRange(mTalentTreeGroup03.TalentPointsList);
            }

            for (int i = 0; i < allPointCells.Count; i++)
            {
                if (allPointCells[i].LearntPropInfo != null)
                {
                    // Cost per learnt cell is ResetCapital.ItemVaule times CurLevel, and it
                    // applies when nLevel is at least 20. For example, value 30 at level 2 gives
                    // 60.
                    int toReset = mGeneral.nLevel >= 20 ? allPointCells[i].LearntPropInfo.ResetCapital.ItemVaule * allPointCells[i].LearntPropInfo.CurLevel : 0;
                    // Keyed by currency id. A repeat key adds to the entry and then clamps it to
                    // 100: 60 followed by 25×3 = 75 gives 135, stored as 100. The first entry for
                    // a key is stored as computed.
                    if (costDic.ContainsKey(allPointCells[i].LearntPropInfo.ResetCapital.ItemName))
                    {
                        costDic[allPointCells[i].LearntPropInfo.ResetCapital.ItemName] += toReset;
                        if (costDic[allPointCells[i].LearntPropInfo.ResetCapital.ItemName] > 100)
                        {
                            costDic[allPointCells[i].LearntPropInfo.ResetCapital.ItemName] = 100;
                        }
                    }
                    else
                    {
                        costDic.Add(allPointCells[i].LearntPropInfo.ResetCapital.ItemName, toReset);
                    }
                }
            }

            return costDic;
        }

        private void OnClickResetHandler()
        {
            // Builds a confirmation text: the base "HeroTalentTree020" plus one line per currency
            // found in the price.
            string strMsg = API.Text.GetUIString("HeroTalentTree020");
            //判断钱是否够
            Dictionary<int, int> costDic = GetResetPrice();
            string copperStr = string.Empty;
            string silverStr = string.Empty;
            // Without a running CapitalService the box shows only the base text. Key 1 is checked
            // against capitalService.Copprer and key 2 against Silver, and any other key adds
            // nothing.
            if (API.DataService.StateRunning<CapitalService>())
            {
                var capitalService = API.DataService.Get<CapitalService>();
                foreach (var value in costDic)
                {
                    switch (value.Key)
                    {
                        case 1:
                            // Chooses "HeroTalentTree023" when the cost exceeds the balance and
                            // "HeroTalentTree022" otherwise, passing the currency name, the cost
                            // and the balance.
                            copperStr = API.Text.GetUIString(value.Value > capitalService.Copprer ? "HeroTalentTree023" : "HeroTalentTree022", API.Text.GetUIString("MailPanel20"), API.Tools.CurrencyToString((long)value.Value, false), API.Tools.CurrencyToString(capitalService.Copprer, false));
                            break;
                        case 2:
                            silverStr = API.Text.GetUIString(value.Value > capitalService.Silver ? "HeroTalentTree023" : "HeroTalentTree022", API.Text.GetUIString("MailPanel21"), API.Tools.CurrencyToString((long)value.Value, false), API.Tools.CurrencyToString(capitalService.Silver, false));
                            break;
                        default:
                            break;
                    }
                }
            }

            // Appends the copper and silver lines, each possibly empty.
            strMsg = API.StringHelper.StringBuilder(strMsg, copperStr, silverStr);
            API.CommonUI.ShowMsgBox(strMsg, MessageBoxType.OK_CANCEL, ExecuteReset);
        }

        private void ExecuteReset(Core.Var.VarStore varstore = null)
        {
            // Runs only on OK. It sends ON_CLEAR_TREE with the hero's strUID alone; the local view
            // is not reset here.
            var varStore = Core.Var.VarStore.CreateVarStore();
            varStore.AddString(mGeneral.strUID);
            DispatchEvent(new Core.Event.UIEvent(ON_CLEAR_TREE, varStore));
        }

        private void OnClickOverHandler()
        {
            // Returns the side area to the overview.
            if (mDetailSubUI != null)
            {
                mDetailSubUI.Close();
            }
            if (mFreeDetailSubUI != null)
            {
                mFreeDetailSubUI.Close();
            }
            if (mOverviewSubUI != null)
            {
                mOverviewSubUI.Active = true;
            }
            // Choices in trees 1–3 and the specials are cleared only when all four groups exist,
            // so before InitSpecial has built the specials nothing is cleared.
            if (mTalentTreeGroup01 != null && mTalentTreeGroup02 != null && mTalentTreeGroup03 != null && mTalentSpecialGroup != null)
            {
                mTalentTreeGroup01.SetChosen(null);
                mTalentTreeGroup02.SetChosen(null);
                mTalentTreeGroup03.SetChosen(null);
                mTalentSpecialGroup.SetChosen(null);
            }
        }

        void OnClickUpgrade(Launch.Event.BubbleEventBase bEvent)
        {
            // Relays the sub UI payload (tree id, point id) outward behind the hero's strUID.
            Core.Event.UIEvent uiEvent = bEvent as Core.Event.UIEvent;
            if (uiEvent != null)
            {
                var uiStore = Core.Var.VarStore.CreateVarStore();
                uiStore.AddString(mGeneral.strUID);
                uiStore.Append(uiEvent.data);
                DispatchEvent(new Core.Event.UIEvent(ON_CLICK_UPGRADE, uiStore));
            }
        }

        void OnFortFreeTree(Launch.Event.BubbleEventBase bEvent)
        {
            // Relays the free cell's pointIndex outward behind the hero's strUID.
            Core.Event.UIEvent uiEvent = bEvent as Core.Event.UIEvent;
            if (uiEvent != null)
            {
                var uiStore = Core.Var.VarStore.CreateVarStore();
                uiStore.AddString(mGeneral.strUID);
                uiStore.Append(uiEvent.data);
                DispatchEvent(new Core.Event.UIEvent(ON_FORGET_FREE_TREE, uiStore));
            }
        }

        private void OnClickCloseHandler()
        {
            // Asks the panel system to close this panel.
            DispatchEvent(new Core.Event.UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// open talenttree detail panel
        /// </summary>
        private void OpenTalentPointDetail(TalentPointCell cell, bool bOnTree = true)
        {
            // Needs the tree serializer and all three tree groups. Clicks that arrive before
            // OnShow's serializer lookup or before every tree is wired do nothing.
            if (cell == null || mTalentTreeSerial == null || mDetailSubUI == null ||
                mTalentTreeGroup01 == null || mTalentTreeGroup02 == null || mTalentTreeGroup03 == null)
            {
                return;
            }

            // Layout read by PointDetailSubUI.Open in this exact order: InGeneralData, hero
            // colour, tree id, current and next PointPropInfo, current level, value count, values,
            // then prerequisite data.
            var varStore = Core.Var.VarStore.CreateVarStore();
            varStore.AddBool(mGeneral.InGeneralData);
            varStore.AddInt(mGeneral.nColor);
            varStore.AddInt(cell.TreeID);
            varStore.AddObject(cell.mPointPropInfo);
            varStore.AddObject(cell.mNextPointPropInfo);
            varStore.AddInt(cell.CurrentPoint);
            List<float> propValueList = new List<float>();
            // Only EffectType 1 entries are expanded through the prop pack serializer. Each one
            // adds all PropVaule entries of its pack, so two packs of three props give six floats.
            for (var i = 0; i < cell.PointPropInfos.Count; i++)
            {
                if (mPropPackSerial != null && cell.PointPropInfos[i].EffectType == 1)
                {
                    HeroPropPackInfo propPack = mPropPackSerial.GetProppackInfoById(cell.PointPropInfos[i].Effect);
                    if (propPack != null)
                    {
                        for (var j = 0; j < propPack.PropList.Count; j++)
                        {
                            propValueList.Add(propPack.PropList[j].PropVaule);
                        }
                    }
                }
            }
            varStore.AddInt(propValueList.Count);
            for (var j = 0; j < propValueList.Count; j++)
            {
                varStore.AddFloat(propValueList[j]);
            }

            // Point trees write the prerequisite count and Either, then one triple per
            // prerequisite cell found in the same tree: the point id, the required level, and a
            // fit flag.
            if (cell.TreeID > 0)
            {
                TalentTreeInfo talentTreeInfo = mTalentTreeSerial.GetTalentTreeInfoByPointID(cell.TreeID, cell.PointID);
                if (talentTreeInfo != null)
                {
                    varStore.AddInt(talentTreeInfo.ConditonPointID.Count);
                    varStore.AddInt(talentTreeInfo.Either);
                    TalentTreeGroup treeGroup = null;
                    if (cell.TreeID == TREE01)
                    {
                        treeGroup = mTalentTreeGroup01;
                    }
                    else if (cell.TreeID == TREE02)
                    {
                        treeGroup = mTalentTreeGroup02;
                    }
                    else if (cell.TreeID == TREE03)
                    {
                        treeGroup = mTalentTreeGroup03;
                    }
                    if (treeGroup != null)
                    {
                        for (var i = 0; i < talentTreeInfo.ConditonPointID.Count; i++)
                        {
                            var precell = treeGroup.GetTalentPointCell(talentTreeInfo.ConditonPointID[i].ItemName);
                            if (precell == null)
                            {
                                continue;
                            }

                            // The fit flag is 1 when the prerequisite's CurrentPoint reaches the
                            // required value. A requirement of 3 with 2 points gives 0, and 3
                            // points give 1.
                            int isFit = 0;
                            if (precell.CurrentPoint >= talentTreeInfo.ConditonPointID[i].ItemVaule)
                            {
                                isFit = 1;
                            }
                            varStore.AddInt(talentTreeInfo.ConditonPointID[i].ItemName);
                            varStore.AddInt(talentTreeInfo.ConditonPointID[i].ItemVaule);
                            varStore.AddInt(isFit);
                        }
                    }
                }
                else
                {
                    varStore.AddInt(0);
                }
            }
            else
            {
                varStore.AddInt(0);
            }

            // Showing the point detail hides the overview and closes the free detail, so only one
            // side view is visible.
            mDetailSubUI.Open(varStore);
            if (mOverviewSubUI != null)
            {
                mOverviewSubUI.Active = false;
            }
            if (mFreeDetailSubUI != null)
            {
                mFreeDetailSubUI.Close();
            }
        }

        private void CloseTalentPointDetail()
        {
            // Closes the point detail, used when a free cell is picked.
            if (mDetailSubUI != null)
            {
                mDetailSubUI.Close();
            }
        }

        private void UpdateResetBtn()
        {
            // The button is visible whenever GetResetPrice returns an entry. That covers every
            // hero of level 1–40 and, above that, heroes with at least one learnt cell in trees
            // 1–3.
            Dictionary<int, int> costDic = GetResetPrice();
            if (mBtnReset != null)
            {
                mBtnReset.gameObject.SetActive(costDic != null && costDic.Count > 0);
            }
        }

        private void OnClickTalentPointCell(TalentPointCell cell)
        {
            // Records the chosen id before opening the detail, so SetPointValue can refresh it.
            // The same cell is then passed to every point group, and the free tree's choice is
            // cleared.
            mChosenCellId = cell.PointID;
            OpenTalentPointDetail(cell);
            mTalentTreeGroup01.SetChosen(cell);
            mTalentTreeGroup02.SetChosen(cell);
            mTalentTreeGroup03.SetChosen(cell);

            if (mTalentTreeGroup04 != null)
            {
                mTalentTreeGroup04.ClearChosen();
            }
            if (mTalentSpecialGroup != null)
            {
                mTalentSpecialGroup.SetChosen(cell);
            }
            // Recomputes the reset button after each selection.
            UpdateResetBtn();
        }

        private void OnClickFreeTalentPointCell(FreeTalentPointCell cell)
        {
            // Ignores cells without data. Otherwise it clears every point-tree and special choice
            // and closes the point detail first.
            if (cell == null || cell.mCellData == null)
            {
                return;
            }
            CloseTalentPointDetail();
            mTalentTreeGroup01.SetChosen(null);
            mTalentTreeGroup02.SetChosen(null);
            mTalentTreeGroup03.SetChosen(null);
            if (mTalentSpecialGroup != null)
            {
                mTalentSpecialGroup.SetChosen(null);
            }

            // A learnt free cell opens its detail with the cell data as slot 0.
            if (cell.mCellData.learnt)
            {
                if (mOverviewSubUI != null)
                {
                    mOverviewSubUI.Active = false;
                }
                if (mFreeDetailSubUI != null)
                {
                    var varstore = Core.Var.VarStore.CreateVarStore();
                    varstore.AddObject(cell.mCellData);
                    mFreeDetailSubUI.Open(varstore);
                }
            }
            else
            {
                // An unlearnt cell shows the overview and dispatches ON_CLICK_FREE_TALENT_ITEM
                // with the cell itself as the payload.
                if (mOverviewSubUI != null)
                {
                    mOverviewSubUI.Active = true;
                }
                if (mFreeDetailSubUI != null)
                {
                    mFreeDetailSubUI.Close();
                }
                //选择天赋点，刷新红点
                var varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddObject(cell);
                DispatchEvent(new Core.Event.UIEvent(ON_CLICK_FREE_TALENT_ITEM, varStore));
            }
        }

        private void OnClickSpecialPointCell(TalentPointCell cell)
        {
            // Clicks on an already chosen special point are ignored. Otherwise it behaves like a
            // tree cell click, except that this handler skips the reset-button refresh.
            if (!cell.Chosen)
            {
                mChosenCellId = cell.PointID;
                OpenTalentPointDetail(cell, false);
                mTalentTreeGroup01.SetChosen(cell);
                mTalentTreeGroup02.SetChosen(cell);
                mTalentTreeGroup03.SetChosen(cell);
                if (mTalentTreeGroup04 != null)
                {
                    mTalentTreeGroup04.ClearChosen();
                }
                if (mTalentSpecialGroup != null)
                {
                    mTalentSpecialGroup.SetChosen(cell);
                }
            }
        }

        /// <summary>
        /// Side panel for one point of trees 1–3 or a special point. It shows the icon, level text,
        /// description, cost, and prerequisite rows, and raises ON_CLICK_UPGRADE with the tree and
        /// point ids.
        /// </summary>
        public class PointDetailSubUI : ISubUI
        {
            public object ViewData { get; private set; }
            private CStateImage mCostImg;
            private CText mAmountTxt;
            private CText mName;
            private CImage mFrame;
            private CImage mIcon;
            private CText mPoints;
            private CText mDesc;
            private GameObject mDemond;
            private Transform mPrefixParent;
            private GameObject mPrefixCell;
            private CText mConsumePoint;
            private Button mBtnUpgrade;

            private PointPropInfo mPointPropInfo;
            private PointPropInfo mNextPointPropInfo;
            private List<float> mPropValues;
            private int mTreeID;
            private int mEither;
            private int mnColor;
            /// <summary>
            /// Prerequisite row clones. They are destroyed at the start of every Open and on
            /// OnDestroy, so rows do not pile up.
            /// </summary>
            private List<GameObject> mPrefixCellList = new List<GameObject>();

            public PointDetailSubUI(GameObject go) : base(go)
            {
            }

            /// <summary>
            /// Caches child widgets. The upgrade click is wired only when the button exists.
            /// </summary>
            public override void OnStart()
            {
                base.OnStart();
                mCostImg = GetChild<CStateImage>("btnUpgrade/Cost");
                mAmountTxt = GetChild<CText>("btnUpgrade/Cost/Amount");
                mName = GetChild<CText>("NameBg/Name");
                mFrame = GetChild<CImage>("TalentPoint/Frame");
                mIcon = GetChild<CImage>("TalentPoint/Icon");
                mPoints = GetChild<CText>("TalentPoint/Points/CText");
                mDesc = GetChild<CText>("Effect/Desc");
                mDemond = GetChild("Prefix");
                mPrefixParent = GetChild<Transform>("Prefix/Prefix");
                mPrefixCell = GetChild("Prefix/Prefix/Cell");
                mConsumePoint = GetChild<CText>("ConsumePoint");
                mBtnUpgrade = GetChild<Button>("btnUpgrade");
                if (mBtnUpgrade != null)
                {
                    mBtnUpgrade.onClick.AddListener(OnClickUpgrade);
                }
            }

            public override void Close()
            {
                base.Close();
            }

            /// <summary>
            /// Drops the widget references, unhooks the upgrade button and destroys the
            /// prerequisite rows.
            /// </summary>
            public override void OnDestroy()
            {
                mName = null;
                mFrame = null;
                mIcon = null;
                mPoints = null;
                mDesc = null;
                mPrefixParent = null;
                mPrefixCell = null;
                mConsumePoint = null;
                mDemond = null;

                if (mBtnUpgrade != null)
                {
                    mBtnUpgrade.onClick.RemoveListener(OnClickUpgrade);
                    mBtnUpgrade = null;
                }
                ClearPrefixCells();
                base.OnDestroy();
            }

            /// <summary>
            /// Reads the store in the order OpenTalentPointDetail wrote it, using one running
            /// index. Inserting or removing a value on either side shifts every later read.
            /// </summary>
            public override void Open(Core.Var.VarStore store)
            {
                base.Open(store);
                // Rows from the previous point are removed before new ones are built.
                ClearPrefixCells();
                int index = 0;
                int fitCount = 0;//满足前提的数量
                bool inGeneralData = store.GetBool(index++);
                mnColor = store.GetInt(index++);
                mTreeID = store.GetInt(index++);
                mPointPropInfo = store.GetObject(index++) as PointPropInfo;
                mNextPointPropInfo = store.GetObject(index++) as PointPropInfo;
                int level = store.GetInt(index++);       //升级的等级需要显示升级前的等级
                mPropValues = new List<float>();
                int propsCount = store.GetInt(index++);
                for (var i = 0; i < propsCount; i++)
                {
                    mPropValues.Add(store.GetFloat(index++));
                }
                // mEither must be read before RefreshTalent, which uses it for the consume text.
                int cellCount = store.GetInt(index++);
                mEither = store.GetInt(index++);

                RefreshTalent(level);
                for (var i = 0; i < cellCount; i++)
                {
                    int pointID = store.GetInt(index++);
                    int pointLevel = store.GetInt(index++);
                    int isFit = store.GetInt(index++);
                    // fitCount totals the fit flags; each row's icon state shows its own flag.
                    fitCount += isFit;
                    CreatePrefixCell(mPrefixParent, mPrefixCell, pointID, pointLevel, isFit);
                }

                bool isEnough = RefreshMoney();

                // The point is unlocked when every prerequisite fits, or when Either is 1 and at
                // least one fits. With no prerequisites, 0 >= 0 unlocks. Two prerequisites with
                // one fit stay locked unless Either is 1.
                if (fitCount >= cellCount || mEither == 1 && fitCount > 0)
                {
                    // An unlocked point below MaxLevel can be upgraded only for a hero with
                    // InGeneralData set and enough money. A locked point greys the frame.
                    if (level < mPointPropInfo.MaxLevel)
                    {
                        mBtnUpgrade.interactable = inGeneralData && isEnough;//开启天赋界面不可升级
                    }
                    else
                    {
                        mBtnUpgrade.interactable = false;
                    }
                    mFrame.SetGray(false);
                }
                else
                {
                    mBtnUpgrade.interactable = false;
                    mFrame.SetGray(true);
                }
                RefreshTalent(level);
                SetPointPropInfo();
            }

            /// <summary>
            /// Returns false when CapitalService is not running, the money serializer is missing,
            /// or no cost is found. The cost comes from ConsumeCapital and the hero colour, and the
            /// cost text is updated as a side effect.
            /// </summary>
            bool RefreshMoney()
            {
                bool isEnough = false;
                HeroMoneySerializer heroMoneySerializer = API.Serial.GetSerializer<HeroMoneySerializer>();
                if (API.DataService.StateRunning<CapitalService>() && heroMoneySerializer != null)
                {
                    var cost = heroMoneySerializer.GetHeroMoney(mPointPropInfo.ConsumeCapital, mnColor);
                    if (cost != null)
                    {
                        var capitalService = API.DataService.Get<CapitalService>();
                        // Currency 1 is compared with capitalService.Copprer and 2 with Silver.
                        // The label shows "cost/balance" under "AllianceNation197" when affordable
                        // and "AllianceNation198" when not.
                        if (cost.ItemName == 1)//档次 1 铜币 2 银币
                        {
                            mCostImg.SetState(1);
                            isEnough = cost.ItemVaule <= capitalService.Copprer;
                            string costValueStr = API.StringHelper.StringBuilder(API.Tools.CurrencyToString((long)cost.ItemVaule, false), "/", API.Tools.CurrencyToString(capitalService.Copprer, false));
                            mAmountTxt.text = isEnough ? API.Text.GetUIString("AllianceNation197", costValueStr) : API.Text.GetUIString("AllianceNation198", costValueStr);
                        }
                        else if (cost.ItemName == 2)
                        {
                            mCostImg.SetState(2);
                            isEnough = cost.ItemVaule <= capitalService.Silver;
                            string costValueStr = API.StringHelper.StringBuilder(API.Tools.CurrencyToString((long)cost.ItemVaule, false), "/", API.Tools.CurrencyToString(capitalService.Silver, false));
                            mAmountTxt.text = isEnough ? API.Text.GetUIString("AllianceNation197", costValueStr) : API.Text.GetUIString("AllianceNation198", costValueStr);
                        }
                    }
                }
                return isEnough;
            }

            /// <summary>
            /// Redraws the icon, level text, description and cost for the given level.
            /// SetPointValue also calls it alone when the open point's level changes.
            /// </summary>
            public void RefreshTalent(int level)
            {
                mIcon.ChangeSprite(mPointPropInfo.PointIcon);
                mIcon.SetGray(level == 0);
                // With MaxLevel 5: level 0 uses "HeroTalentTree015", levels 1–4 use
                // "HeroTalentTree016", and level 5 or more uses "HeroTalentTree017".
                string strMsg = "HeroTalentTree015";
                if (level > 0 && level < mPointPropInfo.MaxLevel)
                {
                    strMsg = "HeroTalentTree016";
                }
                else if (level >= mPointPropInfo.MaxLevel)
                {
                    strMsg = "HeroTalentTree017";
                }
                mPoints.text = API.Text.GetUIString(strMsg, level, mPointPropInfo.MaxLevel);
                // The description key follows "PointProp{PointID}_{level}_Desc", so point 12 at
                // level 2 reads "PointProp12_2_Desc".
                mDesc.text = API.Text.GetUIString(API.StringHelper.StringBuilder("PointProp", mPointPropInfo.PointID, "_", level, "_Desc"));
                bool isEnough = RefreshMoney();
                // At max level the upgrade button and prerequisite block are hidden and the
                // consume text is "HeroTalentTree019". Below max level they show, and the text
                // depends on Either.
                if (level >= mPointPropInfo.MaxLevel)
                {
                    mBtnUpgrade.gameObject.SetActive(false);
                    mDemond.SetActive(false);
                    mConsumePoint.text = API.Text.GetUIString("HeroTalentTree019");
                }
                else
                {
                    mBtnUpgrade.gameObject.SetActive(true);
                    mDemond.SetActive(true);
                    if (mEither == 1)
                    {
                        mConsumePoint.text = API.Text.GetUIString("HeroTalentTree021");
                    }
                    else
                    {
                        mConsumePoint.text = string.Empty;
                    }
                }
            }

            void SetPointPropInfo()
            {
                mName.text = API.Text.GetUIString(API.StringHelper.StringBuilder("PointProp", mPointPropInfo.PointID, "_Name"));
            }

            /// <summary>
            /// Clones the row template under the prefix parent and tracks it for ClearPrefixCells.
            /// Missing template or parent adds nothing.
            /// </summary>
            void CreatePrefixCell(Transform parent, GameObject cellModel, int pointID, int level, int fit)
            {
                if (parent == null || cellModel == null)
                {
                    return;
                }
                var obj = GameObject.Instantiate(cellModel);
                obj.transform.SetParent(parent);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                obj.SetActive(true);
                mPrefixCellList.Add(obj);
                // The label shows the prerequisite's "PointProp{id}_Name" and its required level
                // through "HeroTalentTree010". The icon state is the fit flag, 0 or 1.
                var text = obj.GetComponent<CText>();
                var icon = obj.GetComponentInChildren<CStateImage>();
                if (text != null && icon != null)
                {
                    text.text = API.Text.GetUIString("HeroTalentTree010", API.Text.GetUIString(API.StringHelper.StringBuilder("PointProp", pointID, "_Name")), level);
                    icon.SetState(fit);
                }
            }

            //清理前提天赋
            void ClearPrefixCells()
            {
                // Destroys all tracked rows, skipping entries already gone, then empties the list.
                for (var i = 0; i < mPrefixCellList.Count; i++)
                {
                    if (mPrefixCellList[i] != null)
                    {
                        GameObject.Destroy(mPrefixCellList[i]);
                    }
                }
                mPrefixCellList.Clear();
            }

            /// <summary>
            /// Sends the stored tree id and PointID; the panel adds the hero id when it relays the
            /// event.
            /// </summary>
            private void OnClickUpgrade()
            {
                if (mPointPropInfo == null)
                {
                    return;
                }
                HeroMoneySerializer heroMoneySerializer = API.Serial.GetSerializer<HeroMoneySerializer>();
                var varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddInt(mTreeID);
                varStore.AddInt(mPointPropInfo.PointID);
                DispatchEvent(new Core.Event.UIEvent(ON_CLICK_UPGRADE, varStore));
            }
        }

        /// <summary>
        /// Side panel for a learnt free talent. It shows name, colour background, icon and
        /// description from the cell data, and raises ON_FORGET_FREE_TREE with the cell's
        /// pointIndex.
        /// </summary>
        public class FreeDetailSubUI : ISubUI
        {
            public object ViewData { get; private set; }

            private CText mName;
            private CImage mFrame;
            private CRawImage mIcon;
            private CImage mIcon2;
            private CRawImage mColorImgBg;
            private CText mPoints;
            private CText mDesc;

            private CText mConsumePoint;
            private CButton mBtnSwitch;
            private CButton mBtnForget;

            private FreeTalentPointCellData mCellData;

            public FreeDetailSubUI(GameObject go) : base(go)
            {

            }

            /// <summary>
            /// Both buttons are wired only when present; btnSwitch is wired to OnClickSwitch.
            /// </summary>
            public override void OnStart()
            {
                base.OnStart();
                mName = GetChild<CText>("NameBg/Name");
                mFrame = GetChild<CImage>("TalentPoint/Frame");
                mIcon = GetChild<CRawImage>("TalentPoint/Mask/Icon");
                mColorImgBg = GetChild<CRawImage>("TalentPoint/Mask/Bg");
                mIcon2 = GetChild<CImage>("TalentPoint/Mask/Icon2");
                mPoints = GetChild<CText>("TalentPoint/Points/CText");
                mDesc = GetChild<CText>("Effect/Desc");

                mConsumePoint = GetChild<CText>("ConsumePoint");
                mBtnSwitch = GetChild<CButton>("btnSwitch");
                if (mBtnSwitch != null)
                {
                    mBtnSwitch.onClick.AddListener(OnClickSwitch);
                }
                mBtnForget = GetChild<CButton>("btnForget");
                if (mBtnForget != null)
                {
                    mBtnForget.onClick.AddListener(OnClickForget);
                }
            }

            public override void Close()
            {
                base.Close();
            }

            public override void OnDestroy()
            {
                mName = null;
                mFrame = null;
                mColorImgBg = null;
                mIcon = null;
                mPoints = null;
                mDesc = null;
                mConsumePoint = null;

                if (mBtnForget != null)
                {
                    mBtnForget.onClick.RemoveListener(OnClickForget);
                    mBtnForget = null;
                }
                if (mBtnSwitch != null)
                {
                    mBtnSwitch.onClick.RemoveListener(OnClickSwitch);
                    mBtnSwitch = null;
                }

                base.OnDestroy();
            }

            /// <summary>
            /// Slot 0 must hold the FreeTalentPointCellData. With null data the widgets keep their
            /// previous content.
            /// </summary>
            public override void Open(Core.Var.VarStore store)
            {
                base.Open(store);
                int index = 0;
                mCellData = store.GetObject(index++) as FreeTalentPointCellData;
                if (mCellData == null)
                {
                    return;
                }
                // Name and images come from the SuperItemSer entry for dfreeItemInfo.ID. The
                // description comes from dfreeItemInfo.Des even when that lookup fails.
                var freeTalentInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mCellData.dfreeItemInfo.ID);
                if (freeTalentInfo != null)
                {
                    mName.text = API.Text.GetUIString("UI_FreeTalent_13", API.Text.GetNameString(freeTalentInfo.Name));
                    API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, freeTalentInfo.ImgBg);

                    // Names containing "SkillTyp" show IconPic as a sprite on mIcon2; other names
                    // show it as a raw image on mIcon. Exactly one of the two is active.
                    if (!freeTalentInfo.Name.Contains("SkillTyp"))
                    {
                        mIcon.gameObject.SetActive(true);
                        mIcon2.gameObject.SetActive(false);
                        API.UITools.SetRawImage(mIcon, Define.ResourceDefine.HeroTalentTreeIconPath, freeTalentInfo.IconPic);
                    }
                    else
                    {
                        mIcon.gameObject.SetActive(false);
                        mIcon2.gameObject.SetActive(true);
                        mIcon2.ChangeSprite(freeTalentInfo.IconPic);
                    }
                }

                mDesc.text = API.Text.GetUIString(mCellData.dfreeItemInfo.Des);
            }

            private void OnClickSwitch()
            {
            }

            /// <summary>
            /// Sends only the cell's pointIndex. Without an opened cell nothing is sent.
            /// </summary>
            private void OnClickForget()
            {
                if (mCellData == null)
                {
                    return;
                }
                var store = Core.Var.VarStore.CreateVarStore();
                store.AddInt(mCellData.pointIndex);
                DispatchEvent(new Core.Event.UIEvent(ON_FORGET_FREE_TREE, store));
            }
        }

        /// <summary>
        /// Overview of everything learnt. It has four stacked sections, one each for trees 1–3 and
        /// the free tree, each holding one PropAttriSubUI text, and the scroll content height is
        /// resized to fit them.
        /// </summary>
        public class PropOverViewSubUI : ISubUI
        {
            private const float height = 51.5f;
            private GameObject mPropAttri;
            private RectTransform mTalentTypeRect1;
            private RectTransform mTalentTypeRect2;
            private RectTransform mTalentTypeRect3;
            private RectTransform mTalentTypeRect4;
            private RectTransform mSubAttrisTrans1;
            private RectTransform mSubAttrisTrans2;
            private RectTransform mSubAttrisTrans3;
            private RectTransform mSubAttrisTrans4;
            private RectTransform mContent;
            private BufferSerializer mBufferSer;
            private HeroPropPackSerializer mPropPackSerial;
            private PropAttriSerializer mPropAttriSerial;

            /// <summary>
            /// Section widgets keyed "1" to "4". They are created on the first SetData and only
            /// have their text replaced afterwards, until Reset or OnDestroy clears them.
            /// </summary>
            private Dictionary<string, PropAttriSubUI> mPropUIDic = new Dictionary<string, PropAttriSubUI>();

            public PropOverViewSubUI(GameObject go) : base(go)
            {
            }

            /// <summary>
            /// Caches the section rects and the serializers. SetData does nothing while any of the
            /// three serializers is missing.
            /// </summary>
            public override void OnStart()
            {
                base.OnStart();
                mPropAttri = GetChild("PropAttri");
                mContent = GetChild<RectTransform>("Content");
                mTalentTypeRect1 = GetChild<RectTransform>("Content/TalentType1");
                mTalentTypeRect2 = GetChild<RectTransform>("Content/TalentType2");
                mTalentTypeRect3 = GetChild<RectTransform>("Content/TalentType3");
                mTalentTypeRect4 = GetChild<RectTransform>("Content/TalentType4");
                mSubAttrisTrans1 = GetChild<RectTransform>("Content/TalentType1/SubAttris");
                mSubAttrisTrans2 = GetChild<RectTransform>("Content/TalentType2/SubAttris");
                mSubAttrisTrans3 = GetChild<RectTransform>("Content/TalentType3/SubAttris");
                mSubAttrisTrans4 = GetChild<RectTransform>("Content/TalentType4/SubAttris");
                mPropPackSerial = API.Serial.GetSerializer<HeroPropPackSerializer>();
                mPropAttriSerial = API.Serial.GetSerializer<PropAttriSerializer>();
                mBufferSer = API.Serial.GetSerializer<BufferSerializer>();
            }

            public override void Open(Core.Var.VarStore store)
            {
                base.Open(store);
            }

            /// <summary>
            /// Turns each effect dictionary into description strings and lays the sections out. Any
            /// null argument leaves the overview unchanged.
            /// </summary>
            public void SetData(Dictionary<int, int> EffectAndMultiDic0, Dictionary<int, int> EffectAndMultiDic1, Dictionary<int, int> EffectAndMultiDic2, Dictionary<int, int> EffectAndMultiDic3, List<string> freeBuffDesList)
            {
                if (mPropPackSerial == null || mPropAttriSerial == null || mBufferSer == null)
                {
                    return;
                }
                if (EffectAndMultiDic0 == null || EffectAndMultiDic1 == null || EffectAndMultiDic2 == null || EffectAndMultiDic3 == null
                    || freeBuffDesList == null)
                {
                    return;
                }

                // Dictionary 0 holds the special points. Its strings are built here, but
                // SetPropValues gives sections only to dictionaries 1–3 and the free list.
                List<string> propValueDic0 = CollectProps(EffectAndMultiDic0);
                List<string> propValueDic1 = CollectProps(EffectAndMultiDic1);
                List<string> propValueDic2 = CollectProps(EffectAndMultiDic2);
                List<string> propValueDic3 = CollectProps(EffectAndMultiDic3);

                SetPropValues(propValueDic0, propValueDic1, propValueDic2, propValueDic3, freeBuffDesList);
            }

            /// <summary>
            /// Each key and value pair becomes the key "PointProp{key}_{value}_Desc", looked up as
            /// UI text. For example, 7→3 reads "PointProp7_3_Desc". Order follows the dictionary's
            /// enumeration.
            /// </summary>
            private List<string> CollectProps(Dictionary<int, int> effectAndMultiDic)
            {
                List<string> propValueDic = new List<string>();

                foreach (KeyValuePair<int, int> kvp in effectAndMultiDic)
                {
                    propValueDic.Add(API.Text.GetUIString(API.StringHelper.StringBuilder("PointProp", kvp.Key, "_", kvp.Value, "_Desc")));
                }

                return propValueDic;
            }

            /// <summary>
            /// Each entry is passed through GetBuffString and one parenthesised span is cut out.
            /// The results are joined with CRLF, and the last line ends with one as well.
            /// </summary>
            private string PropValuesToString(List<string> propValueDic)
            {
                string valueStr = string.Empty;
                string tempStr;
                int removeStart;
                int removeEnd;
                foreach (string key in propValueDic)
                {
                    tempStr = API.Text.GetBuffString(key);
                    // Both searches start at index 6. In "Attack +10 (base)", "(" is at 11 and ")"
                    // at 16, so Remove(11, 6) leaves "Attack +10 ". Text without both marks is
                    // kept whole.
                    removeStart = tempStr.IndexOf("(", 6);
                    removeEnd = tempStr.IndexOf(")", 6);
                    if (removeStart > 0 && removeEnd > 0)
                    {
                        tempStr = tempStr.Remove(removeStart, removeEnd - removeStart + 1);
                    }
                    valueStr = API.StringHelper.StringBuilder(valueStr, tempStr, "\r\n");
                }
                return valueStr;
            }

            /// <summary>
            /// Fills or creates the four sections in order, adding up the content height as it
            /// goes.
            /// </summary>
            void SetPropValues(List<string> propValueDic0, List<string> propValueDic1, List<string> propValueDic2, List<string> propValueDic3, List<string> freeBuffDesList)
            {
                string propValueStr1 = PropValuesToString(propValueDic1);
                string propValueStr2 = PropValuesToString(propValueDic2);
                string propValueStr3 = PropValuesToString(propValueDic3);
                string freeBuffDesStr = PropValuesToString(freeBuffDesList);
                float tempHeight = 0;
                PropAttriSubUI tempAttri;

                // An existing section adds its text's preferred height plus 50 (40 for section 2).
                // A newly created one adds a flat 50. With heights 60, 40, 20 and 30 all existing,
                // the total is 110 + 80 + 70 + 80 = 340.
                if (mPropUIDic.TryGetValue("1", out tempAttri))
                {
                    tempAttri.SetPropValue(propValueStr1, propValueDic1.Count);
                    tempHeight += tempAttri.PreferredHeight + 50f;
                }
                else
                {
                    CreatePropAttriSubUI(propValueStr1, 1, propValueDic1.Count);
                    tempHeight += 50f;
                }

                if (mPropUIDic.TryGetValue("2", out tempAttri))
                {
                    tempAttri.SetPropValue(propValueStr2, propValueDic2.Count);
                    tempHeight += tempAttri.PreferredHeight + 40f;
                }
                else
                {
                    CreatePropAttriSubUI(propValueStr2, 2, propValueDic2.Count);
                    tempHeight += 50f;
                }

                if (mPropUIDic.TryGetValue("3", out tempAttri))
                {
                    tempAttri.SetPropValue(propValueStr3, propValueDic3.Count);
                    tempHeight += tempAttri.PreferredHeight + 50f;
                }
                else
                {
                    CreatePropAttriSubUI(propValueStr3, 3, propValueDic3.Count);
                    tempHeight += 50f;
                }

                if (mPropUIDic.TryGetValue("4", out tempAttri))
                {
                    tempAttri.SetPropValue(freeBuffDesStr, freeBuffDesList.Count);
                    tempHeight += tempAttri.PreferredHeight + 50f;
                }
                else
                {
                    CreatePropAttriSubUI(freeBuffDesStr, 4, freeBuffDesList.Count);
                    tempHeight += 50f;
                }
                // Places sections 2–4 below section 1 from the preferred heights stored in
                // mPropUIDic, using section 1's y as it stands at this point.
                SetTalentTypePos(mTalentTypeRect2, 2);
                SetTalentTypePos(mTalentTypeRect3, 3);
                SetTalentTypePos(mTalentTypeRect4, 4);
                // Only the height of the content changes; its width keeps its prefab value.
                mContent.sizeDelta = new Vector2(mContent.sizeDelta.x, tempHeight);
                // Section 1 uses section 2's x and is moved up by half the total height less 24. A
                // total of 340 gives y = 146.
                mTalentTypeRect1.anchoredPosition = new Vector2(mTalentTypeRect2.anchoredPosition.x, tempHeight / 2 - 24f);
            }

            /// <summary>
            /// Scales a raw value by property name. For example, CarryResMul 2500 becomes 0.25,
            /// WounderRateAdd 250 becomes 2.5, and BuildSpeedPlus 50 becomes 5; other names pass
            /// through.
            /// </summary>
            float SpecialConvert(string name, float value)
            {
                switch (name)
                {
                    case "WounderRateAdd":
                        return value / 100;
                    case "CarryResMul":
                    case "SiegeRatioMul":
                        return value / 10000;
                    case "BuildSpeedPlus":
                        return value / 10;
                    default:
                        return value;
                }
            }

            /// <summary>
            /// Clones the PropAttri template, opens it with the text and line count, and parents it
            /// under the section's SubAttris rect.
            /// </summary>
            void CreatePropAttriSubUI(string content, int type, int propCount)
            {
                var attri = GameObject.Instantiate(mPropAttri);
                var comp = new PropAttriSubUI(attri);
                RectTransform parent = null;
                switch (type)
                {
                    case 1:
                        parent = mSubAttrisTrans1;
                        break;
                    case 2:
                        parent = mSubAttrisTrans2;
                        break;
                    case 3:
                        parent = mSubAttrisTrans3;
                        break;
                    case 4:
                        parent = mSubAttrisTrans4;
                        break;
                    default:
                        break;
                }
                if (parent != null)
                {
                    var propStore = Core.Var.VarStore.CreateVarStore();
                    propStore.AddString(content);
                    propStore.AddInt(propCount);
                    comp.Open(propStore);
                    attri.transform.SetParent(parent);
                    attri.transform.localRotation = Quaternion.identity;
                    attri.transform.localScale = Vector3.one;
                    attri.transform.localPosition = Vector3.zero;

                    // Registers the widget under the section's string key, so later SetData calls
                    // update it in place.
                    switch (type)
                    {
                        case 1:
                            mPropUIDic.Add("1", comp);
                            break;
                        case 2:
                            mPropUIDic.Add("2", comp);
                            break;
                        case 3:
                            mPropUIDic.Add("3", comp);
                            break;
                        case 4:
                            mPropUIDic.Add("4", comp);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // For an unknown type the sub UI is torn down and nothing is registered.
                    comp.OnDestroy();
                }
            }

            /// <summary>
            /// Positions one section from section 1's y and the heights of sections 1–3, with a
            /// 40-unit gap per section. With Y 146 and heights 60, 40 and 20, section 2 goes to 46,
            /// section 3 to -34 and section 4 to -94.
            /// </summary>
            void SetTalentTypePos(RectTransform rectTrans, int type)
            {
                float height0 = 0;
                float height1 = 0;
                float height2 = 0;
                PropAttriSubUI tempAttri;

                if (mPropUIDic.TryGetValue("1", out tempAttri))
                {
                    height0 = tempAttri.PreferredHeight;
                }

                if (mPropUIDic.TryGetValue("2", out tempAttri))
                {
                    height1 = tempAttri.PreferredHeight;
                }

                if (mPropUIDic.TryGetValue("3", out tempAttri))
                {
                    height2 = tempAttri.PreferredHeight;
                }

                // Keeps the section's local x and replaces only y, then writes both as
                // anchoredPosition.
                float Y = mTalentTypeRect1.anchoredPosition.y;
                Vector3 pos = Vector3.zero;

                switch (type)
                {
                    case 2:
                        pos = rectTrans.localPosition;
                        pos.y = Y - height0 - 40; ;
                        rectTrans.anchoredPosition = pos;
                        break;
                    case 3:
                        pos = rectTrans.localPosition;
                        pos.y = Y - (height0 + height1) - 80; ;
                        rectTrans.anchoredPosition = pos;
                        break;
                    case 4:
                        pos = rectTrans.localPosition;
                        pos.y = Y - (height0 + height1 + height2) - 120; ;
                        rectTrans.anchoredPosition = pos;
                        break;
                    default:
                        break;
                }
            }

            public override void Close()
            {
                base.Close();
            }

            /// <summary>
            /// Clears the rect and serializer references, then destroys every section widget
            /// through ClearPropAttris.
            /// </summary>
            public override void OnDestroy()
            {
                mTalentTypeRect1 = null;
                mTalentTypeRect2 = null;
                mTalentTypeRect3 = null;
                mTalentTypeRect4 = null;
                mSubAttrisTrans1 = null;
                mSubAttrisTrans2 = null;
                mSubAttrisTrans3 = null;
                mSubAttrisTrans4 = null;

                if (mPropPackSerial != null)
                {
                    mPropPackSerial = null;
                }
                if (mPropAttriSerial != null)
                {
                    mPropAttriSerial = null;
                }
                ClearPropAttris();
                base.OnDestroy();
            }

            /// <summary>
            /// Destroys all section widgets, so the next SetData rebuilds them. ResetTalentPoints
            /// uses this after a talent reset.
            /// </summary>
            public void Reset()
            {
                ClearPropAttris();
            }

            /// <summary>
            /// Tears down each sub UI and its GameObject, then empties the dictionary.
            /// </summary>
            void ClearPropAttris()
            {
                if (mPropUIDic != null)
                {
                    foreach (var key in mPropUIDic.Values)
                    {
                        key.OnDestroy();
                        GameObject.Destroy(key.gameObject);
                    }
                }
                mPropUIDic.Clear();
            }

            /// <summary>
            /// One section's text block. Its height is set from the line count, and layout reads
            /// its preferred height.
            /// </summary>
            public class PropAttriSubUI : ISubUI
            {
                private CText mTxtProp;

                public PropAttriSubUI(GameObject go) : base(go)
                {
                }

                /// <summary>
                /// Text-driven height that SetPropValues and SetTalentTypePos use for stacking. It
                /// needs OnStart to have found the "Value" child.
                /// </summary>
                public float PreferredHeight
                {
                    get
                    {
                        return mTxtProp.preferredHeight;
                    }
                }

                public override void OnStart()
                {
                    base.OnStart();
                    mTxtProp = GetChild<CText>("Value");
                }

                /// <summary>
                /// Slot 0 is the text and slot 1 the line count, in the order CreatePropAttriSubUI
                /// adds them.
                /// </summary>
                public override void Open(Core.Var.VarStore store)
                {
                    base.Open(store);
                    string content = store.GetString(0);
                    int propCount = store.GetInt(1);

                    SetPropValue(content, propCount);
                }

                public void SetPropValue(string content, int propCount)
                {
                    mTxtProp.text = content;
                    // Each line gets 20 units. Integer division centres the block with a +26
                    // offset, so 3 lines give height 60 and y = -30 + 26 = -4, and 0 lines give
                    // height 0 and y = 26.
                    int height = propCount * 20;
                    mTxtProp.rectTransform.sizeDelta = new Vector2(mTxtProp.rectTransform.sizeDelta.x, propCount * 20);
                    mTxtProp.rectTransform.anchoredPosition = new Vector2(mTxtProp.rectTransform.anchoredPosition.x, (-height / 2) + 26);
                }

                public override void Close()
                {
                    base.Close();
                }

                public override void OnDestroy()
                {
                    mTxtProp = null;
                    base.OnDestroy();
                }
            }
        }
    }
}
