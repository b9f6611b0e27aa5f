/*
 * Keeps one service instance per Type and drives it through create, start, stop, reset and destroy
 * by forwarding to the instance's own methods. Each operation has a generic form that forwards to
 * a Type-keyed form, and string forms resolve a Type by name first. Open and Close combine the
 * single steps: Open creates and starts, and Close stops and destroys. The manager never sets a
 * status itself. It only reads BaseService.Status to choose a step. Failures and exceptions are
 * logged and reported as false rather than thrown, apart from Turn and Open, which return nothing.
 */
using System;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class ServiceBaseManager
    {
        /// <summary>
        /// Status values compared against BaseService.Status; the manager only reads them, and the
        /// instance is responsible for setting them.
        /// </summary>
        public const int Destroied = 0;
        public const int Stoped = 1;
        public const int Running = 2;

        public ServiceBaseManager()
        {
            services = new Dictionary<Type, BaseService>();
        }
        /// <summary>
        /// Registry of live instances keyed by the Type given to Create. Create refuses a key that
        /// is already present, so there is at most one instance per Type. Destroy and
        /// DestroyAllService remove entries.
        /// </summary>
        protected Dictionary<Type, BaseService> services { get; private set; }
        public virtual void Init() { }


        /// <summary>
        /// @brief 打开一个服务对象
        /// @param pName 服务对象名字,如：LoginService
        /// @details 如果服务对象未创建, 那么会先创建服务对象, 然后开启它。
        ///     如果服务对象处于停止状态, 则会接着上一次未停止走。已创建未开启
        /// </summary>
        public virtual void Open<T>(VarStore varStore = null) where T : BaseService
        {
            Open(typeof(T), varStore);
        }
        /// <summary>
        /// A Stoped instance is restarted in place. Otherwise Create is tried; Create returns false
        /// for an already registered key, so opening a Running service does nothing beyond a
        /// warning. If Start returns false, Stop is called so the instance is not left half
        /// started, and it stays registered.
        /// </summary>
        public void Open(Type key,VarStore varStore = null)
        {
            if (StateStoped(key))
            {
                if (!Start(key, varStore))
                {
                    Stop(key);
                }
            }
            else
            {
                if (Create(key))
                {
                    if (!Start(key, varStore))
                    {
                        Stop(key);
                    }
                }
            }
        }

        /// <summary>
        /// @brief 关闭一个服务对象
        /// @param pName 服务对象名
        /// </summary>
        public virtual void Close<T>() where T : BaseService
        {
            Close(typeof(T));
        }
        /// <summary>
        /// Both checks run in sequence: if Stop leaves the instance Stoped, the second check
        /// destroys it in the same call. A service that is already Stoped is destroyed directly,
        /// and one in any other state, or one that is absent, is left alone.
        /// </summary>
        public void Close(Type key)
        {
            if (StateRunning(key))
            {
                Stop(key);
            }
            if (StateStoped(key))
            {
                Destroy(key);
            }
        }

        /// <summary>
        /// @brief 获取一个服务对象是否开启状态
        /// @param name 服务对象名
        /// @details 该服务对象必须先创建才会有状态
        /// @retval true 开启状态
        /// @retval false 不是开启装台或者根本不存在
        /// </summary>
        public bool StateRunning<T>() where T : BaseService
        {
            return StateRunning(typeof(T));
        }
        /// <summary>
        /// Resolution tries the name as given, then the name with "Service" appended, then the
        /// fully qualified name in this namespace; e.g. "Login" falls through to
        /// "Civilization.GameLogic.Service.LoginService". If none resolves, the result is false.
        /// </summary>
        public bool StateRunning(string name)
        {
            Type type = Type.GetType(name);
            if (type == null)
                type = Type.GetType(name + "Service");

            if (type == null)
                type = Type.GetType("Civilization.GameLogic.Service." + name + "Service");

            if (type == null)
                return false;

            return StateRunning(type);
        }
        public bool StateRunning(Type key)
        {
            BaseService svr = Get(key);
            if (svr != null)
            {
                return svr.Status == Running;
            }
            return false;
        }

        /// <summary>
        /// @brief 获取一个服务对象是否停止
        /// @param pName 服务对象名
        /// @details 该服务对象必须先创建才会有状态
        /// @retval true 停止状态
        /// @retval false 已经开启或者根本不存在
        /// </summary>
        public bool StateStoped<T>() where T : BaseService
        {
            return StateStoped(typeof(T));
        }
        public bool StateStoped(Type key)
        {
            BaseService svr = Get(key);
            if (svr != null)
            {
                return svr.Status == Stoped;
            }
            return false;
        }

        /// <summary>
        /// Returns true when no instance is registered, since Destroy removes entries, and also
        /// when a registered instance reports Destroied.
        /// </summary>
        public bool StateDestroied<T>() where T:BaseService
        {
            var svr = Get<T>();
            if (svr != null)
            {
                return svr.Status == Destroied;
            }
            return true;
        }


        /// <summary>
        /// @brief 获取一个服务对象
        /// @param pName 服务对象名
        /// @return 获取到的服务对象
        /// @retval NULL 不存在
        /// </summary>
        public T Get<T>() where T : BaseService
        {
            return Get(typeof(T)) as T;
        }
        /// <summary>
        /// Unlike StateRunning(string), the name is not expanded, so it must be a name Type.GetType
        /// can resolve on its own.
        /// </summary>
        public BaseService Get(string name)
        {
            Type type = Type.GetType(name);
            if (type == null)
            {
                LogHelper.LogWarning("ServiceBaseManager Get " + name + "failed!");
                return null;
            }
            return Get(type);
        }
        public BaseService Get(Type type)
        {
            BaseService commonService = null;
            if (services.TryGetValue(type, out commonService))
            {
                return commonService;
            }
            return null;
        }

        /// <summary>
        /// @brief 创建一个服务对象
        /// @param pName 服务对象名
        /// @details 只会创建一次,返回创建好的服务对象或保存的服务对象指针
        /// @retval true 创建成功
        /// @retval false 创建失败
        /// </summary>
        public bool Create<T>() where T : BaseService
        {
            return Create(typeof(T));
        }
        /// <summary>
        /// The instance is registered only after its own Create returns true; a false result or an
        /// exception leaves the registry unchanged.
        /// </summary>
        public bool Create(Type key)
        {
            try
            {
                if (services.ContainsKey(key))
                {
                    LogHelper.LogWarning(key + " is already created , don't create again !");
                    return false;
                }
                // If AllocHelper returns something that is not a BaseService, the cast yields null
                // and svr.Create() throws; the catch below turns that into a logged false.
                BaseService svr = (AllocHelper.CreateVar(key) as BaseService);
                if (svr.Create())
                {
                    services.Add(key, svr);
                    return true;
                }
                else
                {
                    LogHelper.LogWarning(key + " is create failed .");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(key + " Create Failed . Exception = " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// @brief 开始运行一个服务对象
        /// @param name 服务对象名
        /// @param param　开启服务参数
        /// @return 服务是否启动成功
        /// @retval true 启动成功
        /// @retval false 启动失败
        /// @details 继承后必须实现Open方法
        /// </summary>
        public bool Start<T>(VarStore varStore = null) where T : BaseService
        {
            return Start(typeof(T), varStore);
        }
        /// <summary>
        /// Returns the instance's own Start result; an unregistered key or an exception gives
        /// false.
        /// </summary>
        public bool Start(Type key,VarStore varStore = null)
        {
            try
            {
                BaseService service = null;
                if (services.TryGetValue(key, out service))
                {
                    return service.Start(varStore);
                }
                else
                {
                    LogHelper.LogWarning(key + " you must create service before Start it.");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(key + " Start Failed . Exception = " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// @brief 让一个服务对象暂停
        /// @param name 服务对象名
        /// @return 操作结果
        /// @retval true 暂停成功
        /// @retval false 暂停失败
        /// @details 调用服务对象的Stoped接口
        /// </summary>
        public bool Stop<T>() where T : BaseService
        {
            return Stop(typeof(T));
        }
        /// <summary>
        /// Returns the instance's own Stop result; the entry stays registered.
        /// </summary>
        public bool Stop(Type key)
        {
            try
            {
                BaseService service = null;
                if (services.TryGetValue(key, out service))
                {
                    return service.Stop();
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

        /// <summary>
        /// @brief 让服务停止并释放资源
        /// @param name 服务对象名
        /// @return 操作结果
        /// @retval true 释放成功
        /// @retval false 释放失败
        /// @details 调用服务对象的Destory接口，并移除掉服务对象
        /// </summary>
        public bool Destroy<T>() where T : BaseService
        {
            return Destroy(typeof(T));
        }
        public bool Destroy(Type key)
        {
            try
            {
                BaseService service = null;
                if (services.TryGetValue(key, out service))
                {
                    // The entry is removed before the instance's Destroy runs, so it is gone even
                    // if Destroy returns false or throws, and a false from Destroy still yields
                    // true here.
                    services.Remove(key);
                    if (!service.Destroy())
                    {
                        LogHelper.LogWarning(key + " destroy failed.");
                    }
                    return true;
                }
                else
                {
                    LogHelper.LogWarning(key + " you must create service before Destroy it.");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(key + " Destroy Failed . Exception = " + e.ToString());
                return false;
            }
        }


        /// <summary>
        /// Only Running services are reset. A false from one service makes the overall result false
        /// but the loop continues, whereas an exception from a service returns false at once and
        /// skips the rest.
        /// </summary>
        public bool ResetAllService()
        {
            bool bResult = true;
            try
            {
                foreach (KeyValuePair<Type, BaseService> service in services)
                {
                    if (service.Value.Status == Running)
                    {
                        try
                        {
                            if (!service.Value.Reset())
                            {
                                bResult = false;
                                LogHelper.LogWarning(service.Key + " ResetAll failed.");
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(service.Key + " ResetAll Failed . Exception = " + e.ToString());
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
                return false;
            }
            return bResult;
        }

        /// <summary>
        /// 释放所有Service
        /// </summary>
        public bool DestroyAllService()
        {
            LogHelper.Log("ServiceBaseManager.DestroyAllService()");
            bool bResult = true;
            // The values are copied so that entries can be removed from the dictionary inside the
            // loop without breaking the enumeration.
            List<BaseService> services1 = new List<BaseService>(services.Values);
            for (int i = 0; i < services1.Count; i++)
            {
                BaseService commService = services1[i];
                LogHelper.Log(commService.GetType() + " StopAll  \t Status: " + commService.Status);
                // Only Stoped instances are destroyed; Running ones are skipped with a warning and
                // stay registered without affecting the result, so StopAllService is expected to
                // run first.
                if (commService.Status == Stoped)
                {
                    try
                    {
                        if (!services1[i].Destroy())
                        {
                            bResult = false;
                            LogHelper.LogWarning(commService.GetType() + " DestroyAll failed.");
                        }
                        // The removal uses the instance's runtime type as the key and runs after
                        // Destroy, whether Destroy returned true or false.
                        services.Remove(commService.GetType());
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(commService.GetType() + " DestroyAll Failed . Exception = " + e.ToString());
                        // An exception ends the whole pass, so services later in the list are
                        // neither destroyed nor removed.
                        return false;
                    }
                }
                else
                {
                    LogHelper.LogWarning(commService.GetType() + " DestroyAll Failed \t Status: " + commService.Status);
                }
            }
            return bResult;
        }
        /// <summary>
        /// 停止所有
        /// </summary>
        public bool StopAllService()
        {
            // Stops each Running service and leaves every entry registered. Non-running services
            // only log a warning and do not change the result; an exception stops the loop and
            // returns false.
            bool bResult = true;
            foreach (KeyValuePair<Type, BaseService> service in services)
            {
                LogHelper.Log(service.Value.GetType() + " StopAll  \t Status: " + service.Value.Status);
                if (service.Value.Status == Running)
                {
                    try
                    {
                        if (!service.Value.Stop())
                        {
                            bResult = false;
                            LogHelper.LogWarning(service.Key + " StopAll failed.");
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(service.Key + " StopAll Failed . Exception = " + e.ToString());
                        return false;
                    }
                }
                else
                {
                    LogHelper.LogWarning(service.Value.GetType() + " StopAll Failed \t Status: " + service.Value.Status);
                }
            }
            return bResult;
        }

        /// <summary>
        /// 调用Service.Reset
        /// </summary>
        public bool Reset<T>() where T : BaseService
        {
            return Reset(typeof(T));
        }
        /// <summary>
        /// Resets a single service whatever its status, unlike ResetAllService, which only touches
        /// Running ones.
        /// </summary>
        public bool Reset(Type key)
        {
            try
            {
                BaseService service = null;
                if (services.TryGetValue(key, out service))
                {
                    return service.Reset();
                }
                else
                {
                    LogHelper.LogWarning(key + " you must create service before Reset it.");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(key + " Reset Failed . Exception = " + e.ToString());
                return false;
            }
        }
        public void Turn<T>(VarStore varStore = null) where T : BaseService
        {
            Turn(typeof(T), varStore);
        }
        /// <summary>
        /// Toggles a registered service: Running is stopped, Stoped is started with varStore, and a
        /// Destroied status only logs a warning. An unregistered key does nothing.
        /// </summary>
        public void Turn(Type key,VarStore varStore = null)
        {
            BaseService service = null;
            if (services.TryGetValue(key, out service))
            {
                if (service.Status == Destroied)
                {
                    LogHelper.LogWarning(key + " is destroied , you must create is first");
                    return;
                }

                if (service.Status == Running)
                {
                    Stop(key);
                }
                else if (service.Status == Stoped)
                {
                    Start(key, varStore);
                }
            }
        }

    }
}
