/*
 * Shows a reward panel whose close, follow and claim buttons do nothing locally but dispatch
 * BubbleEvents carrying the ids declared at the top, leaving the handling to whatever listens.
 * OnStart looks up the child widgets once, wires the buttons and fills the reward scroll from a
 * single item id read from game config. OnShow defers its show event through NextFrame, and the
 * owner enables the claim button later by calling FreshBtnState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using UnityEngine.Events;
using API = Civilization.GameLogic.API;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Core.Interface;


public class FacebookSharePanel : IPanel
{
    /// <summary>
    /// Event ids placed in each dispatched BubbleEvent; none of these events carries a payload.
    /// </summary>
    public const int OnPanelCloseEvent = 10001;
    public const int OnFollowEvent = 10002;
    public const int OnGetEvent = 10003; 
    public const int OnPanelShowEvent = 10004;

    private Button mCloseBtn;

    private CButton mFollowBtn;

    private CButton mGetBtn;

    private LoopHorizontalScrollRect mScrollRect;

    private CRawImage mBgMask;

    public FacebookSharePanel() : base("FacebookSharePanel", true)
    {
    }
    public override void OnStart()
    {
        base.OnStart();
        this.mBgMask = this.GetChild<CRawImage>("UIFrame/Frame");
        if (null != mBgMask)
        {
            Civilization.GameLogic.API.UITools.SetRawImage(mBgMask, ResourceDefine.ChinaActivityTexPath, ViewData.Background_Path, "default");
        }

        this.mCloseBtn = this.GetChild<Button>("UIFrame/CloseBtn");
        if (null != mCloseBtn)
        {
            mCloseBtn.onClick.AddListener(this.OnCloseBtn);
        }

        this.mFollowBtn = this.GetChild<CButton>("UIFrame/Sure");
        if (null != this.mFollowBtn)
        {
            this.mFollowBtn.onClick.AddListener(this.OnFollowBtn);
        }

        this.mGetBtn = this.GetChild<CButton>("UIFrame/BtnGetReward");
        if (null != this.mGetBtn)
        {
            // The claim button starts disabled and stays that way until FreshBtnState is called
            // with 1.
            this.mGetBtn.interactable = false;
            this.mGetBtn.onClick.AddListener(this.OnGetBtn);
        }

        this.mScrollRect = this.GetChild<LoopHorizontalScrollRect>("UIFrame/RewardScroll");
        if (null != mScrollRect)
        {
            // The cell class is set before the objects are handed over, so every entry is drawn as
            // an ActivityAwardLoopScrollItem.
            this.mScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();

            // FacebookShareID
            var itemID = Civilization.GameLogic.API.Text.GetGameConfigString("FacebookShareID");

            var list = new List<AwardItemData>();
            // The config string goes into a one-element list because GetAwardItemCellData takes a
            // list and fills its result by ref; that result is then copied into an ArrayList for
            // SetObjectsToFill.
            AwardItemCellDataModel.GetAwardItemCellData(new List<string> { itemID }, ref list);

            this.mScrollRect.SetObjectsToFill(new ArrayList(list));
        }
    }
    public override void OnShow(VarStore varStore = null)
    {
        base.OnShow(varStore);
        // The show event is queued through NextFrame instead of being dispatched inside OnShow
        // itself.
        Civilization.GameLogic.API.NextFrame.Add(1, OnNextFrameShow);
    }

    void OnNextFrameShow(VarStore varStore)
    {
        BubbleEvent bEvent = new BubbleEvent(OnPanelShowEvent, null);
        this.DispatchEvent(bEvent);
    }
    public override void OnHide()
    {
        base.OnHide();
    }
    public override void OnDestroy()
    {
        // Only the background reference is cleared before the base teardown.
        mBgMask = null;
        base.OnDestroy();
    }

    private void OnCloseBtn()
    {
        var bEvent = new BubbleEvent(OnPanelCloseEvent, null);
        this.DispatchEvent(bEvent);
    }

    private void OnFollowBtn()
    {
        var bEvent = new BubbleEvent(OnFollowEvent, null);
        this.DispatchEvent(bEvent);
    }

    private void OnGetBtn()
    {
        var bEvent = new BubbleEvent(OnGetEvent, null);
        this.DispatchEvent(bEvent);
    }

    /// <summary>
    /// Any state other than 1, including 0 or negative values, disables the claim button; nothing
    /// happens if the button was not found.
    /// </summary>
    public void FreshBtnState(int state)
    {
        if(null != this.mGetBtn)
        {
            if(state == 1)
            {
                this.mGetBtn.interactable = true;
            }
            else
            {
                this.mGetBtn.interactable = false;
            }
        }
    }
}
