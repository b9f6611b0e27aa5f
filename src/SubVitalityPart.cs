/*
 * Runs the daily vitality panel: a row of reward boxes built from the current age's reward table,
 * a vitality slider and count, a preview of one box's reward with a claim button, and a sorted
 * task list. OnStart finds the widgets, builds the boxes and subscribes to role properties, a
 * server callback and a task event, and OnDestroy undoes those subscriptions. Vitality or claim
 * changes go through RefreshVitality, which decodes the claimed bitmask, redraws the boxes, picks
 * the preview and moves the slider. The button and the boxes send the same claim request, and the
 * server reply shows the reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Lanuch.Serializer;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Delegate;
using Civilization.Core;
using Civilization.Core.Helpers;

public class SubVitalityPart : ISubUI
{
    private Transform mBoxParent;
    private CToggleGroup mBoxTogGroup;
    private GameObject mTempBox;
    private Slider slider;
    private CText mActivityNumTxt;
    /// <summary>
    /// Boxes keyed by VitalityRewardInfo.Index; only InitVitalityUI fills it, and FreshBox and the
    /// server reply look boxes up by that key.
    /// </summary>
    private Dictionary<int, ActivityBox> ActivityBoxDic = new Dictionary<int, ActivityBox>();
    /// <summary>
    /// Claimed flag per box index. It starts false, and FreshBox sets it from the box's bit.
    /// </summary>
    private Dictionary<int, bool> ActivityBoxStateDic = new Dictionary<int, bool>();
    private LoopVerticalScrollRect loopVerticalScrollRect;
    private LoopHorizontalScrollRect mNextRewardScroll;
    private CButton mGetRewardBtn;
    private CText mGetRewardTxt;
    private VitalityRewardSerializer _activityTaskSerializer = null;
    /// <summary>
    /// Looked up on first use and then cached; the reward table it serves is chosen per age.
    /// </summary>
    private VitalityRewardSerializer activityTaskSerializer
    {
        get
        {
            if (null == _activityTaskSerializer)
            {
                _activityTaskSerializer = API.Serial.GetSerializer<VitalityRewardSerializer>();
            }
            return _activityTaskSerializer;
        }
    }
    private VitalityTaskSerializer _vitalityTaskSerializer = null;
    private VitalityTaskSerializer vitalityTaskSerializer
    {
        get
        {
            if (null == _vitalityTaskSerializer)
            {
                _vitalityTaskSerializer = API.Serial.GetSerializer<VitalityTaskSerializer>();
            }
            return _vitalityTaskSerializer;
        }
    }
    /// <summary>
    /// Fetched once when the object is built; the getter fetches again only while the field is
    /// still null.
    /// </summary>
    private TaskDataService _taskDataService = API.DataService.Get<TaskDataService>();
    private TaskDataService taskDataService
    {
        get
        {
            if (null == _taskDataService)
            {
                _taskDataService = API.DataService.Get<TaskDataService>();
            }
            return _taskDataService;
        }
    }
    public SubVitalityPart(GameObject go) : base(go, (int)UILayerDefine.Second, false, false)
	{

	}

    public override void OnStart()
    {
        mBoxTogGroup = GetChild<CToggleGroup>("TabGroup");
        if(null != mBoxTogGroup)
        {
            mBoxTogGroup.OnNotifyToggleOnEvent.AddListener(OnBoxTogHandler);
        }
        mBoxParent = GetChild<Transform>("TabGroup");
        mTempBox = GetChild("TabGroup/Tab0");
        // The template stays hidden; only the clones made in InitVitalityUI are used as boxes.
        mTempBox.SetActive(false);
        slider = GetChild<Slider>("Slider");
        mActivityNumTxt = GetChild<CText>("ActivityNumTxt");
        rewardReview = new RewardReview(GetChild("RewardReview"));
        loopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
        loopVerticalScrollRect.SetCellClass<VitalityPartScoll>();
        mNextRewardScroll = GetChild<LoopHorizontalScrollRect>("AwardScroll");
        if(null != mNextRewardScroll)
        {
            mNextRewardScroll.SetCellClass<TaskAwardItem>();
        }
        mGetRewardBtn = GetChild<CButton>("BtnGet");
        mGetRewardBtn.onClick.AddListener(OnClickGetRewardHandler);
        mGetRewardTxt = GetChild<CText>("BtnGet/Text");
        // A change to either bound property redraws the boxes and the slider; OnDestroy undoes
        // each of these four registrations.
        API.Role.BindProp("VitalityValue", OnActivityVauleChange);
        API.Role.BindProp("VitalityRecv", OnActivityAwardChange);
        API.Recived.RegistCustomCallback((int)S2CClientSub.Activity, OnReciveVitalityMsg);
        API.Event.Add(EventDefine.OnVitalityTaskRecordChange, OnVitalityTaskRecordChange);
        // Runs last because it clones the template under the toggle group, and both are found
        // above.
        InitVitalityUI();
    }

    void InitVitalityUI()
    {
        if (null != activityTaskSerializer)
        {
            ActivityBoxStateDic.Clear();
            ActivityBoxDic.Clear();
            // The table is chosen by the current age id, or by age 0 when the world-trend service
            // is not running; ShowReward and ShowRewards repeat this choice so that all three read
            // the same table.
            int worldNum = 0;
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService ws = API.DataService.Get<WorldTrendDataService>();
                if (null != ws)
                {
                    worldNum = (int)ws.CurAgeId;
                }
            }
            Dictionary<int, VitalityRewardInfo> dic = activityTaskSerializer.GetData(worldNum);
            // MaxVaule becomes the highest VitalityCount in the table, the value at which the
            // slider is full; for example, counts 20, 40 and 100 give 100.
            MaxVaule = 0;
            if (null != dic && dic.Count > 0)
            {
                VitalityRewardInfo tmpInfo = null;
                foreach (var item in dic)
                {
                    tmpInfo = item.Value;
                    if (null != tmpInfo)
                    {
                        if (tmpInfo.VitalityCount > MaxVaule) MaxVaule = tmpInfo.VitalityCount;
                        GameObject tmp = GameObject.Instantiate(mTempBox);
                        tmp.transform.SetParent(mBoxParent);
                        tmp.transform.localPosition = Vector3.zero;
                        tmp.transform.localScale = Vector3.one;
                        ActivityBox box = new ActivityBox(tmp);
                        VarStore var = VarStore.CreateVarStore();
                        var.AddObject(tmpInfo);
                        // Each box starts unclaimed; the next FreshBox sets the real flags from
                        // the bitmask.
                        var.AddBool(false);
                        box.Open(var);

                        box.AddEventListener(ActivityBox.GETAWARD, OnGetRewardHanlder);
                        box.AddEventListener(ActivityBox.SHOWAWARD, OnShowRewardHanlder);
                        // Dictionary.Add throws on a repeated Index, so the table must not hold
                        // two boxes with the same index.
                        ActivityBoxDic.Add(tmpInfo.Index, box);
                        ActivityBoxStateDic.Add(tmpInfo.Index, false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Task progress changed, so both the task list and the box row with the slider are rebuilt.
    /// </summary>
    private void OnVitalityTaskRecordChange(ObjectEvent oEvent)
    {
        RefreshVitalityTask();
        RefreshVitality();
    }
    private void OnReciveVitalityMsg(VarStore args)
    {
        // Slot 2 carries the sub-message type, and for a claim reply slot 3 carries the index of
        // the claimed box; other sub-types are ignored.
        int ret = args.GetInt(2);
        S2C_VITALITY_SUB clientSub = (S2C_VITALITY_SUB)ret;
        switch(clientSub)
        {
            case S2C_VITALITY_SUB.SC_SUB_MSG_GET_REWARD:
                {
                    int index = args.GetInt(3);//活力值所对应的index
                    if (ActivityBoxDic.ContainsKey(index))
                    {
                        ActivityBox box = ActivityBoxDic[index];
                        if (null != box)
                        {
                            // The reward string comes from the box's own VitalityRewardInfo; an
                            // empty string skips the award panel, but the refresh below still
                            // runs.
                            string nodeAward = box.GetAward();
                            if (!string.IsNullOrEmpty(nodeAward))
                            {
                                List<string> awards = new List<string>();
                                awards.Add(nodeAward);
                                API.CommonUI.ShowAwardPanel(awards);
                            }
                        }
                    }
                    RefreshVitality();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles SHOWAWARD from a box that cannot be claimed now: slot 0 holds the reward string,
    /// which is shown in the reward review popup.
    /// </summary>
    private void OnShowRewardHanlder(BubbleEventBase bEvent)
    {
        if (null != bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (null != uEvent && null != uEvent.data && uEvent.data.GetCount() > 0)
            {
                string str = uEvent.data.GetString(0);
                if (null != rewardReview)
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddString(str);
                    rewardReview.Open(var);
                }
            }
        }
    }
    /// <summary>
    /// Handles GETAWARD from a claimable box: slot 0 is its index, sent after a leading 1 as the
    /// claim request. The UI changes only when the reply or the bound properties arrive.
    /// </summary>
    private void OnGetRewardHanlder(BubbleEventBase bEvent)
    {
        if (null != bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (null != uEvent && null != uEvent.data && uEvent.data.GetCount() > 0)
            {
                int rewardIndex = uEvent.data.GetInt(0);

                VarStore ctArgs = VarStore.CreateVarStore();
                ctArgs.AddInt(1);
                ctArgs.AddInt(rewardIndex);
                Helper.Net.SendCustom((int)CClientSub.Activity, ctArgs);
            }
        }
    }
    VitalityRewardInfo mCurrentRewardInfo;
    RewardReview rewardReview;
    /// <summary>
    /// Sends the same request as a box click, for the box shown in the preview; nothing is sent
    /// until a preview has been chosen.
    /// </summary>
    private void OnClickGetRewardHandler()
    {
        if (null == mCurrentRewardInfo)
            return;
        VarStore ctArgs = VarStore.CreateVarStore();
        ctArgs.AddInt(1);
        ctArgs.AddInt(mCurrentRewardInfo.Index);
        Helper.Net.SendCustom((int)CClientSub.Activity, ctArgs);
    }
    /// <summary>
    /// Slider denominator, set by InitVitalityUI.
    /// </summary>
    private float MaxVaule = 0;
    private void OnActivityAwardChange()
    {
        FreshBox();
        RefreshVitality();
    }
    private void OnActivityVauleChange()
    {
        FreshBox();
        RefreshVitality();
    }
    /// <summary>
    /// Turns API.Role.ActivityAward into per-box claimed flags, where a set bit i marks the box
    /// with Index i as claimed, then calls Fresh on every box. Example: ActivityAward 5 (binary
    /// 101) marks boxes 0 and 2 as claimed and every other box as unclaimed.
    /// </summary>
    private void FreshBox()
    {
        List<int> numList = ToBinaryBits(API.Role.ActivityAward);
        // A box whose bit is clear (as after the daily reset) is unclaimed again.
        foreach (int index in ActivityBoxDic.Keys)
        {
            ActivityBoxStateDic[index] = false;
        }

        if (null != numList && numList.Count > 0)
        {
            for (int i = 0; i < numList.Count; i++)
            {
                // Bits with no matching box are skipped, so a mask wider than the table adds no
                // keys.
                if (ActivityBoxStateDic.ContainsKey(numList[i]))
                {
                    ActivityBoxStateDic[numList[i]] = true;
                }
            }
        }

        if (null != ActivityBoxDic && ActivityBoxDic.Count > 0)
        {
            bool hasGet = false;
            foreach (var item in ActivityBoxDic)
            {
                if(ActivityBoxStateDic.TryGetValue(item.Key,out hasGet))
                {
                    item.Value.Fresh(hasGet);
                }
            }
        }
    }
    /// <summary>
    /// Returns the positions of the set bits, lowest first: 10 (binary 1010) gives [1, 3], and 0
    /// gives an empty list. Bit 31 is covered too, since 1 &lt;&lt; 31 is int.MinValue and the
    /// equality test still holds for negative input.
    /// </summary>
    public List<int> ToBinaryBits(int integer)
    {
        List<int> numList = new List<int>();
        for (int i = 0; i <= 31; i++)
        {
            int power = 1 << i;
            if ((integer & power) == power)
            {
                numList.Add(i);
            }
        }
        return numList;
    }
    /// <summary>
    /// Each time the panel opens, the task list is rebuilt first, then the boxes, preview and
    /// slider, so every part matches the current role data.
    /// </summary>
    public override void Open(VarStore store)
    {
        base.Open(store);
        RefreshVitalityTask();
        RefreshVitality();
    }
    /// <summary>
    /// FreshBox must run before ShowRewards, because ShowRewards reads the claimed flags that
    /// FreshBox writes.
    /// </summary>
    private void RefreshVitality()
    {
        FreshBox();
        ShowRewards();
        if (null != slider)
        {
            // Example: ActivityVaule 45 with MaxVaule 100 gives 0.45; a value above MaxVaule gives
            // more than 1, which the slider clamps to its range.
            slider.value = (API.Role.ActivityVaule * 1.0f) / MaxVaule;
        }
    }
    /// <summary>
    /// A toggle's index is the box index set in ActivityBox.Fresh, so selecting a box previews that
    /// box's reward.
    /// </summary>
    private void OnBoxTogHandler(CToggle toggle)
    {
        if (null != toggle)
        {
            // index的奖励
            ShowReward(toggle.ToggleIndex);
        }
    }
    private void ShowReward(int rewardIndex)
    {
        if (null != activityTaskSerializer && null != ActivityBoxStateDic)
        {
            int worldNum = 0;
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService ws = API.DataService.Get<WorldTrendDataService>();
                if (null != ws)
                {
                    worldNum = (int)ws.CurAgeId;
                }
            }
            Dictionary<int, VitalityRewardInfo> dic = activityTaskSerializer.GetData(worldNum);
            if (null != dic && dic.Count > 0)
            {
                VitalityRewardInfo nodeInfo = null;
                // An index missing from the table leaves nodeInfo null, and ShowReward then
                // returns without changing anything.
                dic.TryGetValue(rewardIndex, out nodeInfo);
                ShowReward(nodeInfo);
            }
        }
    }
    private void ShowReward(VitalityRewardInfo rewardInfo)
    {
        if(null == rewardInfo)
        {
            return;
        }
        // Kept so that the claim button knows which box to request.
        mCurrentRewardInfo = rewardInfo;
        bool hasGet = false;
        if (null != mNextRewardScroll && null != rewardInfo)
        {
            List<string> awards = new List<string>();
            awards.Add(rewardInfo.Reward);
            List<AwardItemCellData> data = new List<AwardItemCellData>();
            API.CommonUI.GetAward(awards, ref data);

            // Old cells are cleared first, then the single reward is turned into award cells that
            // fill the scroll from its first cell.
            mNextRewardScroll.ClearCells(false);
            if (null != data)
            {
                mNextRewardScroll.SetObjectsToFill(new System.Collections.ArrayList(data));
            }
            mNextRewardScroll.RefillCells(0);
  
        }
        if (null != mGetRewardTxt && null != mGetRewardBtn)
        {            
            if (null != rewardInfo && null != ActivityBoxStateDic)
            {
                // A claimed box shows the claimed text and disables the button; otherwise the
                // button is enabled only when vitality has reached the box's count, so a count of
                // 60 with vitality 45 stays disabled.
                ActivityBoxStateDic.TryGetValue(rewardInfo.Index, out hasGet);

                if (hasGet)
                {
                    // 已领取
                    mGetRewardTxt.text = API.Text.GetUIString("UI_Activity_03");
                    mGetRewardBtn.interactable = false;
                }
                else
                {
                    mGetRewardTxt.text = API.Text.GetUIString("UI_Activity_02");
                    // 领取条件不足
                    mGetRewardBtn.interactable = (rewardInfo.VitalityCount <= API.Role.ActivityVaule);
                }
            }
            else
            {
                mGetRewardTxt.text = API.Text.GetUIString("UI_Activity_02");
                mGetRewardBtn.interactable = false;
            }
        }
        if (null != rewardInfo && null != mActivityNumTxt)
        {
            // Shows the current vitality against the count the previewed box needs.
            mActivityNumTxt.text = API.Text.GetUIString("UI_DailyActivity_12", new object[]{ API.Role.ActivityVaule, rewardInfo.VitalityCount.ToString() });
        }
    }
    //显示奖励
    private void ShowRewards()
    {
        // Picks the box to preview by walking the table in key order. The first box that is
        // reached but unclaimed wins, claimed boxes that are reached are passed, and the first box
        // not yet reached wins; if every box is reached and claimed, the last one stays. Example:
        // counts 20, 40 and 60 with vitality 45, and boxes 0 and 1 claimed, give box 2.
        if (null != activityTaskSerializer && null != ActivityBoxStateDic)
        {
            int worldNum = 0;
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService ws = API.DataService.Get<WorldTrendDataService>();
                if (null != ws)
                {
                    worldNum = (int)ws.CurAgeId;
                }
            }
            bool hasGet = false;
            Dictionary<int, VitalityRewardInfo> dic = activityTaskSerializer.GetData(worldNum);
            if (null != dic && dic.Count > 0)
            {
                mCurrentRewardInfo = dic[0];
                // dic[i] looks up by key, so the table's keys must run from 0 to Count - 1.
                for (int i = 0; i < dic.Count; i++)
                {
                    ActivityBoxStateDic.TryGetValue(dic[i].Index, out hasGet);
                    if (dic[i].VitalityCount <= API.Role.ActivityVaule)
                    {
                        if (!hasGet)
                        {
                            mCurrentRewardInfo = dic[i];
                            break;
                        }
                        else
                        {
                            mCurrentRewardInfo = dic[i];
                        }
                    }
                    else
                    {
                        mCurrentRewardInfo = dic[i];
                        break;
                    }
                }
                if (null != mBoxTogGroup && null != mCurrentRewardInfo)
                {
                    // The choice takes effect through the toggle group's selection;
                    // mCurrentRewardInfo is already set for the claim button.
                    mBoxTogGroup.SelectedIndex(mCurrentRewardInfo.Index);
                }
            }
        }
    }

    /// <summary>
    /// Builds one row per entry in the vitality task table, with the finish count from
    /// TaskDataService, or 0 when the task has no record.
    /// </summary>
    private void RefreshVitalityTask()
    {
        if (null == loopVerticalScrollRect)
            return;

        List<VitalityPartScollData> datas = new List<VitalityPartScollData>();
        if (null != taskDataService)
        {
            VitalityTaskInfo[] taskInfos = vitalityTaskSerializer.GetData();
            if(null != taskInfos && taskInfos.Length>0)
            {
                List<VitalityTaskInfo> tmpData = new List<VitalityTaskInfo>(taskInfos);
                VitalityTaskInfo info = null;
                for(int i=0;i<tmpData.Count;i++)
                {
                    info = tmpData[i];
                    if(null != info)
                    {
                        VitalityTaskData vitalityData = taskDataService.GetVitalityTaskData(info.ID);
                        int currentCount = 0;
                        if(null != vitalityData)
                        {
                            currentCount = vitalityData.FinishCount;
                        }
                        VitalityPartScollData data = new VitalityPartScollData(info.VitalityName,
                                                                               info.VitalityDes,
                                                                               currentCount,
                                                                               info.MaxCount,
                                                                               info.Value,
                                                                               info.Local,
                                                                               info.TargetPos,
                                                                               info.Params,
                                                                               info.CloseActivityPanel,
                                                                               info.SortType);
                        datas.Add(data);
                    }
                }
            }
        }
        // Rows sort by ascending SortType; List.Sort is not stable, so rows with equal SortType
        // may change order between refreshes.
        datas.Sort(SortTaskList);
        loopVerticalScrollRect.ClearCells(false);
        loopVerticalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(datas));
        loopVerticalScrollRect.RefillCells();
    }
    private int SortTaskList(VitalityPartScollData l,VitalityPartScollData r)
    {
        // A null row compares equal to anything.
        if (null == l || null == r)
            return 0;
        return l.SortType.CompareTo(r.SortType);
    }

    public override void Close()
    {
        base.Close();

    }
    /// <summary>
    /// Undoes every registration made in OnStart and destroys each box; each box's listeners are
    /// removed before the box is destroyed.
    /// </summary>
    public override void OnDestroy()
    {
        API.Role.UnBindProp("VitalityValue", OnActivityVauleChange);
        API.Role.UnBindProp("VitalityRecv", OnActivityAwardChange);
        API.Recived.UnRegistCustomCallback((int)S2CClientSub.Activity, OnReciveVitalityMsg);
        API.Event.Remove(EventDefine.OnVitalityTaskRecordChange, OnVitalityTaskRecordChange);
        if(null != mGetRewardBtn)
        {
            // RemoveAllListeners also drops any other listener that was added to this button.
            mGetRewardBtn.onClick.RemoveAllListeners();
            mGetRewardBtn = null;
        }
        if (null != ActivityBoxDic && ActivityBoxDic.Count > 0)
        {
            foreach (var item in ActivityBoxDic)
            {
                item.Value.RemoveEventListener(ActivityBox.GETAWARD, OnGetRewardHanlder);
                item.Value.RemoveEventListener(ActivityBox.SHOWAWARD, OnShowRewardHanlder);
                item.Value.OnDestroy();
            }
            ActivityBoxDic.Clear();
        }
        ActivityBoxStateDic.Clear();
        if (null != rewardReview)
        {
            rewardReview.OnDestroy();
        }

        if(null != mBoxTogGroup)
        {
            mBoxTogGroup.OnNotifyToggleOnEvent.RemoveListener(OnBoxTogHandler);
            mBoxTogGroup = null;
        }
        base.OnDestroy();
    }
}
