/*
 * Listens for report custom messages from the server for the service lifetime. Create registers
 * OnReportHandler and Destroy removes it, while Start and Stop only defer to the base class. The
 * handler reads the report type at index 2 and does nothing further with it.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Event;

namespace Civilization.GameLogic.Service
{
    public class RedTipperService : BaseService
    {
        public RedTipperService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REPORT, OnReportHandler);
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
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REPORT, OnReportHandler);    
                return true;
            }
            return false;
        }

        /// <summary>
        /// After a successful base reset, the service restarts by calling Stop and then Start with
        /// no var store.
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


        private void OnReportHandler(VarStore args)
        {
            // As with the other custom message handlers in this document, the sub-type sits at
            // index 2.
            int p = 2;
            int type = args.GetInt(p++);
        }
    }
}
