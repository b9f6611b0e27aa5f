/*
 * Builds a talent-tree view from the TalentPointCell and PrefixLineCell children of this object
 * and unlocks points as their prerequisite points gain value. Init must run first: it collects the
 * children, keys the cells by PointID, gives each cell this group's event dispatcher and activates
 * points that have no conditions. When a cell reports a value change, the tree data gives the
 * points tied to that condition; a point is activated once its conditions are met, and matching
 * prefix lines play an effect. Other methods reset the tree, set point values and labels, mark one
 * cell as chosen and copy invested points into a caller's dictionary.
 */
using Civilization.Launch;
using Civilization.Launch.Binders;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer; 
using Civilization.GameLogic.Service;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Civilization.GameLogic.UI
{
    public class TalentTreeGroup : UIBehaviour,IEventDispatcher
    {
        /// <summary>
        /// Tree whose data is looked up; it must be set before InitTalentPointsList, which passes
        /// it when resolving child names.
        /// </summary>
        int mTreeID;
        public List<TalentPointCell> TalentPointsList;
        public List<PrefixLineCell> PrifixLineslist;
        /// <summary>
        /// Concrete UnityEvent subclass, so listeners receive the clicked TalentPointCell as the
        /// argument.
        /// </summary>
        [SerializeField]
        public class OnClickTalentPoint : UnityEngine.Events.UnityEvent<TalentPointCell> { }
        OnClickTalentPoint mOnClickTalentPointEvent = new OnClickTalentPoint();
        public OnClickTalentPoint OnClickTalentPointEvent { get { return mOnClickTalentPointEvent; } }

        /// <summary>
        /// Cells keyed by PointID; Dictionary.Add in Init throws if two cells share a PointID.
        /// </summary>
        Dictionary<int, TalentPointCell> TalentPoints = new Dictionary<int, TalentPointCell>();
        TalentTreeSerializer mTalentTreeSerial;

        /// <summary>
        /// Shared with every initialised cell, so events the cells dispatch reach the listeners
        /// this group registers.
        /// </summary>
        protected EventDispatcher m_EventDispatcher = new EventDispatcher();
        /// <summary>
        /// Latest list from the tree data for each condition ID; a new change replaces the old
        /// list, and Start replays all stored lists.
        /// </summary>
        Dictionary<int, List<TalentTreeInfo>> mTalentTreeInfos = new Dictionary<int, List<TalentTreeInfo>>();
        TalentEffectGroup mTalentEffectGroup;
        protected override void Start()
        {
            StartCoroutine(YieldShowTalentPoint());
        }

        /// <summary>
        /// Waits until the end of the frame, then re-runs the unlock check for every condition
        /// recorded so far.
        /// </summary>
        IEnumerator<WaitForEndOfFrame> YieldShowTalentPoint()
        {
            yield return new WaitForEndOfFrame();
            foreach (var item in mTalentTreeInfos)
            {
                ShowTalentPoint(item.Value,item.Key);
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Callers pass the effect group, which ResetTalentTree and ActivatePrifixLine use later.
        /// Only points that have both point properties and an entry in this tree get Init, SetData
        /// and the dispatcher; the rest stay in the dictionary untouched.
        /// </summary>
        public void Init(int treeID, TalentEffectGroup talentEffectGroup)
        {
            if (TalentPoints == null)
                return;
            mTreeID = treeID;
            mTalentEffectGroup = talentEffectGroup;
            // Must follow the mTreeID assignment, because children without a cell component are
            // resolved by tree ID and name.
            InitTalentPointsList();
            mTalentTreeSerial = API.Serial.GetSerializer<TalentTreeSerializer>();
            if (TalentPointsList != null)
            {
                for (int i = 0; i < TalentPointsList.Count; i++)
                {
                    TalentPoints.Add(TalentPointsList[i].PointID, TalentPointsList[i]);
                }
            } 
            AddEventListener(TalentPointCell.ON_CLICK, OnClickTalentPointCallBack);
            AddEventListener(TalentPointCell.ON_POINTS_CHANGE, OnPointValueChangeCallBack);
            // With no cells there is nothing to initialise, but the listeners above are still
            // registered.
            if (TalentPoints.Count < 1)
                return;
            var pointPropSerial = API.Serial.GetSerializer<PointPropSerializer>();
            foreach (var pointID in TalentPoints.Keys)
            {
                var pointInfo = pointPropSerial.GetPointPropInfoByID(pointID);
                if (pointInfo == null || pointInfo.Count == 0) continue;
                var treeInfo = mTalentTreeSerial.GetTalentTreeInfoByPointID(treeID, pointID);
                if (treeInfo == null)
                    continue;
                var cell = TalentPoints[pointID];
                if (cell == null) continue;
                cell.eventDispatcher = m_EventDispatcher;
                cell.Init();
                cell.SetData(pointInfo);
                cell.TreeID = treeID;
                // A point with no condition entries is a root of the tree and is open from the
                // start.
                if (treeInfo.ConditonPointID == null || treeInfo.ConditonPointID.Count < 1)
                {
                    cell.Activate();
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from direct children only. A name containing "PrefixLine" is checked
        /// first, so a child whose name also contains "TalentP" counts only as a line.
        /// </summary>
        void InitTalentPointsList()
        {
            var talentPointSerial = API.Serial.GetSerializer<TalentPointSerializer>();
            if (TalentPointsList == null)
                TalentPointsList = new List<TalentPointCell>();
            if (PrifixLineslist == null)
                PrifixLineslist = new List<PrefixLineCell>();
            TalentPointsList.Clear();
            PrifixLineslist.Clear();
            Transform trans = base.gameObject.transform;
            for (int i = 0; i < trans.childCount; i++)
            {
                var child = trans.GetChild(i);
                if (child.gameObject.name.Contains("PrefixLine"))
                {
                    var line = trans.GetChild(i).GetComponent<PrefixLineCell>();
                    if (line != null)
                    {
                        PrifixLineslist.Add(line);
                    }
                    continue;
                }
                else if (child.gameObject.name.Contains("TalentP"))
                {
                    var point = trans.GetChild(i).GetComponent<TalentPointCell>();
                    if (point != null)
                    {
                        TalentPointsList.Add(point);
                        continue;
                    }
                    else if (talentPointSerial != null)
                    {
                        var pointInfo = talentPointSerial.GetTalentPointInfo(mTreeID, (trans.GetChild(i).name));
                        if (pointInfo != null)
                        {
                            point = trans.GetChild(i).gameObject.AddComponent<TalentPointCell>();
                            if (point != null)
                            {
                                point.PointID = pointInfo.PointID;
                                point.TreeID = mTreeID;
                                TalentPointsList.Add(point);
                            }
                        }
                    }
                }
            }
        }
        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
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

        public void Destroy()
        {
            RemoveEventListener(TalentPointCell.ON_CLICK, OnClickTalentPointCallBack);
            RemoveEventListener(TalentPointCell.ON_POINTS_CHANGE, OnPointValueChangeCallBack);
            m_EventDispatcher.Destroy();
            if (mTalentTreeInfos != null)
                mTalentTreeInfos.Clear();
            if (TalentPointsList != null)
                TalentPointsList.Clear();
            if (PrifixLineslist != null)
                PrifixLineslist.Clear();
        } 
        /// <summary>
        /// Uses the treeID argument, which defaults to 1, not mTreeID. Every listed point returns
        /// to 0 with the "HeroTalentTree015" label: roots are activated and all other points
        /// inactivated. Needs the serializer and effect group set by Init.
        /// </summary>
        public void ResetTalentTree(int treeID = 1)
        {
            foreach (var pointID in TalentPoints.Keys)
            {
                var treeInfo = mTalentTreeSerial.GetTalentTreeInfoByPointID(treeID, pointID);
                if (treeInfo == null)
                    continue;
                var cell = TalentPoints[pointID];
                if (cell == null) continue;
                if (treeInfo.ConditonPointID == null || treeInfo.ConditonPointID.Count < 1)
                {
                    cell.Activate();
                }
                else
                {
                    cell.InActivate();
                }
                var value = API.Text.GetUIString("HeroTalentTree015", 0, cell.mPointPropInfo.MaxLevel);
                cell.SetValue(0, value);
            }
            mTalentEffectGroup.DisactiveAll();
        }
        /// <summary>
        /// Returns null if the ID is unknown or no cells exist, and returns the cell unchanged if
        /// it has no property info.
        /// </summary>
        public TalentPointCell SetPointValue(int pointID, int value)
        {
            if (TalentPoints == null || TalentPoints.Count < 1)
                return null;
            TalentPointCell point = null;
            if (TalentPoints.TryGetValue(pointID, out point))
            {
                if (point.mPointPropInfo == null)
                    return point;
                // Label key by value, for MaxLevel 5: 0 gives "HeroTalentTree015", 3 gives
                // "HeroTalentTree016" and 5 or more gives "HeroTalentTree017". With MaxLevel 0, a
                // value of 0 fails the first test and matches the second, so it gets
                // "HeroTalentTree017".
                string valueStringKeyID = "HeroTalentTree015";
                if (value > 0 && value < point.mPointPropInfo.MaxLevel)
                    valueStringKeyID = "HeroTalentTree016";
                else if (value >= point.mPointPropInfo.MaxLevel)
                    valueStringKeyID = "HeroTalentTree017";
             
                var valueString = API.Text.GetUIString(valueStringKeyID, value, point.mPointPropInfo.MaxLevel);
                point.SetValue(value, valueString); 
            }
            return point;
        }
        /// <summary>
        /// Expects a BubbleEvent whose first object slot holds the clicked cell; anything else is
        /// ignored. The cell is forwarded to OnClickTalentPointEvent.
        /// </summary>
        void OnClickTalentPointCallBack(BubbleEventBase bEvent)
        {
            var data = bEvent as BubbleEvent;
            if (data == null)
                return;
            var cell = data.data.GetObject(0) as TalentPointCell;
            if (cell == null)
                return;
            if (OnClickTalentPointEvent == null)
                return;
            OnClickTalentPointEvent.Invoke(cell);
        }
        /// <summary>
        /// Reads the condition point's ID from int slot 0 and its current value from int slot 1.
        /// </summary>
        void OnPointValueChangeCallBack(BubbleEventBase bEvent)
        {
            var data = bEvent as BubbleEvent;
            if (data == null)
                return;
            //条件ID
            int conditionID = data.data.GetInt(0);
            //当前值
            int pointValue = data.data.GetInt(1);
            OnConditionIdValueChange(conditionID, pointValue);
        }
        void OnConditionIdValueChange(int conditionID, int pointValue)
        {
            // A null result leaves the stored list for this condition as it was and shows nothing.
            var list = mTalentTreeSerial.GetTalentTreeInfosByConditionIDFit(conditionID, pointValue);
            if (list == null)
                return;
            if (mTalentTreeInfos.ContainsKey(conditionID))
                mTalentTreeInfos[conditionID] = list;
            else
                mTalentTreeInfos.Add(conditionID, list);
            ShowTalentPoint(list,conditionID);
        }
        /// <summary>
        /// Does nothing while the hero talent tree panel is running and showing a different tree.
        /// If the panel is not running, the check goes ahead.
        /// </summary>
        void ShowTalentPoint(List<TalentTreeInfo> talentTreeInfos,int conditionID)
        {
            if (talentTreeInfos == null)
                return;

            if (API.UIService.StateRunning<HeroTalentTreePanelService>() && mTreeID != API.UIService.Get<HeroTalentTreePanelService>().TreeID)
                return;
            for (int i = 0; i < talentTreeInfos.Count; i++)
            {
                // The line effect plays for each listed point, even if the point itself stays
                // locked below.
                ActivatePrifixLine(talentTreeInfos[i].PointID, conditionID);
                var treeInfo = talentTreeInfos[i];
                bool shouldShowTreePointID = true;
                // Conditions are checked in order, and the first one that fails stops the check.
                // When Either is 1, reaching the condition that just changed passes the point at
                // once. Example: conditions [A needs 2, B needs 3], with A at 1 and B at 3, and a
                // change on B. If Either is 0, A fails and the point stays locked. If Either is 1
                // and B comes first, the loop breaks and the point activates. If A comes first, A
                // still fails first.
                for (int j = 0; j < treeInfo.ConditonPointID.Count; j++)
                {
                    if (treeInfo.ConditonPointID[j].ItemName == conditionID)
                    {
                        if (treeInfo.Either == 1)
                        {
                            break;
                        }
                    }
                    var pCell = GetTalentPointCell(treeInfo.ConditonPointID[j].ItemName);
                    // A condition naming a point that has no cell in this group can never be met.
                    if (pCell == null)
                    {
                        shouldShowTreePointID = false;
                        break;
                    }
                    if (pCell.CurrentPoint < treeInfo.ConditonPointID[j].ItemVaule)
                    {
                        shouldShowTreePointID = false;
                        break;
                    }
                }
                if (shouldShowTreePointID)
                {
                    ActivateTalentPoint(talentTreeInfos[i].PointID);
                }
            }
        }

        void ActivateTalentPoint(int pointID)
        {
            var cell = GetTalentPointCell(pointID);
            if (cell != null)
            {
                cell.Activate();
            }
        }
        /// <summary>
        /// Plays the effect of every prefix line that links this point to the changed condition,
        /// using the line object's name as the effect key.
        /// </summary>
        void ActivatePrifixLine(int pointID, int conditionID)
        {
            for (int i = 0; i < PrifixLineslist.Count; i++)
            {
                if (PrifixLineslist[i].ConditionID == conditionID && PrifixLineslist[i].PointID == pointID)
                {
                    mTalentEffectGroup.PlayLineEffect(PrifixLineslist[i].gameObject.name);
                }
            }
        }
        /// <summary>
        /// Returns null when no cell has that ID.
        /// </summary>
        public TalentPointCell GetTalentPointCell(int pointID)
        {
            TalentPointCell cell = null;
            if (TalentPoints.TryGetValue(pointID,out cell))
            {
                return cell;
            }
            return cell;
        }
        /// <summary>
        /// Exactly one cell ends up chosen; passing null or a cell from another group clears every
        /// cell.
        /// </summary>
        public void SetChosen(TalentPointCell cell)
        {
            foreach (var item in TalentPoints.Values)
            {
                if (item == cell)
                    item.Chosen = true;
                else
                    item.Chosen = false;
            } 
        }
        /// <summary>
        /// For each cell with points invested, writes its property PointID and current points into
        /// the caller's dictionary, overwriting any existing entry. Entries for cells now at zero
        /// are left as they are.
        /// </summary>
        public void CollectEffetAndMulti(Dictionary<int, int> EffectAndMultiDic)
        {
            foreach (var item in TalentPoints.Keys)
            {
                var cell = TalentPoints[item];
                if (cell.CurrentPoint > 0)
                {
                    if (EffectAndMultiDic.ContainsKey(cell.mPointPropInfo.PointID))
                        EffectAndMultiDic[cell.mPointPropInfo.PointID] = cell.CurrentPoint;
                    else
                        EffectAndMultiDic.Add(cell.mPointPropInfo.PointID, cell.CurrentPoint);
                }
            } 
        }
    }
}
