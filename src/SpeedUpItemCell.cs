/*
 * Displays one speed-up option in a scrolling list and reports clicks. SetData reads a
 * BuildSpeedUpInfo and picks one of three looks: a free speed-up, a gem purchase, or an item shown
 * with card and background raw images. Clicking marks the cell selected and bubbles
 * OnSpeedUpItemCellClick carrying the bound data object.
 */
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

public class SpeedUpItemCell : ScrollCellBase
{
    /// <summary>
    /// Event id; its VarStore holds the cell's current data object.
    /// </summary>
    public const int OnSpeedUpItemCellClick = 10001;
    private Button mButton;
    private CText mItemName;
    private CText mDes;
    private CText mCost;
    private CText mCount;
    private UnityEngine.UI.CRawImage image;
    private CImage mIcon;
    private UnityEngine.UI.CRawImage BackGroud;
    public SpeedUpItemCell()
    {
    }


    public override void Init()
    {
        mButton = GetChild<Button>("CButton");
        mButton.onClick.AddListener(OnClickItem);
        mItemName = GetChild<CText>("NameText");
        mDes = GetChild<CText>("Des");
        mCost = GetChild<CText>("CButton/Text");
        mCount = GetChild<CText>("Count");
        image = GetChild<UnityEngine.UI.CRawImage>("Card");
        BackGroud = GetChild<UnityEngine.UI.CRawImage>("BackGroud");
        mIcon = GetChild<CImage>("Icon");
    }

    /// <summary>
    /// Sends the base class's stored data, so the listener receives the same object passed to
    /// SetData.
    /// </summary>
    void OnClickItem()
    {
        Selected = true;
        var param = VarStore.CreateVarStore();
        param.AddObject(m_data);
        var mEnt = new BubbleEvent(OnSpeedUpItemCellClick, param);
        DispatchEvent(mEnt);
    }

    public override void SetData(object value)
    {
        base.SetData(value);

        // A direct cast: a non-null value of another type throws here, while null returns after
        // the base class has stored it.
        var Data = (BuildSpeedUpInfo)value;
        if (Data == null) return;

        mItemName.text = API.Text.GetUIString(Data.OptionTitle);
        mDes.text = API.Text.GetUIString(Data.OptionDesc);
        // A count suffix such as "X3" appears only for counts above one.
        if (Data.Count > 1)
        {
            mCount.text = API.StringHelper.StringBuilder("X", Data.Count);
        }
        else
        {
            mCount.text = string.Empty;
        }
        // Free and gem options use the sprite icon and hide both raw images. Gem options pass
        // Data.Cost into the price text.
        if (Data.Type == (int)ItemTpye.FreeSpeed)
        {
            mCost.text = API.Text.GetUIString("UIImmediately");
            mIcon.gameObject.SetActive(true);
            mIcon.ChangeSprite(Data.PicID);
            image.gameObject.SetActive(false);
            BackGroud.gameObject.SetActive(false);
        }
        else if (Data.Type == (int)ItemTpye.Gem)
        {
            mCost.text = API.Text.GetUIString("UIUnLockRegion014", Data.Cost);
            mIcon.gameObject.SetActive(true);
            mIcon.ChangeSprite(Data.PicID);
            image.gameObject.SetActive(false);
            BackGroud.gameObject.SetActive(false);
        }
        else
        {
            mCost.text = API.Text.GetUIString("UI_ItemUse_01");
            mIcon.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
            BackGroud.gameObject.SetActive(true);
            API.UITools.SetRawImage(image, ResourceDefine.ItemIcon, Data.PicID);
            API.UITools.SetRawImage(BackGroud, ResourceDefine.ItemIcon, Data.BackIGround);
        }
    }

    /// <summary>
    /// Removes the click listener before dropping the button; the other references are only
    /// cleared.
    /// </summary>
    public override void Destroy()
    {
        mItemName = null;
        mDes = null;
        mCost = null;
        if (mButton != null)
        {
            mButton.onClick.RemoveListener(OnClickItem);
            mButton = null;
        }

    }

}
