/*
 * Renders one award entry in a looping scroll list. Init attaches a PropItemBase to the PropItem
 * child, and SetData then pushes each AwardItemData into it and sets the entry's look from the
 * data's flags. Init must run before SetData, because SetData skips the prop item while it is
 * still null.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

public class ExActivityAwardLoopScrollItem : ScrollCellBase
{
    public const int ActivityAwardLoopScrollItemClickEvent = 20002;
    private CText Desc;
    private PropItemBase mPropItem;

    public ExActivityAwardLoopScrollItem()
    {

    }

    public override void Init()
    {
        Desc = this.GetChild<CText>("CText");
        GameObject go = GetChild("PropItem");
        if (go != null)
        {
            mPropItem = go.AddComponent<PropItemBase>();
            mPropItem.Init();
        }
    }

    public override void SetData(object value)
    {
        base.SetData(value);
        // A value of any other type fails the cast and leaves the cell unchanged apart from the
        // base call.
        var itemData = value as AwardItemData;
        if (itemData != null)
        {
            if (mPropItem != null)
            {
                mPropItem.SetData(itemData);
            }

            if (Desc != null)
            {
                // The description is hidden on the entry flagged BeLast and shown on every other
                // entry.
                Desc.gameObject.SetActive(!itemData.BeLast);
            }
            
            // The status flag given to the prop item follows AwardItemCellDataModel.BeNoStatics
            // for this entry: true when it holds, false otherwise.
            if (AwardItemCellDataModel.BeNoStatics(itemData))
            {
                if (mPropItem != null)
                {
                    mPropItem.SetStatus(true);
                }
                
            }
            else
            {
                if (mPropItem != null)
                {
                    mPropItem.SetStatus(false);
                }
               
            }
        }
    }

    public override void Destroy()
    {
        // The PropItem child is optional, so mPropItem may be null here.
        if (mPropItem != null)
            mPropItem.Destroy();
        // The prop item is destroyed before the base cell, while the cell still exists.
        base.Destroy();
    }

    void OnImgBgBtnClick()
    {
        VarStore varStore = VarStore.CreateVarStore();
        varStore.AddObject(GetData());
        BubbleEvent bEvent = new BubbleEvent(ActivityAwardLoopScrollItemClickEvent, varStore);
        DispatchEvent(bEvent);
    }
}
