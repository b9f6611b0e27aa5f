/*
 * Shows one alliance activity entry as a cell in a scroll list. Init looks up the button,
 * checkmark, label and red-dot children and hooks the button. SetData fills those children from an
 * AllianceActivityMain, and Destroy unhooks the button. Clicking the cell dispatches a bubbling
 * event that carries the cell's index, so a parent list can react to the chosen menu item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;

/// <summary>
/// 联盟活动滚动条目
/// </summary>
public class AllianceActivityScrollItem : ScrollCellBase
{
    // 点击菜单项事件
    public const int OnMenuItemClickEvent = 20001;

    private CButton mBtn;
    private CImage mCheckmark;
    private CText mTypeLabel;

    private GameObject mRedPoint;

    private AllianceActivityMain mAllianceActivityMain;

    public AllianceActivityScrollItem()
    {
    }

    public override void Init()
    {
        mBtn = GetChild<CButton>("Background");
        if (mBtn != null) mBtn.onClick.AddListener(OnBtnClick);

        mCheckmark = GetChild<CImage>("Background/Checkmark");
        mTypeLabel = GetChild<CText>("Label");

        mRedPoint = GetChild("RedPoint");
    }

    public override void SetData(object value)
    {
        base.SetData(value);

        // The checkmark mirrors the base class's Selected state. It is set before the value is
        // cast, so it still updates when the data is not an AllianceActivityMain.
        if (mCheckmark != null)
            mCheckmark.gameObject.SetActive(Selected);

        mAllianceActivityMain = value as AllianceActivityMain;
        if (mAllianceActivityMain != null)
        {
            if (mTypeLabel != null)
            {
                string uiKey = API.StringHelper.StringBuilder("AllianceActivityScrollItem", mAllianceActivityMain.MainID);
                mTypeLabel.text = API.Text.GetUIString(uiKey);
            }
            if (mRedPoint != null)
            {
                // The red dot is hidden first, so it stays off when the panel or its activity
                // record is not available.
                mRedPoint.SetActive(false);
                AllianceActivityPanel panel = Helper.GUI.GetPanel<AllianceActivityPanel>();
                if (panel != null && panel.mAllianceActivityRecord != null)
                {
                    mRedPoint.SetActive(panel.mAllianceActivityRecord.IsRedPoint(API.StringHelper.IntParse(mAllianceActivityMain.MainID)));
                }
            }

            gameObject.name = mAllianceActivityMain.MainID;
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        if (mBtn != null) mBtn.onClick.RemoveListener(OnBtnClick);
    }

    private void OnBtnClick()
    {
        // The event carries only the cell index, so receivers get the position in the list, not
        // the AllianceActivityMain itself.
        VarStore valStore = VarStore.CreateVarStore();
        valStore.AddInt(index);
        BubbleEvent bubble = new BubbleEvent(OnMenuItemClickEvent, valStore);
        DispatchEvent(bubble);
    }
}
