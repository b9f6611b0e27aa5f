/*
 * Routes generic button-click events to actions chosen by a numeric function ID. Start subscribes
 * to OnCommonButtonClick and Stop unsubscribes. Each event carries the ID at index 0 and an
 * optional VarStore argument at index 1, which Execute dispatches through a switch.
 */
using System.Collections.Generic;
using UnityEngine;
using ClientNet.VirtualObejct;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using static Civilization.GameLogic.Manager.SceneManager;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 用于界面里10001 ~ 10100 之类的IDLst里的动态函数调用，比较动的统一在这个类里处理
    /// 需要通知UI关闭界面，由UI自己持有并关闭，这样做的原因有2个。
    /// 
    /// 1，关闭界面只能由UI自己发起，逻辑层里可能有辅助UI界面的调用（比如确认框）类似过关闭返回是否点了确认
    ///    这样我们可以把确认框关闭和处理封装到逻辑层里而简化界面的代码。
    /// 
    /// 2，UIManger 本身支持按照Index查找，但是很多代码调用都需要调到UIManager来操作。
    /// 
    /// 3，UIService本身设计初期有部分考虑了通过Service去驱动Panel的逻辑，但是后来发现效果不太一致，甚至调用
    ///                   UIManager可能还更简单一些，所以决定UIService的逻辑层只负责UI相关的逻辑调用，
    ///                   而不过度的参与面板上去，除非特别必要。
    /// </summary>
    public class CommonFuncService : BaseService
    {
        public CommonFuncService()
        { 

        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The subscription lives only between Start and Stop, so clicks sent while the
                // service is stopped are not handled.
                API.Event.Add(EventDefine.OnCommonButtonClick, OnCommonButtonClickHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(EventDefine.OnCommonButtonClick, OnCommonButtonClickHandler);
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

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop runs before Start, so the handler is removed before it is added again and
                // is not subscribed twice.
                Stop();
                Start();
                return true;
            }
            return false;
        }


        private void OnSendEMailHandler(VarStore varStore)
        {
            // Passes the click's VarStore to the mail panel unchanged, including when it is null.
            API.UIService.Open<WriteMailPanelService>(varStore);
        }

        private void OnAddFriendHandler(VarStore varStore)
        {

        }


        /// <summary>
        /// Ignores null or empty events. The second value is read with an as-cast, so a value that
        /// is not a VarStore reaches Execute as null.
        /// </summary>
        private void OnCommonButtonClickHandler(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                int nKey = oEvent.data.GetInt(0);
                VarStore oVar = oEvent.data.GetObject(1) as VarStore;
                Execute(nKey, oVar);
            }
        }

        /// <summary>
        /// 根据 索引 调用对应函数。
        /// </summary>
        /// <param name="FuncID"></param>
        /// <param name="varStore"></param>
        private void Execute(int FuncID, VarStore varStore)
        {
            // 10001 goes to the add-friend handler and 10002 opens the mail panel, while 10003 and
            // every unlisted ID do nothing.
            switch (FuncID)
            {
                case 10001:
                    OnAddFriendHandler(varStore);
                    break;
                case 10002:
                    OnSendEMailHandler(varStore);
                    break;
                case 10003:
                    break;

            }
        }
    }

}
