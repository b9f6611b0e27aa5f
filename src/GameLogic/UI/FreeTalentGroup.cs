/*
 * Shows a general's talent slots in a looping vertical scroll and relays the cells' events. Init
 * must run first: it stores the general, finds the scroll, subscribes to the cells' click and
 * unlock events, and fills the scroll through ShowTalentPoint. ShowTalentPoint pads the given
 * entries with placeholder slots built from the book config. Clicks are re-raised through
 * OnClickTalentPointEvent and select the clicked index, while unlock events spawn effect copies
 * that Destroy removes. mTalentTreeInfos and mTalentTreeInfoDic hold the same entry objects, so an
 * entry from GetFreeTalentPointCellData can be changed and then redrawn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
    public class FreeTalentGroup : UIBehaviour, IEventDispatcher
    {
        [SerializeField]
        public class OnClickTalentPoint : UnityEvent<FreeTalentPointCell>
        {
        }

        /// <summary>
        /// Listeners added through the IEventDispatcher members are kept here, apart from the
        /// listeners on the scroll.
        /// </summary>
        protected EventDispatcher m_EventDispatcher = new EventDispatcher();
        private int mTreeID;
        private OnClickTalentPoint mOnClickTalentPointEvent = new OnClickTalentPoint();
        private Dictionary<int, FreeTalentPointCellData> mTalentTreeInfoDic;

        private LoopVerticalScrollRect mIconScroll;
        private GameObject mUpgradeEffect;
        private List<GameObject> mUpgradeEffectList = new List<GameObject>();
        private List<FreeTalentPointCellData> mTalentTreeInfos;  //天赋池对应天赋树的数据
        private General mGeneral;

        public OnClickTalentPoint OnClickTalentPointEvent
        {
            get { return mOnClickTalentPointEvent; }
        }

        public int ChoseTalentIndex
        {
            get
            {
                // Returns -1 before Init has found the scroll.
                if (mIconScroll == null)
                {
                    return -1;
                }
                return mIconScroll.SelectedIndex;
            }
        }

        protected override void Start()
        {
            
        }

        private void Update()
        {
            
        }

        public void Init(int treeID, General general)
        {
            mGeneral = general;
            mTreeID = treeID;
            // The scroll and mGeneral are set before ShowTalentPoint, which fills the scroll and
            // copies the general's level into placeholders. Null input gives a grid of
            // placeholders only.
            mIconScroll = API.UITools.GetChild<LoopVerticalScrollRect>("Sub/Scroll", gameObject);
            mIconScroll.SetCellClass<FreeTalentPointCell>();
            mIconScroll.AddEventListener((int)FreeInternalTreeEventType.onClickTalentPoint, OnClickTalentPointCallBack);
            mIconScroll.AddEventListener((int)FreeTalentEventType.onShowUpgradeEffect, OnShowUnlockEffect);
            ShowTalentPoint(null);
            // The effect template is read only when an unlock event arrives.
            mUpgradeEffect = API.UITools.GetChild("Effect_UI_Talent_Unlock", gameObject);
        }

        #region 事件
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
        #endregion

        #region 接口

        #region public function

        /// <summary>
        /// 释放
        /// </summary>
        public void Destroy()
        {
            // After Destroy the scroll and lists are null, so no member that uses them may be
            // called.
            RemoveEventListener((int)FreeInternalTreeEventType.onClickTalentPoint, OnClickTalentPointCallBack);
            if (mIconScroll != null)
            {
                mIconScroll.ClearCells();
                mIconScroll.RemoveEventListeners();
                mIconScroll = null;
            }

            if (mTalentTreeInfoDic != null)
            {
                mTalentTreeInfoDic.Clear();
                mTalentTreeInfoDic = null;
            }
            if (m_EventDispatcher != null)
            {
                m_EventDispatcher.Destroy();
            }
            if (mTalentTreeInfos != null)
            {
                mTalentTreeInfos.Clear();
                mTalentTreeInfos = null;
            }
            if (mUpgradeEffectList != null)
            {
                // Effect copies were moved under this object, so they are destroyed one by one
                // here.
                for (int i = 0; i < mUpgradeEffectList.Count; ++i)
                {
                    if (mUpgradeEffectList[i] != null)
                    {
                        Helper.Asset.Destroy(mUpgradeEffectList[i]);
                    }
                }
                mUpgradeEffectList.Clear();
                mUpgradeEffectList = null;
            }
        }

        /// <summary>
        /// 回复现在状态
        /// </summary>
        public void ClearChosen()
        {
            // -1 clears the selection. RefreshCells redraws the cells with it, and
            // ForceUpdateCanvases applies the layout in the same frame.
            mIconScroll.SelectedIndex = -1;
            mIconScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }
        #endregion

        #region private function

        #region 事件回调
        private void OnClickTalentPointCallBack(BubbleEventBase bEvent)
        {
            var e = bEvent as BubbleEvent;
            if (e == null)
                return;
            // Event data holds the clicked cell at index 0 and its index at 1. Listeners are told
            // before the selection moves to that index.
            FreeTalentPointCell talentPointCell = e.data.GetObject(0) as FreeTalentPointCell;
            if (talentPointCell == null)
                return;
            if (OnClickTalentPointEvent == null)
                return;
            OnClickTalentPointEvent.Invoke(talentPointCell);
            int index = e.data.GetInt(1);
            mIconScroll.SelectedIndex = index;
            mIconScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();

        }

        private void OnShowUnlockEffect(BubbleEventBase bEvent)
        {
            var e = bEvent as BubbleEvent;
            if (e == null)
                return;
            FreeTalentPointCell talentPointCell = e.data.GetObject(0) as FreeTalentPointCell;
            if (talentPointCell == null)
                return;
            // The copy is first placed at the cell's origin with unit scale, then moved under this
            // object. SetParent keeps the world position by default, so the effect stays where the
            // cell was but is no longer a child of that scrolled cell.
            GameObject go = Helper.Asset.Instantiate(mUpgradeEffect) as GameObject;
            go.transform.SetParent(talentPointCell.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.SetParent(transform);
            go.SetActive(true);
            // Kept so Destroy can remove it.
            mUpgradeEffectList.Add(go);
        }

        #endregion
        #endregion

        /// <summary>
        /// 刷新天赋池
        /// </summary>
        public void OnRefreshTalentPoint(FreeTalentPointCellData talentInfos)
        {
            // Only an entry whose pointIndex is already present is replaced, and then the whole
            // grid is rebuilt. An unknown index changes nothing.
            if (mTalentTreeInfos == null)
            {
                mTalentTreeInfos = new List<FreeTalentPointCellData>();
            }
            for (int i = 0; i < mTalentTreeInfos.Count; ++i)
            {
                if (mTalentTreeInfos[i].pointIndex == talentInfos.pointIndex)
                {
                    mTalentTreeInfos[i] = talentInfos;
                    ShowTalentPoint(mTalentTreeInfos);
                    break;
                }
            }
        }

        public void ShowTalentPoint(List<FreeTalentPointCellData> talentTreeInfos)
        {
            // Without the config or with no rows, the method returns before touching the scroll,
            // and the stored list stays as it was.
            DFreeTalentBookConfigSer dFreeTalentSer = API.Serial.GetXmlSerializer<DFreeTalentBookConfigSer>();
            if (dFreeTalentSer == null)
                return;

            if (talentTreeInfos == null)
            {
                talentTreeInfos = new List<FreeTalentPointCellData>();
            }

            DFreeTalenBookConfigInfo[] dinfos = dFreeTalentSer.GetData();
            if (dinfos == null || dinfos.Length < 1)
            {
                return;
            }
            // Each row's MaxTalentCount is a running total, so row i covers slots from the
            // previous row's count up to its own. For example, counts 4 and 8 give slots 0-3 and
            // 4-7, each with that row's StartLevel.
            for (int i = 0; i < dinfos.Length; ++i)
            {
                int start = 0;
                if (i > 0)
                {
                    start = dinfos[i - 1].MaxTalentCount;
                }
                for (int j = start; j < dinfos[i].MaxTalentCount; ++j)  //j是格子索引
                {
                    bool found = false;
                    for (int k = 0; k < talentTreeInfos.Count; ++k)
                    {
                        if (talentTreeInfos[k].pointIndex == j)
                        {
                            found = true;
                            break;
                        }
                    }
                    // A slot with no given entry gets an unlearnt placeholder. It carries the
                    // level needed and, if a general is set, the general's level. Placeholders are
                    // appended after the given entries.
                    if (!found)
                    {
                        FreeTalentPointCellData  treeInfo = new FreeTalentPointCellData();
                        treeInfo.pointIndex = j;
                        treeInfo.learnt = false;
                        treeInfo.needHeroLv = dinfos[i].StartLevel;
                        if (mGeneral != null)
                        {
                            treeInfo.heroLv = mGeneral.nLevel;
                        }
                        talentTreeInfos.Add(treeInfo);
                    }
                }
            }
            // The list passed in, now with placeholders added, is kept as the shared state.
            mTalentTreeInfos = talentTreeInfos;
            if ((mTalentTreeInfoDic == null))
            {
                mTalentTreeInfoDic = new Dictionary<int, FreeTalentPointCellData>();
            }
            mTalentTreeInfoDic.Clear();
            for (int i = 0; i < talentTreeInfos.Count; ++i)
            {
                // If two entries share a pointIndex, the first one in the list wins the lookup.
                if (!mTalentTreeInfoDic.ContainsKey(talentTreeInfos[i].pointIndex))
                {
                    mTalentTreeInfoDic.Add(talentTreeInfos[i].pointIndex, talentTreeInfos[i]);
                }
            }
            // The scroll gets its own ArrayList, but the entries in it are the same objects.
            mIconScroll.ClearCells();
            mIconScroll.SetObjectsToFill(new System.Collections.ArrayList(talentTreeInfos));
            mIconScroll.RefillCells();
        }

        /// <summary>
        /// 获取一个格子的数据，用于外部改变数据并刷新ui
        /// </summary>
        public FreeTalentPointCellData GetFreeTalentPointCellData(int pointID)
        {
            FreeTalentPointCellData tree =null;
            // Returns the stored object itself, or null if no slot has that index. The lookup
            // exists only after a ShowTalentPoint call got past its config checks.
            if (mTalentTreeInfoDic.TryGetValue(pointID, out tree))
            {
                return tree;
            }
            return tree;
        }

        /// <summary>
        /// 收集已学会的天赋效果
        /// </summary>
        public List<string> CollectEffetAndMulti()
        {
            List<string> effectDesc = new List<string>();
            if (mTalentTreeInfos == null)
            {
                return effectDesc;
            }
            for (int i = 0; i < mTalentTreeInfos.Count; i++)
            {
                // Each entry with item info adds its localized description; entries without it,
                // such as placeholders, are skipped.
                if (mTalentTreeInfos[i] == null || mTalentTreeInfos[i].dfreeItemInfo == null)
                {
                    continue;
                }
                effectDesc.Add(API.Text.GetUIString(mTalentTreeInfos[i].dfreeItemInfo.Des));
            }
            return effectDesc;
        }
        #endregion

    }

    public class FreeTalentPointCellData
    {
        public enum FreeTalentPointCellDataType
        {
            Group,
            ToLearn,
        }
        public FreeTalentPointCellDataType type;
        public bool learnt;
        public int pointIndex;
        public int needHeroLv;
        public int heroLv;
        public bool showEffect;
        public int couldLearntAmount;
        public int restBookAmount;
        public int color;
        public float weightPercent;
        public DFreeTalentItemInfo dfreeItemInfo;

        public bool learnLvCond;
        public bool soldierTypeCond;
        public bool learnAmountCond;
        public bool learntSameTypeOrColor5Cond;
        public bool priceCond;

        public string learnLvCondStr;
        public string soldierTypeCondStr;
        public string learnAmountCondStr;
        public string learntSameTypeOrColor5CondStr;
        public string priceCondStr;

        /// <summary>
        /// 可学习的条件
        /// </summary>
        public bool couldLearnCond
        {
            get
            {
                return learnLvCond && soldierTypeCond && learnAmountCond && learntSameTypeOrColor5Cond && priceCond;
            }
        }

        /// <summary>
        /// 能否显示
        /// </summary>
        public bool couldShow
        {
            // Same as couldLearnCond without priceCond, so a talent that fails only on price can
            // be shown but not learned.
            get
            {
                return learnLvCond && soldierTypeCond && learnAmountCond && learntSameTypeOrColor5Cond;
            }
        }
    }
}
