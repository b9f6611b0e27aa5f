/*
 * Displays one hero welfare task row and reports claim clicks. SetData fills the title,
 * description and reward text from a HeroWelfareInfo, and sets the button's enabled state and
 * label from mHeroWelfareState. OnClick reads the same data back through GetData and dispatches
 * HeroWelfareLoopScrollItemOnClick carrying the task ID.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using API = Civilization.GameLogic.API;

public class HeroWelfareLoopScrollItem : ScrollCellBase
{
    /// <summary>
    /// Event ID of the claim click. Its VarStore holds TaskID as int 0.
    /// </summary>
    public const int HeroWelfareLoopScrollItemOnClick = 2001; //vi_class
    private CText mName;
    private CText mDesc;
    private CButton mBtn;
    private CText mBtnText;
    private CText mReward;

    /// <summary>
    /// Only the button is null-checked here. The text fields may stay null, and SetData checks each
    /// one before use.
    /// </summary>
    public override void Init()//vi_func
    {
        this.mName = this.GetChild<CText>("txtTitle");
        this.mDesc = this.GetChild<CText>("txtDesc");
        this.mBtn = this.GetChild<CButton>("BtnGo");
        if (this.mBtn != null)
        {
            this.mBtn.onClick.AddListener(this.OnClick);
        }
        this.mBtnText = this.GetChild<CText>("BtnGo/Text");
        this.mReward = this.GetChild<CText>("txtCountNum");
    }

    public override void SetData(object value)//vi_func
    {
        base.SetData(value);
        // A value that is not HeroWelfareInfo leaves every widget unchanged.
        HeroWelfareInfo info = value as HeroWelfareInfo; 
        if (info != null)
        {
            if (this.mName != null)
            {
                // TaskName is used as a UI string key, with Process and MaxCount as its two format
                // arguments.
                mName.text = API.Text.GetUIString(info.TaskName, info.Process, info.MaxCount);
            }
            if (this.mDesc != null)
            {
                this.mDesc.text = API.Text.GetUIString(info.TaskDesc);
            }
            if (this.mReward != null)
            {
                if (API.Role.WorldType >= 2)
                {
                    this.mReward.text = API.Text.GetUIString(info.RewardDesc);
                }
                else
                {
                    this.mReward.text = API.Text.GetUIString(info.RewardDesc);
                }
            }
            if (this.mBtn != null)
            {
                // Only CAN_GET enables the button. NO_GET and CAN_GET share the MailPanel8 label
                // and differ only in whether the button is interactable, while GET shows
                // MailPanel22. Any other state leaves the button's state and label as they were.
                switch (info.mHeroWelfareState)
                {
                    case HeroWelfareState.HERO_WELFARE_STATE_NO_GET:
                        this.mBtn.interactable = false;
                        if (this.mBtnText != null)
                        {
                            this.mBtnText.text = API.Text.GetUIString("MailPanel8");
                        }
                        break;
                    case HeroWelfareState.HERO_WELFARE_STATE_GET:
                        this.mBtn.interactable = false;
                        if (this.mBtnText != null)
                        {
                            this.mBtnText.text = API.Text.GetUIString("MailPanel22");
                        }
                        break;
                    case HeroWelfareState.HERO_WELFARE_STATE_CAN_GET:
                        this.mBtn.interactable = true;
                        if (this.mBtnText != null)
                        {
                            this.mBtnText.text = API.Text.GetUIString("MailPanel8");
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public override void Destroy()//vi_func
    {
        this.mName = null;
        this.mDesc = null;
        this.mReward = null;
        if (this.mBtn != null)
        {
            // RemoveAllListeners also drops any listener that other code added to this button, not
            // just OnClick.
            this.mBtn.onClick.RemoveAllListeners();
            this.mBtn = null;
        }
        base.Destroy();
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    private void OnClick()
    {
        // No field caches the info, so OnClick reads it back through GetData and does nothing when
        // the result is not a HeroWelfareInfo.
        HeroWelfareInfo info = this.GetData() as HeroWelfareInfo;
        if (info != null)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(info.TaskID);

            BubbleEvent be = new BubbleEvent(HeroWelfareLoopScrollItemOnClick,varStore);
            this.DispatchEvent(be);
        }
    }
}
