/*
 * Derives the hero assist badge on each read from HeroAssistDataService, lit when NotAppoint or
 * NotObtainGift is true. Init registers a callback on the officer record that broadcasts the
 * current Value as OnRedPointChange. If the service is not running at Init, no callback is
 * registered and no broadcast ever happens. Destroy unregisters under the same check.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
	public class HeroAssistRedPoint : BaseRedPoint
	{
		public HeroAssistRedPoint() : base(RedPointType.HERO_ASSIST)
		{
		}

	    public override bool Init()
	    {
	        if (API.DataService.StateRunning<HeroAssistDataService>())
	        {
	            HeroOfficerRecord record = API.DataService.Get<HeroAssistDataService>().mHeroOfficerRecord;
	            if (record != null)
	            {
	                record.RegistCallback(OnHeroOfficerRecordChange);
	            }
	        }
	        return true;
	    }
	    
	    public override bool Value
	    {
	        get
	        {
	            if (API.DataService.StateRunning<HeroAssistDataService>())
	            {
	                HeroAssistDataService _dataService = API.DataService.Get<HeroAssistDataService>();
	                return _dataService.NotAppoint || _dataService.NotObtainGift;
	            }
	            // Reads false while the service is not running.
	            return false;
	        }
	        // Writes are discarded, so base-class assignments cannot change the badge; the state
	        // lives only in the service.
	        protected set
	        {
	        }
	    }
	   
	    private void OnHeroOfficerRecordChange(RecordMode mode, Record<HeroOfficerData> record, HeroOfficerData item, int row)
	    {
	        VarStore var = VarStore.CreateVarStore();
	        var.AddInt((int) RedPointType.HERO_ASSIST);
	        var.AddBool(Value);
	        API.Event.Send(EventDefine.OnRedPointChange, var);
	    }

	    public override void Destroy()
	    {
	        if (API.DataService.StateRunning<HeroAssistDataService>())
	        {
	            HeroOfficerRecord record = API.DataService.Get<HeroAssistDataService>().mHeroOfficerRecord;
	            if (record != null)
	            {
	                record.UnRegistCallback(OnHeroOfficerRecordChange);
	            }
	        }
	    }
	    
	}
}
