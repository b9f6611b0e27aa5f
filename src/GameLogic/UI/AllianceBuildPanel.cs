/*
 * Offers the alliance buildings available at a map tile, then names and requests the chosen one.
 * OnShow reads the tile's X and Y from its VarStore, and SetBuildList fills the scroll list.
 * Picking a cell either opens the warning overlay when the building cannot be built, or dispatches
 * event 2001 with the tile and the building. The ShowBuild confirm button fills the name field
 * from the tile's region and the building name and opens the naming overlay. That overlay's
 * confirm button checks the name and dispatches CLICK_BUILD before closing the panel. Dragging the
 * list pauses world-map mouse panning until the drag ends.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceBuildPanel : IPanel
    {

        /// <summary>
        /// Dispatched by QueryCreatBuild with the entered name and the building type. The
        /// region-code check also uses it as its lower bound.
        /// </summary>
        public const int CLICK_BUILD = 1001;


        private Button mBtnClose, mBtnMask, mBtnClose_Sure, mBtnSure, mBtnSure_Sure, mBtnSure_Warn;
        private LoopVerticalScrollRect mScrollRectAllianceBuilds;
        private GameObject mObjSure, mObjwarn;
        private Button mBtnWarnClose;
        private CInputField mTextCreatName;
        private CText mTextCreateBuildName, mTextDesc, mTextCondition, mTextImageBuildName, mTextTime;
        private GameObject mObjShowBuild;
        private Button mBtnShowBuildClose;
        private RawImage mImageBuild;
        private CText mTextConsumeText;

        /// <summary>
        /// Last building picked in the list. It is stored even when null and is later read when
        /// filling the name and sending the build request.
        /// </summary>
        DAllianceBuildInfo mBuildInfo;
        /// <summary>
        /// OnShow sets the tile X and Y. The other three are only passed along, in order, in the
        /// event-2001 payload.
        /// </summary>
        int mnDataPosX, mnDataPosY, mnResLv, mnResType, mnRegionId;

        public AllianceBuildPanel() : base("AllianceBuildPanel", true) { }

        public override void OnStart()
        {
            mBtnClose = GetChild<Button>("UI/ShowList/BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            // A click on the background mask closes the whole panel, the same as the list's close
            // button.
            mBtnMask = GetChild<Button>("Frame/Mask");
            mBtnMask.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnClose_Sure = GetChild<Button>("UI/Sure/BtnClose");
            mBtnClose_Sure.onClick.AddListener(OnClickBtnCloseSureHandler);

            mBtnSure = GetChild<Button>("UI/ShowBuild/btnSure");
            mBtnSure.onClick.AddListener(OnClickBtnShowSureHandler);

            mBtnShowBuildClose = GetChild<Button>("UI/ShowBuild/BtnClose");
            mBtnShowBuildClose.onClick.AddListener(OnClickBtnShowBuildHandler);

            mBtnSure_Sure = GetChild<Button>("UI/Sure/Sure");
            mBtnSure_Sure.onClick.AddListener(OnClickBtnSureSureHandler);

            mBtnSure_Warn = GetChild<Button>("UI/Warn/btnSure");
            mBtnSure_Warn.onClick.AddListener(OnClickBtnSureWarnHandler);

            mScrollRectAllianceBuilds = GetChild<LoopVerticalScrollRect>("UI/ShowList/ScrollRect");
            // The cell class is set once here. SetBuildList only swaps the data.
            mScrollRectAllianceBuilds.SetCellClass<AllianceBuildLoopScrollItem>();
            // Cells report a selection as a bubble event, which is routed to the BubbleEventBase
            // overload of OnSelectedBuild.
            mScrollRectAllianceBuilds.AddEventListener(AllianceBuildLoopScrollItem.AllianceBuildPanel_ChooseBuild, OnSelectedBuild);
            mScrollRectAllianceBuilds.OnBeginDragEvent.AddListener(OnScrollRectBeginDragCallBack);
            mScrollRectAllianceBuilds.OnEndDragEvent.AddListener(OnScrollRectEndDragCallBack);

            mObjSure = GetChild("UI/Sure");
            mObjwarn = GetChild("UI/Warn");

            // The name field may be absent, so every later use checks it for null.
            mTextCreatName = GetChild<CInputField>("UI/Sure/name");
            if (mTextCreatName != null)
            {
                mTextCreatName.onValueChanged.AddListener(OnInputChanged);
            }

            mTextCreateBuildName = GetChild<CText>("UI/Sure/lbl");

            mObjShowBuild = GetChild("UI/ShowBuild");
            mTextDesc = GetChild<CText>("UI/ShowBuild/Desc");
            mTextCondition = GetChild<CText>("UI/ShowBuild/Condition");
            mTextImageBuildName = GetChild<CText>("UI/ShowBuild/imgBuildBg/txtBuildName");
            mTextTime = GetChild<CText>("UI/ShowBuild/txtTime");
            mImageBuild = GetChild<RawImage>("UI/ShowBuild/imgBuildBg/image");

            mTextConsumeText = GetChild<CText>("UI/ShowBuild/Condition1");

            mBtnWarnClose = GetChild<Button>("UI/Warn/BtnClose");
            mBtnWarnClose.onClick.AddListener(OnClickWarnClose);
        }

        /// <summary>
        /// Trims the field's own text, not the argument, to GetMaxLength characters. Example: with
        /// a limit of 12, a 15-character entry keeps its first 12.
        /// </summary>
        private void OnInputChanged(string vaule)
        {
            if (mTextCreatName != null && !string.IsNullOrEmpty(mTextCreatName.text))
            {
                string text = mTextCreatName.text;
                if (text.Length > GetMaxLength())
                {
                    text = text.Substring(0, GetMaxLength());
                    mTextCreatName.text = text;
                }
            }
        }

        private int GetMaxLength()
        {
            // Read from game config on every call. Text that does not parse gives -1.
            int res = API.StringHelper.IntParse(API.Text.GetGameConfigString("CreateAllianceBuildNameMax"), -1);
            // The two listed areas use the configured length as is, and every other area doubles
            // it. Example: a configured 8 allows 8 or 16 characters.
            if (Config.Area == Config.EnumArea.Area_China || Config.Area == Config.EnumArea.Area_Taiwan)
            {
                return res;
            }
            else
            {
                return res * 2;
            }
        }

        private void OnClickWarnClose()
        {
            if (mObjwarn != null)
            {
                mObjwarn.SetActive(false);
            }
        }

        private void OnClickBtnShowBuildHandler()
        {
            if (mObjShowBuild != null)
            {
                mObjShowBuild.SetActive(false);
            }
        }

        /// <summary>
        /// The texture is replaced only when the atlas at strPath loads; otherwise the image keeps
        /// its current texture.
        /// </summary>
        private void ShowlPic(RawImage rawImage, string strPath)
        {
            if (rawImage != null)
            {
                var tempAtlas = Helper.Asset.LoadAsset<UIAtlas>(strPath, null);
                if (tempAtlas != null)
                {
                    rawImage.texture = tempAtlas.texture;
                }
                else
                {
                    Helper.Asset.UnLoadAsset(tempAtlas);
                }
            }
        }

      

        private void OnScrollRectEndDragCallBack(int index)
        {
            // Panning is switched back on only when the current scene is the main scene, but
            // beginning a drag switches it off in any scene.
            if (WorldMapManager.Instance != null && API.Scene.CurSceneType == Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.AllowMousePan(true);
            }
        }

        private void OnScrollRectBeginDragCallBack()
        {
            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.AllowMousePan(false);
            }
        }


        private void OnClickBtnCloseSureHandler()
        {
            mObjSure.SetActive(false);
        }

        private void OnClickBtnSureWarnHandler()
        {
            mObjwarn.SetActive(false);
        }

      

        private void OnClickBtnSureSureHandler()
        {
            // The panel closes right after QueryCreatBuild, whether it dispatched CLICK_BUILD or
            // returned after showing its message box.
            QueryCreatBuild();
            OnClickBtnCloseHandler();
        }

        private void OnClickBtnShowSureHandler()
        {
            // The name is pre-filled only when a building is chosen and both text widgets exist.
            // The naming overlay opens in any case.
            if (mTextCreateBuildName != null && mBuildInfo != null )
            {
                if (mTextCreatName != null)
                {
                    //建筑名
                    mTextCreateBuildName.text = API.Text.GetUIString("AllianceBuildPanel5", API.Text.GetUIString(mBuildInfo.Name));

                    // The region comes from the first tile map, at the tile stored by OnShow.
                    ushort areaIndex = TileMap.list[0].mapData.GetAreaAt(mnDataPosX, mnDataPosY, true);
                    Area area = TileMap.list[0].mapData.GetAreaByIndex(areaIndex);
                    string regionName = string.Empty;
                    if (area != null)
                    {
                        int parentIndex = area.parent;
                        // A parent index from 1001 to 10029 is read as a region code. The
                        // thousands give s and the remainder gives r. Example: 2015 gives s = 2, r
                        // = 15 and key "City-S2-R15". Any other index leaves the region name
                        // empty.
                        if (parentIndex >= AllianceBuildPanel.CLICK_BUILD && parentIndex < 10030)
                        {
                            int s = parentIndex / 1000;
                            int r = parentIndex % 1000;
                            string regionKey = API.StringHelper.StringBuilder("City-S", s, "-R", r);
                            regionName = API.Text.GetRegionString(regionKey);
                        }
                    }

                    // English joins region and building with "_" and turns spaces into
                    // underscores. Other languages join them directly and drop spaces. Both
                    // replace filtered words with "_".
                    if(Civilization.Launch.Language.Language.LanguageVersion == Civilization.Launch.Language.Language.LanguageType.English)
                    {
                        string buildname = API.StringHelper.StringBuilder( regionName , "_" , API.Text.GetUIString(mBuildInfo.Name));
                        buildname = buildname.Replace(" ", "_");
                        if (API.mFilterManager.IsContainFilterWords(buildname))
                        {
                            buildname = API.mFilterManager.FilterWords(buildname, "_", false);
                        }

                        mTextCreatName.text = buildname;
                    }
                    else
                    {
                        string buildname = API.StringHelper.StringBuilder(regionName, API.Text.GetUIString(mBuildInfo.Name));
                        buildname = buildname.Replace(" ", string.Empty);
                        if (API.mFilterManager.IsContainFilterWords(buildname))
                        {
                            buildname = API.mFilterManager.FilterWords(buildname, "_", false);
                        }

                        mTextCreatName.text = buildname;
                    }


                }
            }
            mObjSure.SetActive(true);
        }

        private void OnSelectedBuild(BubbleEventBase bEvent)
        {
            // The cell's payload carries the building as object 0. Anything else arrives as null
            // and is logged by the typed overload.
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                DAllianceBuildInfo buildInfo = be.data.GetObject(0) as DAllianceBuildInfo;
                OnSelectedBuild(buildInfo);
            }
        }

        private void OnSelectedBuild(DAllianceBuildInfo buildInfo)
        {
            mBuildInfo = buildInfo;
            if (buildInfo == null)
            {
                LogHelper.LogError("AlliancebuildInfo is NULL at AllianceBuildPanel.OnSelectedBuild()");
                return;
            }
            // A building that cannot be built only opens the warning overlay. Otherwise event 2001
            // carries, in this order, 0, X, Y, resource level, resource type, region id and the
            // building, and the listener must read them in that order.
            if (buildInfo.CanBuild == false)
            {
                mObjwarn.SetActive(true);
            }
            else
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(0);
                var.AddInt(mnDataPosX);
                var.AddInt(mnDataPosY);
                var.AddInt(mnResLv);
                var.AddInt(mnResType);
                var.AddInt(mnRegionId);
                var.AddObject(buildInfo);
                BubbleEventBase ebase = new BubbleEvent(2001, var);
                DispatchEvent(ebase);
            }
        }

        private void OnClickBtnCreatSureHandler()
        {
            mObjShowBuild.SetActive(true);
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new Core.Event.UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
        /// <summary>
        /// Requires a VarStore whose first two ints are the tile X and Y. Position is reset so they
        /// are read from the start even if the store was already read.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            varStore.Position = 0;
            mnDataPosX = varStore.GetInt();
            mnDataPosY = varStore.GetInt();
            base.OnShow(varStore);
        }

        public void SetBuildList(List<DAllianceBuildInfo> mList)
        {
            // A null or empty list leaves the previous cells in place.
            if (mList != null && mList.Count > 0)
            {
                mScrollRectAllianceBuilds.SetObjectsToFill(new ArrayList(mList));
                mScrollRectAllianceBuilds.RefreshCells();
                RefreshHeadIconData(mList);
            }
        }

        /// <summary>
        /// Sets the same data and refreshes again, so SetBuildList fills the list twice per call.
        /// </summary>
        private void RefreshHeadIconData(List<DAllianceBuildInfo> mList)
        {

            mScrollRectAllianceBuilds.SetObjectsToFill(new ArrayList(mList));
            mScrollRectAllianceBuilds.RefreshCells();
        }

        private void QueryCreatBuild()
        {
            if (mBuildInfo == null || mTextCreatName == null)
            {
                LogHelper.LogWarning("mBuildInfo or mTextCreatName is NULL at AllianceBuildPanel.QueryCreatBuild()");
                return;
            }
            string name = mTextCreatName.text;
            // An empty name, or one containing filtered words, gets a message box and no request
            // is sent.
            if (string.IsNullOrEmpty(name) || API.mFilterManager.IsContainFilterWords(name))
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceBuildPanel10"), MessageBoxType.OK);
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            // Payload order is the name as a wide string, then the building type.
            var.AddWideStr(mTextCreatName.text);
            var.AddInt(mBuildInfo.Type);
            DispatchEvent(new UIEvent(CLICK_BUILD, var));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Each widget's listeners are removed under its own null check and the field is then
        /// cleared, so a repeated call only reaches base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            if (mScrollRectAllianceBuilds != null)
            {
                mScrollRectAllianceBuilds.OnBeginDragEvent.RemoveListener(OnScrollRectBeginDragCallBack);
                mScrollRectAllianceBuilds.OnEndDragEvent.RemoveListener(OnScrollRectEndDragCallBack);
                mScrollRectAllianceBuilds.RemoveEventListener(AllianceBuildLoopScrollItem.AllianceBuildPanel_ChooseBuild, OnSelectedBuild);
                mScrollRectAllianceBuilds = null;
            }
            if (mBtnShowBuildClose != null)
            {
                mBtnShowBuildClose.onClick.RemoveListener(OnClickBtnShowBuildHandler);
                mBtnShowBuildClose = null;
            }
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveListener(OnClickBtnCreatSureHandler);
                mBtnSure = null;
            }
            if (mBtnSure_Sure != null)
            {
                mBtnSure_Sure.onClick.RemoveListener(OnClickBtnSureSureHandler);
                mBtnSure_Sure = null;
            }
            if (mBtnSure_Warn != null)
            {
                mBtnSure_Warn.onClick.RemoveListener(OnClickBtnSureWarnHandler);
                mBtnSure_Warn = null;
            }
            if (mBtnClose_Sure != null)
            {
                mBtnClose_Sure.onClick.RemoveListener(OnClickBtnCloseSureHandler);
                mBtnClose_Sure = null;
            }
            if (mBtnWarnClose != null)
            {
                mBtnWarnClose.onClick.RemoveListener(OnClickWarnClose);
                mBtnWarnClose = null;
            }
            if (mTextCreatName != null)
            {
                mTextCreatName.onValueChanged.RemoveListener(OnInputChanged);
                mTextCreatName = null;
            }
            base.OnDestroy();
        }
    }
}
