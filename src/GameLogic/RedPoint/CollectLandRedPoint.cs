/*
 * Shows the world land collect badge as whatever CollectDataService.ShowActivityRed reports. It is
 * recomputed once in Init, whenever DoubleExpCount or DoubleSilverCount change, and on every read
 * of Value, so each read gets a fresh answer.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
	public class CollectLandRedPoint:BaseRedPoint
	{
	    public CollectLandRedPoint():base(RedPointType.RED_TYPE_WORLD_LAND_COLLECT)
	    {        
	    }

	    public override bool Init()
	    {   
	        API.Role.BindProp("DoubleExpCount",UpdateValue,false);
	        API.Role.BindProp("DoubleSilverCount", UpdateValue, false);                
	        UpdateValue();
	        return true;                
	    }

	    public override void Destroy()
	    {
	        API.Role.UnBindProp("DoubleExpCount", UpdateValue);
	        API.Role.UnBindProp("DoubleSilverCount", UpdateValue);
	        base.Destroy();
	    }

	    private void OnRuinsBattleOpen(ObjectEvent oEvent)
	    {
	        UpdateValue();                
	    }

	    private void OnTaskRecordChange(ObjectEvent oEvent)
	    {
	        UpdateValue();
	    }

	    void OnOpendSvrChanged(ObjectEvent oEvent)
	    {
	        UpdateValue();
	    }

	    private void UpdateValue()
	    {
	        bool status = false;
	        CollectDataService dataService = API.DataService.Get<CollectDataService>();
	        if (dataService != null)
	        {
	            status = dataService.ShowActivityRed();
	        }
	        // A missing service clears the badge rather than keeping the old state.
	        Value = status;
	    }

	    public override bool Value
	    {
	        get
	        {
	            // UpdateValue assigns through the setter, which writes base.Value directly, so
	            // this getter does not recurse.
	            UpdateValue();
	            return base.Value;
	        }
	        protected set
	        {
	            base.Value = value;
	        }
	    }

	}
}
