/*
 * Tracks login reward activities sent by the server and lights the badge while any of them is
 * claimable. Init registers for CM_ACT_GET_AWARD_CLIENT_GET_RESP replies before asking for the
 * list with CM_ASK_SHOW_TASK, so the handler is in place before a reply can arrive. A reply of
 * kind 0 rebuilds the whole activity table, kind 1 changes one entry's state, and both end by
 * recomputing the badge from the table.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// 登陆送礼红点
	/// </summary>
	public class LoginActivityRedPoint : BaseRedPoint
	{
	    /// <summary>
	    /// Maps activity ID to its last reported award state; FreshRedPoint reads it to decide the
	    /// badge.
	    /// </summary>
	    private Dictionary<int, ClientActivityReward> dic = new Dictionary<int, ClientActivityReward>();

		public LoginActivityRedPoint()
	        : base(RedPointType.RED_TYPE_LOGIN_ACTIVITY)
		{
		}

		public override bool Init()
		{
	        API.Recived.RegistCustomCallback((int)Custom_Command.CM_ACT_GET_AWARD_CLIENT_GET_RESP, OnServerCustomLoginReward);
	        VarStore rtItem = VarStore.CreateVarStore();
	        rtItem.AddInt(0);//类型
	        Helper.Net.SendCustom((int)Custom_Command.CM_ASK_SHOW_TASK, rtItem);

			return true;
		}

	    public override void Destroy()
	    {
	        API.Recived.UnRegistCustomCallback((int)Custom_Command.CM_ACT_GET_AWARD_CLIENT_GET_RESP, OnServerCustomLoginReward);
	        base.Destroy();
	    }	

	    private void OnServerCustomLoginReward(VarStore args)
	    {
	        int index = 2;		
			
	        // Any other kind is ignored without touching the table or the badge.
	        switch (args.GetInt(index++))
	        {
	            case 0://活动列表
	                dic.Clear();
	                // This int is read only to move past it.
	                args.GetInt(index++);
	                int listCount = args.GetInt(index++);
	                for (int i = 0; i < listCount; i++)
	                {
	                    int actState = args.GetInt(index++);
	                    GetAwardState id =(GetAwardState)args.GetInt(index++);
	                    // The string is read to keep index aligned with the next entry, even
	                    // though it is not stored.
	                    string data = args.GetString(index++);
	                    ClientActivityReward a = new ClientActivityReward();
	                    a.ID = actState;
	                    a.State = id;
	                    
	                    // A repeated ID keeps its first entry.
	                    if (!this.dic.ContainsKey(actState))
	                    {
	                        this.dic.Add(actState, a);
	                    }
	                }
	                FreshRedPoint();
	                break;
	            case 1:
	                int ActState = args.GetInt(index++);
	                args.GetInt(index++);
	                GetAwardState state = (GetAwardState)args.GetInt(index++);
	                // An update for an unknown ID is dropped, though the badge is still
	                // recomputed.
	                if (this.dic != null && this.dic.ContainsKey(ActState))
	                {
	                    ClientActivityReward cif = this.dic[ActState];
	                    if (cif != null)
	                    {
	                        cif.State = state;
	                    }
	                }
	                FreshRedPoint();
	                break;
	        }

	    }
	    /// <summary>
	    /// 刷新登陆红点
	    /// </summary>
	    private void FreshRedPoint()
	    {
	        Value = false;
	        if (this.dic != null)
	        {
	            // There is no break, so the loop visits every entry. Example: two entries, one of
	            // them ACT_AWARD_STATE_CAN, gives true.
	            foreach (KeyValuePair<int, ClientActivityReward> act in this.dic)
	            {
	                if (act.Value.State == GetAwardState.ACT_AWARD_STATE_CAN)
	                {
	                    Value = true;
	                }
	            }
	        }
	    }

	}
}
