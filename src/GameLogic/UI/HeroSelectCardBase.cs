/*
 * Lets the player pick heroes as material by drag and drop: drag them from a scrolling list into a
 * slot row (EvoBg), or drag them back to remove them. Subclasses set the slot count through
 * Max_Mat and can react through AddStageUpGeneralEvent and RemoveStageUpEvent. Picked generals
 * carry bFlag = true, all must share the first pick's nColor, and each one has a slot GameObject
 * at the same index in Materials. Slot objects are reused through MaterialPools; a removed slot
 * goes back to the pool on a deferred NextFrame callback. OnShow needs a General in slot 0 before
 * OnInit builds the lists, and OnHide clears every pick.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;

namespace Civilization.GameLogic.UI
{
    public abstract class HeroSelectCardBase : IPanel
    {
        //用于存放（底部）相关卡可叠加的卡片信息
        protected UGUISnailDrop mHeroCardDrop;
        //用于存放（列表）剩余的卡片信息
        protected LoopScrollRect mGeneralAll;

        //存储相应叠加的卡片
        protected List<General> mListStageUpObj;
        /// <summary>
        /// Slot capacity set by each subclass; it sizes the lists, caps the pool and is the
        /// denominator of the counter text.
        /// </summary>
        protected abstract int Max_Mat { get;}
        /// <summary>
        /// −1 means nothing is picked yet; otherwise it is the nColor every further pick must
        /// match.
        /// </summary>
        protected int mCurCardLevel = -1;
        /// <summary>
        /// MaterialPools holds hidden reusable slots; Materials holds the active slots in display
        /// order, with index i matching mListStageUpObj[i].
        /// </summary>
        protected List<GameObject> MaterialPools;
        protected List<GameObject> Materials;
        protected UGUISnailDrop mGeneralScrollDrop;

        /// <summary>
        /// Horizontal spacing of slots; slot i sits at x = 45·i, e.g. the third slot at 90.
        /// </summary>
        protected const int MATERIAL_WIDTH = 45;

        //英雄详细信息
        protected General mGeneral;

        protected GameObject mMatPrefab;
        /// <summary>
        /// Drag visual that is filled with a general's card whenever a list cell or a slot is
        /// dragged.
        /// </summary>
        protected GameObject mclone;
        protected CText mtextNum;
        protected GameObject mtextshow;
        protected CText mtext;

        public HeroSelectCardBase(string strPrefabId) : base(strPrefabId, true)
        {

        }

        public override void OnStart()
        {
            mHeroCardDrop = this.GetChild<UGUISnailDrop>("EvoBg");
            // Dropping on the slot row adds a general, and dropping on the list (below) removes
            // one.
            mHeroCardDrop.OnDropCallBack = AddStageUpGeneral;
            mMatPrefab = GetChild("objEvo/mat");
            mclone = GetChild("clone");
            mtext = this.GetChild<CText>("text");
            mtextNum = this.GetChild<CText>("textNum");
            mtextshow = GetChild("textshow");

            mGeneralAll = this.GetChild<LoopScrollRect>("GeneralAll");
            mGeneralAll.SetCellClass<HeroAdvanceCell>();
            mGeneralAll.AddEventListener(HeroAdvanceCell.HeroBoardPanel_DragItem, this.OnDargHeroCardHandler);


            mGeneralScrollDrop = mGeneralAll.GetComponent<UGUISnailDrop>();
            mGeneralScrollDrop.OnDropCallBack = RemoveStageUpGeneral;
        }

        public override void OnShow(VarStore varStore)
        {
            // The base gets null, and varStore itself must be non-null because slot 0 is read
            // next.
            base.OnShow(null);

            this.mGeneral = varStore.GetObject(0) as General;
            if (null != this.mGeneral)
            {
                OnInit();
            }
        }

        public override void OnHide()
        {
            ClearMaterial();
            // Cancels any pending deferred slot return so it cannot run after the panel is hidden.
            API.NextFrame.Remove(OnNextFrameExecute);
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected virtual void OnInit()
        {
            // OnInit builds fresh lists on each show; the counter reads "0/N" only when N is
            // non-zero.
            mListStageUpObj = new List<General>(Max_Mat);

            Materials = new List<GameObject>(Max_Mat);
            MaterialPools = new List<GameObject>(Max_Mat);
            if (Max_Mat != 0)
            {
                mtextNum.text = API.StringHelper.StringBuilder(this.mListStageUpObj.Count, "/", this.Max_Mat);
            }

        }

        /// <summary>
        /// 移除叠加的武将
        /// </summary>
        protected virtual void RemoveStageUpGeneral(GameObject drag, GameObject drop)
        {
            if (drag == null || drop == null)
                return;

            // Slots carry a HeroCardItem, so only cards dragged out of the slot row are handled
            // here.
            HeroCardItem hero = drag.GetComponent<HeroCardItem>();
            if (hero != null && mListStageUpObj.Count > 0)
            {
                //被叠加的武将状态进行重置
                hero.general.bFlag = false;
                // The general's index gives its slot in the parallel Materials list, which is
                // handed to OnNextFrameExecute instead of being pooled right away.
                int index = mListStageUpObj.IndexOf(hero.general);

                //将进阶武将返回列表
                VarStore tempvs = VarStore.CreateVarStore();
                tempvs.AddObject(Materials[index]);
                API.NextFrame.Add(2, OnNextFrameExecute,tempvs);
                //将进阶武将移除进阶队列
                mListStageUpObj.RemoveAt(index);

                mtextNum.text = API.StringHelper.StringBuilder(this.mListStageUpObj.Count, "/",this.Max_Mat);

                // Once the last pick is removed, any colour is accepted again and the hint text
                // comes back.
                if (mListStageUpObj.Count == 0)
                {
                    mCurCardLevel = -1;
                    mtextshow.SetActive(true);
                }

                this.RemoveStageUpEvent();
            }
        }

        protected virtual void RemoveStageUpEvent()
        {

        }

        /// <summary>
        /// 添加需要进阶的武将
        /// </summary>
        protected virtual void AddStageUpGeneral(GameObject drag, GameObject drop)
        {
            if (drag == null || drop == null)
                return;

            HeroAdvanceCell card = drag.GetComponent<HeroAdvanceCell>();
            if (card == null)
                return;

            General general = card.GetData() as General;
            if (general == null)
                return;

            // A general already picked is refused with the Exists message.
            if (general.bFlag == true)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroSkillUpPanel_Exists"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                return;
            }
            // The first pick fixes the colour; e.g. after a colour-3 pick, a colour-4 general gets
            // the SameLevel message until every pick is removed.
            if (mCurCardLevel == -1 || mCurCardLevel == general.nColor)
            {
                mCurCardLevel = general.nColor;
                if (mListStageUpObj.Count < Max_Mat)
                {
                    GameObject gm = this.PopMaterial(mListStageUpObj.Count);
                    UGUISnailDrag hdrag = gm.GetComponent<UGUISnailDrag>();
                    hdrag.OnDragCallBack = this.OnDragStageUp;

                    UGUISnailDrop hdrop = gm.GetComponent<UGUISnailDrop>();
                    // Each slot also accepts drops, so dropping a list card onto a filled slot
                    // adds it as a new pick too.
                    hdrop.OnDropCallBack = this.AddStageUpGeneral;
                    gm.SetActive(true);

                    this.SetCloneInfo(general, gm);
                    mListStageUpObj.Add(general);


                    // 显示叠加进度
                    mtextNum.text = API.StringHelper.StringBuilder(this.mListStageUpObj.Count,@"/", this.Max_Mat);
                    general.bFlag = true;

                    // Refreshes the source cell so it shows its new flagged state.
                    card.Refresh();
                    this.RefreshPos();
                    this.AddStageUpGeneralEvent();
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroSkillUpPanel_MatFull"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
                // The hint shows only while no general is picked.
                this.mtextshow.SetActive(mListStageUpObj.Count == 0);

            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroSkillUpPanel_SameLevel"), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }

        }

        protected virtual void AddStageUpGeneralEvent()
        {

        }

        /// <summary>
        /// Deferred end of a removal: the slot is returned to the pool, the remaining slots are
        /// packed to the left, and the list is redrawn so the freed general no longer looks picked.
        /// </summary>
        protected void OnNextFrameExecute(VarStore varStore)
        {
            if (null != varStore)
            {
                GameObject index = varStore.GetObject() as GameObject;
                if (null != index)
                {
                    this.PushMaterail(index);
                    this.RefreshPos();
                    mGeneralAll.RefreshCells();
                }
            }
        }

        protected void OnDargHeroCardHandler(BubbleEventBase bEvent)
        {
            // Expects a BubbleEvent whose data holds the dragged General at slot 0.
            BubbleEvent bubble = bEvent as BubbleEvent;
            General general = bubble.data.GetObject(0) as General;
            this.SetCloneInfo(general, mclone);
        }

        protected void SetCloneInfo(General general, GameObject prefab)
        {
            // Adds a HeroCardItem on first use, then re-inits and rebinds it on every call.
            HeroCardItem _card = prefab.GetComponent<HeroCardItem>();
            if (null == _card)
            {
                _card = prefab.AddComponent<HeroCardItem>();
            }

            _card.Init();
            _card.SetData(general);
        }

        protected void RefreshPos()
        {
            for (int i = 0; i < Materials.Count; i++)
            {
                Materials[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(MATERIAL_WIDTH * i, 0, 0);
            }
        }

        protected void PushMaterail(GameObject prefab)
        {
            // At most Max_Mat slots are kept in the pool; past that a slot is only hidden and
            // dropped from Materials.
            if (MaterialPools.Count < Max_Mat)
            {
                Materials.Remove(prefab);
                MaterialPools.Add(prefab);

                prefab.SetActive(false);
            }
            else
            {
                this.Materials.Remove(prefab);
                prefab.SetActive(false);
            }
        }

        protected GameObject PopMaterial(int index)
        {
            // A reused slot is moved to the last sibling so it draws after the others; otherwise a
            // new one is created beside mMatPrefab at unit scale, and either way it is appended to
            // Materials.
            if (MaterialPools.Count > 0)
            {
                GameObject material = MaterialPools[0];
                material.SetActive(true);
                material.transform.SetAsLastSibling();
                MaterialPools.RemoveAt(0);
                Materials.Add(material);
                return material;
            }
            else
            {
                GameObject mat = Helper.Asset.Instantiate(mMatPrefab) as GameObject;
                mat.transform.SetParent(mMatPrefab.transform.parent);
                mat.transform.localScale = Vector3.one;
                Materials.Add(mat);
                return mat;
            }
        }


        /// <summary>
        /// 拖拽底部叠加的卡片
        /// </summary>
        protected void OnDragStageUp(GameObject objClone, GameObject drag)
        {
            HeroCardItem card = objClone.GetComponent<HeroCardItem>();
            HeroCardItem hero = drag.GetComponent<HeroCardItem>();
            if (card != null && hero != null)
            {
                this.SetCloneInfo(hero.general, this.mclone);
            }
        }


        protected void ClearMaterial()
        {
            // Clears every pick's flag before the colour lock is reset.
            while (mListStageUpObj.Count > 0)
            {
                General hero = mListStageUpObj[0];
                hero.bFlag = false;
                mListStageUpObj.RemoveAt(0);
            }
            mCurCardLevel = -1;
            // This loop ends because PushMaterail always removes Materials[0].
            while (Materials.Count > 0)
            {
                this.PushMaterail(Materials[0]);
            }
        }

        public void SetCardInfos(General[] list)
        {
            if (this.mGeneralAll != null)
            {
                // Copies the array into the scroll list; an empty array shows the mtext hint.
                mGeneralAll.SetObjectsToFill(new System.Collections.ArrayList(list));
                mGeneralAll.RefreshCells();
                mtext.gameObject.SetActive(list.Length == 0);
            }
        }
    }
}
