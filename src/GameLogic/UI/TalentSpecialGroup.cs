/*
 * Manages a set of talent point cells keyed by PointID, all sharing one EventDispatcher. Init
 * registers the cells, gives each the dispatcher, loads its PointPropInfo rows and sets its level
 * text to 0. A TalentPointCell.ON_CLICK event from any cell becomes an OnClickTalentPoint
 * UnityEvent that carries the cell. The other methods set or reset levels and their localized
 * text, mark one cell as chosen, and copy current point counts into a dictionary the caller passes
 * in.
 */
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TalentSpecialGroup : IEventDispatcher
    {

        /// <summary>
        /// A UnityEvent type that carries the clicked cell; OnClickTalentPointCallBack raises it.
        /// </summary>
        [SerializeField]
        public class OnClickTalentPoint : UnityEvent<TalentPointCell>
        {

        }

        private OnClickTalentPoint mOnClickTalentPointEvent = new OnClickTalentPoint();
        public OnClickTalentPoint OnClickTalentPointEvent
        {
            get
            {
                return mOnClickTalentPointEvent;
            }
        }

        /// <summary>
        /// Init hands this dispatcher to every configured cell, so events those cells dispatch
        /// reach listeners added through AddEventListener.
        /// </summary>
        protected EventDispatcher m_EventDispatcher = new EventDispatcher();

        /// <summary>
        /// Keyed by each cell's PointID. Dictionary.Add throws on a duplicate key, so Init must not
        /// receive two cells with one PointID, and must not receive the same cells twice.
        /// </summary>
        private Dictionary<int, TalentPointCell> TalentPoints = new Dictionary<int, TalentPointCell>();

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            // This and the IEventDispatcher members below all delegate to m_EventDispatcher.
            m_EventDispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return m_EventDispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
            return m_EventDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            m_EventDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            m_EventDispatcher.RemoveEventListeners();
        }

        public void OnDestroy()
        {
            // Removes the click handler before destroying the shared dispatcher.
            RemoveEventListener(TalentPointCell.ON_CLICK, OnClickTalentPointCallBack);
            m_EventDispatcher.Destroy();
        }


        public void Init(List<TalentPointCell> TalentPointsList)
        {
            if (TalentPoints == null)
                return;
            if (TalentPointsList != null)
            {
                for (int i = 0; i < TalentPointsList.Count; i++)
                {
                    TalentPoints.Add(TalentPointsList[i].PointID, TalentPointsList[i]);
                }
            }

            // The click listener is added even when no cells were given.
            AddEventListener(TalentPointCell.ON_CLICK, OnClickTalentPointCallBack);

            if (TalentPoints.Count < 1)
                return;

            PointPropSerializer p_Service = API.Serial.GetSerializer<PointPropSerializer>();
            foreach (var id in TalentPoints.Keys)
            {
                List<PointPropInfo> infos = p_Service.GetPointPropInfoByID(id);
                // A cell without PointPropInfo rows stays in the dictionary but gets no
                // dispatcher, Init, data or activation.
                if (infos == null || infos.Count == 0)
                    continue;
                TalentPointCell cell = TalentPoints[id];
                if (cell == null)
                    continue;
                // Per cell, the order is dispatcher, Init, SetData, TreeID, Activate, then the
                // level 0 text.
                cell.eventDispatcher = m_EventDispatcher;
                cell.Init();
                cell.SetData(infos);
                cell.TreeID = -1;
                cell.Activate();
                if (infos.Count > 0)
                {
                    // The first row's PointID is used as the key, so this updates the cell only
                    // when that id equals the dictionary key.
                    SetPointValue(infos[0].PointID, 0);
                }
            }
        }

        private void OnClickTalentPointCallBack(BubbleEventBase bEvent)
        {
            BubbleEvent mEvent = bEvent as BubbleEvent;
            if (mEvent == null)
                return;
            // Expects the clicked cell in slot 0 of the event data; any other object is ignored.
            TalentPointCell cell = mEvent.data.GetObject(0) as TalentPointCell;
            if (cell == null)
                return;
            if (OnClickTalentPointEvent == null)
                return;
            OnClickTalentPointEvent.Invoke(cell);
        }

        /// <summary>
        /// 设置单个天赋点等级
        /// </summary>
        /// <param name="pointID">天赋点ID</param>
        /// <param name="value">等级</param>
        public TalentPointCell SetPointValue(int pointID, int value)
        {
            // Returns null when no cells are registered or pointID is unknown. A cell without
            // PointPropInfo is returned unchanged.
            if (TalentPoints == null || TalentPoints.Count < 1)
                return null;
            TalentPointCell result;
            if (TalentPoints.TryGetValue(pointID, out result))
            {
                if (result.mPointPropInfo == null)
                    return result;
                // The text key follows the level: 015 for 0 or below, 016 below MaxLevel, and 017
                // at or above it. With MaxLevel 5, levels 0, 3 and 5 give 015, 016 and 017. The
                // text is formatted with the level and MaxLevel.
                string mTranID = "HeroTalentTree015";
                if (value > 0 && value < result.mPointPropInfo.MaxLevel)
                {
                    mTranID = "HeroTalentTree016";
                }
                else if (value >= result.mPointPropInfo.MaxLevel)
                {
                    mTranID = "HeroTalentTree017";
                }
                string desc = API.Text.GetUIString(mTranID, value, result.mPointPropInfo.MaxLevel);
                result.SetValue(value, desc);
            }
            return result;
        }

        /// <summary>
        /// 清空已选天赋点
        /// </summary>
        public void Reset()
        {
            // Sets each cell that has table rows and a PointPropInfo back to level 0 with the 015
            // text, which is what SetPointValue(id, 0) produces.
            PointPropSerializer p_Service = API.Serial.GetSerializer<PointPropSerializer>();
            foreach (int pointID in TalentPoints.Keys)//初始天赋点个数
            {
                List<PointPropInfo> infos = p_Service.GetPointPropInfoByID(pointID);
                if (infos == null || infos.Count == 0)
                    continue;
                TalentPointCell mtpc = TalentPoints[pointID];
                if (mtpc.mPointPropInfo == null) continue;
                string desc = "";
                desc += API.Text.GetUIString("HeroTalentTree015", 0, mtpc.mPointPropInfo.MaxLevel);
                mtpc.SetValue(0, desc);
            }
        }

        /// <summary>
        /// 设置选中的天赋点
        /// </summary>
        /// <param name="cell"></param>
        public void SetChosen(TalentPointCell cell)
        {
            // Marks only the given cell as chosen. Passing null or an unregistered cell clears the
            // flag on every cell.
            foreach (var item in TalentPoints.Values)
            {
                if (item == cell)
                {
                    item.Chosen = true;
                }
                else
                {
                    item.Chosen = false;
                }
            }
        }

        /// <summary>
        /// 进阶需求生成
        /// </summary>
        public void CollectEffetAndMulti(Dictionary<int, int> EffectAndMultiDic)
        {
            // Only cells with CurrentPoint above 0 write, storing it under their
            // PointPropInfo.PointID and overwriting any existing value. Other entries already in
            // the dictionary are kept.
            foreach (int id in TalentPoints.Keys)
            {
                TalentPointCell cell = TalentPoints[id];
                if (cell.CurrentPoint > 0)
                {
                    if (EffectAndMultiDic.ContainsKey(cell.mPointPropInfo.PointID))
                    {
                        EffectAndMultiDic[cell.mPointPropInfo.PointID] = cell.CurrentPoint;
                    }
                    else
                    {
                        EffectAndMultiDic.Add(cell.mPointPropInfo.PointID, cell.CurrentPoint);
                    }
                }
            }
        }
    }
}
