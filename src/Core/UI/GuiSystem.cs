/*
 * Manages UI panels keyed by their type's full name. ShowPanel<T> re-shows a panel that is already
 * loaded, or creates a new one, puts it in `mLoadingPanels` and starts its Load. The Load_Complete
 * event then moves it into `mGuiPanels`, gives it a depth and runs OnStart, CreatePanel, OnShow,
 * OnShowLater and OrderLayer. On load the system finds the UI camera and works out a reference UI
 * size from the screen's aspect against 1280×720. Whenever the screen size changes it pushes the
 * width-or-height match flag to every loaded panel and notifies other services. OnSystemCreate
 * must run first, since it builds both dictionaries.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Event;
using API = Civilization.GameLogic.API;

namespace Civilization.Core.UI
{
    public class GuiSystem : ISystem
    {
        private const string UICAMERA = "UICamera";
        /// <summary>
        /// Loaded panels; `mLoadingPanels` holds those whose Load is still in progress, and
        /// ShowPanel starts no new load for a name found in either.
        /// </summary>
        private Dictionary<string, IPanel> mGuiPanels = null;

        private Dictionary<string, IPanel> mLoadingPanels = null;

        private Camera uGuiCamera = null;

        public GUIMapPool uIMapPool       { get; private set; }   // gui prefab pool

        public const float ORIGIN_UI_HEIGHT = 720;
        public const float ORIGIN_UI_WIDTH = 1280;

        /// <summary>
        /// Offsets within each counted depth band; they grow with every panel placed there until
        /// ResetDeep.
        /// </summary>
        private short deepHigher = 0;
        private short deepHigh = 0;
        private short deepMiddle = 0;
        private short deepLow = 0;

        public void ResetDeep()
        {
            deepHigher = 0;
            deepHigh = 0;
            deepMiddle = 0;
            deepLow = 0;
        }
        /// <summary>
        /// Adds 2, returns the band base plus the offset, then reserves `deep` more slots for the
        /// panel's children. E.g. offset 0, child 5 returns 27769 and leaves 7; the next call
        /// returns 27776.
        /// </summary>
        public int DeepHigher(short deep)
        {
            int _deep = Depth.Deep_Higher + (deepHigher += 2);
            deepHigher += deep;
            return _deep;
        }

        public int DeepHigh(short deep)
        {
            int _deep = Depth.Deep_High + (deepHigh += 2);
            deepHigh += deep;
            return _deep;
        }

        /// <summary>
        /// The Middle base is 0, so the offset itself is the depth.
        /// </summary>
        public int DeepMiddle(short deep)
        {
            int _deep = deepMiddle += 2;
            deepMiddle += deep;
            return _deep;
        }

        public int DeepLow(short deep)
        {
            int _deep = Depth.Deep_Low + (deepLow += 2);
            deepLow += deep;
            return _deep;
        }

        public int ScreenWidth
        {
            get;
            private set;
        }

        public int ScreenHeight
        {
            get;
            private set;
        }

        public string PrefabPath
        {
            get;
            set;
        }

        public int UIWidth
        {
            get;
            private set;
        }
        public int UIHeight
        {
            get;
            private set;
        }

        public Camera uiCamera
        {
            get
            {
                return uGuiCamera;
            }
        }

        public bool WidthOrHeightMatch
        {
            get;
            private set;
        }

        public override void OnSystemCreate()
        {
            mGuiPanels = new Dictionary<string, IPanel>();
            mLoadingPanels = new Dictionary<string, IPanel>();
        }
        private CameraTouchEffect cameraTouch;

        public override void OnSystemLoad()
        {
            // Only a tagged object named exactly "UICamera" is used. CameraTouchEffect is fetched
            // or added once, guarded by `cameraTouch`.
            GameObject[] cameraGo = GameObject.FindGameObjectsWithTag(UICAMERA);

            if (cameraGo != null)
            {
                for (int i = 0; i < cameraGo.Length; ++i)
                {
                    string strName = cameraGo[i].name;
                    if (strName == UICAMERA)
                    {
                        uGuiCamera = cameraGo[i].GetComponent<Camera>();

                        if (uGuiCamera != null && cameraTouch == null)
                        {
                            cameraTouch = uGuiCamera.gameObject.GetComponent<CameraTouchEffect>();

                            if (cameraTouch == null)
                            {
                                cameraTouch = uGuiCamera.gameObject.AddComponent<CameraTouchEffect>();
                            }
                        }
                    }
                }
            }

            CalculateFullScreen();

            // Root object handed to the prefab pool.
            GameObject go = new GameObject("GUIPool");

            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            uIMapPool = new GUIMapPool(go);
        }

        /// <summary>
        /// Clears both dictionaries without calling OnHide or OnDestroy on the panels.
        /// </summary>
        public override void OnSystemUnload()
        {
            mGuiPanels.Clear();
            mLoadingPanels.Clear();
        }

        public override void OnSystemDestroy()
        {
            uGuiCamera = null;
            mGuiPanels = null;
            mLoadingPanels = null;
        }
        /// <summary>
        /// Last seen screen size; starting at 0 makes the first update run the resize branch.
        /// </summary>
        private int width = 0;
        private int height = 0;
        public override void OnSystemUpdate()
        {
            // Turns UI culling back on whenever it is 0 and ShowFps.KeyBoard is false, which
            // undoes TurnRendering's "off" on the next update.
            if (!ShowFps.KeyBoard && uGuiCamera.cullingMask == 0 )//编辑模式下 ShowFps.KeyBoard == false 也要把UI显示出来
            {
                uGuiCamera.cullingMask = LayerMask.GetMask("UI");
            }

            if (width != Screen.width || height != Screen.height)
            {
                width = Screen.width;
                height = Screen.height;

                CalculateFullScreen();

                // Only loaded panels get the new flag here; a panel still loading gets it when
                // OnShow calls CreatePanel.
                foreach (var item in mGuiPanels)
                {
                    var bind = item.Value;
                    if (bind != null)
                    {
                        bind.ChangeMatchWidthOrHeight(WidthOrHeightMatch);
                    }
                }

                //主场景的特殊处理
                if (API.SceneService.StateRunning<Civilization.GameLogic.Service.MainCitySceneService>())
                {
                    Civilization.GameLogic.Service.MainCitySceneService main = API.SceneService.Get<Civilization.GameLogic.Service.MainCitySceneService>();
                    if (main != null)
                    {
                        main.FreshBounds();
                    }
                }

                //引导的特殊处理
                if (API.DataService.StateRunning<Civilization.GameLogic.Service.GuideDataService>())
                {
                    // The guide steps run 2 and 4 frames later, with Goto before RefreshCurrentUI.
                    API.NextFrame.Add(2, (args) =>
                    {
                        API.DataService.Get<Civilization.GameLogic.Service.GuideDataService>().Goto();
                    });

                    API.NextFrame.Add(4, (args) =>
                    {
                        API.DataService.Get<Civilization.GameLogic.Service.GuideDataService>().RefreshCurrentUI();
                    });
                }

                Civilization.GameLogic.API.Event.Send(EventDefine.Reserved_Message_Define_9);
            }
        }

        /// <summary>
        /// Looks only at loaded panels, and reports false for a stored null.
        /// </summary>
        public bool TryGetPanel(string strPanel, out IPanel panel)
        {
            if (mGuiPanels.TryGetValue(strPanel, out panel))
            {
                if (panel != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 渲染开关
        /// </summary>
        public void TurnRendering()
        {
            if (uGuiCamera != null)
            {
                if (uGuiCamera.cullingMask == 0)
                {
                    uGuiCamera.cullingMask = LayerMask.GetMask("UI");
                }
                else
                {
                    uGuiCamera.cullingMask = 0;
                }
            }
        }

        public bool HasPanel(string strPanel)
        {
            return mGuiPanels.ContainsKey(strPanel);
        }

        /// <summary>
        /// Returns loaded names first, then loading ones, with no duplicates.
        /// </summary>
        public List<string> GetCurrentShowPanles()
        {
            List<string> newList = new List<string>();
            if(null != mGuiPanels)
            {
                foreach (var key in mGuiPanels.Keys)
                {
                    if(!newList.Contains(key))
                    {
                        newList.Add(key);
                    }
                }
            }

            if (null != mLoadingPanels)
            {
                foreach (var key in mLoadingPanels.Keys)
                {
                    if(!newList.Contains(key))
                    {
                        newList.Add(key);
                    }
                }
            }
            
            return newList;
        }

        public IPanel GetPanel(string strPanel)
        {
            IPanel bind = null;

            if (mGuiPanels.TryGetValue(strPanel, out bind))
            {
                return bind;
            }

            return null;
        }

        /// <summary>
        /// A loaded panel stays in `mGuiPanels` after OnHide, so ShowPanel can re-show it. A panel
        /// still loading loses all its listeners, so its completion never reaches this system.
        /// </summary>
        public void HidePanel(string strPanel)
        {
            IPanel panel = null;

            if (mGuiPanels.TryGetValue(strPanel, out panel))
            {
                if (panel != null)
                {
                    panel.OnHide();
                    CheckWorldMapState();
                }
            }

            if (mLoadingPanels.TryGetValue(strPanel, out panel))
            {
                //加载中就隐藏的情况
                if (panel != null)
                {
                    panel.RemoveEventListeners();
                    mLoadingPanels.Remove(strPanel);
                }
            }
        }

        public void DestroyPanel(string strPanel)
        {
            IPanel panel = null;

            if (mGuiPanels.TryGetValue(strPanel, out panel))
            {
                if (panel != null)
                {
                    string name = panel.GetType().ToString();

                    // Keyed by the panel's type name, the same key ShowPanel used when registering
                    // it.
                    mGuiPanels.Remove(name);

                    if (panel.IsShow())
                    {
                        panel.OnHide();
                    }

                    panel.OnDestroy();
                    CheckWorldMapState();
                }
            }
            else if (mLoadingPanels.TryGetValue(strPanel, out panel))
            {
                if (panel != null)
                {
                    string name = panel.GetType().ToString();
                    mLoadingPanels.Remove(name);

                    panel.OnHide();
                    panel.OnDestroy();
                }
            }
        }

        public void SetAlign(IPanel panel, int align)
        {

        }

        /// <summary>
        /// Finds the aspect ratio (rate = 1280/720 ≈ 1.778) and sets the UI size from it. At
        /// 1920×1080 the ratio matches, the flag is false and the size stays 1280×720. At 2400×1080
        /// (ratio 2.222) the size is 1600×900. At 1024×768 (ratio 1.333) the flag is true and
        /// UIHeight is 960.
        /// </summary>
        public void CalculateFullScreen()
        {
            if (uGuiCamera != null)
            {
                // The screen size is scaled by the camera's orthographic size, and only when a
                // camera was found.
                ScreenWidth = Convert.ToInt32(Screen.width * uGuiCamera.orthographicSize);
                ScreenHeight = Convert.ToInt32(Screen.height * uGuiCamera.orthographicSize);
            }

            float width = Screen.width;
            float height = Screen.height;
            float rate = ORIGIN_UI_WIDTH / ORIGIN_UI_HEIGHT;
            float currentRate = width / height;

            
            if (currentRate >= rate)
            {
                WidthOrHeightMatch = false;

                this.UIHeight = (int)(ORIGIN_UI_HEIGHT / rate * currentRate);
                this.UIWidth = (int)(ORIGIN_UI_WIDTH / rate * currentRate);
            }
            else
            {
                WidthOrHeightMatch = true;
                this.UIHeight = (int)(ORIGIN_UI_HEIGHT * rate / currentRate);
                this.UIWidth = (int)(ORIGIN_UI_WIDTH * rate / currentRate);
            }
        }

        /// <summary>
        /// Scans every loaded panel. It disables the world map if any shown panel's view data has
        /// Disable_WorldMap, and otherwise enables it, so hiding the last such panel brings the map
        /// back.
        /// </summary>
        private void CheckWorldMapState()
        {
            // 有界面需要地图不显示 --- 将地图关掉
            bool needHideWorldMap = false;
            string panelName = string.Empty;

            foreach (var bind in mGuiPanels.Values)
            {
                if(bind != null && bind.ViewData != null&&  bind.ViewData.Disable_WorldMap && bind.IsShow())
                {
                    panelName = bind.PrefabID;
                    needHideWorldMap = true;
                }
            }

            if (needHideWorldMap)
            {
                WorldMapManager.Instance.Disable();
            }
            else
            {
                WorldMapManager.Instance.Enable();
            }
        }

        /// <summary>
        /// Listeners are added before Load, so a completion dispatched during Load is still heard.
        /// A panel whose name is already loaded or loading is ignored.
        /// </summary>
        private void ShowPanel(IPanel panel, VarStore varStore)
        {
            if (panel != null)
            {
                string name = panel.GetType().ToString();

                if (!mGuiPanels.ContainsKey(name) && !mLoadingPanels.ContainsKey(name))
                {
                    panel.AddEventListener(UIEvent.UIEvent_Load_Complete, OnPanelLoadComplete);
                    panel.AddEventListener(UIEvent.UIEvent_Load_Error, OnPanelLoadError);

                    mLoadingPanels.Add(name, panel);

                    panel.Load(varStore);
                    panel.ChangeMatchWidthOrHeight(WidthOrHeightMatch);

                }
            }
        }

        /// <summary>
        /// Fixed bands are assigned directly; counted bands take their next slot, so every call for
        /// a counted band uses a new slot.
        /// </summary>
        private void SetPanelDeep(IPanel panel, int deep)
        {
            switch (deep)
            {
                case Depth.Deep_Exit:
                    panel.Deep = Depth.Deep_Exit;
                    break;
                case Depth.Deep_Guide:
                    panel.Deep = Depth.Deep_Guide;
                    break;
                case Depth.Deep_Highest:
                    panel.Deep = Depth.Deep_Highest;
                    break;
                case Depth.Deep_Higher:
                    panel.Deep = DeepHigher(panel.Child_Deep);
                    break;
                case Depth.Deep_High:
                    panel.Deep = DeepHigh(panel.Child_Deep);
                    break;
                case Depth.Deep_Middle:
                    panel.Deep = DeepMiddle(panel.Child_Deep);
                    break;
                case Depth.Deep_Low:
                    panel.Deep = DeepLow(panel.Child_Deep);
                    break;
                case Depth.Deep_Lowest:
                    panel.Deep = Depth.Deep_Lowest;
                    break;
            }
        }

        /// <summary>
        /// Only panels still registered as loading are shown; one removed meanwhile is hidden and
        /// destroyed here. If the name is already loaded, the new panel is just dropped from the
        /// loading set.
        /// </summary>
        private void OnPanelLoadComplete(BubbleEventBase bEvent)
        {
            PanelEvent panelEvent = bEvent as PanelEvent;
            if (panelEvent != null)
            {
                IPanel panel = panelEvent.panel;

                if (panel != null)
                {
                    string name = panel.GetType().ToString();

                    if (mLoadingPanels.ContainsKey(name))
                    {
                        if (!mGuiPanels.ContainsKey(name))
                        {
                            mGuiPanels.Add(name, panel);

                            panel.RemoveEventListener(UIEvent.UIEvent_Load_Complete, OnPanelLoadComplete);
                            panel.RemoveEventListener(UIEvent.UIEvent_Load_Error, OnPanelLoadError);

                            // Deep still holds the band constant set in ShowPanel<T>; this turns
                            // it into a real depth.
                            SetPanelDeep(panel, panel.Deep);

                            OnStart(panel);
                            OnShow(panel, panelEvent.data);

                            panel.OrderLayer();
                        }

                        mLoadingPanels.Remove(name);
                    }
                    else
                    {
                        panel.OnHide();
                        panel.OnDestroy();
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions from panel code are logged and do not propagate.
        /// </summary>
        private void OnStart(IPanel panel)
        {
            if (panel != null)
            {
                try
                {
                    panel.OnStart();
                }
                catch (NullReferenceException e)
                {
                    LogHelper.LogError("GuiSystem:: ", panel, " OnStart NullReferenceException = " ,e.StackTrace);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("GuiSystem:: ", panel, " OnStart Exception ", e.Message, " StackTrace =",e.StackTrace);
                }
            }
        }

        private void OnShow(IPanel panel, VarStore varStore)
        {
            if (panel != null)
            {
                // CreatePanel runs on every show and sits outside the try, so its exceptions reach
                // the caller.
                panel.CreatePanel(uGuiCamera, WidthOrHeightMatch);

                try
                {
                    panel.OnShow(varStore);
                    panel.OnShowLater(varStore);
                }
                catch (NullReferenceException e)
                {
                    LogHelper.LogError("GuiSystem:: ", panel, " OnShow NullReferenceException ", e.StackTrace);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("GuiSystem:: ", panel, " OnShow Exception ", e.Message, e.StackTrace);
                }

                CheckWorldMapState();
            }
        }

        /// <summary>
        /// Lookup always uses typeof(T)'s name. The override name only sets PrefabID and goes into
        /// the log line and event 31. A new panel is returned before its load completes.
        /// </summary>
        public T ShowPanel<T>(VarStore varStore, int deep, string layer = "Normal", bool enableFade = true, string overridePrefabID = "") where T : IPanel
        {
            IPanel panel = null;
            string name = typeof(T).ToString();
            

            if (!string.IsNullOrEmpty(overridePrefabID))
            {
                name = API.StringHelper.StringBuilder("Civilization.GameLogic.UI.", overridePrefabID);
            }

            LogHelper.Log(API.StringHelper.StringBuilder("GUISystem.ShowPanel\t", name));

            if (TryGetPanel(typeof(T).ToString(), out panel))
            {
                // On re-show, OnShow runs before the depth, layer and fade are set and OrderLayer
                // is applied.
                OnShow(panel, varStore);

                //已经创建需要刷新层级关系
                SetPanelDeep(panel, deep);
                panel.Layer = layer;
                panel.EnableFade = enableFade;
                panel.OrderLayer();
                VarStore var = VarStore.CreateVarStore();
                var.AddString(name);
                var.AddObject(panel);

                Civilization.GameLogic.API.Event.Send(EventDefine.Reserved_Message_Define_31, var);

                return panel as T;
            }

            // Activator.CreateInstance<T> needs a public parameterless constructor and throws
            // otherwise.
            panel = Activator.CreateInstance<T>();

            panel.Layer = layer;
            panel.Deep = deep;
            panel.EnableFade = enableFade;
            if (!string.IsNullOrEmpty(overridePrefabID))
            {
                panel.PrefabID = overridePrefabID;
            }

            ShowPanel(panel, varStore);
            VarStore v = VarStore.CreateVarStore();
            v.AddString(name);
            v.AddObject(panel);

            Civilization.GameLogic.API.Event.Send(EventDefine.Reserved_Message_Define_31, v);

            return panel as T;
        }

        private void OnPanelLoadError(BubbleEventBase bEvent)
        {
            PanelEvent panelEvent = bEvent as PanelEvent;

            IPanel panel = null;

            if (panelEvent != null)
            {
                panel = panelEvent.panel;

                if (panel != null)
                {
                    string name = panel.GetType().ToString();
                    IPanel loading = null;
                    // Removes the loading entry only when it is this exact instance; the panel is
                    // torn down either way.
                    if (mLoadingPanels.TryGetValue(name, out loading) && loading == panel)
                    {
                        mLoadingPanels.Remove(name);
                    }

                    panel.OnHide();
                    panel.OnDestroy();
                }

                CheckWorldMapState();
            }

            // Logged even when the event is not a PanelEvent, with a null panel.
            LogHelper.LogError("GuiSystem::OnPanelLoadError Panel : ", panel);
        }
    }
}
