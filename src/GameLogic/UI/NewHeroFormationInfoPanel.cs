/*
 * Shows one general's formations. The right side is a toggle list built from nFormationIDArr, and
 * the left side shows the selected formation's name, picture, texts and up to five station slots.
 * Changing the tab selects the matching formation, refreshes the details and the FormationShow
 * view, and closes the upgrade sub-panel. The upgrade button opens NewFormationUpgradeSubPanel
 * with the selected formation id and the General. Selection events from the sub-panel update the
 * details here, its switch and reset events are passed on to this panel's listeners, and its close
 * and reset events close the whole panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;


namespace Civilization.GameLogic.UI
{
    public class NewHeroFormationInfoPanel : IPanel
    {
        /// <summary>
        /// Five station slots under bottom. ShowFormationInfo turns on as many as the formation has
        /// nodes and hides the rest.
        /// </summary>
        private GameObject[] mPairs;

        private CButton mMaskBtn;
        // top
        private CText mTitle;           // 标题
        private CRawImage mPhoto;        // 图片
        private CText mDesc;            // 描述文字（关于武将）
        private CText mEffectDesc;          // 效果描述
        private CText mRequireDesc;         // 穿戴条件描述
        private Button mBtnClose;        // 关闭按钮
        private CButton mUpgradeBtn;     //升级按钮
        /// <summary>
        /// 右侧阵法列表
        /// </summary>
        LoopVerticalScrollRect mFormationScroll;
        /// <summary>
        /// 兵种阵形列表
        /// </summary>
        CToggleGroup mFormationToggleGroup;
        /// <summary>
        /// 兵种阵形展示
        /// </summary>
        FormationShow mFormationShow;
        /// <summary>
        /// 兵种阵形升级
        /// </summary>
        GameObject mFormationUpgradeObj;

        /// <summary>
        /// Created in OnStart around the FormationList object and destroyed first in OnDestroy.
        /// </summary>
        NewFormationUpgradeSubPanel mNewFormationUpgradeSubPanel;

        /// <summary>
        /// 武将
        /// </summary>
        General mGeneral;
        /// <summary>
        /// 当前显示的阵形信息
        /// </summary>
        List<DFormationInfo> mAllFormationInfoList;
        /// <summary>
        /// 当前TAB
        /// </summary>
        public int Tab
        {
            get { return mTab; }
            private set
            {
                mTab = value;
                // The index points into mAllFormationInfoList, which follows the order of the
                // general's nFormationIDArr. An index past the end changes only mTab, and the
                // sub-panel is still closed.
                if (mAllFormationInfoList != null && mAllFormationInfoList.Count > value)
                {
                    //当前选中的
                    mSelFormationInfo = mAllFormationInfoList[value];
                    if (mSelFormationInfo != null)
                        ShowFormationInfo(mSelFormationInfo);
                    if (mSelFormationInfo != null)
                    {
                        if (mFormationShow != null)
                        {
                            // FormationShow may have been hidden by OnClickUpgrade, so it is
                            // turned back on whenever a tab is chosen.
                            mFormationShow.gameObject.SetActive(true);
                            //显示选中的阵形
                            mFormationShow.ShowFormationInfo(mSelFormationInfo);
                        }
                        ShowFormationInfo(mSelFormationInfo);
                    }
                }
                //关闭阵形升级面板
                if (mNewFormationUpgradeSubPanel != null)
                    mNewFormationUpgradeSubPanel.Close();
            }
        }
        private DFormationInfo mSelFormationInfo;
        private int mTab;

        public NewHeroFormationInfoPanel()
            : base("NewHeroFormationInfoPanel", true)
        { }

        public override void OnStart()
        {
            // The array length caps the stations shown at five.
            mPairs = new GameObject[5];
            mPairs[0] = GetChild("bottom/pair0");
            mPairs[1] = GetChild("bottom/pair1");
            mPairs[2] = GetChild("bottom/pair2");
            mPairs[3] = GetChild("bottom/pair3");
            mPairs[4] = GetChild("bottom/pair4");

            mTitle = GetChild<CText>("Title");
            mPhoto = GetChild<CRawImage>("Photo");
            mDesc = GetChild<CText>("Desc");
            mEffectDesc = GetChild<CText>("EffectDesc");
            mRequireDesc = GetChild<CText>("RequireDesc");

            mBtnClose = this.GetChild<Button>("BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mUpgradeBtn = GetChild<CButton>("FormationShow/UpgradeBtn");
            mUpgradeBtn.onClick.AddListener(OnClickUpgrade);

            mFormationScroll = GetChild<LoopVerticalScrollRect>("TabGroup/RightSoldierTypeScroll");
            // Rows use NewHeroFormationCell, so the objects filled in must be
            // NewHeroFormationCellClass.
            mFormationScroll.SetCellClass<NewHeroFormationCell>();

            mFormationToggleGroup = GetChild<CToggleGroup>("TabGroup");
            // Toggle changes set Tab through OnToggleGroupChanged.
            mFormationToggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);

            GameObject mFormationShowObj = GetChild("FormationShow");
            if (mFormationShowObj != null)
            {
                // Reuses a FormationShow already on the object or adds one, then initialises it
                // here.
                mFormationShow = mFormationShowObj.GetComponent<FormationShow>();
                if (mFormationShow == null)
                {
                    mFormationShow = mFormationShowObj.AddComponent<FormationShow>();
                }
                mFormationShow.Init();
            }
            //升级相关
            mFormationUpgradeObj = GetChild("FormationList");
            // The sub-panel is built even if FormationList is missing, but only a found object is
            // hidden. It stays hidden until the upgrade button is pressed.
            mNewFormationUpgradeSubPanel = new NewFormationUpgradeSubPanel(mFormationUpgradeObj);
            if (mFormationUpgradeObj != null)
            {
                mFormationUpgradeObj.SetActive(false);
            }
            // SEL_FORMATION from the sub-panel updates the details here. Close, switch and reset
            // each have their own handler below.
            mNewFormationUpgradeSubPanel.AddEventListener(NewFormationUpgradeSubPanel.FormationCellClass.SEL_FORMATION, OnSelUpgradeFormation);
            mNewFormationUpgradeSubPanel.AddEventListener(NewFormationUpgradeSubPanel.OnCloseFormationUp, OnClickCloseFormationUpgrade);
            mNewFormationUpgradeSubPanel.AddEventListener(NewFormationUpgradeSubPanel.OnSwitchFormation, OnSwitchFormation);
            mNewFormationUpgradeSubPanel.AddEventListener(NewFormationUpgradeSubPanel.OnResetFormation, OnResetFormationHandler);
            mMaskBtn = GetChild<CButton>("Bg");
            // Clicking the background also closes the panel.
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(null);
            // The caller must pass the General as the first object. base.OnShow is given null
            // rather than this store.
            General general = varStore.GetObject() as General;
            // The list is rebuilt while Tab still holds the previous value, so the row marked
            // selected in the cell data is the old tab's row.
            UpdateFormationTab(general);
            if (mFormationToggleGroup != null)
            {
                // Selecting toggle 0 and then setting Tab to 0 makes the first formation the one
                // shown.
                mFormationToggleGroup.SelectedIndex(0);
            }
            Tab = 0;
        }

        void OnToggleGroupChanged(CToggle toggle)
        {
            if (toggle == null)
                return;
            // ToggleIndex is the index each cell gave its toggle in SetData, so it lines up with
            // mAllFormationInfoList.
            Tab = toggle.ToggleIndex;
        }

        /// <summary>
        /// 更新兵种阵形
        /// </summary>
        /// <param name="general">武将信息</param>
        /// <param name="beforeFormationID">之前的兵种阵形ID</param>
        /// <param name="afterFormationID">之后的兵种阵形ID</param>
        public void UpdateFormationTab(General general, int beforeFormationID = 0, int afterFormationID = 0)
        {
            mGeneral = general;
            // Without a serializer or a General nothing is rebuilt, although mGeneral has already
            // been replaced.
            DFormationSer fFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            if (fFormationSer == null || mGeneral == null)
                return;
            int[] arr = mGeneral.nFormationIDArr;
            List<NewHeroFormationCellClass> classList = new List<NewHeroFormationCellClass>();
            mAllFormationInfoList = new List<DFormationInfo>();
            // Each id is looked up and kept in id order. Tab and the cells both skip a null entry.
            for (int i = 0; i < arr.Length; i++)
            {
                DFormationInfo formationInfo = fFormationSer.GetFormationById(arr[i]);
                mAllFormationInfoList.Add(formationInfo);
                // Only the row for afterFormationID plays the effect, and only when it differs
                // from beforeFormationID. For example, before 3 and after 7 with ids {3, 7} flags
                // the second row, while the defaults 0 and 0 flag none.
                bool isAfterFormationState = (afterFormationID == arr[i]) && (beforeFormationID != afterFormationID);
                classList.Add(new NewHeroFormationCellClass(formationInfo, i == Tab, isAfterFormationState));
            }
            mFormationScroll.SetObjectsToFill(new System.Collections.ArrayList(classList));
            mFormationScroll.RefreshCells();
        }
        /// <summary>
        /// 显示兵种阵形信息
        /// </summary>
        /// <param name="formationInfo">兵种阵形数据</param>
        void ShowFormationInfo(DFormationInfo formationInfo)
        {
            mTitle.text = API.Text.GetUIString(formationInfo.Name);
            mDesc.text = API.Text.GetUIString(formationInfo.Desc);
            mEffectDesc.text = API.Text.GetUIString(formationInfo.Effect);
            mRequireDesc.text = API.Text.GetUIString(formationInfo.Require);
            API.UITools.SetRawImage(mPhoto, ResourceDefine.FormationPath, formationInfo.TextureName);
            // The upgrade button appears only when CanSwitchFormation equals 1 and the general is
            // level 61 or higher. mGeneral must be set, which UpdateFormationTab does first.
            mUpgradeBtn.gameObject.SetActive(formationInfo.CanSwitchFormation == 1 && mGeneral.nLevel >= 61);
            // When Arrays is null, the slots keep whatever the previous formation set.
            if (formationInfo.Arrays != null)
            {
                DFormationInfo.NodeInfo[] nodes = formationInfo.Arrays;
                for (int i = 0; i < mPairs.Length; i++)
                {
                    // For example, three nodes fill slots 0 to 2 and hide slots 3 and 4. Nodes
                    // past the fifth are not shown.
                    if (i < nodes.Length)
                    {
                        var node = nodes[i];
                        mPairs[i].SetActive(true);
                        SetPairInfo(mPairs[i], node, node.SoldierType);
                    }
                    else
                    {
                        mPairs[i].SetActive(false);
                    }
                }
            }
        }

        private void SetPairInfo(GameObject parent, DFormationInfo.NodeInfo point, string soldierType)
        {
            CText text = API.UITools.GetChild<CText>("Text", parent);
            text.text = API.Text.GetUIString(point.StationName);
            CImage icon = API.UITools.GetChild<CImage>("Icon", parent);
            // An empty soldier type leaves the icon's earlier sprite. Otherwise the sprite name is
            // SoldierType_ followed by the type, drawn at native size.
            if (soldierType != string.Empty)
            {
                icon.ChangeSprite(API.StringHelper.StringBuilder("SoldierType_", soldierType));
                //图标固定大小
                icon.SetNativeSize();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The sub-panel is torn down first, then each listener is removed and its field
            // nulled. FormationShow gets its own OnDestroy before the base call.
            if (mNewFormationUpgradeSubPanel != null)
            {
                mNewFormationUpgradeSubPanel.OnDestroy();
                mNewFormationUpgradeSubPanel = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mFormationScroll != null)
            {
                mFormationScroll.ClearCells();
                mFormationScroll.RemoveEventListeners();
                mFormationScroll = null;
            }

            if (mFormationToggleGroup != null)
            {
                mFormationToggleGroup.OnNotifyToggleOnEvent.RemoveAllListeners();
                mFormationToggleGroup = null;
            }

            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }
            if (mFormationShow != null)
                mFormationShow.OnDestroy();
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            // Closing is requested from the owner through UIEVENT_CLOSE; the panel does not hide
            // itself here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 展示阵法升级面板
        /// </summary>
        void OnClickUpgrade()
        {
            // Swaps the FormationShow view for the upgrade list, and a formation must already be
            // selected. The id-then-General order matches what NewFormationUpgradeSubPanel.Open
            // reads.
            mFormationShow.gameObject.SetActive(false);
            mFormationUpgradeObj.SetActive(true);
            VarStore param = VarStore.CreateVarStore();
            param.AddInt(mSelFormationInfo.ID);
            param.AddObject(mGeneral);
            mNewFormationUpgradeSubPanel.Open(param);
        }
        /// <summary>
        /// 选择要升级的阵形
        /// </summary>
        /// <param name="bEvent"></param>
        void OnSelUpgradeFormation(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The event is first re-dispatched to this panel's listeners. Then its object 0
            // formation fills the detail view, and Tab stays unchanged.
            DispatchEvent(bEvent);
            UIEvent ui = bEvent as UIEvent;
            if (ui == null || ui.data == null)
                return;
            DFormationInfo formationInfo = ui.data.GetObject(0) as DFormationInfo;
            if (formationInfo != null)
                ShowFormationInfo(formationInfo);
        }

        /// <summary>
        /// 关闭兵种阵形升级界面
        /// </summary>
        /// <param name="bEvent"></param>
        void OnClickCloseFormationUpgrade(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Closing the upgrade sub-panel closes this whole panel, not just the list.
            OnClickBtnCloseHandler();
        }
        /// <summary>
        /// 兵种阵形切换
        /// </summary>
        /// <param name="bEvent"></param>
        void OnSwitchFormation(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The switch request, with the formation id as int 0, is handed to this panel's
            // listeners.
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// 重置兵种阵形
        /// </summary>
        /// <param name="bEvent"></param>
        void OnResetFormationHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Forwards the reset and then closes. The sub-panel follows the reset with its own
            // close event, which OnClickCloseFormationUpgrade also turns into UIEVENT_CLOSE.
            DispatchEvent(bEvent);
            OnClickBtnCloseHandler();
        }
    }
}
