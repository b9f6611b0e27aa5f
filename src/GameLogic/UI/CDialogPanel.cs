/*
 * Runs a branching dialog panel. UpdateUI builds a CDialogTree from the CDialogDataFromOuter at
 * the head of a VarStore. RefreshNextDialog then asks the tree to act on mChooseDCDialogIndex, and
 * RefreshDialog shows the resulting DCDialogInfo: name plates, background then NPC image, hidden
 * panels, an optional sub panel, and a content sub UI chosen by ShowReward. Input arrives from
 * mask clicks, option-click events, sub panel button callbacks run through API.NextFrame, and four
 * global events. When a line has no next dialog, queued inserted dialogs are played before a close
 * event is dispatched. OnStart binds children and subscribes events before anything else can run,
 * and OnDestroy undoes that work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Interface;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Utils;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Dialog panel built on FFBasePanel, whose GetChild lookups and FFRectTrans frame size are
    /// used throughout for binding and layout.
    /// </summary>
    public class CDialogPanel : FFBasePanel
    {
        private CText mNPCName;
        private CText mPlayerName;
        private Button mMainMaskBtn;
        private CImage mMainMaskImg;
        private RectTransform mLeftMaskTrans;
        private RectTransform mRightMaskTrans;
        private CRawImage mNPCRawImage;
        private CRawImage mBGImage;
        private Button mBtnClose;
        private Button mBtnOver;
        private CText mTextOver; // 跳过剧情txt
        private RectTransform mBGRectTrans;
        private RectTransform mNPCImgTrans;
        private RectTransform mNPCNameTrans;
        private RectTransform mPlayerNameTrans;
        private RectTransform mDialogTrans;
        private GameObject mMainObj;
        private GameObject mObjBlack;
        private CText mTextBlackContent;
        private CText mTitleTxt;
        /// <summary>
        /// Current content sub UI. It is created by SubUIFactory and replaced in RefreshDialog
        /// whenever the line needs a different UI type.
        /// </summary>
        private CDialogContent_SubBase mDialogContentSubUI;

	
        /// <summary>
        /// Equals about 1.7778. When the screen is narrower than this, ScreenAdaption enlarges the
        /// NPC image by this value divided by the clamped screen aspect.
        /// </summary>
        private const float MATCH_HEIGHT_RATIO = (720f / 405f);
        /// <summary>
        /// Aspect threshold. Below it, ScreenAdaption uses fixed 1280-based sizes instead of sizes
        /// derived from the screen width.
        /// </summary>
        private const float MIN_MATCH_WIDTH_RATIO = 1f;
        /// <summary>
        /// Turns an OpenPanel name into a class path for Helper.GUI.TryGetPanel. For example,
        /// OpenPanel "SomePanel" becomes "Civilization.GameLogic.UI.SomePanel".
        /// </summary>
        private const string UIPanelNameSpace = "Civilization.GameLogic.UI.{0}";
        DCDialogSer _dialogSer;
        /// <summary>
        /// Fetched lazily and fetched again whenever the cached serializer is null or reports empty
        /// data, so an empty instance is not kept.
        /// </summary>
        protected DCDialogSer mDialogSer
        {
            get {
                if (_dialogSer == null || _dialogSer.DataIsEmpty())
                {
                    _dialogSer = API.Serial.GetXmlSerializer<DCDialogSer>();
                }
                return _dialogSer;
            }
        }

        /// <summary>
        /// Line currently on screen. Only RefreshDialog assigns it; mask clicks, sub panel
        /// handling, image loading and layout all read it.
        /// </summary>
        private DCDialogInfo mDCDialogInfo;
        /// <summary>
        /// Comes from the tree's previous node rather than from a field kept here, so comparisons
        /// follow whatever the tree treats as previous. It is null until the tree has a previous
        /// node.
        /// </summary>
        private DCDialogInfo mPrevDCDialogInfo
        {
            get {
                if (mDialogTree != null && mDialogTree.mPrevNode != null)
                {
                    return mDialogTree.mPrevNode.mDialogInfo;
                }
                return null;
            }
        }
        private CDialogTree mDialogTree;
        /// <summary>
        /// Outer request data held by the tree. It is null before UpdateUI creates a tree and after
        /// OnDestroy drops it.
        /// </summary>
        private CDialogDataFromOuter mDialogDataFromOuter
        {
            get {
                if (mDialogTree != null)
                {
                    return mDialogTree.mDialogDataFromOuter;
                }
                return null;
            }
        }

        /// <summary>
        /// Action value passed to mDialogTree.DoAction; 0 makes RefreshNextDialog finish the
        /// dialog. It is set from the outer start index, an option cell index, an option ItemVaule,
        /// a sub panel button ID, or a node ID carried by an event.
        /// </summary>
        private int mChooseDCDialogIndex = 0;
        /// <summary>
        /// Maps PanelBtnID item names to callbacks. OpenSubPanel rebuilds it for each line and
        /// registers it on the sub panel.
        /// </summary>
        private Dictionary<string, UnityAction> mSubPanelBtnFunDic;
        /// <summary>
        /// Names of sub panel services opened through UIService.Open. ClosePrevSubPanel and
        /// OnDestroy close them.
        /// </summary>
        private List<string> mSubPanelSvrNameList;
        /// <summary>
        /// FIFO queue of VarStores given to InsertDialog. When the current dialog runs out, each
        /// entry is replayed through UpdateUI in turn.
        /// </summary>
        private List<VarStore> mInsertVarStore = new List<VarStore>();
        public const int ONCLICK_OVER = 1001;

        /// <summary>
        /// Passes the panel name and true to the base constructor; all widget binding waits until
        /// OnStart.
        /// </summary>
        public CDialogPanel() : base("CDialogPanel", true)
        {

        }
        /// <summary>
        /// Binds child widgets by hierarchy path and wires the buttons; both the Close button and
        /// "btn" dispatch the close event through OnClickCloseHandler.
        /// </summary>
        public override void OnStart()
        {
            mBtnClose = GetChild<Button>("FF/UIFrame/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);
            mTitleTxt = GetChild<CText>("FF/UIFrame/Title/Text");
            mNPCName = GetChild<CText>("FF/PersonArea/NPCName/Content");
            mPlayerName = GetChild<CText>("FF/PersonArea/PlayerName/Content");
            mNPCNameTrans = GetChild<RectTransform>("FF/PersonArea/NPCName");
            mPlayerNameTrans = GetChild<RectTransform>("FF/PersonArea/PlayerName");
            mLeftMaskTrans = GetChild<RectTransform>("LeftMask");
            mRightMaskTrans = GetChild<RectTransform>("RightMask");
            mMainMaskBtn = GetChild<Button>("Mask");
            mMainMaskBtn.onClick.AddListener(OnClickMask);

            mMainMaskImg = GetChild<CImage>("Mask");
            mBtnOver = GetChild<Button>("btn");
            if (mBtnOver != null)
            {
                mBtnOver.onClick.AddListener(OnClickCloseHandler);
            }
            mBGImage = GetChild<CRawImage>("BgParent/Background");
            mBGRectTrans = GetChild<RectTransform>("BgParent");
            mNPCRawImage = GetChild<CRawImage>("FF/PersonArea/RawImage");
            mNPCImgTrans = GetChild<RectTransform>("FF/PersonArea/RawImage");
            mDialogTrans = GetChild<RectTransform>("FF/DialogArea");
            mMainObj = GetChild("Main");
            mObjBlack = GetChild("Black");
            mTextBlackContent = GetChild<CText>("Black/content");
            mTextOver = GetChild<CText>("btn/Text");
            

            // Subscribes to screen change, sub panel shown, extra dialog content and next-dialog
            // events; OnDestroy removes each subscription.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Add(EventDefine.Reserved_Message_Define_31, OnAfterShowSubPanel);
            API.Event.Add(EventDefine.Reserved_Message_Define_12, OnReciveOtherDialogContentEventHandler);
            API.Event.Add(EventDefine.Reserved_Message_Define_20, OnRefreshNextDialogEventHandler);
            mSubPanelBtnFunDic = new Dictionary<string, UnityAction>();
            mSubPanelSvrNameList = new List<string>();

            // Runs before any dialog info exists, so only the background, the masks and the frame
            // are sized now; the NPC part waits for mDCDialogInfo.
            ScreenAdaption();
        }

        /// <summary>
        /// 选项点击后Event处理
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickChosen(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Expects a UIEvent whose first object is the clicked ChatChosenScrollCellData; an
            // event with no data is ignored.
            Civilization.Core.Event.UIEvent uievent = bEvent as Civilization.Core.Event.UIEvent;
            if (uievent.data == null || uievent.data.GetCount() == 0)
            {
                return;
            }
            ChatChosenScrollCellData cellData = uievent.data.GetObject(0) as ChatChosenScrollCellData;
            if (cellData != null)
            {
                // Option index 10002 is only accepted once the main city level reaches the
                // TrainOpenLvl config value (parsed with default 0). Otherwise a system text is
                // shown and the dialog does not advance; for example, TrainOpenLvl 5 with city
                // level 4 blocks it.
                if (cellData.Index == 10002)
                {
                    string trainOpenLvl = API.Text.GetGameConfigString("TrainOpenLvl");
                    int trainOpenLvlInt = API.StringHelper.IntParse(trainOpenLvl, 0);
                    if (API.Role.MainCityLevel < trainOpenLvlInt)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("TrainGeneralPanel001"), SystemType.Text, false);
                        return;
                    }
                }
                mChooseDCDialogIndex = cellData.Index;
                RefreshNextDialog();
            }
        }

        /// <summary>
        /// midle Dialog，点击屏幕跳过当前路线的判断
        /// </summary>
        private void OnClickCloseHandler()
        {
            // The close event carries the current dialog ID as an int, or an empty VarStore when
            // no line has been shown, so listeners can tell where the dialog stopped.
            VarStore var = VarStore.CreateVarStore();
            if (mDCDialogInfo != null)
            {
                var.AddInt(mDCDialogInfo.ID);
            }
           
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, var));
            
        }

        /// <summary>
        /// mid Dialog,点击屏幕进入下一个描述
        /// </summary>
        private void OnClickMask()
        {
            if(mDCDialogInfo == null)
            {
                LogHelper.LogError("DCDialogInfo is NULL at CDialogPanel.OnNextSentence()");
                return;
            }
            // Last line of the branch: DoFinishDialogFun either plays a queued inserted dialog or
            // closes the panel.
            if (mDCDialogInfo.HasNextDialog == false)
            {
                if (DoFinishDialogFun())
                {
                    return;
                }
            }
            else
            {
                // A mask click advances by itself only for a random node with several options,
                // picked uniformly because int Random.Range excludes its upper bound, or for a
                // node with exactly one option. A non-random node with several options waits for
                // OnClickChosen.
                if (mDCDialogInfo.Options != null && mDCDialogInfo.Options.Count > 0)
                {
                    if (mDCDialogInfo.nodeType == CDialogNode.NodeType.RandomNode && mDCDialogInfo.Options.Count > 1)
                    {
                        mChooseDCDialogIndex = mDCDialogInfo.Options[UnityEngine.Random.Range(0, mDCDialogInfo.Options.Count)].ItemVaule;
                        RefreshNextDialog();
                    }
                    else if (mDCDialogInfo.Options.Count == 1)
                    {
                        mChooseDCDialogIndex = mDCDialogInfo.Options[0].ItemVaule;
                        RefreshNextDialog();
                    }
                }
            }
        }
        // true为关闭，false为插剧情
        private bool DoFinishDialogFun()
        {
            // The outer finish callback fires every time the dialog runs out, before the code
            // decides between an inserted dialog and closing.
            if (mDialogDataFromOuter != null && mDialogDataFromOuter.mOnDoFinishDialogCallback != null)
            {
                mDialogDataFromOuter.mOnDoFinishDialogCallback();
            }
            if (mInsertVarStore != null && mInsertVarStore.Count > 0)
            {
                // Dequeues the oldest inserted VarStore. UpdateUI then swaps in a new tree built
                // from it and shows that tree's first line.
                VarStore vars = mInsertVarStore[0];
                mInsertVarStore.RemoveAt(0);
                UpdateUI(vars);
                return false;
            }
            else
            {
                OnClickCloseHandler();
                return true;
            }
        }
        /// <summary>
        /// Called from API.NextFrame with the VarStore built by a sub panel button callback; its
        /// single int is the button ID fed into the tree.
        /// </summary>
        private void NextFrameRefreshNextDialog(VarStore var)
        {
            if (var == null)
            {
                return;
            }
            int chooseIndex = var.GetInt();
            mChooseDCDialogIndex = chooseIndex;
            RefreshNextDialog();
        }
        private void RefreshNextDialog()
        {
            // Needs both a tree and its outer data, so it does nothing before UpdateUI has run.
            if (mDialogDataFromOuter == null|| mDialogTree == null)
            {
                return;
            }
            // Index 0 finishes the dialog. When an inserted dialog starts instead, execution
            // continues below with the tree and index that UpdateUI has just set.
            if (mChooseDCDialogIndex == 0)
            {
                if (DoFinishDialogFun())
                {
                    return;
                }
            }
            // The serializer is reached through the lazy property only to check that it is
            // available; this method does not read its data.
            if (mDialogSer == null)
            {
                LogHelper.LogError("DCDialogSer is NULL at CDialogPanel.OnNextSentence()");
                return;
            }
            CDialogNode resultDialogNode = null;
            // DoAction returns the next node through the ref argument and returns that node's
            // state; a null node leaves the display unchanged.
            CDialogNode.CDialogNodeState nodeState = mDialogTree.DoAction(mChooseDCDialogIndex,ref resultDialogNode);
            if (resultDialogNode != null)
            {
                RefreshDialog(resultDialogNode.mDialogInfo, nodeState);
            }
        }
        private void RefreshDialog(DCDialogInfo dCDialogInfo, CDialogNode.CDialogNodeState state)
        {
            // Missing info or ID 0 closes the panel. An error is logged only when a non-zero index
            // was requested, so finishing with index 0 closes quietly.
            if (dCDialogInfo == null || dCDialogInfo.ID == 0)
            {
                if(mChooseDCDialogIndex!=0)
                    LogHelper.LogError("Loading dialogInfo by id:" + mChooseDCDialogIndex.ToString() + "failed at CDialogPanel.OnNextSentence()");
                OnClickCloseHandler();
                return;
            }
            // Must be set before LoadBGImg and the previous-line comparisons below, which read
            // this field.
            mDCDialogInfo = dCDialogInfo;
            if (mNPCName.IsNotNull())
            {
                mNPCName.text = API.Text.GetStringPlus(dCDialogInfo.NPCName);
            }
            if (mPlayerName.IsNotNull())
            {
                mPlayerName.text = API.Role.Name;
            }
            // SelfDialog 1 shows the player name plate and 0 shows the NPC plate; any other value
            // hides both.
            if (mPlayerNameTrans.IsNotNull())
            {
                mPlayerNameTrans.gameObject.SetActive(dCDialogInfo.SelfDialog == 1);
            }
            if (mNPCNameTrans.IsNotNull())
            {
                mNPCNameTrans.gameObject.SetActive(dCDialogInfo.SelfDialog == 0);
            }
            // 背景加载会加载NPCImg
            LoadBGImg();
            // The previous line's sub panel is closed only when it had one and this line names a
            // different one, so a panel shared by consecutive lines stays open.
            if (mPrevDCDialogInfo != null && !string.IsNullOrEmpty(mPrevDCDialogInfo.OpenPanel) && dCDialogInfo.OpenPanel != mPrevDCDialogInfo.OpenPanel)
            {
                ClosePrevSubPanel();
            }
            // 当前台词需要隐藏的panel
            if (dCDialogInfo.HidePanelList.Count > 0)
            {
                for (int i = 0; i < dCDialogInfo.HidePanelList.Count; i++)
                {
                    string panelName = dCDialogInfo.HidePanelList[i];
                    API.UIService.Hide(panelName);
                }
            }
            // Panels hidden by the previous line are shown again unless this line hides them too.
            // For example, if the previous line hid A and B and this one hides B, only A is shown.
            if (mPrevDCDialogInfo!=null && mPrevDCDialogInfo.HidePanelList.Count > 0)
            {
                for (int i = 0; i < mPrevDCDialogInfo.HidePanelList.Count; i++)
                {
                    // 如果该panel在当前台词中还要hide，就不用显示。
                    if(dCDialogInfo.HidePanelList.Count < 1 || (dCDialogInfo.HidePanelList.Contains(mPrevDCDialogInfo.HidePanelList[i]) == false))
                    {
                        string panelName = mPrevDCDialogInfo.HidePanelList[i];
                        API.UIService.Show(panelName);
                    }

                }
            }
            // ShowReward 1 selects the reward sub UI; any other value selects the normal one.
            CDialogContent_SubBase.SubDialogContentUIType subUI = CDialogContent_SubBase.SubDialogContentUIType.Normal;
            if (dCDialogInfo != null && dCDialogInfo.ShowReward == 1)
            {
                subUI = CDialogContent_SubBase.SubDialogContentUIType.RewardTask;
            }
            // The sub UI is built on first use and rebuilt only when the type changes; the old one
            // is deactivated and destroyed before its replacement is created.
            if (mDialogContentSubUI == null)
            {
                mDialogContentSubUI = SubUIFactory(subUI);
            }
            else if (mDialogContentSubUI.mUIType != subUI)
            {
                mDialogContentSubUI.gameObject.SetActive(false);
                mDialogContentSubUI.OnDestroy();
                mDialogContentSubUI = SubUIFactory(subUI);
            }
            if (mDialogContentSubUI != null)
            {
                // Packs the dialog info, the node state as an int, and the tree, in that order,
                // for the sub UI's Open.
                VarStore vstore = VarStore.CreateVarStore();
                vstore.AddObject(dCDialogInfo);
                vstore.AddInt((int)state);
                vstore.AddObject(mDialogTree);
                mDialogContentSubUI.Open(vstore);
                
            }
        }

        /// <summary>
        /// 打开SubPanel
        /// </summary>
        void OpenSubPanel()
        {
            // Does nothing until a line has been shown; the button map and panel opening below
            // also require a non-empty OpenPanel.
            if (mDCDialogInfo == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(mDCDialogInfo.OpenPanel))
            {
                // Rebuilds the button map for this line. Each btnID is a fresh local per
                // iteration, so each callback schedules a refresh with its own ID. Duplicate
                // ItemName values make Dictionary.Add throw.
                mSubPanelBtnFunDic.Clear();
                if (mDCDialogInfo.PanelBtnID != null && mDCDialogInfo.PanelBtnID.Count > 0)
                {
                    for (int i = 0; i < mDCDialogInfo.PanelBtnID.Count; i++)
                    {
                        string clickFun = API.StringHelper.StringBuilder(mDCDialogInfo.PanelBtnID[i].ItemName);
                        int btnID = mDCDialogInfo.PanelBtnID[i].ItemVaule;
                        mSubPanelBtnFunDic.Add(clickFun, () => {

                            VarStore vstore = VarStore.CreateVarStore();
                            vstore.AddInt(btnID);
                            API.NextFrame.Add(4, NextFrameRefreshNextDialog, vstore);

                        });

                    }
                }
            }
            if (!string.IsNullOrEmpty(mDCDialogInfo.OpenPanel))
            {
                // OverrideParams replace the outer VarStore handed to the sub panel; the old one
                // is cleared first.
                if(mDCDialogInfo.OverrideParams != null && mDCDialogInfo.OverrideParams.Count > 0)
                {
                    if(mDialogDataFromOuter.mUIVarstore != null)
                        mDialogDataFromOuter.mUIVarstore.Clear();
                    mDialogDataFromOuter.mUIVarstore = API.UITools.ParseParams(mDCDialogInfo.OverrideParams);
                }
                
                string panelSvr = mDCDialogInfo.OpenPanel;
                
                // A sub panel that is not running is opened on a later frame and tracked for
                // OnDestroy; OnAfterShowSubPanel attaches its button map once it shows. A panel
                // that is already running gets the map and title immediately.
                if (!API.UIService.StateRunning(panelSvr))
                {
                    // The lambda reads mDialogDataFromOuter.mUIVarstore when it runs, not when it
                    // is scheduled.
                    API.NextFrame.Add(1, args =>
                    {
                        API.UIService.Open(panelSvr, mDialogDataFromOuter.mUIVarstore);
                       
                    });
                    mSubPanelSvrNameList.Add(panelSvr);
                }
                else
                {
                    // Finds the running panel instance by class path. The title is applied only
                    // when that panel's prefab name contains the OpenPanel name.
                    string classPath = string.Format(UIPanelNameSpace, mDCDialogInfo.OpenPanel);
                    IPanel theTargetPanel = Civilization.Core.Helpers.Helper.GUI.TryGetPanel(classPath);
                    if (theTargetPanel != null)
                    {
                        theTargetPanel.RegisterButtonsClickFuns(mSubPanelBtnFunDic);
                        FFBasePanel ffPanel = theTargetPanel as FFBasePanel;
                        if(ffPanel != null && ffPanel.UIPrefab != null && mDCDialogInfo != null)
                        {
                            if (ffPanel.UIPrefab.name.Contains(mDCDialogInfo.OpenPanel))
                            {
                                if (!string.IsNullOrEmpty(mDialogDataFromOuter.mSubPanelTitleName))
                                {
                                    ffPanel.SetTitle(mDialogDataFromOuter.mSubPanelTitleName);
                                }
                            }
                        }
                        
                    }
                }
                
            }
        }
        /// <summary>
        /// Closes the previous line's sub panel and stops tracking it, so OnDestroy does not close
        /// it a second time.
        /// </summary>
        private void ClosePrevSubPanel()
        {
            if (mPrevDCDialogInfo != null)
            {
                string panelSvr = mPrevDCDialogInfo.OpenPanel;
                API.UIService.Close(panelSvr);
                if (mSubPanelSvrNameList != null && mSubPanelSvrNameList.Contains(panelSvr))
                {
                    mSubPanelSvrNameList.Remove(panelSvr);
                }
            }
        }
        /// <summary>
        /// Opens the sub panel, then reloads the background only when it differs from the previous
        /// line. Each branch either calls OnLoadBGImageReturn directly or passes it as the load
        /// callback, so the NPC image always follows.
        /// </summary>
        private void LoadBGImg()
        {
            if (mBGImage != null && mDCDialogInfo != null) 
            {
                OpenSubPanel();
                if (mPrevDCDialogInfo != null && mDCDialogInfo != null && mPrevDCDialogInfo.BG == mDCDialogInfo.BG)
                {
                    OnLoadBGImageReturn(false, null);
                }
                else if (mDCDialogInfo != null)
                {

                    if (!string.IsNullOrEmpty(mDCDialogInfo.BG))
                    {
                        // The mask turns opaque black while a background is set and fully
                        // transparent when the line has none.
                        if (mMainMaskImg != null)
                        {
                            mMainMaskImg.color = new Color(0, 0, 0, 1f);
                        }

                        // A BG value containing '/' is passed with an empty base path; a bare name
                        // is resolved under ResourceDefine.CDialoguePanel_Model_Path.
                        if (mDCDialogInfo.BG.Contains("/"))
                        {
                            API.UITools.SetRawImage((RawImage)mBGImage, string.Empty, mDCDialogInfo.BG, "default", false, OnLoadBGImageReturn);
                        }
                        else
                        {
                            API.UITools.SetRawImage((RawImage)mBGImage, ResourceDefine.CDialoguePanel_Model_Path, mDCDialogInfo.BG, "default", false, OnLoadBGImageReturn);
                        }
                        
                    }
                    else
                    {
                        if (mMainMaskImg != null)
                        {
                            mMainMaskImg.color = new Color(0, 0, 0, 0);
                        }
                        OnLoadBGImageReturn(false, null);
                    }
                }
                // The tint is applied right away, even while a new texture may still be loading.
                mBGImage.color = mDCDialogInfo.BGColor;
            }
            
        }
        private void LoadNPCImg()
        {
            // Mirrors LoadBGImg: an unchanged NPCImg skips loading and goes straight to
            // OnLoadNPCImageReturn, and the same '/' rule picks the base path.
            if (mDCDialogInfo != null && mNPCRawImage != null)
            {
                if (mPrevDCDialogInfo != null && mDCDialogInfo.NPCImg == mPrevDCDialogInfo.NPCImg)
                {
                    OnLoadNPCImageReturn(false, null);
                }
                else if (mNPCRawImage != null)
                {
                    if (mDCDialogInfo.NPCImg.Contains("/"))
                    {
                        API.UITools.SetRawImage((RawImage)mNPCRawImage, string.Empty, mDCDialogInfo.NPCImg, "default", true, OnLoadNPCImageReturn);
                    }
                    else
                    {
                        API.UITools.SetRawImage((RawImage)mNPCRawImage, ResourceDefine.CDialoguePanel_Model_Path, mDCDialogInfo.NPCImg, "default", true, OnLoadNPCImageReturn);
                    }
                }
            }
                
        }

        private void OnLoadBGImageReturn(bool isLoad, VarStore varStore)
        {
            // Chains background, then NPC image, then layout, so ScreenAdaption runs after the NPC
            // texture is assigned and can take its native size.
            LoadNPCImg();
        }

        private void OnLoadNPCImageReturn(bool isLoad, VarStore varStore)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Attached to the sub panel's show event by OnAfterShowSubPanel. It applies the outer
        /// title when the prefab name contains OpenPanel and sets the line's sub panel background
        /// color. It then reruns layout, because the sub panel's frame shifts the NPC.
        /// </summary>
        private void OnAfterSubPanelHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            Civilization.Core.Event.PanelEvent pevent = bEvent as Civilization.Core.Event.PanelEvent;
            if (pevent == null || pevent.panel == null || mDialogDataFromOuter == null || mDCDialogInfo == null)
            {
                return;
            }
            FFBasePanel ffPanel = pevent.panel as FFBasePanel;
            if (ffPanel != null)
            {
                if (!string.IsNullOrEmpty(mDialogDataFromOuter.mSubPanelTitleName))
                {
                    if (ffPanel.UIPrefab != null && mDCDialogInfo != null)
                    {
                        if (ffPanel.UIPrefab.name.Contains(mDCDialogInfo.OpenPanel))
                        {

                            ffPanel.SetTitle(mDialogDataFromOuter.mSubPanelTitleName);
                        }
                    }
                }
                ffPanel.SetBgColor(mDCDialogInfo.SubPanelBGColor);
                ScreenAdaption();
            }            
        }
        private void OnAfterShowSubPanel(ObjectEvent oEvent)
        {
            // Data holds the panel's full name at 0 and the panel at 1. Only a panel whose last
            // dotted segment equals OpenPanel is hooked; for example,
            // "Civilization.GameLogic.UI.ShopPanel" matches OpenPanel "ShopPanel".
            if (oEvent == null || mSubPanelBtnFunDic == null || mDCDialogInfo == null)
            {
                return;
            }
            string panelName = oEvent.data.GetString(0);
            IPanel panel = oEvent.data.GetObject(1) as IPanel;
            if (!string.IsNullOrEmpty(panelName) && panel != null)
            {
                string[] paths = panelName.Split(new char[] { '.' });
                if (paths.Length > 0 && paths[paths.Length - 1] == mDCDialogInfo.OpenPanel)
                {
                    panel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterSubPanelHandler);
                    panel.RegisterButtonsClickFuns(mSubPanelBtnFunDic);
                }
            }
            
        }

        private void OnRefreshNextDialogEventHandler(ObjectEvent oEvent)
        {
            // Lets other code push a node directly; the data holds the node and its state as an
            // int. This is ignored until a content sub UI exists.
            if (oEvent == null || oEvent.data == null || mDialogContentSubUI == null)
            {
                return;
            }
            int counter = 0;
            CDialogNode dialogNode = oEvent.data.GetObject(counter++) as CDialogNode;
            CDialogNode.CDialogNodeState dialogState = (CDialogNode.CDialogNodeState)oEvent.data.GetInt(counter++);

            if (dialogNode != null && dialogNode.mDialogInfo!=null)
            {
                mChooseDCDialogIndex = dialogNode.mDialogInfo.ID;
            }
            else
            {
                // A null node sets index 0, so RefreshDialog closes the panel without logging an
                // error.
                mChooseDCDialogIndex = 0;
            }
            RefreshDialog(dialogNode != null ? dialogNode.mDialogInfo : null, dialogState);
            return;

        }
        private void OnReciveOtherDialogContentEventHandler(ObjectEvent oEvent)
        {
            // Forwards the event to the current content sub UI; it is ignored until RefreshDialog
            // has created one.
            if (oEvent == null || oEvent.data == null || mDialogContentSubUI == null)
            {
                return;
            }
            mDialogContentSubUI.OnReciveOtherDialogContentEventHandler(oEvent);
            return;
        }

        protected CDialogContent_SubBase SubUIFactory(CDialogContent_SubBase.SubDialogContentUIType uiType)
        {
            // Wraps the matching child GameObject in a sub UI, or returns null if that child is
            // missing. Normal and unknown types share the Dialog child.
            GameObject mDialogObject = null;
            CDialogContent_SubBase subUI = null;
            switch (uiType)
            {
                case CDialogContent_SubBase.SubDialogContentUIType.RewardTask:
                    {
                        mDialogObject = GetChild("FF/DialogArea/RewardDialog");
                        if (mDialogObject != null)
                        {
                            subUI = new CDialogContent_SubTaskReward(mDialogObject);
                        }
                        break;
                    }
                case CDialogContent_SubBase.SubDialogContentUIType.Normal:
                default:
                    {
                        mDialogObject = GetChild("FF/DialogArea/Dialog");
                        if (mDialogObject != null)
                        {
                            subUI = new CDialogContent_SubBase(mDialogObject);
                        }
                        break;
                    }
            }
            
            if (subUI != null)
            {
                // Add choice(选项)点击事件.
                subUI.RemoveEventListeners();
                subUI.AddEventListener(ChatChosenScrollCell.ON_CLICK_ITEM, OnClickChosen);
                // Stored so RefreshDialog can tell when the line needs a different sub UI and
                // rebuild it.
                subUI.mUIType = uiType;
            }
            
            return subUI;
        }

        //屏幕分辨率发生变化 event9
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        private void ScreenAdaption()
        {
            // Does nothing until the NPC transform is bound. All sizes use a 720-high reference;
            // for example, 1920x1080 gives an aspect of about 1.778.
            if (mNPCImgTrans != null)
            {
                float screenProportion = (float)Screen.width / (float)Screen.height;
                // Adpater BG
                if (mBGRectTrans != null)
                {
                    // Background sizing: above 2.3 it caps at 1656x720; from 2 to 2.3 the width is
                    // 720 times the aspect; from 1 to 2 the height is 1280/aspect (at least 720)
                    // and the width is twice that; below 1 it is 2560x1280. At aspect 1.778 that
                    // gives 1440x720.
                    if (screenProportion > 2.3f)
                    {
                        mBGRectTrans.sizeDelta = new Vector2(1656f, 720f);

                    }
                    else if (screenProportion >= 2f)
                    {
                        mBGRectTrans.sizeDelta = new Vector2(720f * (screenProportion), 720f);
                    }
                    else if (screenProportion >= MIN_MATCH_WIDTH_RATIO)
                    {
                        float height = (float)Screen.height / (float)Screen.width * 1280;
                        height = height < 720 ? 720 : height;
                        float width = 2 * height;
                        mBGRectTrans.sizeDelta = new Vector2(width, height);
                    }
                    else
                    {
                        float height = 1280f;
                        float width = 2 * height;
                        mBGRectTrans.sizeDelta = new Vector2(width, height);
                    }

                    if (mLeftMaskTrans != null)
                    {
                        // The side masks sit just outside the background edges; for example, a
                        // 1440 background with a 200-wide mask puts the masks at -820 and 820.
                        mLeftMaskTrans.anchoredPosition = new Vector2(-(mLeftMaskTrans.sizeDelta.x / 2 + mBGRectTrans.sizeDelta.x / 2), 0);
                    }
                    if (mRightMaskTrans != null)
                    {
                        mRightMaskTrans.anchoredPosition = new Vector2(mRightMaskTrans.sizeDelta.x / 2 + mBGRectTrans.sizeDelta.x / 2, 0);
                    }
                }
                if (FFRectTrans != null)
                {
                    // Same aspect bands for the frame, but from 1 to 2 both sides are clamped
                    // (width at least 1280, height at least 720), and below 1 it is 1280 square.
                    // At aspect 1.5, the height is 853.3 and the width of 1080 is raised to 1280.
                    if (screenProportion > 2.3f)
                    {
                        FFRectTrans.sizeDelta = new Vector2(1656f, 720f);

                    }
                    else if (screenProportion >= 2f)
                    {
                        FFRectTrans.sizeDelta = new Vector2(screenProportion * 720f, 720f);
                    }
                    else if (screenProportion >= MIN_MATCH_WIDTH_RATIO)
                    {
                        float height = (float)Screen.height / (float)Screen.width * 1280;
                        height = height < 720 ? 720 : height;
                        float width = (float)Screen.width / (float)Screen.height * 720f;
                        width = width < 1280 ? 1280 : width;
                        FFRectTrans.sizeDelta = new Vector2(width, height);
                    }
                    else
                    {
                        float height = 1280f;
                        float width = 1280f;
                        FFRectTrans.sizeDelta = new Vector2(width, height);
                    }
                }
                if (mDCDialogInfo != null)
                {
                    Vector2 subPanelPosFix = Vector2.zero;
                    // An open sub panel shifts the NPC: the offset is half the gap between this
                    // frame's half width and the sub panel's left edge. For example, frame 1280
                    // and a sub panel 800 wide at x 200 give (640 - 200) / 2 = 220.
                    string classPath = string.Format(UIPanelNameSpace, mDCDialogInfo.OpenPanel);
                    IPanel theTargetPanel = Civilization.Core.Helpers.Helper.GUI.TryGetPanel(classPath);
                    if (theTargetPanel != null && FFRectTrans != null)
                    {
                        FFBasePanel ffPanel = theTargetPanel as FFBasePanel;
                        if (ffPanel != null)
                        {
                            float subPanelPosFixX = (FFRectTrans.sizeDelta.x / 2 - (ffPanel.FFRectTrans.sizeDelta.x / 2 - ffPanel.FFRectTrans.anchoredPosition.x)) / 2;
                            subPanelPosFix = new Vector2(subPanelPosFixX, 0);
                        }
                    }
                    if (mNPCImgTrans != null)
                    {
                        // Records the size from before SetNativeSize and stops on a non-positive
                        // size. Because the scale below divides by this same size, the final size
                        // equals baseSize whatever it was.
                        Vector2 imgNativeSize = mNPCImgTrans.sizeDelta;
                        if(imgNativeSize.x <= 0 || imgNativeSize.y <= 0)
                        {
                            return;
                        }
                        mNPCRawImage.SetNativeSize();
                        Vector2 baseSize = Vector2.one;
                        // baseSize的大小比例跟imgNativeSize一样，但是min(baseSize.x,baseSize.y)固定为720
                        if (mNPCImgTrans.sizeDelta.y > mNPCImgTrans.sizeDelta.x)
                        {
                            baseSize = new Vector2(720f * (mNPCImgTrans.sizeDelta.x / mNPCImgTrans.sizeDelta.y), 720f);
                        }
                        else
                        {
                            baseSize = new Vector2(720f, 720f * (mNPCImgTrans.sizeDelta.y / mNPCImgTrans.sizeDelta.x));
                        }
                        Vector2 imgScale = new Vector2(baseSize.x / imgNativeSize.x, baseSize.y / imgNativeSize.y);
                        // if aspect ratio < 1.7779, we need to multiply by a constant to match height
                        if (screenProportion < MATCH_HEIGHT_RATIO)
                        {
                            imgScale *= MATCH_HEIGHT_RATIO / Mathf.Clamp(screenProportion, 1.0f, 5.0f);
                        }

                        Vector2 intraTLScaleFactor = Vector2.one;

                        imgNativeSize = new Vector2(imgScale.x * intraTLScaleFactor.x * imgNativeSize.x, imgScale.y * intraTLScaleFactor.y * imgNativeSize.y);
                        if (imgNativeSize.x <= 0 || imgNativeSize.y <= 0)
                        {
                            return;
                        }
                        // Without a sub panel, the left limit is half of the image's longer side,
                        // which keeps the image inside the frame.
                        if (subPanelPosFix == Vector2.zero)
                        {
                            subPanelPosFix = new Vector2(Mathf.Max(imgNativeSize.x, imgNativeSize.y) / 2, 0);
                        }

                        // NPCPivot, clamped to 0..1 by Mathf.Lerp, interpolates x between the
                        // offset and the frame width minus the offset, and y between half and full
                        // image height. For example, frame 1280, offset 360 and pivot x 0.5 give x
                        // 640.
                        Vector2 origin = new Vector2(subPanelPosFix.x, imgNativeSize.y / 2);
                        Vector2 end = new Vector2(FFRectTrans.sizeDelta.x - origin.x, imgNativeSize.y);

                        Vector2 animPos = new Vector2(Mathf.Lerp(origin.x, end.x, mDCDialogInfo.NPCPivot.x),
                                                         Mathf.Lerp(origin.y, end.y, mDCDialogInfo.NPCPivot.y));

                        mNPCImgTrans.localEulerAngles = mDCDialogInfo.NPCModelRotation;
                        mNPCImgTrans.sizeDelta = imgNativeSize;
                        mNPCImgTrans.anchoredPosition = animPos;

                        
                    }
                    if (mDialogTrans != null)
                    {
                        // The dialog box height is 40% of the NPC height, capped by 284.44446
                        // divided by the aspect, then clamped to 170..320. For example, an NPC
                        // height of 720 gives 288, aspect 1.778 caps it at 160, and the clamp
                        // raises it to 170.
                        float height = mNPCImgTrans.sizeDelta.y / 2.5f;

                        if (height > 284.44446f / screenProportion)
                        {
                            height = 284.44446f / screenProportion;
                        }
                        height = Mathf.Clamp(height, 170f, 320f);
                        mDialogTrans.sizeDelta = new Vector2(mDialogTrans.sizeDelta.x, height);
                        mDialogTrans.anchoredPosition = new Vector2(mDialogTrans.anchoredPosition.x, mDialogTrans.sizeDelta.y / 2);

                        if (mNPCNameTrans != null && mNPCImgTrans != null)
                        {

                            // Name plates sit 5 units below touching the top edge of the dialog
                            // box; the NPC plate also follows the NPC image's x. For example, a
                            // box of height 170 at y 85 and a plate of height 40 give y 185.
                            mNPCNameTrans.anchoredPosition = new Vector2(mNPCImgTrans.anchoredPosition.x, mDialogTrans.anchoredPosition.y + mDialogTrans.sizeDelta.y / 2 + mNPCNameTrans.sizeDelta.y / 2-5);
                        }
                        if (mPlayerNameTrans != null)
                        {
                            // The player plate uses the NPC plate's height for its offset, so both
                            // plates sit on the same line.
                            mPlayerNameTrans.anchoredPosition = new Vector2(mPlayerNameTrans.anchoredPosition.x, mDialogTrans.anchoredPosition.y + mDialogTrans.sizeDelta.y / 2 + mNPCNameTrans.sizeDelta.y / 2-5);
                        }
                    }
                }
            }

        }

        public override void OnShow(VarStore varStore = null)
        {
            // Starts the dialog from the shown VarStore before base OnShow, which receives null
            // instead.
            UpdateUI(varStore);
            base.OnShow(null);

            

        }
        /// <summary>
        /// 插剧情.当剧情走完之后会继续走insert的
        /// </summary>
        /// <param name="varStore">DialogInfo Id</param>
        public void InsertDialog(VarStore varStore)
        {
            // Queued entries are passed unchanged to UpdateUI, so each must start with a
            // CDialogDataFromOuter, or that entry starts nothing. After OnDestroy the queue is
            // null and inserts are ignored.
            if (mInsertVarStore != null)
            {
                mInsertVarStore.Add(varStore);
            }
        }
        /// <summary>
        /// 请求dialogIndex并播放对话
        /// </summary>
        public bool  UpdateUI(VarStore varStore)
        {
            // Each call replaces mDialogTree with a new tree and starts from the outer data's
            // mDialogIndex. It returns false without changing anything when the VarStore or its
            // first object is missing.
            int countour = 0;
            if (varStore == null)
            {
                return false;
            }
            CDialogDataFromOuter dataFromOuter = varStore.GetObject(countour++) as CDialogDataFromOuter;
            if (dataFromOuter == null)
            {
                return false;
            }
            mDialogTree = new CDialogTree(dataFromOuter);
            mChooseDCDialogIndex = mDialogDataFromOuter.mDialogIndex;
            GuideDataService guideService = API.DataService.Get<GuideDataService>();
            // The skip button label depends on GuideDataService.bNewDrama.
            if (guideService != null && mTextOver != null)
            {
                if (guideService.bNewDrama)
                {
                    mTextOver.text = API.Text.GetUIString("CreateRole_JumpMovie");
                }
                else
                {
                    mTextOver.text = API.Text.GetUIString("CreateRole_movieclick");
                }
            }
            if (mTitleTxt != null)
            {
                // An empty main title hides the title's parent object instead of showing blank
                // text.
                if (string.IsNullOrEmpty(mDialogDataFromOuter.mMainPanelTitleName))
                {
                    mTitleTxt.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    mTitleTxt.transform.parent.gameObject.SetActive(true);
                    mTitleTxt.text = mDialogDataFromOuter.mMainPanelTitleName;
                }
            }
            // Advances at once with the start index, so the first line appears as soon as the
            // panel is shown.
            RefreshNextDialog();
            return true;
        }
        public override void OnHide()
        {

            base.OnHide();

        }

        public override void OnDestroy()
        {

            // Removes pending NextFrame callbacks so a queued button refresh cannot run after the
            // panel is gone.
            API.NextFrame.Remove(NextFrameRefreshNextDialog);
        
            if (mSubPanelSvrNameList != null)
            {
                for (int i = 0; i < mSubPanelSvrNameList.Count; i++)
                {
                    API.UIService.Close(mSubPanelSvrNameList[i]);
                }
                mSubPanelSvrNameList.Clear();
                mSubPanelSvrNameList = null;
            }
            // Only the current line's hidden panels need showing again; RefreshDialog already
            // reshowed earlier lines' panels unless a later line still hid them.
            if (mDCDialogInfo != null && mDCDialogInfo.HidePanelList.Count > 0)
            {
                for (int i = 0; i < mDCDialogInfo.HidePanelList.Count; i++)
                {
                    string panelName = mDCDialogInfo.HidePanelList[i];
                    API.UIService.Show(panelName);
                }
            }
            if (mDialogTree != null)
            {
                mDialogTree.Destroy();
                mDialogTree = null;
            }
            
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Remove(EventDefine.Reserved_Message_Define_31, OnAfterShowSubPanel);
            API.Event.Remove(EventDefine.Reserved_Message_Define_12, OnReciveOtherDialogContentEventHandler);
            API.Event.Remove(EventDefine.Reserved_Message_Define_20, OnRefreshNextDialogEventHandler);
            
            if (mMainMaskBtn != null)
            {
                mMainMaskBtn.onClick.RemoveListener(OnClickMask);
                mMainMaskBtn = null;
            }
            if (mBtnOver != null)
            {
                mBtnOver.onClick.RemoveListener(OnClickCloseHandler);
                mBtnOver = null;
            }
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            // Destroys the "DelayAfterShowSubPanel" timer only if it exists.
            if(Helper.Timer.IsHaveTimer("DelayAfterShowSubPanel"))
            {
                Helper.Timer.DestroyTimer("DelayAfterShowSubPanel");
            }
            if (mInsertVarStore != null)
            {
                mInsertVarStore.Clear();
                mInsertVarStore = null;
            }
            base.OnDestroy();
        }
    }
}
