/*
 * Queries a per-army transport time limit from the server and hands the returned value to callers,
 * and sends transport start requests. QueryTransPortLimit queues the caller's callback under the
 * army uid and sends the query; OnReceiveMsgHandler reads the reply and Dispatch runs and removes
 * every callback queued for that uid. The callback dictionary is built in Create, emptied in Stop
 * and nulled in Destroy. The reply handler is registered in Start and removed in Stop.
 */
using System;
using System.Collections.Generic;

using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;


using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch;

namespace Civilization.GameLogic.Service
{
	public class MarchTransPortService : BaseService
	{
		#region cs协议枚举
		public enum C2S_MARCHTRANS_SUB
		{
			CS_SUB_QUERY_TRANSPORT_LIMIT		= 0,			// 查询传送时间
			CS_SUB_START_TRANSPORT				= 1,			// 启动传送
		}
		
		public enum S2C_MARCHTRANS_SUB
		{
			SC_SUB_QUERY_TRANSPORT_LIMIT		= 0,			// 返回传送时间
		}
		#endregion
	
		/// <summary>
		/// Pending reply callbacks keyed by army uid; each list gathers every callback queued since
		/// the last reply for that uid.
		/// </summary>
		public Dictionary<string, List<Action<long>>> callback;

		public MarchTransPortService()
		{

		}

		public override bool Create()
		{
			if( base.Create() )
			{
				callback = new Dictionary<string, List<Action<long>>>();

				return true;
			}
			return false;
		}
		
		#region recive

		void OnReceiveMsgHandler(VarStore args)
		{
			// Fields before index 2 are not read here; the subcode is at 2, and for a limit reply
			// the army uid and the 64-bit value follow.
			int index = 2;
			int subMsg = args.GetInt(index++);		// 协议子码
			if (subMsg == (int)S2C_MARCHTRANS_SUB.SC_SUB_QUERY_TRANSPORT_LIMIT ) 
			{
				string strArmyUID = args.GetString(index++);
				long num = args.GetInt64(index++);
				
				Dispatch(strArmyUID, num);
				return;
			}
		}

		void Dispatch(string strArmyUID, long num)
		{
			List<Action<long>> actions = null;

			// Every callback waiting for this uid gets the same value. They are removed before
			// they run, so a query made from one of them waits for its own reply.
			if (callback.TryGetValue(strArmyUID, out actions))
			{
                callback.Remove(strArmyUID);

                if (actions != null && actions.Count > 0)
                {
                    Action<long> action = null;

                    for (int i = 0; i < actions.Count; i++)
                    {
                        action = actions[i];

                        if (action != null)
                            action(num);
                    }
                }
            }
		}

        public override bool Start(VarStore varStore = null)
		{
			if ( base.Start(varStore) )
			{
				API.Recived.RegistCustomCallback( Define.ServerMsgDefine.SERVER_CUSTOMMSG_TRANSPORT, OnReceiveMsgHandler );
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if ( base.Stop() )
			{
				callback.Clear();
				
				API.Recived.UnRegistCustomCallback( Define.ServerMsgDefine.SERVER_CUSTOMMSG_TRANSPORT, OnReceiveMsgHandler );
				return true;
			}
			return false;
		}
		
		public override bool Destroy()
		{
			if ( base.Destroy() )
			{
				callback = null;
				return true;
			}
			return false;
		}
		
		public override bool Reset()
		{
			if ( base.Reset() )
			{
				Stop();
				Start();
				
				return true;
			}
			return false;
		}
		#endregion
		
		public void QueryTransPortLimit(string strArmyUID, Action<long> action)
		{
			// Two queries for one uid before any reply send two requests, but the first reply runs
			// both callbacks and removes the list, so the second reply finds nothing to call.
			if (callback.ContainsKey(strArmyUID))
			{
				callback[strArmyUID].Add(action);
			}
			else
			{
				List<Action<long>> actions = new List<Action<long>>();
				actions.Add(action);
				callback.Add(strArmyUID, actions);
			}
				
			// send
			VarStore data = VarStore.CreateVarStore();
			data.AddInt( (int) C2S_MARCHTRANS_SUB.CS_SUB_QUERY_TRANSPORT_LIMIT );
			data.AddString( strArmyUID );
			Helper.Net.SendCustom( Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TRANSPORT, data );
		}
		
		public void TransPort(VarStore varStore)
		{
			// send
			VarStore data = VarStore.CreateVarStore();
			
			data.AddInt( (int) C2S_MARCHTRANS_SUB.CS_SUB_START_TRANSPORT );
			
			// The caller's values are appended after the start subcode in their original order, so
			// the server gets the subcode first and then each var.
			for (int i = 0; i < varStore.GetCount(); i++)
			{
				data.AddVar(varStore.GetVar(i));
			}
			
			Helper.Net.SendCustom( Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TRANSPORT, data );
		}
	}
}
