/*
 * Builds the main screen's army list from two sources and feeds it to a recycling vertical scroll.
 * The sources are the standing-army records of ArmyPosRecordService and the moving march objects
 * of the world scene. Both public refreshers run the same two steps in order: BuildGroups rebuilds
 * the shared mGroups list, then FillStrip hands a copy of it to the scroll and picks the selected
 * cell. A cell's selection event returns through OnSelectMarch and leaves as a bubbled event
 * carrying one army.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The main screen's army strip: one cell per own army (standing on a tile or marching) and
    /// one per group of enemy marches heading for the same tile. Choosing a cell bubbles
    /// MainPanel.SELECT_MARCH_HANDLE with the cell's first army. The strip sits MarchDeviation
    /// units right of its place in the prefab.
    /// </summary>
    public class LeftMidMainPart : BaseMainPart
    {
        private LoopVerticalScrollRect mArmyScroll;
        private RectTransform mArmyRoot;
        /// <summary>
        /// The strip's x in the prefab, read once in OnStart; the offset is always added to this
        /// value, so the position never drifts. With an x of 20 and a MarchDeviation of 30, the
        /// strip sits at 50 after any number of calls.
        /// </summary>
        private float mArmyRootX;

        /// <summary>
        /// Rebuilt from scratch by BuildGroups; each entry becomes one cell of the strip.
        /// </summary>
        private List<ArmyPosArrData> mGroups = new List<ArmyPosArrData>();

        public override void OnStart(Transform fFatherNodeTrans, Canvas _canvas)
        {
            base.OnStart(fFatherNodeTrans, _canvas);
            if (fFatherNodeTrans == null)
            {
                return;
            }

            mArmyRoot = API.UITools.GetChild<RectTransform>("ArmyList", fFatherNodeTrans.gameObject);
            if (mArmyRoot != null)
            {
                mArmyRootX = mArmyRoot.anchoredPosition.x;
            }
            // Found on the same child as mArmyRoot, so the scroll and the shifted rect are one
            // object.
            mArmyScroll = API.UITools.GetChild<LoopVerticalScrollRect>("ArmyList", fFatherNodeTrans.gameObject);
            if (mArmyScroll != null)
            {
                mArmyScroll.SetCellClass<MainMarchScrollCell>();
                mArmyScroll.AddEventListener(MainMarchScrollCell.MainMarchCell_Selected, OnSelectMarch);
            }
            // Applied at start so the strip is already offset before its first showing.
            UpdateArmyDeviation();
        }

        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            UpdateLeftArmyGrid(null);
        }

        /// <summary>
        /// Rebuilds the strip from the armies standing on tiles and the marches on the map. When
        /// army is given, the cell holding it is selected.
        /// </summary>
        public void UpdateLeftArmyGrid(ArmyInfo army = null)
        {
            BuildGroups(null);
            FillStrip(army != null ? army.strUID : null);
        }

        /// <summary>
        /// Takes a march that has ended off the strip at once, before the march list catches up.
        /// </summary>
        public void DeleteLeftArmyGrid(MarchInfo army = null)
        {
            // The ended march's id is dropped from both sources, so its cell disappears even while
            // the march list still holds it; no cell is reselected.
            BuildGroups(army != null ? army.uniqueId : null);
            FillStrip(null);
        }

        public void UpdateArmyDeviation()
        {
            if (mArmyRoot != null)
            {
                mArmyRoot.anchoredPosition = new Vector2(mArmyRootX + API.Setting.MarchDeviation, mArmyRoot.anchoredPosition.y);
            }
        }

        /// <summary>
        /// Own armies first (standing ones, then marches), each in its own cell; then enemy
        /// marches, one cell per target tile and relation.
        /// </summary>
        private void BuildGroups(string skipUID)
        {
            mGroups.Clear();

            if (API.DataService.StateRunning<ArmyPosRecordService>())
            {
                List<ArmyPos> armyPosList = API.DataService.Get<ArmyPosRecordService>().ArmyDatas;
                if (armyPosList != null)
                {
                    for (int i = 0; i < armyPosList.Count; i++)
                    {
                        ArmyPos armyPos = armyPosList[i];
                        if (armyPos == null || armyPos.strArmyUID == skipUID)
                        {
                            continue;
                        }
                        // Each standing army gets its own group, keyed by its tile and tagged
                        // REL_TYPE_MINE; armies on the same tile are never merged.
                        ArmyPosArrData group = new ArmyPosArrData(new Vector2(armyPos.nPosX, armyPos.nPosY), MarchInfo.Relation.REL_TYPE_MINE);
                        group.AddLeftArmyCellData(new ArmyPosCellData(armyPos));
                        mGroups.Add(group);
                    }
                }
            }

            WorldSceneService worldScene = API.SceneService.Get<WorldSceneService>();
            List<MarchObject> marches = worldScene != null ? worldScene.GetMovingMarchObjects() : null;
            if (marches == null)
            {
                return;
            }
            List<ArmyPosArrData> enemyGroups = new List<ArmyPosArrData>();
            for (int i = 0; i < marches.Count; i++)
            {
                MarchObject march = marches[i];
                if (march == null || march.data == null || march.data.uniqueId == skipUID)
                {
                    continue;
                }
                MarchInfo.Relation relation = march.data.relation;
                // Each own march gets its own group at the march's end tile. Marches with any
                // relation other than the three named here get no cell.
                if (relation == MarchInfo.Relation.REL_TYPE_SELF)
                {
                    ArmyPosArrData group = new ArmyPosArrData(march.data.endDataPos, relation);
                    group.AddLeftArmyCellData(new MarchCellData(march));
                    mGroups.Add(group);
                }
                else if (relation == MarchInfo.Relation.REL_TYPE_ENEMY || relation == MarchInfo.Relation.REL_TYPE_ALERT_ENEMY)
                {
                    ArmyPosArrData group = null;
                    // A linear search for a group with the same end tile and the same relation.
                    // Take three enemy marches heading for one tile, two REL_TYPE_ENEMY and one
                    // REL_TYPE_ALERT_ENEMY: they give two cells, and the first holds two marches.
                    for (int k = 0; k < enemyGroups.Count; k++)
                    {
                        if (enemyGroups[k].targetPos == march.data.endDataPos && enemyGroups[k].relation == relation)
                        {
                            group = enemyGroups[k];
                            break;
                        }
                    }
                    if (group == null)
                    {
                        group = new ArmyPosArrData(march.data.endDataPos, relation);
                        enemyGroups.Add(group);
                    }
                    group.AddLeftArmyCellData(new MarchCellData(march));
                }
            }
            // Enemy groups are held apart until here, so they always come after every own army, in
            // the order their first march was met.
            mGroups.AddRange(enemyGroups);
        }

        private void FillStrip(string selectUID)
        {
            if (mArmyScroll == null)
            {
                return;
            }
            int selected = -1;
            if (!string.IsNullOrEmpty(selectUID))
            {
                // The outer loop stops at the first group holding the id, so the first match wins.
                // An unknown id leaves selected at -1, and no index is set.
                for (int i = 0; i < mGroups.Count && selected < 0; i++)
                {
                    List<MainLeftArmyCellData> list = mGroups[i].leftArmyList;
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (list[k].uniqueId == selectUID)
                        {
                            selected = i;
                            break;
                        }
                    }
                }
            }
            mArmyScroll.ClearCells();
            // The scroll receives a copy in a new ArrayList, so the next Clear of mGroups does not
            // empty the cells' list.
            mArmyScroll.SetObjectsToFill(new ArrayList(mGroups));
            if (selected >= 0)
            {
                mArmyScroll.SelectedIndex = selected;
            }
            mArmyScroll.RefillCells();
        }

        private void OnSelectMarch(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null || evt.data == null || evt.data.GetCount() == 0)
            {
                return;
            }
            // The cell sends its whole group, but only the group's first army is passed on.
            // Choosing an enemy cell that holds several marches therefore hands over the first one
            // added.
            ArmyPosArrData group = evt.data.GetObject(0) as ArmyPosArrData;
            if (group == null || group.GetCount() == 0)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(group.leftArmyList[0]);
            DispatchEvent(new BubbleEvent(MainPanel.SELECT_MARCH_HANDLE, varStore));
        }

        public override void OnDestroy()
        {
            if (mArmyScroll != null)
            {
                // The cells are cleared while the listener is still attached, and the group list
                // is emptied afterwards.
                mArmyScroll.ClearCells();
                mArmyScroll.RemoveEventListener(MainMarchScrollCell.MainMarchCell_Selected, OnSelectMarch);
                mArmyScroll = null;
            }
            mArmyRoot = null;
            mGroups.Clear();
            base.OnDestroy();
        }
    }
}
