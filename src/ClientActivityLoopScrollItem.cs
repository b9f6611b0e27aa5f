/*
 * Shows one activity entry inside a recycled scroll list: a reward icon, the activity name and a
 * claim button whose look follows the entry's award state. Init finds the child widgets once and
 * hooks up the button. SetData repaints them for whichever ClientActivityItem the cell is given. A
 * click sends the cell's data out again as a bubbling event tagged GETBUTTONCLICK, and Destroy
 * releases the icon component and the click listener.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using API = Civilization.GameLogic.API;

/// <summary>
/// 活动中心页签中的活动项
/// </summary>
public class ClientActivityLoopScrollItem : ScrollCellBase
{
    public const int GETBUTTONCLICK = 0x4e21;
    /// <summary>
    /// The same event id under a second name, so listeners can match the click with either
    /// constant.
    /// </summary>
    public const int ClientActivityLoopScrollItemGetBtnClick = GETBUTTONCLICK;


    private CText mLoginActivityName;
    private Button mGetBtn;
    private CText mGetBtnText;
    private Civilization.GameLogic.UI.PropItemBase propItem = null;

    public override void Init()
    {
        mLoginActivityName = GetChild<CText>("txtName");
        GameObject itemIcon = GetChild("PropItem");
        if (itemIcon != null)
        {
            // The icon component is added at runtime to the PropItem child and starts empty;
            // SetData fills it later.
            propItem = itemIcon.AddComponent<Civilization.GameLogic.UI.PropItemBase>();
            propItem.Init(null);
        }
        mGetBtn = GetChild<Button>("btnGetReward");
        if (mGetBtn != null)
        {
            mGetBtn.onClick.AddListener(GetBtnClick);
        }
        mGetBtnText = GetChild<CText>("btnGetReward/ResNum");
    }

    public override void SetData(object value)
    {
        base.SetData(value);
        ClientActivityItem cai = value as ClientActivityItem;
        // Nothing is repainted unless the value is a ClientActivityItem and the icon component
        // exists, so any other value leaves the previous display in place.
        if (cai != null && propItem != null)
        {
            propItem.SetData(cai);

            if (mLoginActivityName != null)
            {
                mLoginActivityName.text = API.Text.GetNameString(cai.Name);
                mLoginActivityName.gameObject.SetActive(true);
            }
            if (mGetBtn != null && mGetBtnText != null)
            {
                // Only the claimable and claimed states show the button, and in both the name
                // label is hidden so the button takes its place; every other state hides the
                // button and leaves the name visible.
                switch (cai.State)
                {
                    case GetAwardState.ACT_AWARD_STATE_CAN:
                        mGetBtn.gameObject.SetActive(true);
                        mGetBtn.interactable = true;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        if (mLoginActivityName != null) { mLoginActivityName.gameObject.SetActive(false); }
                        break;
                    case GetAwardState.ACT_AWARD_STATE_CANNOT:
                        mGetBtn.gameObject.SetActive(false);
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;
                    case GetAwardState.ACT_AWARD_STATE_GOT:
                        mGetBtn.gameObject.SetActive(true);
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_03");
                        if (mLoginActivityName != null) { mLoginActivityName.gameObject.SetActive(false); }
                        break;
                    case GetAwardState.ACT_AWARD_STATE_UNKOWN:
                        mGetBtn.gameObject.SetActive(false);
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;
                    default:
                        mGetBtn.gameObject.SetActive(false);
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;
                }
            }




        }
    }
    public override void Destroy()
    {
        mLoginActivityName = null;
        if (propItem != null)
        {
            propItem.Destroy();
            propItem = null;
        }

        if (mGetBtn != null)
        {
            // The listener is removed before the reference is dropped so the button no longer
            // calls into this destroyed cell.
            mGetBtn.onClick.RemoveListener(GetBtnClick);
            mGetBtn = null;
        }
        mGetBtnText = null;
        base.Destroy();
    }

    private void GetBtnClick()
    {
        // The cell's current data is the store's object, so whoever handles GETBUTTONCLICK can
        // tell which activity was clicked.
        VarStore vs = VarStore.CreateVarStore();
        vs.AddObject(m_data);
        BubbleEvent be = new BubbleEvent(GETBUTTONCLICK, vs);
        DispatchEvent(be);
    }
}
