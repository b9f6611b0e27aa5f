/*
 * Lists the building types offered for a city chunk and lets the player pick one to construct.
 * OnShow turns the chunk info in slot 0 into ConstructCellData rows, fills the LoopScrollRect and
 * preselects the first row. MainCityDataService supplies each row's name, icon, description and
 * limit, and MainCitySceneService supplies how many of that type are already built. Cell clicks
 * arrive through OnSelectedBuildType, which updates the left icon, the description and the
 * highlighted row, and stores the pick for GetCurSelect. The confirm button dispatches
 * SureConstruct with no data, so the choice is read through GetCurSelect.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 城镇的界面
    /// </summary>
    public class ConstructPanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// This has the same value as ConstructCell.OnConstructCellClick, so the scroll rect
        /// listener added in BindCallBack uses this ID to receive cell clicks.
        /// </summary>
        public const int SureConstruct = 10001;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventDefine
        {
            SureConstruct = ConstructPanel.SureConstruct,
        }

        private Button mClose;
        private CText mDes;
        private Button mSureButton;
        private CRawImage mLeftIcon;
        private LoopScrollRect mRect;
        private ConstructCellData mCurrentSelect;
        /// <summary>
        /// Holds the rows built by the latest OnShow; it is cleared at each show and on destroy.
        /// </summary>
        private List<ConstructCellData> mlist = new List<ConstructCellData>();
        public ConstructPanel() : base("ConstructPanel", true)
        {
        }

        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mDes = GetChild<CText>("Des");
            mRect = GetChild<LoopScrollRect>("LoopRect");
            mSureButton = GetChild<Button>("SureButton");
            mLeftIcon = GetChild<CRawImage>("Left/Icon");
            mSureButton.onClick.AddListener(OnClickSureButtonHandler);
            BindCallBack();
        }
        private void BindCallBack()
        {
            if (mRect != null)
            {
                mRect.SetCellClass<ConstructCell>();
                mRect.SelectedIndex = 0;
                // Cells dispatch their click under this same ID, 10001, with the clicked
                // ConstructCellData in slot 0.
                mRect.AddEventListener(SureConstruct,OnSelectedBuildType);
            }
        }

        private void UnBindCallBack()
        {
            if (mRect != null)
            {
                mRect.RemoveEventListener(SureConstruct, OnSelectedBuildType);
                // Nulling mRect makes a second call do nothing.
                mRect = null;
            }
        }

        private void OnSelectedBuildType(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
            var data = evt.data.GetObject(0) as ConstructCellData;
            if (data != null)
            {
                mCurrentSelect = data;
                LoadModel(data.strItemIcon);
                // For example, a localized description D with mCurCount 2 and mMaxCount 5 is shown
                // as "D   (2/5)".
                mDes.text = API.StringHelper.StringBuilder(API.Text.GetUIString(data.mItemDes),"   (",data.mCurCount,"/",data.mMaxCount,")");
                mRect.SelectedIndex = data.mCurIndex;
                // Refilling from the first row makes each visible cell run SetData again and
                // redraw its highlight.
                mRect.RefillCells(0);
            }
        }
         
        public override void OnShow(Civilization.Core.Var.VarStore varstore)
        {
            base.OnShow(null);
            // The list is cleared before the early returns, so a show without usable data keeps no
            // rows from the previous show.
            mlist.Clear();
            if(varstore == null || varstore.GetCount() == 0)
            return;
            if (!API.DataService.StateRunning<MainCityDataService>())
                return;
            var mMainCityDataService = API.DataService.Get<MainCityDataService>();
            if (mMainCityDataService == null)
                return;
            
            var buildList = varstore.GetObject(0) as Lanuch.Serializer.InnerCityChunkInfo;
            if (buildList != null && buildList.BuildTypeList != null && buildList.BuildTypeList.Count > 0)
            {
                // newIndex counts only the rows actually added, so mCurIndex stays the row
                // position even when types are skipped. For example, build types [3, 7, 9] with no
                // info for 7 give rows with mIndex 3 and 9 and mCurIndex 0 and 1.
                int newIndex = 0;
                for (int i = 0; i < buildList.BuildTypeList.Count; i++)
                {
                    var info = mMainCityDataService.GetBuildInfo(buildList.BuildTypeList[i]);
                    // A type is listed only when the scene service is running and returned, and
                    // the data service has build info for it.
                    if (API.SceneService.StateRunning<MainCitySceneService>())
                    {
                        var mainCityscene = API.SceneService.Get<MainCitySceneService>();
                        if (mainCityscene != null)
                        {
                            int count = mainCityscene.buildingHelper.GetSameBuildCount(buildList.BuildTypeList[i]);
                            if (info != null)
                            {
                                ConstructCellData data = new ConstructCellData();
                                data.mCurIndex = newIndex;
                                data.mIndex = buildList.BuildTypeList[i];
                                data.mCurCount = count;
                                data.mMaxCount = info.MaxNum;
                                data.strItemName = info.BuildName;
                                data.strItemIcon = info.BuildIcon;
                                data.mItemDes = info.BuildDescribe;
                                mlist.Add(data);
                                newIndex++;
                            }
                        }
                    }
                }

                if (mRect != null)
                {
                    if (mlist.Count > 0)
                    {
                        // The first row is the default selection, and its icon and description are
                        // shown before the list is filled.
                        mCurrentSelect = mlist[0];
                        LoadModel(mlist[0].strItemIcon);
                        mDes.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mlist[0].mItemDes), "   (", mlist[0].mCurCount, "/", mlist[0].mMaxCount, ")");
                        mRect.SetObjectsToFill(new ArrayList(mlist));
                        mRect.RefillCells(0);
                    }
                }
            }
        }

        private void LoadModel(string strmodelPath)
        {
            if (mLeftIcon != null)
            {
                API.UITools.SetRawImage(mLeftIcon, API.StringHelper.StringBuilder(ResourceDefine.BuildPath, "Building/"), strmodelPath, "default");
            }
        }

        public ConstructCellData GetCurSelect()
        {
            // Returns null before any row has been shown or picked, and after OnDestroy.
            return mCurrentSelect;
        }

        public override void OnHide()
        {
            base.OnHide();
            
        }

        public override void OnDestroy()
        {
            // Drops the scroll rect listener and reference before the buttons, and base.OnDestroy
            // runs last.
            UnBindCallBack();
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (mSureButton != null)
            {
                mSureButton.onClick.RemoveListener(OnClickSureButtonHandler);
                mSureButton = null;
            }
            mCurrentSelect = null;
            mlist.Clear();
            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent(Civilization.Launch.Event.DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickSureButtonHandler()
        {
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent(SureConstruct, null));
        }
    }
}
