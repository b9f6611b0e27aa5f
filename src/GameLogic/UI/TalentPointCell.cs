/*
 * A talent-tree node cell. Init finds the child images, label and button and wires the click.
 * SetData stores the node's per-level info list and resets the point count to zero. SetValue then
 * sets the count, label and icon, and announces ON_POINTS_CHANGE with PointID and the new count. A
 * click sends ON_CLICK carrying the cell itself. Events go to eventDispatcher when one is
 * assigned, otherwise to the base scroll-cell dispatch. Init must run before SetData, SetValue,
 * Activate or InActivate, since all of them touch the child references it fills.
 */
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 节点UI单元
    /// </summary>
    public class TalentPointCell : ScrollCellBase
    {
        /// <summary>
        /// The talent group's dispatcher; points sit in a group, not in a scroll list, so their
        /// events go there.
        /// </summary>
        public IEventDispatcher eventDispatcher { get; set; }

        /// <summary>
        /// Hides the base method with new, so the calls made inside this class reach
        /// eventDispatcher when it is set. Code holding a ScrollCellBase reference still calls the
        /// base method directly.
        /// </summary>
        private new bool DispatchEvent(BubbleEventBase eve)
        {
            return eventDispatcher != null ? eventDispatcher.DispatchEvent(eve) : base.DispatchEvent(eve);
        }

        /// <summary>
        /// 天赋节点ID
        /// </summary>
        [SerializeField]
        private int m_PointID;
        /// <summary>
        /// Sent as the first int of the ON_POINTS_CHANGE payload, so receivers can tell which node
        /// changed.
        /// </summary>
        public int PointID
        {
            set { this.m_PointID = value; }
            get { return this.m_PointID; }
        }

        [SerializeField]
        private int m_TreeID;
        public int TreeID
        {
            set { this.m_TreeID = value; }
            get { return this.m_TreeID; }
        }
        /// <summary>
        /// 事件分发，点击
        /// </summary>
        public const int ON_CLICK = 2001;
        /// <summary>
        /// Payload order is PointID, then CurrentPoint, because that is the order of the AddInt
        /// calls in SetValue.
        /// </summary>
        public const int ON_POINTS_CHANGE = 2002;
        /// <summary>
        /// 节点图片，配发UI图片第二层级，默认不显示
        /// </summary>
        private CImage mChosenImage;
        /// <summary>
        /// 节点边框
        /// </summary>
        private CImage mFrame;
        /// <summary>
        /// 节点图标
        /// </summary>
        private CImage mIcon;
        /// <summary>
        /// 节点等级显示
        /// </summary>
        private CText mPoints;

        /// <summary>
        /// 节点按钮
        /// </summary>
        private CButton mBtnIcon;

        /// <summary>
        /// Holds one entry per level, matched on CurLevel. It is filled by SetData, and every
        /// lookup below reads it.
        /// </summary>
        private List<PointPropInfo> mPointPropInfos;
        public List<PointPropInfo> PointPropInfos { get { return this.mPointPropInfos; } }

        /// <summary>
        /// Returns the entry whose CurLevel equals the current count. When no entry has that level,
        /// it falls back to the first entry, so SetData and SetValue still have an icon to show.
        /// </summary>
        public PointPropInfo mPointPropInfo
        {
            get
            {
                for (int i = 0; i < mPointPropInfos.Count; i++)
                {
                    if (mPointPropInfos[i].CurLevel == mCurrentPoint)
                    {
                        return mPointPropInfos[i];
                    }
                }

                return mPointPropInfos[0];
            }
        }

        /// <summary>
        /// Runs the same search as mPointPropInfo but returns null when nothing matches, so callers
        /// can tell a level with no entry from a found one.
        /// </summary>
        public PointPropInfo LearntPropInfo
        {
            get
            {
                for (int i = 0; i < mPointPropInfos.Count; i++)
                {
                    if (mPointPropInfos[i].CurLevel == mCurrentPoint)
                    {
                        return mPointPropInfos[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Looks for the entry one level above the current count. When none exists it returns the
        /// second entry, or null if the list has fewer than two. For example, with a count of 3,
        /// levels 1 to 3 and no level 4, a list of three entries yields index 1.
        /// </summary>
        public PointPropInfo mNextPointPropInfo
        {
            get
            {
                for (int i = 0; i < mPointPropInfos.Count; i++)
                {
                    if (mPointPropInfos[i].CurLevel == mCurrentPoint + 1)
                    {
                        return mPointPropInfos[i];
                    }
                }

                if (mPointPropInfos.Count < 2)
                {
                    return null;
                }


                return mPointPropInfos[1];
            }
        }

        /// <summary>
        /// 交互.
        /// </summary>
        private bool mInterActive;
        /// <summary>
        /// Setting this also greys the frame whenever the node is not interactive, so it needs
        /// mFrame from Init.
        /// </summary>
        private bool InterActive { get { return this.mInterActive; } set { this.mInterActive = value; this.mFrame.SetGray(!value); } }

        /// <summary>
        /// 当前点数
        /// </summary>
        private int mCurrentPoint;
        public int CurrentPoint
        {
            get { return this.mCurrentPoint; }
            // Stores the count before reading mPointPropInfo, because that lookup depends on the
            // new value.
            private set
            {
                this.mCurrentPoint = value;
                if (mPointPropInfo == null)
                    return;
                // The icon is grey only at zero points. Any positive count shows it in colour.
                this.mIcon.SetGray(this.mCurrentPoint == 0);

                string itemState = "HeroTalentTree015";
                if (mCurrentPoint > 0 && mCurrentPoint < mPointPropInfo.MaxLevel)
                {
                    itemState = "HeroTalentTree016";
                }
                else if (mCurrentPoint >= mPointPropInfo.MaxLevel)
                {
                    itemState = "HeroTalentTree017";
                }
            }
        }

        /// <summary>
        /// 当前点数字符串
        /// </summary>
        public string CurrentPointStr { get { return this.mPoints.text; } set { this.mPoints.text = value; } }

        /// <summary>
        /// 选中效果
        /// </summary>
        private bool mChosen;
        /// <summary>
        /// The setter changes both the image and the stored flag only when the Chosen child was
        /// found. Otherwise the getter keeps reporting the old value.
        /// </summary>
        public bool Chosen
        {
            get { return this.mChosen; }
            set
            {
                if (mChosenImage != null)
                {
                    mChosenImage.gameObject.SetActive(value);
                    this.mChosen = value;
                }
            }
        }

        /// <summary>
        /// 节点UI，初始化
        /// </summary>
        public override void Init()
        {
            // These are child paths under the cell. The icon image and the click button come from
            // the same "Icon" child.
            this.mChosenImage = this.GetChild<CImage>("Chosen");
            this.mFrame = this.GetChild<CImage>("Frame");
            this.mIcon = this.GetChild<CImage>("Icon");
            this.mPoints = this.GetChild<CText>("Points/CText");
            this.mBtnIcon = this.GetChild<CButton>("Icon");

            // Destroy removes this listener again.
            this.mBtnIcon.onClick.AddListener(OnClickHandler);

            // A new cell starts unselected and non-interactive, which greys its frame.
            this.Chosen = false;
            this.InterActive = false;
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="value"></param>
        public override void SetData(object value)
        {
            // Any value that is not a List<PointPropInfo> becomes null through the as cast.
            this.mPointPropInfos = value as List<PointPropInfo>;
            this.CurrentPoint = 0;
            this.mIcon.ChangeSprite(this.mPointPropInfo.PointIcon);
        }

        /// <summary>
        /// Drops the child references. The listener is removed only while the button is still held,
        /// so a second call skips that step.
        /// </summary>
        public override void Destroy()
        {

            this.mChosenImage = null;
            this.mFrame = null;
            this.mIcon = null;
            this.mPoints = null;
            if (mBtnIcon != null)
            {
                this.mBtnIcon.onClick.RemoveListener(OnClickHandler);
                this.mBtnIcon = null;
            }
        }

        /// <summary>
        /// 设置节点要显示的数据
        /// </summary>
        /// <param name="value">当前点数，等于0表示没有激活</param>
        /// <param name="pointContent">点数的字符串显示</param>
        public void SetValue(int value, string pointContent)
        {
            this.CurrentPoint = value;
            this.CurrentPointStr = pointContent;
            this.mIcon.ChangeSprite(this.mPointPropInfo.PointIcon);

            // A fresh VarStore carries PointID and then the count to ON_POINTS_CHANGE listeners.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(PointID);
            varStore.AddInt(CurrentPoint);
            DispatchEvent(new BubbleEvent(ON_POINTS_CHANGE, varStore));
        }

        /// <summary>
        /// 使得节点，不可交互,图标变灰
        /// </summary>
        public void InActivate()
        {
            InterActive = false;
        }

        /// <summary>
        /// 使得节点，可以交互,图标彩色
        /// </summary>
        public void Activate()
        {
            InterActive = true;
        }

        /// <summary>
        /// 点击节点
        /// </summary>
        private void OnClickHandler()
        {
            // The cell itself is the only object in the payload, so receivers can read PointID,
            // TreeID and the info entries from it.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(this);
            DispatchEvent(new BubbleEvent(ON_CLICK, varStore));
        }

    }
}
