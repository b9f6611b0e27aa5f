/*
 * Keeps a private UIServiceManager of shared panel services (message boxes, tips, loading screen,
 * broadcasts, rewards, scene-transition clouds and more) and gives callers one method per use.
 * Init must run before the panel methods do anything, and InitDelayService must run before the
 * scene-transition methods, which read CloudLoading without a null check. Most show methods start
 * a stopped panel and then act only if it reports running. Prop and hero widgets come from prefab
 * pools fetched lazily by name, or are cloned from an asynchronously loaded prefab whose call
 * arguments travel in a VarStore by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Pools;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;

using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Holds no panel references until Init and InitDelayService fill the private service
    /// properties, so every public method has to cope with those properties still being null.
    /// </summary>
    public class CommonUIHelper
    {
        /// <summary>
        /// Receives the PropItemBase that NextFrameInitPropItem has parented, initialised and
        /// filled, just before its GameObject is activated.
        /// </summary>
        public delegate void OnLoadPropItemCallBack(PropItemBase propItem);

        /// <summary>
        /// Pool fetched from API.GlobalPool under the name "HeroItem" on the first PopHeroItem call
        /// and then reused; it stays null while the global pool has no such entry.
        /// </summary>
        protected PrefabPools mHeroItemPrefabPools = null;
        /// <summary>
        /// Pool fetched under the name "PropItem" by whichever of PushPropItem or the pooled
        /// DynamicLoadPropItem runs first, then shared by both.
        /// </summary>
        protected PrefabPools mPropItemPrefabPools = null;

        /// <summary>
        /// Decremented once on every NextFrameInitPropItem call, whether or not a parent or widget
        /// was found.
        /// </summary>
        private int mLoadPropFrameIndex = 0;

        /// <summary>
        /// Owns every panel service created in Init and InitDelayService; the properties below
        /// cache what its Get returns so later calls skip the lookup.
        /// </summary>
        private UIServiceManager CommonUIService = new UIServiceManager(); // for some ui service which can not destory

        public CommonUIHelper()
        {
        }

        private WorldScenePanelService WorldSceneUI { get; set; }
        private SystemTipsPanelService SystemTips { get; set; }
        private SystemBroadCastPanelService SystemBroadCast { get; set; }
        private MessagePanelService MessageBox { get; set; }
        private BigMessagePanelService BigMessageBox { get; set; }
        private LogTipPanelService LogTip { get; set; }
        private LoadingPanelService Loading { get; set; }
        private SystemWaitPanelService SystemWait { get; set; }
        private RewardPanelService Award { get; set; }
        private UISelPanelService UISelPanelSvr { get; set; }
        private WorldTreasureRewardPanelService WorldTreasureAward { get; set; }
        private CloudLoadingService CloudLoading { get; set; }
        private GotMailPanelService GotMail { get; set; }
        private RecordPanelService Record { get; set; }

        /// <summary>
        /// Each service is created and then fetched straight back into its property, so a property
        /// stays null only if Get finds nothing for that type. CloudLoadingService is left to
        /// InitDelayService.
        /// </summary>
        public void Init()
        {
            CommonUIService.Create<SystemBroadCastPanelService>();
            SystemBroadCast = CommonUIService.Get<SystemBroadCastPanelService>();

            CommonUIService.Create<MessagePanelService>();
            MessageBox = CommonUIService.Get<MessagePanelService>();

            CommonUIService.Create<BigMessagePanelService>();
            BigMessageBox = CommonUIService.Get<BigMessagePanelService>();

            CommonUIService.Create<LogTipPanelService>();
            LogTip = CommonUIService.Get<LogTipPanelService>();

            CommonUIService.Create<LoadingPanelService>();
            Loading = CommonUIService.Get<LoadingPanelService>();

            CommonUIService.Create<SystemWaitPanelService>();
            SystemWait = CommonUIService.Get<SystemWaitPanelService>();

            CommonUIService.Create<RewardPanelService>();
            Award = CommonUIService.Get<RewardPanelService>();

            CommonUIService.Create<WorldTreasureRewardPanelService>();
            WorldTreasureAward = CommonUIService.Get<WorldTreasureRewardPanelService>();

            CommonUIService.Create<SystemTipsPanelService>();
            SystemTips = CommonUIService.Get<SystemTipsPanelService>();

            CommonUIService.Create<WorldScenePanelService>();
            WorldSceneUI = CommonUIService.Get<WorldScenePanelService>();

            CommonUIService.Create<RecordPanelService>();
            Record = CommonUIService.Get<RecordPanelService>();

            CommonUIService.Create<GotMailPanelService>();
            GotMail = CommonUIService.Get<GotMailPanelService>();

            CommonUIService.Create<UISelPanelService>();
            UISelPanelSvr = CommonUIService.Get<UISelPanelService>();
        }

        /// <summary>
        /// Kept apart from Init so the cloud transition service can be created at a later point;
        /// GotoCityScene, GotoWorldScene, GotoBattleScene and PlayReverse dereference CloudLoading
        /// directly and throw a NullReferenceException if this has not run.
        /// </summary>
        public void InitDelayService()
        {
            CommonUIService.Create<CloudLoadingService>();
            CloudLoading = CommonUIService.Get<CloudLoadingService>();
        }

        /// <summary>
        /// Resets the services in a fixed list; WorldScenePanelService and UISelPanelService are
        /// not in it, so their state survives a reset.
        /// </summary>
        public void Reset()
        {
            CommonUIService.Reset<SystemBroadCastPanelService>();
            CommonUIService.Reset<BigMessagePanelService>();
            CommonUIService.Reset<MessagePanelService>();
            CommonUIService.Reset<LoadingPanelService>();
            CommonUIService.Reset<SystemWaitPanelService>();
            CommonUIService.Reset<RewardPanelService>();
            CommonUIService.Reset<CloudLoadingService>();
            CommonUIService.Reset<WorldTreasureRewardPanelService>();
            CommonUIService.Reset<SystemTipsPanelService>();
            CommonUIService.Reset<RecordPanelService>();
            CommonUIService.Reset<GotMailPanelService>();
            CommonUIService.Reset<LogTipPanelService>();
        }

        /// <summary>
        /// Closes the same twelve services that Reset handles; the world scene tile-name panel and
        /// the selection panel are left as they are.
        /// </summary>
        public void Close()
        {
            CommonUIService.Close<SystemBroadCastPanelService>();
            CommonUIService.Close<BigMessagePanelService>();
            CommonUIService.Close<MessagePanelService>();
            CommonUIService.Close<LoadingPanelService>();
            CommonUIService.Close<SystemWaitPanelService>();
            CommonUIService.Close<RewardPanelService>();
            CommonUIService.Close<CloudLoadingService>();
            CommonUIService.Close<WorldTreasureRewardPanelService>();
            CommonUIService.Close<SystemTipsPanelService>();
            CommonUIService.Close<RecordPanelService>();
            CommonUIService.Close<GotMailPanelService>();
            CommonUIService.Close<LogTipPanelService>();
        }

        /// <summary>
        /// True only while the record panel exists and reports RUNNING; any other status, or a
        /// missing service, gives false.
        /// </summary>
        public bool RecordState
        {
            get
            {
                if (Record != null)
                    return Record.Status == BaseService.PANEL_STATUS.RUNNING;

                return false;
            }
        }

        /// <summary>
        /// Starts the record panel only from STOP, so calling this while it already runs does
        /// nothing.
        /// </summary>
        public void StartRecord()
        {
            if (Record != null && Record.Status == BaseService.PANEL_STATUS.STOP)
            {
                Record.Start();
            }
        }

        /// <summary>
        /// Stops the record panel whatever its current status, as long as the service exists.
        /// </summary>
        public void StopRecord()
        {
            if(Record != null)
            {
                Record.Stop();
            }
        }

        /// <summary>
        /// The STOP and RUNNING checks are separate ifs so a panel already running skips Start and
        /// goes straight to SetWaitPanel; if Start leaves the status at something other than
        /// RUNNING, the wait settings are not applied. With the defaults the panel gets a time of
        /// 10, the connect tip type and an empty text.
        /// </summary>
        public void OpenWaitPanel(int iTime = 10, SystemWaitPanel.PANEL_TYPE ePanelType = SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_CONNECT, string strTips = "", System.Action fnTimeOut = null)
        {
            if (SystemWait != null)
            {
                if (SystemWait.Status == BaseService.PANEL_STATUS.STOP)
                {
                    SystemWait.Start();
                }
                if (SystemWait.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    SystemWait.SetWaitPanel(iTime, ePanelType, strTips, fnTimeOut);
                }
            }
        }

        /// <summary>
        /// Calls Stop with no status check, so it is also issued to a wait panel that was never
        /// started.
        /// </summary>
        public void CloseWaitPanel()
        {
            if (SystemWait != null)
            {
                SystemWait.Stop();
            }
        }

        /// <summary>
        /// Starts the message panel on demand and forwards every argument unchanged; okParams and
        /// cancelParams are handed to ShowMsgPanel alongside their callbacks.
        /// </summary>
        public void ShowMsgBox(string text,
                        MessageBoxType type = MessageBoxType.OK,
                        MessagePanel.MsgOkCallBack okCallBack = null,
                        VarStore okParams = null,
                        MessagePanel.MsgOkCallBack cancelCallBack = null,
                        VarStore cancelParams = null,
                        string confrContent = "",
                        string cancelContent = "",
                        string titleContent = "",
                        bool showTipToggle = false,
                        bool alwaysShow = false)
        {
            if (MessageBox != null)
            {
                if (MessageBox.Status == BaseService.PANEL_STATUS.STOP)
                {
                    MessageBox.Start();
                }
                if (MessageBox.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    MessageBox.ShowMsgPanel(text, type, okCallBack, okParams, cancelCallBack, cancelParams, confrContent, cancelContent, titleContent, showTipToggle, alwaysShow);
                }
            }
        }

        /// <summary>
        /// Same start-then-show sequence as ShowMsgBox but on the big message panel, which takes no
        /// tip toggle and no always-show flag.
        /// </summary>
        public void ShowBigMsgBox(string text,
                                    MessageBoxType type = MessageBoxType.OK,
                                    BigMessagePanel.MsgOkCallBack okCall = null,
                                    VarStore okParams = null,
                                    BigMessagePanel.MsgOkCallBack cancelCall = null,
                                    VarStore cancelParams = null,
                                    string confrContent = "",
                                    string cancelContent = "",
                                    string titleContent = "")
        {
            if (BigMessageBox != null)
            {
                if (BigMessageBox.Status == BaseService.PANEL_STATUS.STOP)
                {
                    BigMessageBox.Start();
                }
                if (BigMessageBox.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    BigMessageBox.ShowMsgPanel(text, type, okCall, okParams, cancelCall, cancelParams, confrContent, cancelContent, titleContent);
                }
            }
        }

        /// <summary>
        /// Starts the log tip panel when stopped and then asks it to show itself once it reports
        /// running.
        /// </summary>
        public void ShowLogTip()
        {
            if (LogTip != null)
            {
                if (LogTip.Status == BaseService.PANEL_STATUS.STOP)
                {
                    LogTip.Start();
                }
                if (LogTip.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    LogTip.ShowPanel();
                }
            }
        }

        /// <summary>
        /// Stops the log tip only when it is running, so a stopped or missing panel is left
        /// untouched.
        /// </summary>
        public void HideLogTip()
        {
            if (LogTip != null && LogTip.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                LogTip.Stop();
            }
        }

        /// <summary>
        /// Returns null if the "HeroItem" pool cannot be found or hands out no object. A pooled
        /// object lacking a HeroItem component gets one added before use. Passing a parent moves
        /// the item under it at sibling index 0, with zero local position and unit scale; with no
        /// parent it stays where the pool left it. Init(null) runs in both cases.
        /// </summary>
        public HeroItem PopHeroItem(Transform transParent = null)
        {
            if(mHeroItemPrefabPools == null)
            {
                mHeroItemPrefabPools = API.GlobalPool.PopPool("HeroItem");
            }

            if (mHeroItemPrefabPools != null)
            {
                GameObject go = mHeroItemPrefabPools.PopItem();
                if (go != null)
                {
                    HeroItem heroItem = go.GetComponent<HeroItem>();
                    if (heroItem == null)
                    {
                        heroItem = go.AddComponent<HeroItem>();
                    }

                    if (heroItem != null)
                    {
                        if (transParent != null)
                        {
                            heroItem.transform.SetParent(transParent);
                            heroItem.transform.SetSiblingIndex(0);
                            heroItem.transform.localPosition = Vector3.zero;
                            heroItem.transform.localScale = Vector3.one;
                        }

                        heroItem.Init(null);
                    }

                    return heroItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Does not touch the hero pool: the item is only told to Destroy itself, and true means
        /// just that a non-null item was passed.
        /// </summary>
        public bool PushHeroItem(HeroItem heroItem)
        {
            if (heroItem == null)
            {
                return false;
            }

            heroItem.Destroy();
            return true;
        }

        /// <summary>
        /// Returns false for a null item or when the "PropItem" pool cannot be found; otherwise the
        /// item's GameObject goes back to the pool and the result is true. The item is not told to
        /// Destroy here, which the GameObject overload does first.
        /// </summary>
        public bool PushPropItem(PropItemBase propItem)
        {
            if (propItem == null)
            {
                return false;
            }

            if (mPropItemPrefabPools == null)
            {
                mPropItemPrefabPools = API.GlobalPool.PopPool("PropItem");
            }

            if (mPropItemPrefabPools == null)
            {
                return false;
            }

            mPropItemPrefabPools.PushItem(propItem.gameObject);

            return true;
        }

        /// <summary>
        /// Looks for PropItemBase on the object first and then on its children. The item is
        /// destroyed and then pushed through the other overload, so when the component sits on a
        /// child it is that child's GameObject, not propItemGo, that goes back to the pool. False
        /// if no component is found anywhere.
        /// </summary>
        public bool PushPropItem(GameObject propItemGo)
        {
            if (propItemGo == null)
            {
                return false;
            }

            PropItemBase propItem = propItemGo.GetComponent<PropItemBase>();
            if (propItem == null)
            {
                propItem = propItemGo.GetComponentInChildren<PropItemBase>();
            }
            if (propItem != null)
            {
                propItem.Destroy();
                return PushPropItem(propItem);
            }

            return false;
        }

        /// <summary>
        /// Fails only when the "PropItem" pool is unavailable or no parent is given; true means the
        /// widget work was handed to NextFrameInitPropItem, which runs straight away and may still
        /// produce no widget. amount defaults to -1 and both display flags to true.
        /// </summary>
        public bool DynamicLoadPropItem(GameObject fatherGameObj, 
                                        object objData,
                                        UnityAction unityAction = null,
                                        OnLoadPropItemCallBack onLoadedAction = null,
                                        int amount = -1,
                                        bool bShowFrame = true,
                                        bool bShowHeroLv = true)
        {
            if (mPropItemPrefabPools == null)
            {
                mPropItemPrefabPools = API.GlobalPool.PopPool("PropItem");
            }

            if (mPropItemPrefabPools == null)
            {
                return false;
            }
            if (fatherGameObj == null)
            {
                return false;
            }

            NextFrameInitPropItem(fatherGameObj, 
                                    objData,
                                    unityAction,
                                    onLoadedAction,
                                    amount,
                                    bShowFrame,
                                    bShowHeroLv);

            return true;
        }

        /// <summary>
        /// Reuses any PropItemBase already under the parent and takes a fresh one from the pool
        /// only when none exists, so calling again for the same parent refills the existing widget
        /// instead of stacking a second one.
        /// </summary>
        private void NextFrameInitPropItem(GameObject fatherGameObj,
                                            object objData,
                                            UnityAction unityAction = null,
                                            OnLoadPropItemCallBack onLoadedAction = null,
                                            int amount = -1,
                                            bool bShowFrame = true,
                                            bool bShowHeroLv = true)
        {
            // A parent that is gone leaves nothing to build, but the counter is still decremented
            // to match the successful path.
            if (fatherGameObj == null)
            {
                mLoadPropFrameIndex--;
                return;
            }

            PropItemBase propItem = fatherGameObj.GetComponentInChildren<PropItemBase>();
            if (propItem == null)
            {
                // A popped object without a PropItemBase gets one added; if the pool hands out
                // null, propItem stays null and nothing below runs.
                GameObject propItemGo = mPropItemPrefabPools.PopItem();
                if (propItemGo != null)
                {
                    propItem = propItemGo.GetComponent<PropItemBase>();
                    if (propItem == null)
                    {
                        propItem = propItemGo.AddComponent<PropItemBase>();
                    }
                }
            }
            
            mLoadPropFrameIndex--;

            if (propItem != null)
            {
                // The parent and position are set only when the widget has a RectTransform; Init,
                // SetData and the callback still run without one.
                RectTransform rect = propItem.GetComponent<RectTransform>();
                if (rect != null)
                {
                    rect.SetParent(fatherGameObj.transform);
                    rect.anchoredPosition3D = Vector3.zero;
                    rect.localScale = Vector3.one;
                }

                // Init with the click action comes before SetData, and the callback fires before
                // SetActive(true), so onLoadedAction sees a filled widget that is still inactive
                // when it came fresh from the pool.
                propItem.Init(unityAction);

                propItem.SetData(objData, amount, bShowFrame, bShowHeroLv);

                if (onLoadedAction != null)
                {
                    onLoadedAction.Invoke(propItem);
                }

                propItem.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Loads the prop item prefab asynchronously instead of using the pool. The VarStore order
        /// is parent, count, id, click action, loaded callback; OnLoadPropItem reads them back at
        /// indexes 0 to 4, so both sides must change together. Returns true as soon as the load is
        /// requested.
        /// </summary>
        public bool DynamicLoadPropItem(GameObject gameObj, string strID, int num, UnityAction unityAction = null, OnWidgetLoadedAll onLoadedAction = null)
        {
            if (gameObj == null)
            {
                return false;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(gameObj);
            var.AddInt(num);
            var.AddString(strID);
            var.AddDelegate(unityAction);
            var.AddDelegate(onLoadedAction);

            Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem, var);

            return true;
        }

        /// <summary>
        /// Does nothing when the asset is not a GameObject or the argument store is missing.
        /// </summary>
        private void OnLoadPropItem(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject goPropItem = oAsset as GameObject;
            if (goPropItem == null || varStore == null)
            {
                return;
            }

            // Indexes match the order of the Add calls in the string-id DynamicLoadPropItem: 0
            // parent, 1 amount, 2 id, 3 click action, 4 loaded callback.
            GameObject fatherGameObj = varStore.GetObject(0) as GameObject;
            int amount = varStore.GetInt(1);
            string strID = varStore.GetString(2);
            UnityAction unityAction = varStore.GetDelegate(3) as UnityAction;
            OnWidgetLoadedAll onLoadedAction = varStore.GetDelegate(4) as OnWidgetLoadedAll;

            // 克隆一个PropItem
            GameObject go = GameObject.Instantiate(goPropItem);
            // The clone is parented, configured and reported only when it has a RectTransform and
            // the parent still exists; otherwise it stays an unparented instance with no
            // PropItemBase added and the callback is never called.
            RectTransform rect = go.GetComponent<RectTransform>();
            if (rect != null && fatherGameObj != null)
            {
                rect.SetParent(fatherGameObj.transform);
                rect.anchoredPosition3D = Vector3.zero;
                rect.localScale = Vector3.one;

                // A new PropItemBase is added to every clone, whatever the prefab already carries,
                // and is filled from the id and amount.
                PropItemBase propItem = go.AddComponent<PropItemBase>();
                propItem.Init(unityAction);

                propItem.SetData(strID, amount);

                go.gameObject.SetActive(true);
                if (onLoadedAction != null)
                {
                    // Unlike the pooled path, the callback gets the GameObject rather than the
                    // component, and only after SetActive(true).
                    onLoadedAction.Invoke(go);
                }
            }
        }

        /// <summary>
        /// Same asynchronous path as the string-id overload, but the store holds parent, general,
        /// click action and loaded callback, read back by OnLoadPropItem2 at indexes 0 to 3.
        /// </summary>
        public bool DynamicLoadPropItem(GameObject gameObj, General gen, UnityAction unityAction = null, OnWidgetLoadedAll onLoadedAction = null)
        {
            if (gameObj == null)
            {
                return false;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(gameObj);
            var.AddObject(gen);
            var.AddDelegate(unityAction);
            var.AddDelegate(onLoadedAction);

            Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem2, var);

            return true;
        }

        /// <summary>
        /// Mirrors OnLoadPropItem with a General in place of an id and count.
        /// </summary>
        private void OnLoadPropItem2(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject goPropItem = oAsset as GameObject;
            if (goPropItem == null || varStore == null)
            {
                return;
            }

            GameObject fatherGameObj = varStore.GetObject(0) as GameObject;
            General gen = varStore.GetObject(1) as General;
            UnityAction unityAction = varStore.GetDelegate(2) as UnityAction;
            OnWidgetLoadedAll onLoadedAction = varStore.GetDelegate(3) as OnWidgetLoadedAll;

            // 克隆一个PropItem
            GameObject go = GameObject.Instantiate(goPropItem);
            // As in OnLoadPropItem, a clone without a RectTransform or whose parent is gone is
            // left unparented, gets no PropItemBase and fires no callback.
            RectTransform rect = go.GetComponent<RectTransform>();
            if (rect != null && fatherGameObj != null)
            {
                rect.SetParent(fatherGameObj.transform);
                rect.anchoredPosition3D = Vector3.zero;
                rect.localScale = Vector3.one;

                PropItemBase propItem = go.AddComponent<PropItemBase>();
                propItem.Init(unityAction);

                // The widget is filled from the General object together with a true flag instead
                // of an item id and amount.
                propItem.SetData(gen, true);

                go.gameObject.SetActive(true);
                if (onLoadedAction != null)
                {
                    onLoadedAction.Invoke(go);
                }
            }
        }
        /// <summary>
        /// Shows an OK/Cancel box with the text of UI string "UI_GetProductsFailure". Both buttons
        /// close the UI service T; only OK also asks the shop helper for product data again. No
        /// parameters are passed to either callback.
        /// </summary>
        public void ShowRetrieveProductsMsgBox<T>() where T: BaseService
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_GetProductsFailure"), MessageBoxType.OK_CANCEL, OnRetrieveProducts<T>, null, OnCancelRetrieveProducts<T>, null,
            string.Empty, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// Requests product data before closing T, so the request goes out even though T is no
        /// longer shown.
        /// </summary>
        void OnRetrieveProducts<T>(VarStore var) where T : BaseService
        {
            Helper.shopHelper.RequestProductData();
            API.UIService.Close<T>();
        }

        /// <summary>
        /// Cancel only closes T and requests nothing.
        /// </summary>
        void OnCancelRetrieveProducts<T>(VarStore var) where T : BaseService
        {
            API.UIService.Close<T>();
        }

        /// <summary>
        /// Starts the world scene UI when stopped and then inserts the coordinate without checking
        /// that it is running, unlike most methods here.
        /// </summary>
        public void InsertTileNameCoord(uint coord)
        {
            if (WorldSceneUI != null)
            {
                if (WorldSceneUI.Status == BaseService.PANEL_STATUS.STOP)
                {
                    WorldSceneUI.Start();
                }

                WorldSceneUI.InsertTileNameCoord(coord);
            }
        }

        /// <summary>
        /// Debounces tile-name refreshes through one named timer: a call while
        /// "UpdateTileNameHandler" exists resets its duration to 0.3 s instead of adding a second
        /// timer, so a burst of calls leads to one UpdateTileNameHandler run.
        /// </summary>
        public void UpdateTileName()
        {
            if (Helper.Timer.IsHaveTimer("UpdateTileNameHandler"))
            {
                Helper.Timer.ResetDuration("UpdateTileNameHandler", 0.3f);
            }
            else 
            {
                Helper.Timer.CreateNormalTimer("UpdateTileNameHandler", 0.3f, UpdateTileNameHandler);
            }
        }

        /// <summary>
        /// Runs when the named timer fires; the panel is restarted if it stopped in the meantime
        /// and then refreshed without a running check.
        /// </summary>
        void UpdateTileNameHandler(VarStore var)
        {
            if (WorldSceneUI != null)
            {
                if (WorldSceneUI.Status == BaseService.PANEL_STATUS.STOP)
                {
                    WorldSceneUI.Start();
                }

                WorldSceneUI.UpdateUI();
            }
        }

        /// <summary>
        /// Clears names only on an existing panel and never starts one.
        /// </summary>
        public void ClearTileName()
        {
            if (WorldSceneUI != null)
            {
                WorldSceneUI.ClearTileName();
            }
        }

        /// <summary>
        /// Starts the system tips panel when stopped and forwards the text and server flag once it
        /// reports running.
        /// </summary>
        public void ShowSystemText(string strContext, SystemType type = SystemType.Text, bool ServerMsg = false)
        {
            if (SystemTips != null)
            {
                if (SystemTips.Status == BaseService.PANEL_STATUS.STOP)
                {
                    SystemTips.Start();
                }
                if (SystemTips.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    SystemTips.ShowSystemText(strContext, SystemType.Text, ServerMsg);
                }
            }
        }

        /// <summary>
        /// Only the main, main city and fight scene types pass the scene check; any other scene
        /// drops the broadcast before the info is even checked.
        /// </summary>
        public void PlayBroadCast(string strcontext, SystemBroadCastInfo broadCastInfo)
        {
            //不是当前场景的广播不播放
            if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene &&
                API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene &&
                API.Scene.CurSceneType != SceneManager.SceneType.FightScene)
                return;
            if (broadCastInfo == null)
                return;

            if (SystemBroadCast != null)
            {
                if (SystemBroadCast.Status == BaseService.PANEL_STATUS.STOP)
                {
                    SystemBroadCast.Start();
                }
                if (SystemBroadCast.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    // Builds a fresh BroadCastInfo carrying the given text with the priority,
                    // count and timer copied from the server info, so strcontext, not any text the
                    // server info may hold, is what gets played.
                    BroadCastInfo info = new BroadCastInfo(strcontext, broadCastInfo.Priority, broadCastInfo.Count, broadCastInfo.Timer);
                    SystemBroadCast.PlayBroadCast(info);
                }
            }
        }

        /// <summary>
        /// Forwards the scene-loading notice to the broadcast panel without starting it when
        /// stopped.
        /// </summary>
        public void OnSceneLoading()
        {
            if (SystemBroadCast != null)
            {
                SystemBroadCast.OnSceneLoading();
            }
        }

        /// <summary>
        /// Starts the loading panel if needed and activates the loading display.
        /// </summary>
        public void StartLoading()
        {
            if (Loading != null)
            {
                if (Loading.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Loading.Start();
                }
                if (Loading.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Loading.ActiveLoading();
                }
            }
        }

        /// <summary>
        /// Progress is forwarded only to a running panel; it never starts one. total defaults to 1,
        /// so callers can pass a fraction directly, for example 0.5 with no total.
        /// </summary>
        public void LoadProgress(float cur, float total = 1f)
        {
            if (Loading != null && Loading.Status == BaseService.PANEL_STATUS.RUNNING)
                Loading.Progress(cur, total);
        }

        /// <summary>
        /// Starts the panel even when it was stopped, so that UnActiveLoading always reaches a
        /// running panel and the display ends in a hidden state.
        /// </summary>
        public void StopLoading()
        {
            if (Loading != null)
            {
                if (Loading.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Loading.Start();
                }
                if (Loading.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Loading.UnActiveLoading();
                }
            }
        }

        /// <summary>
        /// Starts the cloud transition panel if stopped and then hands it the city id, main-city
        /// flag, camera position and the optional next-frame action with its arguments.
        /// </summary>
        public void GotoCityScene(string strCityUID, bool MainCity, Vector3 CameraPos, OnNextEnterFrameDelegate action = null, VarStore actionVar = null)
        {
            if (CloudLoading.Status == BaseService.PANEL_STATUS.STOP)
            {
                CloudLoading.Start();
            }
            if (CloudLoading.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                CloudLoading.GotoCityScene(strCityUID, MainCity, CameraPos, action, actionVar);
            }
        }

        /// <summary>
        /// Any camera follow on the tile map is ended before the cloud transition starts; the tile
        /// map may be null, in which case that step is skipped.
        /// </summary>
        public void GotoWorldScene(int PosX, int PosY, OnNextEnterFrameDelegate action = null, VarStore actionVar = null)
        {
            if (WorldMapManager.Instance.TileMap != null)
                WorldMapManager.Instance.TileMap.EndFollow();
            if (CloudLoading.Status == BaseService.PANEL_STATUS.STOP)
            {
                CloudLoading.Start();
            }
            if (CloudLoading.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                CloudLoading.GotoWorldScene(PosX, PosY, action, actionVar);
            }
        }

        /// <summary>
        /// Starts the cloud panel if stopped and forwards the battle arguments unchanged.
        /// </summary>
        public void GotoBattleScene(VarStore varStore){
            if (CloudLoading.Status == BaseService.PANEL_STATUS.STOP)
            {
                CloudLoading.Start();
            }
            if (CloudLoading.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                CloudLoading.GotoBattleScene(varStore);
            }
        }

        /// <summary>
        /// Acts only while the cloud panel reports CloudState as true; otherwise the call is
        /// ignored and nothing is started.
        /// </summary>
        public void PlayReverse()
        {
            if (CloudLoading.CloudState)
            {
                if (CloudLoading.Status == BaseService.PANEL_STATUS.STOP)
                {
                    CloudLoading.Start();
                }
                if (CloudLoading.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    CloudLoading.PlayReverse();
                }
            }
        }

        /// <summary>
        /// Shows nothing for a count of zero or less, or while the mail panel service is running.
        /// </summary>
        public void ShowGotMail(int count)
        {
            if (GotMail != null && count > 0 && !API.UIService.StateRunning<MailPanelService>())
            {
                if (GotMail.Status == BaseService.PANEL_STATUS.STOP)
                {
                    GotMail.Start();
                }
                if (GotMail.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    GotMail.ShowGotMailPanel(count);
                }
            }
        }

        /// <summary>
        /// The first two entries are required: a missing service, an empty title or a null action
        /// for either aborts with no panel. Each entry adds title, action and red-point flag to the
        /// store, in that order. A third or fourth entry is added only when both its title and
        /// action are non-null, so a null third entry with a valid fourth yields a store of 3
        /// triples.
        /// </summary>
        public void ShowSelUI(string title1, UnityAction u1, bool bRedPoint1, string title2, UnityAction u2, bool bRedPoint2, 
            string title3 = null, UnityAction u3 = null, bool bRedPoint3 = false, string title4 = null, UnityAction u4 = null, bool bRedPoint4 = false)
        {
            if (UISelPanelSvr == null || string.IsNullOrEmpty(title1) || u1==null || string.IsNullOrEmpty(title2) || u2==null)
                return;

            VarStore di = VarStore.CreateVarStore();

            di.AddString(title1);
            di.AddObject(u1);
            di.AddBool(bRedPoint1);
            di.AddString(title2);
            di.AddObject(u2);
            di.AddBool(bRedPoint2);
            if (title3 != null && u3 != null)
            {
                di.AddString(title3);
                di.AddObject(u3);
                di.AddBool(bRedPoint3);
            }
            if (title4 != null && u4 != null)
            {
                di.AddString(title4);
                di.AddObject(u4);
                di.AddBool(bRedPoint4);
            }
            
            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.STOP)
            {
                UISelPanelSvr.Start();
            }
            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                UISelPanelSvr.ShowSelPanel(di);
            }
        }

        /// <summary>
        /// Builds two entries of title and action only, with no red-point flag. Each action opens
        /// its service type with the VarStore captured here, when pressed rather than now.
        /// </summary>
        public void ShowSelUI<T, U>(string title1, VarStore var1, string title2, VarStore var2) where T : BaseService where U : BaseService
        {
            if (UISelPanelSvr == null)
                return;

            VarStore di = VarStore.CreateVarStore();
            UnityAction u1 = () => { API.UIService.Open<T>(var1); };
            di.AddString(title1);
            di.AddObject(u1);
            UnityAction u2 = () => { API.UIService.Open<U>(var2); };
            di.AddString(title2);
            di.AddObject(u2);

            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.STOP)
            {
                UISelPanelSvr.Start();
            }
            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                UISelPanelSvr.ShowSelPanel(di);
            }
        }

        /// <summary>
        /// Adds three title-and-action pairs opening T, U and V; nothing in the body reads title4
        /// or var4.
        /// </summary>
        public void ShowSelUI<T, U, V>(string title1, VarStore var1, string title2, VarStore var2, string title3, VarStore var3, string title4, VarStore var4) where T : BaseService where U : BaseService where V:BaseService
        {
            if (UISelPanelSvr == null)
                return;

            VarStore di = VarStore.CreateVarStore();
            UnityAction u1 = () => { API.UIService.Open<T>(var1); };
            di.AddString(title1);
            di.AddObject(u1);
            UnityAction u2 = () => { API.UIService.Open<U>(var2); };
            di.AddString(title2);
            di.AddObject(u2);
            UnityAction u3 = () => { API.UIService.Open<V>(var3); };
            di.AddString(title3);
            di.AddObject(u3);

            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.STOP)
            {
                UISelPanelSvr.Start();
            }
            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                UISelPanelSvr.ShowSelPanel(di);
            }
        }
        /// <summary>
        /// Adds four title-and-action pairs, one per service type, each opening its type with its
        /// own captured VarStore.
        /// </summary>
        public void ShowSelUI<T, U, V, J>(string title1, VarStore var1, string title2, VarStore var2, string title3, VarStore var3, string title4, VarStore var4)
            where T : BaseService where U : BaseService where V : BaseService where J:BaseService
        {
            if (UISelPanelSvr == null)
                return;

            VarStore di = VarStore.CreateVarStore();
            UnityAction u1 = () => { API.UIService.Open<T>(var1); };
            di.AddString(title1);
            di.AddObject(u1);
            UnityAction u2 = () => { API.UIService.Open<U>(var2); };
            di.AddString(title2);
            di.AddObject(u2);
            UnityAction u3 = () => { API.UIService.Open<V>(var3); };
            di.AddString(title3);
            di.AddObject(u3);
            UnityAction u4 = () => { API.UIService.Open<J>(var4); };
            di.AddString(title4);
            di.AddObject(u4);

            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.STOP)
            {
                UISelPanelSvr.Start();
            }
            if (UISelPanelSvr.Status == BaseService.PANEL_STATUS.RUNNING)
            {
                UISelPanelSvr.ShowSelPanel(di);
            }
        }

        /// <summary>
        /// Passes a list of award strings straight to the reward panel after starting it if needed.
        /// </summary>
        public void ShowAwardPanel(List<string> strAward)
        {
            if (Award != null)
            {
                if (Award.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Award.Start();
                }
                if (Award.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Award.ShowAwardPanel(strAward);
                }
            }
        }

        /// <summary>
        /// Passes prepared cell data straight to the reward panel, with none of the hero card
        /// handling done in the dictionary overload.
        /// </summary>
        public void ShowAwardPanel(List<AwardItemCellData> list)
        {
            if (Award != null)
            {
                if (Award.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Award.Start();
                }
                if (Award.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Award.ShowAwardPanel(list);
                }
            }
        }

        /// <summary>
        /// Converts the item list into an id-to-count map. Dictionary.Add throws ArgumentException
        /// when two entries share an ItemID, so a list such as A×1, A×2 fails instead of merging.
        /// The map goes to ShowAwardPanelByItem, not the dictionary overload of ShowAwardPanel, so
        /// hero cards are not split out.
        /// </summary>
        public void ShowAwardPanel(List<ItemInfo> list)
        {
            if (list == null)
            {
                return;
            }

            Dictionary<string, int> itemDic = new Dictionary<string, int>();
            foreach (ItemInfo itemInfo in list)
            {
                itemDic.Add(itemInfo.ItemID, itemInfo.Count);
            }

            ShowAwardPanelByItem(itemDic);
        }

        /// <summary>
        /// Gives the raw id-to-count map to the reward panel after starting it if needed.
        /// </summary>
        public void ShowAwardPanelByItem(Dictionary<string, int> itemDic)
        {
            if (Award != null)
            {
                if (Award.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Award.Start();
                }
                if (Award.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Award.ShowAwardPanel(itemDic);
                }
            }
        }

        /// <summary>
        /// Splits rewards into hero cards and everything else. Ids found by the hero serializer
        /// with type HeroCard or EvolveCard each open their own card panel, and only while
        /// GeneralInfoService runs; otherwise they are dropped. Other ids, known or not, become
        /// award cells. For example, {heroCardId: 1, itemId: 5} opens one card panel and an award
        /// panel listing itemId ×5.
        /// </summary>
        public void ShowAwardPanel(Dictionary<string, int> obtainDic)
        {
            HeroSerializer herser = API.Serial.GetSerializer<HeroSerializer>();
            DItemPicSer itemDes = API.Serial.GetXmlSerializer<DItemPicSer>(string.Empty);

            // Nothing is shown if either serializer is missing, even though the item picture
            // serializer is not used further down.
            if (itemDes == null || herser == null || obtainDic == null)
            {
                return;
            }

            List<AwardItemCellData> list = new List<AwardItemCellData>();
            foreach (KeyValuePair<string, int> kvp in obtainDic)
            {
                HeroInfo info = herser.GetHeroInfoByHeroId(kvp.Key);
                if (info != null)
                {
                    switch ((HeroManager.Card_Type)info.ItemType)
                    {
                        case HeroManager.Card_Type.HeroCard:
                        case HeroManager.Card_Type.EvolveCard:
                            if (API.DataService.StateRunning<GeneralInfoService>())
                            {
                                General gen = API.DataService.Get<GeneralInfoService>().GetCard(kvp.Key);
                                // The store carries the card panel type first and the general
                                // second, in the order the card panel service reads them.
                                VarStore args = VarStore.CreateVarStore();
                                args.AddInt((int)CommonCardPanel.COM_CD_PAL_TYPE.TYPE_CHALLENGE_GEN);
								args.AddObject(gen);
								API.UIService.Open<GetHeroCradPanelService>(args);
                            }
                            break;
                        default:
                            list.Add(new AwardItemCellData(kvp.Key, kvp.Value));
                            break;
                    }
                }
                else
                {
                    list.Add(new AwardItemCellData(kvp.Key, kvp.Value));
                }
            }

            // The award panel is skipped when every entry was a hero card, so a pure hero reward
            // shows only card panels.
            if (list.Count > 0)
            {
                API.CommonUI.ShowAwardPanel(list);
            }
        }

        /// <summary>
        /// When the panel is stopped, Start already receives the rewards and content; if it then
        /// reports running, ShowAwardPanel is called with the same data too, so a first call passes
        /// the data both ways.
        /// </summary>
        public void ShowWorldTreasureAwardPanel(string content, Dictionary<string, int> rewardDic)
        {
            if (WorldTreasureAward != null)
            {
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.STOP)
                {
                    WorldTreasureAward.Start(rewardDic, content);
                }
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    WorldTreasureAward.ShowAwardPanel(rewardDic, content);
                }
            }
        }

        /// <summary>
        /// Same start-then-show sequence with the cell list, position, resource type and level, and
        /// hero details; the extra values default to zero or empty strings.
        /// </summary>
        public void ShowWorldTreasureAwardPanel(List<AwardItemCellData> list, int posX = 0, int posY = 0, int resType = 0, int resLv = 0, string heroUid = "", string heroConfig = "")
        {
            if (WorldTreasureAward != null)
            {
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.STOP)
                {
                    WorldTreasureAward.Start(list, posX, posY, resType, resLv, heroUid, heroConfig);
                }
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    WorldTreasureAward.ShowAwardPanel(list, posX, posY, resType, resLv, heroUid, heroConfig);
                }
            }
        }

        /// <summary>
        /// Same double hand-off of the list and the optional big treasure data, through Start and
        /// then ShowAwardPanel.
        /// </summary>
        public void ShowBigTreasureAwardPanel(List<AwardItemCellData> list, BigTreasureRewardData bigTreasureRewardData = null)
        {
            if (WorldTreasureAward != null)
            {
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.STOP)
                {
                    WorldTreasureAward.Start(list, bigTreasureRewardData);
                }
                if (WorldTreasureAward.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    WorldTreasureAward.ShowAwardPanel(list, bigTreasureRewardData);
                }
            }
        }

        /// <summary>
        /// Fills list through the reward panel's conversion of award strings; when the panel is
        /// missing or not running, list comes back as it was passed in.
        /// </summary>
        public void GetAward(List<string> strAwardList, ref List<AwardItemCellData> list)
        {
            if (Award != null)
            {
                if (Award.Status == BaseService.PANEL_STATUS.STOP)
                {
                    Award.Start();
                }
                if (Award.Status == BaseService.PANEL_STATUS.RUNNING)
                {
                    Award.GetAwardItemCellData(strAwardList, ref list);
                }
            }
        }
        
        /// <summary>
        /// Result of OpenTrade: NoneArmy when no qualifying army or data is found, Open when one is
        /// in the house's area, WaitArmy when only armies linked to the house elsewhere exist and
        /// one of them is on a talk-task return.
        /// </summary>
        public enum OpenTradeType
        {
            NoneArmy,
            Open,
            WaitArmy,
        }
        /// <summary>
        /// Looks up the trade house by id and checks it by its PosX and PosZ; a missing serializer
        /// or unknown id gives NoneArmy.
        /// </summary>
        public OpenTradeType OpenTrade(int tradeID)
        {
            DTradeHouseBaseDataSer Ser = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            if (Ser != null)
            {
                DTradeHouseBaseDataInfo Info = Ser.GetByTradeID(tradeID);
                if (Info != null)
                    return OpenTrade(Info.PosX, Info.PosZ);
            }
            return OpenTradeType.NoneArmy;
        }
        /// <summary>
        /// Sorts the player's trading armies by the area of their current position against the area
        /// of the house tile. One in the same area makes the result Open and opens the trade
        /// dialog. Otherwise armies whose source or talk source matches this house are collected,
        /// and one of them on TALK_TASK_DST_TO_SRC gives WaitArmy.
        /// </summary>
        public OpenTradeType OpenTrade(int posx, int posy)
        {
            OpenTradeType iRet = OpenTradeType.NoneArmy;
            DTradeHouseBaseDataSer Ser = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            SearborneTradeDataService TradeSvr = API.DataService.Get<SearborneTradeDataService>();
            ArmyInfoService ArmySvr = API.DataService.Get<ArmyInfoService>();
            if (TradeSvr == null || ArmySvr == null || Ser == null)
                return iRet;
            DTradeHouseBaseDataInfo Info = Ser.GetByPos(posx, posy);
            if (Info == null)
                return iRet;
            // Area of the trade house tile; each army's current position is mapped the same way
            // for comparison.
            int myArea = WorldMapManager.Instance.GetAreaId(posx, posy);
            List<ArmyInfo> MyList = new List<ArmyInfo>();
            List<ArmyInfo> HomeList = new List<ArmyInfo>();
            if (ArmySvr != null)
            {
                foreach (var val in ArmySvr.ArmyList)
                {
                    if (val.Value == null)
                        continue;
                    ArmyInfo info = val.Value;
                    if (info != null)
                    {
                        int HomeArea = WorldMapManager.Instance.GetAreaId(info.nCurPosX, info.nCurPosY);
                        switch (info.GetMoveStatus())
                        {
                            // Trade runs between home, source and destination match this house
                            // through TradeHouseSrcID when the army is outside the house's area.
                            case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC:
                            case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC:
                                {
                                    if (HomeArea == myArea)
                                    {
                                        MyList.Add(info);
                                    }
                                    else if (info.TradeHouseSrcID == Info.TradeID)
                                    {
                                        HomeList.Add(info);
                                    }
                                    break;
                                }
                            // Talk-task runs match this house through TradeHouseTalkSrcTradeID
                            // instead.
                            case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST:
                            case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC:
                                {
                                    if (HomeArea == myArea)
                                    {
                                        MyList.Add(info);
                                    }
                                    else if (info.TradeHouseTalkSrcTradeID == Info.TradeID)
                                    {
                                        HomeList.Add(info);
                                    }
                                    break;
                                }
                        }
                    }

                }
            }
            // Same-area armies win over all others: with one such army and two elsewhere, the
            // result is Open whatever the others are doing.
            if (MyList.Count > 0)
            {
                iRet = OpenTradeType.Open;
            }
            else if (HomeList.Count > 0)
            {
                // A talk-task army on its way back to the source is what yields WaitArmy; armies
                // in any other status leave the result NoneArmy.
                for (int i = 0; i < HomeList.Count; ++i)
                {
                    ArmyInfo AInfo = HomeList[i];
                    if (AInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC)
                    {
                        iRet = OpenTradeType.WaitArmy;
                        break;
                    }
                }
            }
            if(iRet == OpenTradeType.Open)
            {
                DCDialogSer dialogser = API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
                if (Ser != null && dialogser != null && TradeSvr != null)
                {
                    // Opens the dialog panel with this fixed dialog id, the "UI_Trade25" string
                    // key and the house position; the title joins the region's city name with UI
                    // string "UI_Trade11".
                    int nDialog = 460000;
                    var cDialog = new CDialogDataFromOuter(nDialog, "UI_Trade25");
                    cDialog.mPos = new Vector2Int(posx, posy);
                    string strCityName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(posx, posy));
                    cDialog.mMainPanelTitleName = API.StringHelper.StringBuilder(strCityName, API.Text.GetUIString("UI_Trade11"));
                    var arg = VarStore.CreateVarStore();
                    arg.AddObject(cDialog);
                    API.UIService.Open<CDialogPanelService>(arg);
                    return iRet;
                }
            }
            // Open is still returned when the dialog serializer is missing, even though no dialog
            // is shown.
            return iRet;
        }
    }
}
