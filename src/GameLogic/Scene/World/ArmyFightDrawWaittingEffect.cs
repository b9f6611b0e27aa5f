/*
 * Shows a fight in which armies wait around one map point. Once both prefab pools have loaded, it
 * pops a fight effect and a smoke effect and parents them under its own GameObject; Disabled
 * returns them. CreateArmy adds one ArmyFightDrawModel per army id and places it on the free stand
 * slot nearest the army's previous position. With all eight slots taken, the model is kept
 * unplaced until RemoveArmy frees a slot and hands it to a waiting model. Removing the last army
 * calls Dead, and Start, Stop and Destroy forward to every model.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.GameLogic.Service;
using Civilization.Launch.Define;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Scene.World
{
    public class ArmyFightDrawWaittingEffect : SingleEffect
    {
        private ArmyFightDrawWaittingPool fightPool;
        private ArmyFightPool armyfightPool;
        private GameObject mEffect;
        private GameObject mSmokeEffect;

        /// <summary>
        /// Holds placed and waiting models alike, in the order they were created.
        /// </summary>
        private List<ArmyFightDrawModel> mArmies = new List<ArmyFightDrawModel>();
        public ArmyFightDrawWaittingEffect(string id)
            : base(id, -1)
        {
            fightPool = Core.Helpers.Helper.Pool.Create<ArmyFightDrawWaittingPool>("ArmyFightDrawWaittingPool");
            armyfightPool = Core.Helpers.Helper.Pool.Create<ArmyFightPool>("ArmyFightPool");
            // Activates at once only when both pools are ready; otherwise it subscribes to
            // whichever pool is still loading.
            if (fightPool.Loaded && armyfightPool.Loaded)
            {
                Actived();
            }
            else
            {
                if (!fightPool.Loaded)
                    fightPool.AddEventListener(AutoPrefabEvent.POOL_CREATE_COMPLETE, OnPoolCreateComplete);
                if (!armyfightPool.Loaded)
                    armyfightPool.AddEventListener(AutoPrefabEvent.POOL_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        /// <summary>
        /// Each completion unsubscribes from the pool that sent it, but activation waits until both
        /// are loaded: with two pools pending, the first event only unsubscribes and the second
        /// activates.
        /// </summary>
        void OnPoolCreateComplete(BubbleEventBase bEvent)
        {
            AutoPrefabEvent e = bEvent as AutoPrefabEvent;
            if (e != null && e.pool != null)
            {
                if (fightPool.Loaded && armyfightPool.Loaded)
                {
                    Actived();
                }
                e.pool.RemoveEventListener(AutoPrefabEvent.POOL_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        public override void Start()
        {
            base.Start();

            for (int i = 0; i < this.mArmies.Count; i++)
            {
                ArmyFightDrawModel item = this.mArmies[i];
                if (item != null)
                {
                    item.Start();
                }
            }
        }

        public override void Stop()
        {
            base.Stop();

            for (int i = 0; i < this.mArmies.Count; i++)
            {
                ArmyFightDrawModel item = this.mArmies[i];
                if (item != null)
                {
                    item.Stop();
                }
            }
        }

        protected override void Actived()
        {
            // The null check on mEffect keeps a repeated Actived from popping a second instance.
            if (fightPool != null && this.mEffect == null && fightPool.Loaded)
            {
                this.mEffect = fightPool.PopItem();
                if (this.mEffect != null && gameObject != null)
                {
                    mEffect.transform.localScale = Vector3.one;
                    // SetParent with false keeps the unit local scale just set instead of
                    // adjusting it to the parent.
                    mEffect.transform.SetParent(gameObject.transform, false);
                    //特效特殊，未走特效池层级设置，特殊处理特效Layer
                    SetLayer(this.mEffect);
                }
            }

            if (armyfightPool != null && this.mSmokeEffect == null && armyfightPool.Loaded)
            {
                this.mSmokeEffect = armyfightPool.PopItem();
                if (this.mSmokeEffect != null && gameObject != null)
                {
                    mSmokeEffect.transform.localScale = Vector3.one;
                    mSmokeEffect.transform.SetParent(gameObject.transform, false);
                    //特效特殊，未走特效池层级设置，特殊处理特效Layer
                    SetLayer(this.mSmokeEffect);
                }
            }
        }

        /// <summary>
        /// Puts every MeshRenderer found by GetComponentsInChildren, which skips inactive children,
        /// on the effect sorting layer.
        /// </summary>
        private void SetLayer(GameObject obj)
        {
            MeshRenderer[] meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                meshRenderers[i].sortingLayerName = LayerSetting.GetEffectRenderLayerName();
            }
        }

        protected override void Disabled()
        {
            // Items go back to their pools and the fields are cleared, so a later Actived pops new
            // ones.
            if (fightPool != null && this.mEffect != null && fightPool.Loaded)
            {
                fightPool.PushItem(this.mEffect);
                this.mEffect = null;
            }

            if (armyfightPool != null && this.mSmokeEffect != null && armyfightPool.Loaded)
            {
                armyfightPool.PushItem(this.mSmokeEffect);
                this.mSmokeEffect = null;
            }
        }

        public override void Destroy()
        {
            // Pooled effects are returned first, then each army model is destroyed, then this
            // effect's GameObject, then the base.
            Disabled();
            for (int i = 0; i < mArmies.Count; i++)
            {
                ArmyFightDrawModel item = mArmies[i];
                if (item != null)
                {
                    item.Destroy();
                }
            }
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
            base.Destroy();
        }

        private class StandPos
        {
            public bool used;
            public Vector3 position;         //站位位置
            public int index;            //站位index
            public StandPos(int index, Vector3 pos)
            {
                this.index = index;
                this.position = pos;
            }
        }

        /// <summary>
        /// Eight slots 230 units from the effect origin, on the axes and diagonals. Each index
        /// equals its array position, which RemoveArmy relies on when it frees
        /// mStandPos[army.Index].
        /// </summary>
        private StandPos[] mStandPos = new StandPos[]{
            new StandPos(0, new Vector3(230, 0)),
            new StandPos(1, new Vector3(-230, 0)),
            new StandPos(2, new Vector3(0, 230)),
            new StandPos(3, new Vector3(0, -230)),
            new StandPos(4, new Vector3(230, 230)),
            new StandPos(5, new Vector3(-230, -230)),
            new StandPos(6, new Vector3(-230, 230)),
            new StandPos(7, new Vector3(230, -230))
            };

        /// <summary>
        /// 尝试获取军队
        /// </summary>
        /// <param name="armyId"></param>
        /// <param name="army"></param>
        /// <returns></returns>
        private bool TryGetArmy(string armyId, ref ArmyFightDrawModel army)
        {
            // Returns the first model with a matching id; army is left unchanged on a miss.
            for (int i = 0; i < mArmies.Count; i++)
            {
                if (mArmies[i].armyId == armyId)
                {
                    army = mArmies[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 创建军队模型
        /// </summary>
        /// <param name="worldFightState"></param>
        public void CreateArmy(WorldFightState worldFightState)
        {
            ArmyFightDrawModel army = null;
            // A second state for an id already listed is ignored.
            if (!TryGetArmy(worldFightState.armyId, ref army))
            {
                //创建新的军队模型
                army = new ArmyFightDrawModel(gameObject.transform, worldFightState);

                //放到空的站位上
                StandPos pos = GetNearestStandPos(army.prevPos);
                // With every slot used the model is still listed but stays uncreated until a slot
                // frees.
                if (pos != null)
                {
                    army.Create(pos.position, pos.index);
                }

                mArmies.Add(army);
            }
        }

        /// <summary>
        /// 移除战斗状态的军队模型
        /// </summary>
        /// <param name="worldFightState"></param>
        public void RemoveArmy(WorldFightState worldFightState)
        {
            ArmyFightDrawModel army = null;
            if (TryGetArmy(worldFightState.armyId, ref army))
            {
                RemoveArmy(army);
            }
        }

        /// <summary>
        /// 移除军队模型
        /// 会自动把其他等待中的模型放到此模型的位置上
        /// </summary>
        /// <param name="army"></param>
        private void RemoveArmy(ArmyFightDrawModel army)
        {
            if (mArmies.Contains(army))
            {
                if (army.Created)
                {
                    // Only a placed model owns a slot, so only its slot is released.
                    mStandPos[army.Index].used = false;
                }
                mArmies.Remove(army);
                army.Destroy();
            }

            //把等待中的模型放到此模型的站位
            for (int i = 0; i < mArmies.Count; i++)
            {
                // This pass runs whether or not the army was found. Waiting models are tried in
                // list order, so when one slot frees the earliest waiting model takes it and the
                // rest stay unplaced.
                if (!mArmies[i].Created)
                {
                    StandPos pos = GetNearestStandPos(mArmies[i].prevPos);
                    if (pos != null)
                    {
                        mArmies[i].Create(pos.position, pos.index);
                    }
                }
            }

            //所有军队模型都移除后 关闭此effect
            if (mArmies.Count <= 0)
            {
                // Empty after a removal, the effect ends itself through Dead.
                Dead();
            }
        }


        protected override void Dead()
        {
            base.Dead();
        }

        /// <summary>
        /// 寻找离指定位置最近的站位
        /// </summary>
        /// <returns></returns>
        private StandPos GetNearestStandPos(Vector3 pos)
        {
            // A zero previous position is treated as none, so the search measures from the
            // effect's own position. The axis slots (230 away) then beat the diagonals (about 325
            // away), and slot 0 wins the tie.
            if (pos == Vector3.zero)
            {
                pos = gameObject.transform.localPosition;
            }

            StandPos curstand = null;
            float dist = float.MaxValue;

            for (int i = 0; i < mStandPos.Length; i++)
            {
                StandPos p = mStandPos[i];
                if (!p.used)
                {
                    // The Vector2 drops z, so the slot is measured with z = 0.
                    Vector2 curPos = gameObject.transform.localPosition + p.position;
                    float curser = Vector3.Distance(curPos, pos);
                    // Strict less-than keeps the lowest index on equal distances.
                    if (curser < dist)
                    {
                        dist = curser;
                        curstand = p;
                    }
                }
            }

            if (curstand != null)
            {
                // The slot is claimed here, so each call reserves it even if the caller does not
                // use it.
                curstand.used = true;
            }

            return curstand;
        }
    }
}
