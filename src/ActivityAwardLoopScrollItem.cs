/*
 * Fills one cell of a looping award list from an AwardItemData: the item view through an attached
 * PropItemBase, a localized item description, and either a formatted chance or a special tip. The
 * special tip replaces the chance when the weight is zero or below. Init must run before SetData,
 * because it finds the child texts and attaches and initializes the prop component. Destroy tears
 * down that component before the base cell. A click handler packs the cell's data into a VarStore
 * and bubbles it upward under a numbered event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

public class ActivityAwardLoopScrollItem : ScrollCellBase
{
    public const int ActivityAwardLoopScrollItemClickEvent = 20002;
    private CText Desc;
    private CText mWeightPercentTxt;
    private CText mSpecialTipTxt;

    /// <summary>
    /// Init creates this only when a child named PropItem exists, so it can stay null, and each use
    /// checks for that.
    /// </summary>
    private Civilization.GameLogic.UI.PropItemBase mPropItem = null;

    public override void Init()
    {
        Desc = GetChild<CText>("Desc");
        mWeightPercentTxt = GetChild<CText>("WeightPercent");
        mSpecialTipTxt = GetChild<CText>("SpecialTip");
        
        var obj = GetChild("PropItem");
        if (obj != null)
        {
            // AddComponent attaches the prop view at runtime, so the prefab needs only the bare
            // child object.
            mPropItem = obj.AddComponent<Civilization.GameLogic.UI.PropItemBase>();
            mPropItem.Init(null);
        }
    }

    public override void SetData(object value)
    {
        base.SetData(value);
        // Data of any other type is ignored after base.SetData, and the labels keep whatever they
        // showed before.
        var awardItemData = value as Civilization.GameLogic.Model.AwardItemData;
        if (awardItemData != null)
        {
            if (mPropItem != null)
            {
                mPropItem.SetData(awardItemData);
            }

            if (Desc != null)
                Desc.text = Civilization.GameLogic.API.Text.GetStringPlus(awardItemData.ItemID);



            // Both labels are required because this block always shows exactly one of them and
            // hides the other.
            if (mWeightPercentTxt != null && mSpecialTipTxt != null)
            {
                var weightPercent = awardItemData.WeightPercent;

                if(weightPercent <= 0.0f)
                {
                    mSpecialTipTxt.gameObject.SetActive(true);
                    mWeightPercentTxt.gameObject.SetActive(false);
                    mSpecialTipTxt.text = Civilization.GameLogic.API.Text.GetUIString("UI_DrawRollFull");//满奖励
                }
                else
                {
                    mSpecialTipTxt.gameObject.SetActive(false);
                    mWeightPercentTxt.gameObject.SetActive(true);
                    // The P3 format multiplies by 100 and keeps three decimals, so a weight of
                    // 0.0125 prints as about 1.250% (the exact spacing and symbol depend on
                    // culture).
                    mWeightPercentTxt.text = Civilization.GameLogic.API.Text.GetUIString("UI_Percent", string.Format("{0:P3}", weightPercent));
                }
            }
        }
    }

    public override void Destroy()
    {
        // The PropItem child is optional, so mPropItem may be null here.
        if (mPropItem != null)
            mPropItem.Destroy();
        base.Destroy();
    }

    //点击格子通知
    private void OnImgBgBtnClick()
    {
        // The cell's whole data object is the first object in the store, so a listener reads it
        // back from there.
        Civilization.Core.Var.VarStore evt_var = Civilization.Core.Var.VarStore.CreateVarStore();
        evt_var.AddObject(GetData());

        Civilization.Launch.Event.BubbleEvent click_evt = new Civilization.Launch.Event.BubbleEvent(ActivityAwardLoopScrollItemClickEvent, evt_var);

        DispatchEvent(click_evt);
    }
}
