/*
 * Extends the service manager for UI panels: panel names are resolved to service types, and a
 * stack of opened types allows closing in reverse order. Open<T> and Open(string) push the type
 * before the base open runs. Back and CloseAllNormalUI pop entries and close them. Close<T>
 * removes the first matching entry, but Close(string) and Close(Type) leave the stack as is. Hide
 * and Show call the service first. If it returns false they fall back to toggling the matching
 * "(Clone)" object under the UI camera.
 */
using System;
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class UIServiceManager: ServiceBaseManager
    {
        /// <summary>
        /// Format patterns for panel names; "Login" becomes
        /// "Civilization.GameLogic.Service.LoginService" and then
        /// "Civilization.GameLogic.Service.LoginSvr". After these, the raw name is tried as a type
        /// name.
        /// </summary>
        const string UIPanelSvrNameSpace1 = "Civilization.GameLogic.Service.{0}Service";
        const string UIPanelSvrNameSpace2 = "Civilization.GameLogic.Service.{0}Svr";

        /// <summary>
        /// Types in the order they were opened, newest last. A type opened twice appears twice, and
        /// Back pops one entry per call.
        /// </summary>
        protected List<Type> mStack;

        public UIServiceManager()
        {
            mStack = new List<Type>();
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Calls the non-generic base Open directly, so the type is opened without being pushed
        /// onto the stack and Back or CloseAllNormalUI will not close it. T has no constraint here.
        /// </summary>
        public void OpenGround<T>(VarStore varStore = null)
        {
            Open(typeof(T), varStore);
        }

        /// <summary>
        /// The type is pushed before base.Open runs, so it is recorded even when creation or start
        /// does not succeed.
        /// </summary>
        public override void Open<T>(VarStore varStore = null)
        {
            Type type = typeof(T);
            LogHelper.Log(API.StringHelper.StringBuilder("UISvr.Open<T>(VarStore varStore = null): ",type));
            if (mStack != null)
            {
                mStack.Add(type);
            }
            base.Open<T>(varStore);
        }

        /// <summary>
        /// Returns true once a type resolves, whatever Open then does. The resolved type is pushed
        /// onto the stack like in Open&lt;T&gt;.
        /// </summary>
        public bool Open(string panelName, VarStore varStore = null)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("UISvr.Open(string panelName, VarStore varStore = null): ", panelName));
            string serviceName = string.Format(UIPanelSvrNameSpace1, panelName);
            Type type = Type.GetType(serviceName);
            if (type == null)
            {
                serviceName = string.Format(UIPanelSvrNameSpace2, panelName);
                type = Type.GetType(serviceName);
            }
            if (type == null)
            {
                type = Type.GetType(panelName);
            }
            if (type == null)
            {
                LogHelper.LogWarning("Open "+panelName+ "failed!");
                return false;
            }

            if (mStack != null)
            {
                mStack.Add(type);
            }
            Open(type, varStore);

            return true;
        }

        /// <summary>
        /// Resolves the name the same way as Open(string), but calls Close(Type), which does not
        /// remove the type from the stack.
        /// </summary>
        public void Close(string panelName)
        {
            string serviceName = string.Format(UIPanelSvrNameSpace1, panelName);
            Type type = Type.GetType(serviceName);
            if (type == null)
            {
                serviceName = string.Format(UIPanelSvrNameSpace2, panelName);
                type = Type.GetType(serviceName);
            }
            if (type == null)
            {
                type = Type.GetType(panelName);
            }
            if (type == null)
            {
                LogHelper.LogWarning("Close " + panelName + "failed!");
                return;
            }
            Close(type);
        }

        public void Hide(string panelName)
        {
            string serviceName = string.Format(UIPanelSvrNameSpace1, panelName);
            Type type = Type.GetType(serviceName);
            if (type == null)
            {
                serviceName = string.Format(UIPanelSvrNameSpace2, panelName);
                type = Type.GetType(serviceName);
            }
            if (type == null)
            {
                type = Type.GetType(panelName);
            }
            if (type == null)
            {
                LogHelper.LogWarning("Hide " + panelName + "failed!");
                return;
            }
            Hide(type);
        }
        public bool Hide<T>(VarStore varStore = null)
        {
            Type type = typeof(T);
            if (type != null)
            {
                return Hide(type);
            }
            return false;
        }

        /// <summary>
        /// Acts only when the service is Running or Stoped. If the service's own Hide returns
        /// false, the matching panel object under the UI camera is deactivated directly.
        /// </summary>
        public bool Hide(Type key)
        {
            if (StateRunning(key)||StateStoped(key))
            {
                try
                {
                    BaseService service = null;
                    if (services.TryGetValue(key, out service))
                    {
                        bool bRet = service.Hide();
                        if (bRet == false)
                        {
                            // Derives the panel object name from the type, e.g.
                            // "Civilization.GameLogic.Service.LoginService" gives "Login" and then
                            // "Login(Clone)". The suffix is the one Unity gives instantiated
                            // copies. Replace removes every occurrence of "Service" in the name.
                            string originName = key.ToString();
                            originName = originName.Replace("Civilization.GameLogic.Service.", string.Empty);
                            originName = originName.Replace("Service", string.Empty);
                            string addOriginName = API.StringHelper.StringBuilder(originName, "(Clone)");
                            if (API.Camera.UICamera != null)
                            {
                                Transform tempModuleTran = API.Camera.UICamera.transform.Find(addOriginName);
                                if (tempModuleTran != null)
                                    tempModuleTran.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning(key + " you must create service before Stop it.");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(key + " Stop Failed . Exception = " + e.ToString());
                    return false;
                }
            }
            return false;
        }

        public void Show(string panelName)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("UISVR. Show(string panelName): ",panelName));
            string serviceName = string.Format(UIPanelSvrNameSpace1, panelName);
            Type type = Type.GetType(serviceName);
            if (type == null)
            {
                serviceName = string.Format(UIPanelSvrNameSpace2, panelName);
                type = Type.GetType(serviceName);
            }
            if (type == null)
            {
                type = Type.GetType(panelName);
            }
            if (type == null)
            {
                LogHelper.LogWarning("Show " + panelName + "failed!");
                return;
            }
            Show(type);
        }

        public bool Show<T>(VarStore varStore = null)
        {
            Type type = typeof(T);
            if (type != null)
            {
                LogHelper.Log(API.StringHelper.StringBuilder("UISVR.Show<T>: ", type));
                return Show(type);
            }
            return false;
        }

        /// <summary>
        /// Same flow as Hide(Type), but the fallback activates the "(Clone)" object under the UI
        /// camera instead of deactivating it.
        /// </summary>
        public bool Show(Type key)
        {
            if (StateRunning(key) || StateStoped(key))
            {
                LogHelper.Log(API.StringHelper.StringBuilder("UISVR. Show(Type key): ", key));
                try
                {
                    BaseService service = null;
                    if (services.TryGetValue(key, out service))
                    {
                        bool bRet = service.Show();
                        if (bRet == false)
                        {
                            string originName = key.ToString();
                            originName = originName.Replace("Civilization.GameLogic.Service.", string.Empty);
                            originName = originName.Replace("Service", string.Empty);
                            string addOriginName = API.StringHelper.StringBuilder(originName, "(Clone)");
                            if (API.Camera.UICamera != null)
                            {
                                Transform tempModuleTran = API.Camera.UICamera.transform.Find(addOriginName);
                                if (tempModuleTran != null)
                                    tempModuleTran.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning(key + " you must create service before Stop it.");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(key + " Stop Failed . Exception = " + e.ToString());
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The count is taken once, so Back runs exactly that many times and empties the stack,
        /// closing the newest panel first.
        /// </summary>
        public void CloseAllNormalUI()
        {
            if (mStack != null)
            {
                int count = mStack.Count;
                for (int i = 0; i < count; ++i)
                {
                    Back();
                }
            }
        }

        /// <summary>
        /// Pops the newest entry and closes it through Close(Type), which stops and destroys the
        /// service. Returns false only when the stack is empty.
        /// </summary>
        public bool Back()
        {
            if (mStack != null && mStack.Count > 0)
            {
                int index = mStack.Count - 1;
                Type type = mStack[index];
                mStack.RemoveAt(index);
                Close(type);
                return true;
            }
            return false;
        }

        /// <summary>
        /// IndexOf finds the first occurrence, so when a type was opened twice the older entry is
        /// removed and the newer one stays on the stack.
        /// </summary>
        public override void Close<T>()
        {
            Type type = typeof(T);
            LogHelper.Log(API.StringHelper.StringBuilder("UISvr.Close: ",type));
            int index = mStack.IndexOf(type);
            if (index > -1)
            {
                mStack.RemoveAt(index);
            }
            base.Close<T>();
        }

        /// <summary>
        /// With no culling list, returns true whenever any service is registered. With a list,
        /// returns true only if some registered service outside the list is Running, as decided by
        /// InCulling.
        /// </summary>
        public bool HasRunningService(params Type[] CullingService)
        {
            if (services != null && services.Count > 0)
            {
                if (CullingService != null && CullingService.Length > 0)
                {
                    foreach (var k in services)
                    {
                        if (!InCulling(CullingService, k.Key))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
       

        /// <summary>
        /// Returns true for types in the list, and false with a warning for types outside it that
        /// are Running. Any other registered type also returns true, so it does not count as
        /// running.
        /// </summary>
        private bool InCulling(Type[] CullingService, Type type)
        {
            if (CullingService != null && CullingService.Length > 0)
            {
                for (int i = 0; i < CullingService.Length; i++)
                {
                    if (CullingService[i].Equals(type))
                    {
                        return true;
                    }
                }
            }
            if (services != null && services.Count > 0)
            {
                if (StateRunning(type))
                {
                    LogHelper.LogWarning(type.ToString(),"Has Running");
                    return false;
                }
            }
            return true;
        }
    }
}
