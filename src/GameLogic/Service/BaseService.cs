/*
 * Provides the lifecycle state machine that every panel service builds on: Create moves Status
 * from 0 to 1, Start from 1 to 2, Stop from 2 back to 1, and Destroy from 1 to 0. Subclasses call
 * the base method first and do their own panel work only when it returns true. Start, Stop and
 * Destroy each broadcast the new status both to local listeners and on the global event bus;
 * Create does not. For example, Create, Start, Stop, Destroy yields Status 1, 2, 1, 0 and
 * broadcasts 2, 1, 0.
 */
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

/**
 * 
 * @Desc: 各服务基类
 * 
 * **/
namespace Civilization.GameLogic.Service
{
    public abstract class BaseService : EventDispatcher
    {
        /// <summary>
        /// The setter is private, so only the lifecycle methods below can change the value. It
        /// therefore only ever holds 0, 1 or 2.
        /// </summary>
        public int Status { get; private set; }//0：使用前状态，1：已停止，2：运行中

        /// <summary>
        /// The values of Status.
        /// </summary>
        public static class PANEL_STATUS
        {
            public const int NONE = 0;      //使用前
            public const int STOP = 1;      //已停止
            public const int RUNNING = 2;   //运行中
        }

        /// <summary>
        /// The event a panel dispatches when its close button is clicked.
        /// </summary>
        protected const int CloseButtonClick = GameConst.BUTTON_CLOSE;

        protected BaseService() : base()
        {

        }

        public virtual bool Create()
        {
            // A repeated Create only logs a warning and still sets Status to 1. Calling it on a
            // running service therefore drops it back to stopped without broadcasting.
            if (Status != 0)
            {
                LogHelper.LogWarning(this, " is already created , don't create again.");
            }

            Status = 1;
            return true;
        }

        public virtual bool Start(VarStore varStore = null)
        {
            // Only a stopped service (status 1) may start. A running or never-created service is
            // refused with a warning and a false return.
            if (Status != 1)
            {
                if (Status == 2)
                {
                    LogHelper.LogWarning(this, " is already runing , don't start again.");
                }
                else if (Status == 0)
                {
                    LogHelper.LogWarning(this, " you must create service before start it!");
                }
                return false;
            }
            Status = 2;
            DispatchSvrState();
            return true;
        }

        public virtual bool Stop()
        {
            // Only a running service may stop. Because Status is always 0, 1 or 2, any non-running
            // value returns false here.
            if (Status != 2)
            {
                if (Status == 1)
                {
                    LogHelper.LogWarning(this, " is already stoped , don't stop again.");
                    return false;
                }
                else if (Status == 0)
                {
                    LogHelper.LogWarning(this, " is destroied, can't stop.");
                    return false;
                }
            }
            Status = 1;
            DispatchSvrState();
            return true;
        }

        public virtual bool Destroy()
        {
            // Destroy is allowed only from the stopped state. A running service must be stopped
            // first, and an already destroyed one is refused.
            if (Status == 0)
            {
                LogHelper.LogWarning(this, " is already destroy , don't destroy again.");
                return false;
            }
            else if (Status == 2)
            {
                LogHelper.LogWarning(this, " you must stop service before stop it !");
                return false;
            }
            Status = 0;
            DispatchSvrState();
            return true;
        }

        protected virtual void DispatchSvrState()
        {
            // The payload is the service's full type name followed by the new status. The same
            // VarStore goes to both the local dispatch and the global event.
            VarStore vars = VarStore.CreateVarStore();
            vars.AddString(GetType().ToString());
            vars.AddInt(Status);

            DispatchEvent(new BubbleEvent(DispatchEventDefine.SERVER_STATE_CHANGE, vars));
            API.Event.Send(EventDefine.Reserved_Message_Define_13, vars);
        }

        public virtual bool Reset()
        {
            // Reset succeeds only while running. Subclasses rely on this check to skip reset work
            // otherwise.
            if (Status != 2)
            {
                LogHelper.LogWarning(this, " you must start service before reset it !");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hide and Show return false by default, meaning unsupported, unless a subclass overrides
        /// them.
        /// </summary>
        public virtual bool Hide()
        {
            return false;
        }

        public virtual bool Show()
        {
            return false;
        }
    }
}
