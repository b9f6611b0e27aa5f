/*
 * Shows one award entry as a description plus a prop item icon. For hero awards it can raise
 * ClickHeroHead. Init attaches a PropItemBase to the PropItem child, and SetData passes the whole
 * AwardItemCellData to that component. OnClickHanlder resolves the award name to a HeroInfo and
 * tags the event with 0 when the ID starts with Hero, or 1 when it starts with SoldierUpgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using API = Civilization.GameLogic.API;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;

public class VitalityTaskAwardItem : ScrollCellBase 
{
    public const int ClickHeroHead = 1001;
    PropItemBase mPropItem;
    CText Desc;
    RawImage mBackGround;

    HeroSerializer _heroSerializer;
    /// <summary>
    /// The serializer is fetched on first use and cached after that.
    /// </summary>
    HeroSerializer heroSerializer
    {
        get
        {
            if(_heroSerializer==null)
            {
                _heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            }
            return _heroSerializer;
        }
    }

    public override void Init()
    {
        Desc = GetChild<CText>("Desc");
        // Fetched as CRawImage but stored in a RawImage field.
        mBackGround = GetChild<CRawImage>("BackGround");
        GameObject go = GetChild("PropItem");
        if(go != null)
        {
            // PropItemBase is added at runtime and initialised with null. Destroy later calls its
            // Destroy and drops the reference.
            mPropItem = go.AddComponent<PropItemBase>();
            mPropItem.Init(null);
        }
    }
    void OnClickHanlder()
    {
        AwardItemCellData cvData = GetData() as AwardItemCellData;
        if(cvData != null && cvData.itemType == AwardItemCellData.ItemType.Hero)
        {
            // ItemName is used as the hero id for this lookup.
            HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(cvData.ItemName);
            if(heroInfo != null)
            {
                // An ID matching neither prefix raises nothing. Both branches send the same
                // HeroInfo after the int, so receivers tell them apart only by that int.
                if (heroInfo.ID.StartsWith("Hero"))
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(0);
                    var.AddObject(heroInfo);
                    DispatchEvent(new BubbleEvent(ClickHeroHead, var));
                }
                else if (heroInfo.ID.StartsWith("SoldierUpgrade"))
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(1);
                    var.AddObject(heroInfo);
                    DispatchEvent(new BubbleEvent(ClickHeroHead, var));
                }                
            }
        }
    }
    public override void SetData(object value)
    {
        base.SetData(value);
        AwardItemCellData cvData = value as AwardItemCellData;
        if (cvData != null)
        {
            // Desc is used without a null check, so Init must have run first.
            Desc.text = Civilization.GameLogic.API.Text.GetStringPlus(cvData.ItemDesc);
            if (mPropItem != null)
            {
                mPropItem.SetData(cvData);
            }
        }
    }
    public override void Destroy()
    {
        if(mPropItem != null)
        {
            mPropItem.Destroy();
            mPropItem = null;
        }
        base.Destroy();
    }
}
