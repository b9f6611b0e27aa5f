/*
 * Scroll cell for one WelfareActivity. Init caches the children and attaches the reward button
 * listener, which Destroy removes. SetData shows the condition image, the first award's count and
 * a button state taken from the activity state. A click dispatches a bubble event with the
 * activity ID, which the owning list handles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using API = Civilization.GameLogic.API;

public class WelfareScrollItem : ScrollCellBase
{
    /// <summary>
    /// The event ID the parent scroll listens for. Other cell events on the same scroll need
    /// different IDs to stay distinguishable.
    /// </summary>
    public const int GetRewardBtnClickEvent = 20001;

    //福利条件图示
    CImage conditionText;
    //奖励钻石数
    CText rewardNumText;
    //领取奖励的按钮
    Button getRewardBtn;
    CImage getRewardBtnImage;
    CText getBtnText;

    GameObject redpointGo;

    public override void Init()
    {
        conditionText = GetChild<CImage>("txt/imgLvl");
        rewardNumText = GetChild<CText>("Daimond/Text");
        getRewardBtn = GetChild<Button>("BtnReward");
        getRewardBtnImage = GetChild<CImage>("BtnReward");
        getBtnText = GetChild<CText>("BtnReward/Text");

        if(getRewardBtn != null)
        {
            getRewardBtn.onClick.AddListener(GetRewardBtnClick);
        }
        redpointGo = GetChild("RedPoint");
    }

    public override void SetData(System.Object value)
    {
        base.SetData(value);
        Civilization.GameLogic.Service.WelfareActivity act = value as Civilization.GameLogic.Service.WelfareActivity;
        if(act != null)
        {
            if (conditionText != null)
            {
                // The sprite name is "UI_Welfare_Num_" followed by Extend. An Extend of "5" gives
                // "UI_Welfare_Num_5". SetNativeSize then fits the image to the new sprite.
                string conditionImageName = API.StringHelper.StringBuilder("UI_Welfare_Num_", act.Extend);
                conditionText.ChangeSprite(conditionImageName);
                conditionText.SetNativeSize();
            }
            if(rewardNumText != null)
            {
                // Only the first award entry's count is shown. With an empty or null list, a
                // reused cell keeps the number from its previous item.
                if(act.AwardContent != null && act.AwardContent.Count > 0)
                {
                    Civilization.GameLogic.Model.AwardItemData itemData = act.AwardContent[0];
                    if (itemData != null)
                    {
                        rewardNumText.text = itemData.ItemCount.ToString();
                    }
                }
            }
            if(getRewardBtn != null && getBtnText != null)
            {
                // The unknown and cannot states both disable and gray the button and show
                // WelfarePanel001. The got state shows WelfarePanel002 instead. The can state
                // re-enables the button and removes the gray. The red point is hidden in the first
                // three states and left untouched in the can state.
                switch(act.State)
                {
                    case Civilization.GameLogic.Model.GetAwardState.ACT_AWARD_STATE_UNKOWN:
                    case Civilization.GameLogic.Model.GetAwardState.ACT_AWARD_STATE_CANNOT:
                        getRewardBtn.interactable = false;
                        getRewardBtnImage.SetGray(true);
                        getBtnText.text = API.Text.GetUIString("WelfarePanel001");
                        if (redpointGo != null)
                        {
                            redpointGo.SetActive(false);
                        }
                        break;
                    case Civilization.GameLogic.Model.GetAwardState.ACT_AWARD_STATE_GOT:
                        getRewardBtn.interactable = false;
                        getBtnText.text = API.Text.GetUIString("WelfarePanel002");
                        getRewardBtnImage.SetGray(true);
                        if (redpointGo != null)
                        {
                            redpointGo.SetActive(false);
                        }
                        break;
                    case Civilization.GameLogic.Model.GetAwardState.ACT_AWARD_STATE_CAN:
                        getRewardBtnImage.SetGray(false);
                        getRewardBtn.interactable = true;
                        getBtnText.text = API.Text.GetUIString("WelfarePanel001");
                        break;
                }
            }
        }
    }

    public override void Destroy()
    {
        conditionText = null;
        rewardNumText = null;
        // The listener is removed before the reference is dropped. If the order were reversed, the
        // listener could no longer be reached.
        if(getRewardBtn != null)
        {
            getRewardBtn.onClick.RemoveListener(GetRewardBtnClick);
            getRewardBtn = null;
        }
        getBtnText = null;
        getRewardBtnImage = null;
        base.Destroy();
    }

    private void GetRewardBtnClick()
    {
        // Reads the cell's current data at click time, so a reused cell reports the activity it
        // currently shows. The payload holds a single int, the activity ID.
        Civilization.GameLogic.Service.WelfareActivity act = GetData() as Civilization.GameLogic.Service.WelfareActivity;
        if(act != null)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(act.ID);
            BubbleEvent be = new BubbleEvent(GetRewardBtnClickEvent, args);
            DispatchEvent(be);
        }
    }
}
