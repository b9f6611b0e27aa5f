/*
 * Base for badge objects: each holds a type, an on/off Value and a count. Changes to either are
 * announced to the object's own listeners as bubble events carrying the type and the new value.
 * Every instance also listens to the global OnRedPointChange event from construction, and that
 * listener is removed only in the base Destroy. A combined badge registers its child types with
 * CombinedSubRedPoint. When one of them changes, UpdateRedPoint re-reads all children through
 * API.RedPoint and lights if any child is lit.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using ClientNet.VirtualObejct;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.RedPoint
{
    public abstract class BaseRedPoint:EventDispatcher
    {
        public RedPointType PointType { get; private set; }
        protected RedPointType[] mBinedSubRedpointTypeArr;//组合子红点；
        private int _rednum;
        public int RedNum
        {
            get { return _rednum; }
            protected set
            {
                // Events fire only on a real change, so setting the same count twice dispatches
                // nothing.
                if (_rednum != value)
                {
                    _rednum = value;
                    ForceUpdateNum();
                }
            }
        }

        private bool _value;
        public virtual bool Value 
        {
            get { return _value; }
            protected set 
            {
                if (_value != value)
                {
                    _value = value;
                    ForceUpdate();
                }
            }
        }

        public BaseRedPoint(RedPointType redPointType)
        {
            PointType = redPointType;
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);

        }
        protected void ForceUpdate()
        {
            VarStore evtData = VarStore.CreateVarStore();
            evtData.AddInt((int)PointType);
            evtData.AddBool(_value);
            // Sent through this object's own dispatcher, not API.Event; the data is the type
            // followed by the bool.
            DispatchEvent(new BubbleEvent((int)EventDefine.OnRedpointForceUpdate, evtData));
        }
        protected void ForceUpdateNum()
        {
            VarStore evtData = VarStore.CreateVarStore();
            evtData.AddInt((int)PointType);
            evtData.AddInt(RedNum);
            DispatchEvent(new BubbleEvent((int)EventDefine.OnRedpointForceUpdateNum, evtData));
        }


        public abstract bool Init();
        public virtual void Update() { }

        public override void Destroy()
        {
            // The field is reset directly, bypassing the setter, so no change event goes out on
            // teardown.
            _value = false;
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            base.Destroy();
        }

        protected virtual void CombinedSubRedPoint(RedPointType[] subRedpointType)
        {
            mBinedSubRedpointTypeArr = subRedpointType;
        }
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            // Only combined badges react. The event data holds a type at 0, and a match with any
            // child triggers one full re-check.
            if (mBinedSubRedpointTypeArr != null && mBinedSubRedpointTypeArr.Length > 0 && oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType type = (RedPointType)oEvent.data.GetInt(0);
                bool value = oEvent.data.GetBool(1);
                for (int i = 0; i < mBinedSubRedpointTypeArr.Length; i++)
                {
                    if (type == mBinedSubRedpointTypeArr[i])
                    {
                        UpdateRedPoint();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 返回该组合红点挂接的子红点查询结果；
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetSubRedPointState()
        {
            bool state = false;
            if (mBinedSubRedpointTypeArr != null && mBinedSubRedpointTypeArr.Length > 0)
            {
                for (int i = 0; i < mBinedSubRedpointTypeArr.Length; i++)
                {
                    // state is passed by ref, and the loop stops at the first child that reports
                    // true, which gives an OR over the children. With no children the result is
                    // false.
                    API.RedPoint.GetRedResult(mBinedSubRedpointTypeArr[i] , ref state);
                    if (state)
                    {
                        break;
                    }
                }                    
            }
            return state;
        }

        //根据组合子红点来更新红点；
        protected virtual void UpdateRedPoint()
        {
            bool subState = GetSubRedPointState();
            Value = subState;
        }
    }
}
