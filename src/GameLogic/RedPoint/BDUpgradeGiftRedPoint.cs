/*
 * Recomputes a badge that is lit when some level gift in the first blue-jewel config entry is
 * within the role's level and not yet in the welfare service's obtained record, and the role also
 * has positive BJLevel and BjType. SetState runs on three bound role properties, on each Update,
 * on record changes and once right away in Init. The record callback is registered only when a
 * 3-second timer fires, so until then changes reach the badge only through Update and the
 * bindings. Destroy unbinds the properties and unregisters the callback while the record still
 * exists.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.RedPoint
{
	public class BDUpgradeGiftRedPoint : BaseRedPoint
	{
	    public BDUpgradeGiftRedPoint()
	        : base(RedPointType.BD_UpgradeGift)
		{
		}

		public override bool Init()
		{
	        API.Role.BindProp("Level", OnPropChange, false);
	        API.Role.BindProp("BJ_Level", OnPropChange, false);
	        API.Role.BindProp("BJ_Type", OnPropChange, false);
	        // The timer handler registers the record callback and then recomputes once, so the
	        // badge is refreshed again after the delay even if nothing changed.
	        Helper.Timer.CreateNormalTimer("DelayBDUpgradeGiftRedPointInit", 3.0f, DelayBDUpgradeGiftRedPointInit);
	        SetState();
			return true;
		}

	    void DelayBDUpgradeGiftRedPointInit(VarStore var)
	    {
	        NWelfareDataService welfareDataService = API.DataService.Get<NWelfareDataService>();
	        if (welfareDataService != null && welfareDataService.mBJNoteLvRecord != null)
	        {
	            welfareDataService.mBJNoteLvRecord.RegistCallback(OnBJNoteLVDataRecordChange);
	        }
	        SetState();
	    }

	    void OnBJNoteLVDataRecordChange(RecordMode mode, Record<BJNoteLVData> record, BJNoteLVData item, int row)
	    {
	        SetState();
	    }
	    
	    public override void Update()
	    {
	        SetState();
	    }

	    void OnPropChange()
	    {
	        SetState();
	    }

	    void SetState()
	    {
	        var welfareDataService = API.DataService.Get<NWelfareDataService>();
	        var DblueJewelfile = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>(string.Empty);
	        // If any source is missing, the previous Value is kept rather than cleared.
	        if (DblueJewelfile == null || welfareDataService == null || welfareDataService.mBJNoteLvRecord == null)
	        {
	            return;
	        }
	        DBlueJewelModuleInfo[] blueJewel = DblueJewelfile.GetData();//取出蓝宝石配置
	        if (blueJewel != null && blueJewel.Length > 0)
	        {
	            if (blueJewel[0].PlayerLevelGift != null)
	            {
	                bool state = false;
	                List<IS_ItemInfo> playerLevelGift = blueJewel[0].PlayerLevelGift;
	                // The loop stops at the first gift that qualifies, so Value is true if any
	                // gift does. Example: role level 25 with gifts at 10 (obtained) and 20 (not
	                // obtained) gives false, then true, then break.
	                for (int k = 0; k < playerLevelGift.Count; k++)
	                {
	                    bool flag = welfareDataService.mBJNoteLvRecord.Obtained(playerLevelGift[k].ItemName);
	                    state = (API.Role.Level >= playerLevelGift[k].ItemName && API.Role.BJLevel > 0 && !flag && API.Role.BjType > 0);
	                    if (state)
	                    {
	                        break;
	                    }
	                }
	                // An empty gift list leaves state false and clears the badge.
	                Value = state;
	            }
	        }
	    }

		public override void Destroy()
		{
	        API.Role.UnBindProp("Level", OnPropChange);
	        API.Role.UnBindProp("BJ_Level", OnPropChange);
	        API.Role.UnBindProp("BJ_Type", OnPropChange);
	        NWelfareDataService welfareDataService = API.DataService.Get<NWelfareDataService>();
	        if (welfareDataService != null && welfareDataService.mBJNoteLvRecord != null)
	        {
	            welfareDataService.mBJNoteLvRecord.UnRegistCallback(OnBJNoteLVDataRecordChange);
	        }
			base.Destroy();
		}
	}
}
