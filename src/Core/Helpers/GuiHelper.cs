/*
 * Fronts a GuiSystem for showing, finding, hiding and destroying panels. The constructor creates
 * it and registers it with BaseHelper, and Update ticks it each frame. The Show variants mainly
 * differ in the GUIDepth layer and the string ("Normal" or "Higher") they pass to
 * GuiSystem.ShowPanel. Each one catches any exception, logs its message and returns default(T), so
 * callers test the result rather than catch. Panels are keyed by the type name from
 * typeof(T).ToString(), so generic calls and calls by string name share one key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.UI;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Pools;
using API = Civilization.GameLogic.API;
using static Civilization.GameLogic.API;

namespace Civilization.Core.Helpers
{
    public class GuiHelper : BaseHelper, IUpdate
    {
        private GuiSystem mGuiSystem;
        public GuiHelper()
        {
            // Same order as the cache helper: allocate, register as the base handler so Prior and
            // the lifecycle calls forward here, then create.
            mGuiSystem = AllocHelper.CreateVar<GuiSystem>();
            Init(mGuiSystem);
            mGuiSystem.OnSystemCreate();
        }

        /// <summary>
        /// These getters, like the simple forwarding methods below, return null, false or 0 when
        /// the GUI system is missing instead of throwing.
        /// </summary>
        public Camera uiCamera
        {
            get
            {
                if (mGuiSystem != null)
                    return mGuiSystem.uiCamera;
                return null;
            }
        }
        public bool WidthOrHeightMatch
        {
            get
            {
                if (mGuiSystem != null)
                    return mGuiSystem.WidthOrHeightMatch;
                return false;
            }
        }
        public GUIMapPool uIMapPool
        {
            get
            {
                if (mGuiSystem != null)
                    return mGuiSystem.uIMapPool;
                return null;
            }
        }
        public void SetPrefabPath(string path)
        {
            if (mGuiSystem == null)
                return;
            mGuiSystem.PrefabPath = path;
        }
        public T ShowPanelGuide<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                // Shows T on the MOST_UPPER layer. The Show methods call mGuiSystem without a null
                // check, so a missing system raises a NullReferenceException, which the catch logs
                // and turns into default(T).
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.MOST_UPPER, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelHighest", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelExitDeepth<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                // The one variant that passes "Higher" rather than "Normal", here at SUPER_UPPER
                // depth.
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.SUPER_UPPER, "Higher", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelHighest", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelHighest<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.HIGHEST, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelHighest", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelHigher<T>(VarStore varStore=null, bool fadeOut = true, string overridePrefabID = "") where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                // The one variant that also forwards overridePrefabID to GuiSystem.
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.HIGHER, "Normal", fadeOut, overridePrefabID);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelHigher", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelHigh<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.HIGH, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelHigh", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelMiddle<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.MIDDLE, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelMiddle", ex.Message);
                return default(T);
            }
        }

        public int DeepMiddle(short deep)
        {
            // Passes deep straight through and returns GuiSystem's answer, or 0 without a system.
            if (mGuiSystem != null)
                return mGuiSystem.DeepMiddle(deep);
            return 0;
        }

        public T ShowPanelLow<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.LOW, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelLow", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelLowest<T>(VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.LOWEST, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelLowest", ex.Message);
                return default(T);
            }
        }

        public T ShowPanelLowest2<T>(VarStore varStore = null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel {
            try
            {
                return mGuiSystem.ShowPanel<T>(varStore, (int)GUIDepth.LOWEST2, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanelLowest", ex.Message);
                return default(T);
            }
        }

        public T ShowPanel<T>(VarStore varStore=null) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                // Shorthand for the MIDDLE layer with fadeOut left at true. ShowPanelMiddle
                // already turns its own failures into default(T).
                return ShowPanelMiddle<T>(varStore);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanel", ex.Message);
                return default(T);
            }
        }

        public T ShowPanel<T>(int deep, VarStore varStore=null, bool fadeOut = true) where T : Civilization.Core.Interface.IPanel
        {
            try
            {
                // Lets the caller give any numeric depth instead of a named GUIDepth layer.
                return mGuiSystem.ShowPanel<T>(varStore, deep, "Normal", fadeOut);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("GuiHelper::ShowPanel", ex.Message);
                return default(T);
            }
        }
        
        //获取界面
        public bool TryGetShowPanel<T>(out T panel) where T : IPanel
        {
            // IsShow runs only after a successful lookup, so a missing panel never calls it on
            // default(T).
            return TryGetPanel<T>(out panel) && panel.IsShow();
        }
        public bool TryGetPanel<T>(out T panel) where T :IPanel
        {
            if (mGuiSystem != null)
            {
                // Type.ToString gives the namespace-qualified name, for example Game.UI.ShopPanel
                // for class ShopPanel in namespace Game.UI, and Outer+Inner for a nested type.
                string strPanel = typeof(T).ToString();
                IPanel pt = null;

                // The is T check rejects a panel of another type stored under the same name. A
                // mismatch returns false, with panel set to its default.
                if (mGuiSystem.TryGetPanel(strPanel, out pt) && pt is T)
                {
                    panel = pt as T;
                    return true;
                }
                panel = default(T);
                return false;
            }
            panel = default(T);
            return false;
        }

        public IPanel TryGetPanel(string className)
        {
            IPanel pt = null;
            // Lookup by exact class name; returns null when GuiSystem has no such panel.
            if (mGuiSystem.TryGetPanel(className, out pt))
            {
                return pt;
            }
            return null;
        }
        public bool HasPanel<T>() where T : IPanel
        {
            // Asks GuiSystem.HasPanel with the ToString name, while HasPanel(Type) below checks
            // GetPanel with FullName. The two names are the same for non-generic types.
            string strPanel = typeof(T).ToString();
            return HasPanel(strPanel);
        }

        private bool HasPanel(string strPanel)
        {
            if (mGuiSystem != null)
            {
                return mGuiSystem.HasPanel(strPanel);
            }
            return false;
        }

        public List<string> GetCurrentShowPanles()
        {
            if (mGuiSystem != null)
            {
                // Returns GuiSystem's list as it comes, or null when no system exists, so callers
                // must test for null.
                return mGuiSystem.GetCurrentShowPanles();
            }

            return null;
        }

        public bool HasPanel(Type type)
        {
            if (mGuiSystem != null)
            {
                return mGuiSystem.GetPanel(type.FullName) != null;
            }
            return false;
        }
        public T GetPanel<T>() where T : Civilization.Core.Interface.IPanel
        {
            string strPanel = typeof(T).ToString();
            return GetPanel(strPanel) as T;
        }

        public IPanel GetPanel(string strPanel)
        {
            if (mGuiSystem != null)
            {
                return mGuiSystem.GetPanel(strPanel);
            }
            return null;
        }
        //通过全类名找到某个界面并关闭
        public void HidePanel<T>()
        {
            // Unconstrained, so any type's name can be passed. The name is logged before
            // forwarding, even when no system exists.
            string strPanel = typeof(T).ToString();
            LogHelper.Log(API.StringHelper.StringBuilder("GUIHelper.HidePanel	", strPanel));

            if (mGuiSystem != null)
            {
                mGuiSystem.HidePanel(strPanel);
            }
        }

        public void DestroyPanel<T>() where T : IPanel
        {
            // Destroys by the same type-name key that the generic lookups use.
            string strPanel = typeof(T).ToString();
            DestroyPanel(strPanel);
        }

        public void DestroyPanel(string strPanel)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("GUIHelper.HidePanel	", strPanel));
            if (mGuiSystem != null)
            {
                mGuiSystem.DestroyPanel(strPanel);
            }
        }

        //计算全屏
        public void CalculateFullScreen()
        {
            // This method and the next two forward screen-wide actions to GuiSystem unchanged and
            // do nothing without it.
            if(mGuiSystem!=null)
                mGuiSystem.CalculateFullScreen();
        }

        public void TurnRendering()
        {
            if(mGuiSystem!=null)
                mGuiSystem.TurnRendering();
        }

        public void ResetDeep()
        {
            if (mGuiSystem != null)
                mGuiSystem.ResetDeep();
        }

        public void Update()
        {
            // The per-frame GUI tick is skipped when no system exists.
            if (mGuiSystem != null)
            {
                mGuiSystem.OnSystemUpdate();
            }
        }
    }
}
