/*
 * Lets the client compute march paths for the server over the custom GM march message channel.
 * Create registers the handler for incoming march messages. Start announces the client as a path
 * helper, then sets both link flags on every world area, posting GM command events before and
 * after. When a path request arrives, the handler reads begin and end area coordinates and asks
 * the world map for a fight-purpose path. It answers with a response whose first value after the
 * sub-command is 1 followed by the coordinate pairs, or 0 when there is no path or an exception is
 * thrown. Destroy removes the handler.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 寻路服务
    /// </summary>
    public class FindRoadService : BaseService
    {
        /// <summary>
        /// Sub-command ids that this client writes as the first int of outgoing march messages.
        /// </summary>
        private enum CS_MARCH
        {
            CS_SUB_MSG_SET_PATH_HELPER = 1,
            CS_SUB_MSG_REQUEST_FIND_PATH = 2,
            CS_SUB_MSG_RESP_PATH = 3,

        }
        /// <summary>
        /// Sub-command ids read from incoming march messages.
        /// </summary>
        private enum SC_MARCH
        {
            SC_SUB_MSG_REQUEST_PATH = 1,
        }
        public FindRoadService()
            : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GM_MARCH, OnRecivedMarchHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start())
            {
                VarStore kvarStore = VarStore.CreateVarStore();
                // The helper announcement carries nothing but this sub-command.
                kvarStore.AddInt((int)CS_MARCH.CS_SUB_MSG_SET_PATH_HELPER);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GM_MARCH, kvarStore);

                
                VarStore kvarStore0 = VarStore.CreateVarStore();
                kvarStore0.AddString("Start set Area link waiting !");
                API.Event.Send(EventDefine.GM_Command, kvarStore0);
                // Every area returned by the map gets link and linkOcean set to true, with none
                // skipped.
                List<Area> areas = WorldMapManager.Instance.GetAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    Area area = areas[i];
                    area.link = true;
                    area.linkOcean = true;
                }

                VarStore kvarStore1 = VarStore.CreateVarStore();
                kvarStore1.AddString("Set area link end !");
                API.Event.Send(EventDefine.GM_Command, kvarStore1);

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                VarStore kvarStore = VarStore.CreateVarStore();
                kvarStore.AddString("FindRoadService::Stop");
                API.Event.Send(EventDefine.GM_Command, kvarStore);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the 221 callback that Create registered.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GM_MARCH, OnRecivedMarchHandler);
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                this.Stop();
                this.Start();
                return true;
            }
            return false;
        }

        private void OnRecivedMarchHandler(VarStore args)
        {
            // The sub-command sits at index 2 of the incoming message, and index is advanced past
            // it, so FindRoad starts reading at 3.
            int index = 2;
            int subCmd = args.GetInt(index++);

            if (subCmd == (int)SC_MARCH.SC_SUB_MSG_REQUEST_PATH)
            {
                FindRoad(args, ref index);
            }

        }
        


        /// <summary>
        /// Reads four ints from p onward and advances p by four; with p = 3, indexes 3 to 6 give
        /// begin x, begin y, end x and end y.
        /// </summary>
        private void FindRoad(VarStore args, ref int p)
        {
            int beginAreaX = args.GetInt(p++);
            int beginAreaY = args.GetInt(p++);
            int endAreaX = args.GetInt(p++);
            int endAreaY = args.GetInt(p++);
            try
            {
                // The path is always searched with the fight march purpose, whatever the request
                // contains.
                List<IntVector2> list = WorldMapManager.Instance.FindPath(new IntVector2(beginAreaX, beginAreaY), new IntVector2(endAreaX, endAreaY),
     ServerData.MarchType.PURPOSE_TYPE_FIGHT);
                VarStore kvarStore = VarStore.CreateVarStore();
                kvarStore.AddInt((int)CS_MARCH.CS_SUB_MSG_RESP_PATH);
                VarStore kvarStore1 = VarStore.CreateVarStore();
                // A null or empty path both count as failure.
                if (list != null && list.Count > 0)
                {
                    // Success layout is sub-command 3, flag 1, then x and y for each step; a
                    // two-point path gives 1 + 1 + 4 = 6 ints.
                    kvarStore.AddInt(1);
                    for (int i = 0; i < list.Count; i++)
                    {
                        kvarStore.AddInt(list[i].x);
                        kvarStore.AddInt(list[i].y);
                    }
                    kvarStore1.AddString("FindRoadService::FindRoad Succeed !");
                }
                else
                {
                    kvarStore.AddInt(0);
                    kvarStore1.AddString("FindRoadService::FindRoad Failed !");
                }
                // The GM event carries only a succeed or fail text; the path itself goes to the
                // server only.
                API.Event.Send(EventDefine.GM_Command, kvarStore1);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GM_MARCH, kvarStore);
            }
            catch(System.Exception)
            {
                // Any exception from path finding or message building is answered with a failure
                // flag of 0, so the server still gets a response.
                VarStore kvarStore = VarStore.CreateVarStore();
                kvarStore.AddInt((int)CS_MARCH.CS_SUB_MSG_RESP_PATH);
                VarStore kvarStore1 = VarStore.CreateVarStore();
                kvarStore.AddInt(0);
                API.Event.Send(EventDefine.GM_Command, kvarStore1);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GM_MARCH, kvarStore);
            }
        }
    }
}
