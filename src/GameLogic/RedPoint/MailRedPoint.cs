/*
 * Reflects whether MailDataService reports unread mail. The first read is scheduled through
 * API.NextFrame rather than done inside Init, and MailRecord_Change and OnCheckSecretMsg events
 * refresh it until Destroy removes both handlers.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
	public class MailRedPoint : BaseRedPoint
	{
	    private bool Flag;

		public MailRedPoint() : base(RedPointType.RED_TYPE_MAIL)
		{
		}

		public override bool Init()
	    {
	        Flag = false;

	        API.Event.Add(EventDefine.MailRecord_Change, OnChangeMail);                
	        API.Event.Add(EventDefine.OnCheckSecretMsg, OnCheckMsg);
	        API.NextFrame.Add(1, UpdateData);
	        return true;
	    }

	    void UpdateData(VarStore varStore)
	    {
	        // The first read needs both the chat and mail services running; otherwise Value keeps
	        // its prior state.
	        if (API.DataService.StateRunning<ChatDataService>() && API.DataService.StateRunning<MailDataService>())
	        {
	            Value =API.DataService.Get<MailDataService>().GetUnreadMail();
	        }
	    }

	    private void OnCheckMsg(ObjectEvent oEvent)
	    {
	        // The event handlers check only the chat service before reading mail data.
	        if (API.DataService.StateRunning<ChatDataService>())
	        {
	            Value =API.DataService.Get<MailDataService>().GetUnreadMail();
	        }
	    }

	    private void OnChangeMail(ObjectEvent oEvent)
	    {
	        if (API.DataService.StateRunning<ChatDataService>())
	        {
	            Value = Flag || API.DataService.Get<MailDataService>().GetUnreadMail();
	        }
	    }

	    public override void Destroy()
	    {
	        Flag = false;

	        API.Event.Remove(EventDefine.MailRecord_Change, OnChangeMail);        
	        API.Event.Remove(EventDefine.OnCheckSecretMsg, OnCheckMsg);
	    }
	}
}
