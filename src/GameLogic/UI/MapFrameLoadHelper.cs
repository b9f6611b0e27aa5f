/*
 * Orders the frame callbacks used while dragging the map by giving each registered callback its
 * own target frame, one later than any assigned before it. AddBeginFrame, AddResLoadNum and
 * AddLastFrameAction all advance the shared mMaxFrame and schedule their callback mMaxFrame -
 * Time.frameCount frames ahead. Each also records its ID with that target frame in mFramNumDic.
 * Drag IDs count up from 100001 and refresh IDs from 200001; resource numbers come from the
 * caller. Drag requests that arrive while a frame call is pending are queued by AddCallQueue and
 * replayed one per RemoveCallQueue call.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using UnityEngine;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 地图碎片加载辅助类
    /// </summary>
    public class MapFrameLoadHelper
    {
        /// <summary>
        /// 开始拖拽时的FrameID
        /// </summary>
        private const int BEGINVALUE = 100000;
        /// <summary>
        /// 资源加载完成的FrameID
        /// </summary>
        private const int ENDVALUE = 200000;
        /// <summary>
        /// 拖拽开始拖拽的ID
        /// </summary>
        private int frameBeginID = BEGINVALUE;
        /// <summary>
        /// 地图碎片刷新移除的ID
        /// </summary>
        private int frameRefreshRemoveID = ENDVALUE;
        /// <summary>
        /// 拖拽开始创建的FrameNum
        /// </summary>
        private int mBeginFrameNum;
        /// <summary>
        /// 是否有FrameCall
        /// </summary>
        public bool mIsHasFramCallNow = false;
        /// <summary>
        /// 是否结束拖拽
        /// </summary>
        public bool mIsOverItem = false;
        /// <summary>
        /// 是否非首次拖拽
        /// </summary>
        public bool mIsNotFirstDrag = false;
        /// <summary>
        /// 最大翻页數
        /// </summary>
        public int mMaxFrame;
        /// <summary>
        /// 记录核心Frame键值对
        /// </summary>
        private Dictionary<int, int> mFramNumDic = new Dictionary<int, int>();
        /// <summary>
        /// 拖拽调用回調队列記錄(来记录某次到达截止帧前有几次拖动的类型)
        /// </summary>
        public Queue<DragCallClass> mDragCallQueue = new Queue<DragCallClass>();
        /// <summary>
        /// 注冊下一帧执行的方法
        /// </summary>
        /// <param name="deltaVec">移动的增量</param>
        /// <param name="FrameCall">要执行的帧方法</param>
        public void AddBeginFrame(Vector2 deltaVec, OnNextEnterFrameDelegate FrameCall)
        {
            // Marks a frame call as pending, so AddCallQueue queues later drags; within this
            // class, only ClearData sets it back to false.
            mIsHasFramCallNow = true;
            // Target frame rule: catch up to the current frame if behind, otherwise step one past
            // the last assigned frame. For example, at frame 500 with mMaxFrame 0 the target is
            // 500 (delay 0); a second call in the same frame gets 501 (delay 1), and a third gets
            // 502 (delay 2).
            if (mMaxFrame < Time.frameCount)
            {
                mMaxFrame = Time.frameCount;
            }
            else
            {
                mMaxFrame += 1;
            }
            frameBeginID += 1;
            var varStore = Core.Var.VarStore.CreateVarStore();
            // The callback reads delta x, delta y and then the drag ID, in this order.
            varStore.AddFloat(deltaVec.x); varStore.AddFloat(deltaVec.y); varStore.AddInt(frameBeginID);
            mBeginFrameNum = mMaxFrame - Time.frameCount;
            // Recorded before the call, which may run at once and remove its own ID.
            if (!mFramNumDic.ContainsKey(frameBeginID)) mFramNumDic.Add(frameBeginID, mMaxFrame);
            else mFramNumDic[frameBeginID] = mMaxFrame;
            // A delay of 0 means the target is the current frame, so the callback runs at once
            // instead of going through NextFrame.
            if (mBeginFrameNum != 0)
            {
                API.NextFrame.Add(mBeginFrameNum, FrameCall, varStore);
            }
            else
            {
                FrameCall(varStore);
            }
        }
        /// <summary>
        /// 注冊资源加载完成调用下一帧执行的方法
        /// 该方法作用：
        /// 1.让非UI线程资源处理完成时不会出现画面闪烁的情况
        /// </summary>
        /// <param name="number">保存资源请求流水号</param>
        /// <param name="isRealAdd">是否被核心执行(加载到该资源)</param>
        /// <param name="NextFrameCall">要执行的下一帧方法</param>
        /// <param name="nowDragFrame">当前拖拽的帧数</param>
        public void AddResLoadNum(int number, ref bool isRealAdd, OnNextEnterFrameDelegate NextFrameCall, int nowDragFrame)
        {
            // A number already recorded is ignored and isRealAdd is left untouched, so the caller
            // can tell whether this call scheduled anything.
            if (!mFramNumDic.ContainsKey(number))
            {
                if (mMaxFrame < Time.frameCount)
                {
                    mMaxFrame = Time.frameCount;
                }
                else
                {
                    mMaxFrame += 1;
                }
                isRealAdd = true;
                var varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddInt(number); varStore.AddInt(nowDragFrame);
                // Unlike AddBeginFrame, this always goes through NextFrame.Add, even when the
                // delay is 0.
                API.NextFrame.Add(mMaxFrame - Time.frameCount, NextFrameCall, varStore);
                if (!mFramNumDic.ContainsKey(number)) mFramNumDic.Add(number, mMaxFrame);
                else mFramNumDic[number] = mMaxFrame;
            }
        }
        /// <summary>
        /// 注冊最后一帧处理的方法
        /// 该方法目的为保证与拖拽处理最后一帧地图碎片显示与移除工作不会出现前后帧回调顺序错误
        /// 实现原理： 运用帧回调机制处理，新注册的帧回调则需要确保为最大帧值，若不小于当前帧则最大帧值+1
        /// </summary>
        /// <param name="mapfragments">拖拽处理的碎片</param>
        /// <param name="NextShowCall">调用的下一帧方法</param>
        /// <param name="nowDragFrame">当前拖拽的帧数</param>
        /// <param name="center">区域中心点</param>
        public void AddLastFrameAction(List<int> mapfragments, OnNextEnterFrameDelegate NextShowCall, int nowDragFrame, IntVector2 center)
        {
            // Refresh IDs start at 200001 and keep growing for the life of the helper.
            frameRefreshRemoveID += 1;
            var varStore = Core.Var.VarStore.CreateVarStore();
            // Packed as refresh ID, fragment list, drag frame, center; the callback must read them
            // in that order.
            varStore.AddInt(frameRefreshRemoveID); varStore.AddObject(mapfragments);
            varStore.AddInt(nowDragFrame); varStore.AddObject(center);
            if (mMaxFrame < Time.frameCount)
            {
                mMaxFrame = Time.frameCount;
            }
            else
            {
                mMaxFrame += 1;
            }
            API.NextFrame.Add(mMaxFrame - Time.frameCount, NextShowCall, varStore);
            if (!mFramNumDic.ContainsKey(frameRefreshRemoveID)) mFramNumDic.Add(frameRefreshRemoveID, mMaxFrame);
            else mFramNumDic[frameRefreshRemoveID] = mMaxFrame;
        }
        /// <summary>
        /// 移除记录的键
        /// </summary>
        /// <param name="number">删除的键</param>
        public void RemoveKeyNum(int number)
        {
            // Removing a number that is not recorded does nothing.
            if (mFramNumDic.ContainsKey(number)) mFramNumDic.Remove(number);
        }
        /// <summary>
        /// 清空所有缓存数据
        /// </summary>
        public void ClearData()
        {
            // Resets frame tracking, flags, recorded IDs and queued drags. The drag and refresh ID
            // counters keep their values, so IDs are not reused after a clear.
            mBeginFrameNum = 0; mIsOverItem = false; mIsNotFirstDrag = false;
            mMaxFrame = 0; mIsHasFramCallNow = false;
            mFramNumDic.Clear(); mDragCallQueue.Clear();
        }
        /// <summary>
        /// 判断是否包含该数字
        /// </summary>
        /// <param name="number">判断的值</param>
        /// <returns></returns>
        public bool IsContainNumber(int number)
        {
            return mFramNumDic.ContainsKey(number);
        }
        /// <summary>
        /// 添加拖拽调用类型信息历史记录
        /// </summary>
        /// <param name="dragCallInfo"></param>
        public void AddCallQueue(DragCallClass dragCallInfo)
        {
            // While a frame call is pending, the drag is only queued; otherwise its stored
            // callback runs at once with its stored delta and frame call.
            if (mIsHasFramCallNow) mDragCallQueue.Enqueue(dragCallInfo);
            else
            {
                dragCallInfo.mDragCall(dragCallInfo.mVec2, dragCallInfo.mFrameCall);
            }
        }
        /// <summary>
        /// 取走拖拽回调信息历史记录
        /// </summary>
        public void RemoveCallQueue()
        {
            if (mDragCallQueue.Count > 0)
            {
                // Replays only the oldest queued drag on each call; nothing happens when the queue
                // is empty.
                var callClass = mDragCallQueue.Dequeue();
                callClass.mDragCall(callClass.mVec2, callClass.mFrameCall);
            }
        }
        /// <summary>
        /// 拖拽回调方法
        /// </summary>
        /// <param name="deltaVec"></param>
        /// <param name="FrameCall"></param>
        public delegate void DragBeginCall(Vector2 deltaVec, OnNextEnterFrameDelegate FrameCall);
        /// <summary>
        /// 拖拽调用类
        /// </summary>
        public class DragCallClass
        {
            /// <summary>
            /// Called with mVec2 and mFrameCall; its signature matches AddBeginFrame.
            /// </summary>
            public DragBeginCall mDragCall;
            public Vector2 mVec2;
            public OnNextEnterFrameDelegate mFrameCall;
        }
    }
}
