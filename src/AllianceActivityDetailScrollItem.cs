/*
 * Shows one row of an alliance activity detail list from a UIType entry: a localized label chosen
 * by the entry's Type, and a value taken from its Content. For the alliance explanation type,
 * Content is parsed as a guild level integer. That level picks the label key and, through a level
 * lookup, the number text. Every other type reads its label from a key built from a fixed prefix
 * plus the type number. Init finds both texts, SetData fills them, and Destroy drops the
 * references after the base teardown.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using API = Civilization.GameLogic.API;

public class AllianceActivityDetailScrollItem : ScrollCellBase
{
    private CText mText = null;
    private CText mNum = null;

    public override void Init()
    {
	    mText = GetChild<CText>("Text");
	    mNum = GetChild<CText>("Num");
    }

    public override void SetData(object value)
    {
        base.SetData(value);
        var uiType = value as UIType;
        if (uiType != null)
        {
	        if (mText != null)
	        {
		        // Levels None and Alliance share one label, and Duchy through Overlod share
		        // another; any other parsed value leaves the label as it was.
		        if (uiType.Type == (int) PanelDataType.TYPE_DATA_ALLIANCE_EXPLAIN)
		        {//天下第一联盟奖类型显示
			        int level = API.StringHelper.IntParse(uiType.Content);
			        switch (level)
			        {
				        case (int)GuildLevel.None:
				        case (int)GuildLevel.Alliance:
					        mText.text = API.Text.GetUIString("AllianceActivityPanel003");
					        break;
				        case (int)GuildLevel.Duchy:
				        case (int)GuildLevel.Realm:
				        case (int)GuildLevel.Empire:
				        case (int)GuildLevel.SuperEmpire:
				        case (int)GuildLevel.Overlod:
					        mText.text = API.Text.GetUIString("AllianceActivityPanel004");
					        break;
			        }
		        }
		        else if (uiType.Type == (int) PanelDataType.TYPE_DATA_ALLIANCE_COUNTRY_OPTION)
		        {//国宝显示
                    // The key is the prefix joined with the type number; this type and the next
                    // one pass Title as a format argument, which the fallback branch does not.
                    string str = API.StringHelper.StringBuilder("AllianceActivityDetailScrollItem", uiType.Type);
                    mText.text = API.Text.GetUIString(str, uiType.Title);
		        }
		        else if (uiType.Type == (int) PanelDataType.TYPE_DATA_ALLIANCE_CTIZEN_RULE)
		        {//公民规则显示
                    string str = API.StringHelper.StringBuilder("AllianceActivityDetailScrollItem", uiType.Type);
                    mText.text = API.Text.GetUIString(str, uiType.Title);
		        }
		        else
		        {
                   string str = API.StringHelper.StringBuilder("AllianceActivityDetailScrollItem", uiType.Type);
                   mText.text = API.Text.GetUIString(str);
                }
	        }

	        if (mNum != null)
	        {
		        if (uiType.Type == (int) PanelDataType.TYPE_DATA_ALLIANCE_EXPLAIN)
		        {//天下第一联盟奖类型显示
			        int level = API.StringHelper.IntParse(uiType.Content);
			        // The level's display name is shown here, not the raw Content string used by
			        // the other types.
			        mNum.text = API.UITools.GetContryLevel(level);
		        }
		        else
		        {
			        mNum.text = uiType.Content;
		        }
	        }
        }
    }

    public override void Destroy()
    {
	    base.Destroy();
	    mText = null;
	    mNum = null;
    }
}
