/*
 * Sends a free speed-up request to the server. OnClickFreeSpeedUp reads a task type and an action
 * type from the start of the incoming store. It then sends them under MANUAL_OPERATION_FINISH,
 * together with the MT_FREE_UPDATE marker, a fixed -2 and the current city UID. The lifecycle
 * overrides forward to the base class, Reset stops and restarts, and OnCloseHandler stops the
 * service.
 */
using System.Runtime.CompilerServices;
using System.IO;
using System.CodeDom.Compiler;
using Civilization.GameLogic;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 免费加速服务
    /// </summary>
    public class FreeSpeedUpService : BaseService
    {
        public FreeSpeedUpService()
        {
        }

        public override bool Create()
        {
            if(base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty or null store sends nothing. Position is reset to 0 so the two ints are read
        /// from the start, even if the store was read before.
        /// </summary>
        public void OnClickFreeSpeedUp(VarStore mVarStore)
        {
            if (mVarStore != null && mVarStore.GetCount() > 0)
            {
                mVarStore.Position = 0;
                int TaskType = mVarStore.GetInt();//任务类型
                int ActionType = mVarStore.GetInt();//任务行为
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AutoType.MT_FREE_UPDATE);
                varStore.AddInt(TaskType);
                varStore.AddInt(ActionType);
                varStore.AddInt(-2);
                varStore.AddString(GetCityUID());
                Helper.Net.SendCustom((int)eSendType.MANUAL_OPERATION_FINISH, varStore);
            }
        }

        /// <summary>
        /// Gives an empty string when the main city scene is not running, and that empty value is
        /// still sent with the request.
        /// </summary>
        string GetCityUID()
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                return API.SceneService.Get<MainCitySceneService>().CityUID;
            }
            return string.Empty;
        }
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts the service only if the base reset succeeds.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the service when the bubble close event arrives.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            Stop();
        }
    }
}
