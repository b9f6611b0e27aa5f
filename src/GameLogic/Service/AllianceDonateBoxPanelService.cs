/*
 * Manages the alliance donate box panel across the service lifecycle. The panel is shown in Create
 * rather than Start, so it exists as soon as the service is created, and it is destroyed only in
 * Destroy. Start, Stop and Reset just defer to the base class, so Stop leaves the panel shown.
 */
using UnityEngine;
using UnityEngine.UI;

using System.IO;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Delegate;

using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Net;
using EventDefine = Civilization.Launch.Event.EventDefine;
using UIEvent = Civilization.Core.Event.UIEvent;

namespace Civilization.GameLogic.Service
{
    #region 联盟捐献宝箱
    public class AllianceDonateBoxPanelService : BaseService
    {
        /// <summary>
        /// Holds what ShowPanel returned in Create. Destroy checks it so that DestroyPanel runs
        /// only if a panel was obtained.
        /// </summary>
        private AllianceDonateBoxPanel mAllianceDonateBoxPanel;
        #region 构造函数
        public AllianceDonateBoxPanelService()
            : base()
        {
            
        }
        #endregion
        #region 生命周期
        public override bool Create()
        {
            if (base.Create())
            {
                mAllianceDonateBoxPanel = Helper.GUI.ShowPanel<AllianceDonateBoxPanel>();
                if (mAllianceDonateBoxPanel != null)
                {

                }
                return true;
            }

            return false;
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
                if (mAllianceDonateBoxPanel != null)
                {
                    Helper.GUI.DestroyPanel<AllianceDonateBoxPanel>();
                }

                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }

            return false;
        }

        #endregion
    }
    #endregion
}
