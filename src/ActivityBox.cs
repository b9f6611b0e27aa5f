/*
 * Drives one reward box in the vitality panel. Open reads a VitalityRewardInfo and a claimed flag
 * from a VarStore, and Fresh turns them into a sprite, a glow effect, a label and one of three
 * stages. The stage decides what a click sends: a claimable box raises GETAWARD with its index,
 * and any other box raises SHOWAWARD with its reward string. OnStart must run before Open, because
 * Fresh uses the children that OnStart looks up.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using API = Civilization.GameLogic.API;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.Core;
using Civilization.Core.Helpers;

public class ActivityBox : ISubUI
{
    /// <summary>
    /// Glow child, shown by Fresh only while the box is in the CanGet stage.
    /// </summary>
    private GameObject mEffect;
    //活跃点数图片
    private CImage image;
    //活跃点数文本
    private CText text;
    //节点信息
    private VitalityRewardInfo NodeInfo;
    //读作面板按钮
    private CButton mBoxBtn;
    private CToggle mToogle;
    private GameObject mLineGap;
    /// <summary>
    /// Every Fresh call sets this, and OnClickButton reads it to choose which of the two events to
    /// raise.
    /// </summary>
    BoxStage stage;

    public ActivityBox(GameObject go) : base(go,(int)UILayerDefine.Second,false,false)
    {

    }

    public override void OnStart()
    {
        mBoxBtn = mGo.GetComponent<CButton>();
        if(null != mBoxBtn)
        {
            mBoxBtn.onClick.AddListener(OnClickButton);
        }
        mEffect = GetChild("Effect");
        image = GetChild<CImage>("imgBox");
        text = GetChild<CText>("imgBg/Text");
        mToogle = mGo.GetComponent<CToggle>();
        mLineGap = GetChild("imgLine");
    }
    /// <summary>
    /// Event ids raised through DispatchEvent; listeners register on these values, so they must
    /// stay distinct.
    /// </summary>
    public const int GETAWARD = 1001;
    public const int SHOWAWARD = 1002;
    /// <summary>
    /// 领取奖励
    /// </summary>
    public string GetAward()
    {
        // 领取奖励
        if (null != NodeInfo)
        {
            return NodeInfo.Reward;
        }
        return string.Empty;
    }

    private void OnClickButton()
    {
        // 领取奖励
        if (null != NodeInfo)
        {
            VarStore val = VarStore.CreateVarStore();
            // Only a CanGet box asks for the reward by index; HasGet and CanNotGet boxes both just
            // show what the reward is.
            if(stage == ActivityBox.BoxStage.CanGet)
            {
                val.AddInt(NodeInfo.Index);
                DispatchEvent(new UIEvent(GETAWARD, val));
            }
            else
            {
                val.AddString(NodeInfo.Reward);
                DispatchEvent(new UIEvent(SHOWAWARD, val));
            }
        }
    }
    public override void Open(VarStore store)
    {
        base.Open(store);
        // Slot 0 must hold the VitalityRewardInfo and slot 1 the claimed flag; a null or empty
        // store leaves the box as it was.
        if (null != store && store.GetCount() > 0)
        {
            NodeInfo = (store.GetObject(0) as VitalityRewardInfo);
            bool recived = store.GetBool(1);
            Fresh(recived);
        }
    }

    public void Fresh(bool recive)
    {
        if (null != NodeInfo)
        {
            // Naming the object after its index and giving the same index to the toggle ties this
            // box to the toggle-group selection by that number.
            gameObject.name = NodeInfo.Index.ToString();
            if (null != mLineGap)
            {
                // Boxes with index 6 or above hide the connecting line.
                mLineGap.SetActive(NodeInfo.Index < 6);
            }
            if(null != mToogle)
            {
                mToogle.SetToogleIndex(NodeInfo.Index);
            }
            mEffect.SetActive(false);
            if (recive)
            {
                // 已领取
                if (null != image)
                {
                    image.ChangeSprite("UI_Activity_Box2");
                    image.SetNativeSize();
                }
                stage = ActivityBox.BoxStage.HasGet;
            }
            else
            {
                if (null != image)
                {
                    // Index 6 gets its own unclaimed sprite.
                    if(NodeInfo.Index != 6)
                    {
                        image.ChangeSprite("UI_Activity_Box1");
                    }
                    else
                    {
                        image.ChangeSprite("UI_Activity_Box3");
                    }
                    image.SetNativeSize(); // 设置原图大小
                }
                // Example: VitalityCount 60 with ActivityVaule 75 gives CanGet and shows the glow;
                // with ActivityVaule 45 it gives CanNotGet and the glow stays off.
                if (API.Role.ActivityVaule >= NodeInfo.VitalityCount)
                {
                    mEffect.SetActive(true);
                    stage = ActivityBox.BoxStage.CanGet;
                }
                else
                {
                    stage = ActivityBox.BoxStage.CanNotGet;
                }      
            }
            text.text = API.Text.GetUIString("UI_DailyActivity_18", new object[] { NodeInfo.VitalityCount });
        }
    }

    public enum BoxStage
    {
        HasGet = 0,
        CanGet = 1,
        CanNotGet = 2,
    }

    public override void Close()
    {
        base.Close();

    }
    public override void OnDestroy()
    {
        // Removes the click listener that OnStart added, so a destroyed box no longer dispatches
        // events.
        if(null != mBoxBtn)
        {
            mBoxBtn.onClick.RemoveListener(OnClickButton);
            mBoxBtn = null;
        }
        base.OnDestroy();
    }
}
