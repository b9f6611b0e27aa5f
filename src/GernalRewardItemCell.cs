/*
 * Fills one scroll-list cell for a hero-challenge reward. Init finds the name text, claim button
 * and prop icon once. SetData shows the reward and sets the button from its State. A click sends
 * the cell's data upward as a GETREWARD bubble event, and Destroy unhooks the button and releases
 * the prop item.
 */
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using API = Civilization.GameLogic.API;

public class GernalRewardItemCell : ScrollCellBase
{
    /// <summary>
    /// Same ID as ChallengePanel.GETREWARD, but this cell packs Level before AwardID.
    /// </summary>
    public const int GETREWARD = 20001;

    private CText mLoginActivityName;
    private Button mGetBtn;
    private CText mGetBtnText;
    private PropItemBase mPropItem;

    public GernalRewardItemCell():base()
    {
    }

    /// <summary>
    /// Called once per cell; the claim button and the prop node are optional and each is
    /// null-checked before use.
    /// </summary>
    public override void Init()
    {
        mLoginActivityName = GetChild<CText>("txtName");
        mGetBtn = GetChild<Button>("btnGetReward");
        if (mGetBtn != null)
        {
            mGetBtn.onClick.AddListener(GetBtnClick);
        }
        mGetBtnText = GetChild<CText>("btnGetReward/ResNum");

        GameObject go = GetChild("PropItem");
        if (go != null)
        {
            mPropItem = go.AddComponent<PropItemBase>();
            // Given no callback, unlike the panel's reward icon, which uses its callback to raise
            // ClickReward.
            mPropItem.Init(null);
        }
    }

    /// <summary>
    /// A value that is not a GernalRewardItemData only reaches base.SetData and leaves the widgets
    /// as they were.
    /// </summary>
    public override void SetData(object value)
    {
        base.SetData(value);
        GernalRewardItemData itemData = value as GernalRewardItemData;                                  //领取奖励数据
        if (itemData != null)
        {
            if (mPropItem != null)
            {
                mPropItem.SetData(itemData);
            }
            if (mLoginActivityName != null)
            {
                // The level requirement text is shown by default and hidden again below for the
                // claimable and claimed states.
                mLoginActivityName.text = Civilization.GameLogic.API.Text.GetUIString("UI_HeroChallenge_03", itemData.Level);
                mLoginActivityName.gameObject.SetActive(true);
            }
            
            if (mGetBtn != null && mGetBtnText != null)
            {
                // Claimable: active, clickable and labelled UI_Activity_02. Claimed: visible but
                // disabled and labelled UI_Activity_03. Not reached, none and any other state hide
                // the button.
                switch (itemData.State)
                {
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CAN_GET:                 //可领取
                        {
                            mGetBtn.gameObject.SetActive(true);
                            mGetBtn.interactable = true;
                            mGetBtnText.text = Civilization.GameLogic.API.Text.GetUIString("UI_Activity_02");

                            if (mLoginActivityName != null)
                            {
                                mLoginActivityName.gameObject.SetActive(false);
                            }
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_CANNOT:                  //未达成
                        {
                            mGetBtn.gameObject.SetActive(false);
                            mGetBtn.interactable = false;
                            mGetBtnText.text = Civilization.GameLogic.API.Text.GetUIString("UI_Activity_02");
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_DONE:                    //已领取
                        {
                            mGetBtn.gameObject.SetActive(true);
                            mGetBtn.interactable = false;
                            mGetBtnText.text = Civilization.GameLogic.API.Text.GetUIString("UI_Activity_03");

                            if (mLoginActivityName != null)
                            {
                                mLoginActivityName.gameObject.SetActive(false);
                            }
                        }
                        break;
                    case GernaerRewardStatus.GENERAL_REWARD_STATUS_NONE:                    //未知状态
                        {
                            mGetBtn.gameObject.SetActive(false);
                            mGetBtn.interactable = false;
                            mGetBtnText.text = Civilization.GameLogic.API.Text.GetUIString("UI_Activity_02");
                        }
                        break;
                    default:
                        {
                            mGetBtn.gameObject.SetActive(false);
                            mGetBtn.interactable = false;
                            mGetBtnText.text = Civilization.GameLogic.API.Text.GetUIString("UI_Activity_02");
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the click listener and destroys the prop item this cell added, clearing references
    /// before base.Destroy.
    /// </summary>
    public override void Destroy()
    {
        mLoginActivityName = null;
        if (mGetBtn != null)
        {
            mGetBtn.onClick.RemoveListener(GetBtnClick);
            mGetBtn = null;
        }
        if (mPropItem != null)
        {
            mPropItem.Destroy();
            mPropItem = null;
        }
        mGetBtnText = null;
        base.Destroy();
    }

    private void GetBtnClick()
    {
        // Reads the data stored by base.SetData, so a click before SetData or with other data
        // sends nothing.
        GernalRewardItemData data = GetData() as GernalRewardItemData;                  //将领领取奖励数据
        if (data != null)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(data.Level);
            varStore.AddInt(data.AwardID);
            DispatchEvent(new BubbleEvent(GETREWARD, varStore));
        }
    }
}
