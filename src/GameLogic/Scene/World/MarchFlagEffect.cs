/*
 * Shows a march flag on a world map tile in one of three side variants, each drawn from its own
 * pool. ChangeState rebuilds the flag when side, grid type or tile changes, or when the current
 * instance is missing or hidden. If the pool is not loaded yet, the rebuild waits for its
 * PREFAB_CREATE_COMPLETE event. Actived pops an instance, restarts its EffectWatcher, starts a
 * Stand animation facing up and places the flag at the tile. Disabled returns the instance to its
 * pool and clears the side.
 */
using UnityEngine.UI.Extends;
using Civilization.Core.Pools;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Define;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class MarchFlagEffect : DynamicEffect
    {
        public enum Side
        {
            NULL = 0,
            Mine = 1,
            Alliance = 2,
            Enemy = 3
        }

        public Side mSide { get; private set; }
        public int mGridType { get; private set; }
        public Vector3 mTilePos { get; private set; }

        public MarchFlagEffect(string id, Side s, int grid, Vector3 pos) : base(id, -1)
        {
            // The first ChangeState always rebuilds because mEffect is still null; these resets
            // only give the fields a known value beforehand.
            mSide = Side.NULL;
            mGridType = 0;
            mTilePos = Vector3.zero;
            ChangeState(s, grid, pos);
        }

        public void ChangeState(Side sideType, int grid, Vector3 pos)
        {
            // An instance that exists but has been deactivated also forces a rebuild, so the flag
            // comes back on the next call even with the same state.
            if (mSide != sideType || mGridType != grid || mTilePos != pos || mEffect == null || mEffect.activeSelf == false)
            {
                // Disabled clears mSide, so it must run before the new side is stored.
                Disabled();
                mGridType = grid;
                mSide = sideType;
                mTilePos = pos;
                prefabPools = GetPools(mSide);
                if (prefabPools.Loaded)
                {
                    Actived();
                }
                else
                {
                    prefabPools.AddEventListener((uint)BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
                }
            }
        }

        public void ResetEffect()
        {
            if (mEffect != null)
            {
                EffectWatcher watcher = mEffect.GetComponent<EffectWatcher>();
                if (watcher != null)
                {
                    watcher.ResetEffect();
                }
            }
        }

        private AutoPrefabPools GetPools(Side result)
        {
            switch (result)
            {
                case Side.Mine:
                    return Helper.Pool.Create<MyMarchFlagPool>("MyMarchFlagPool");
                case Side.Alliance:
                    return Helper.Pool.Create<AllianceMarchFlagPool>("AllianceMarchFlagPool");
                case Side.Enemy:
                // Enemy and any other value, NULL included, use the enemy pool.
                default:
                    return Helper.Pool.Create<EnemyMarchFlagPool>("EnemyMarchFlagPool");
            }
        }

        private void OnPoolCreateComplete(BubbleEventBase bEvent)
        {
            var cEvent = bEvent as AutoPrefabEvent;
            if (cEvent != null)
            {
                Actived();
                prefabPools.RemoveEventListener((uint)BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        protected override void Actived()
        {
            if (null != prefabPools)
            {
                if (mEffect == null && prefabPools.Loaded)
                {
                    mEffect = prefabPools.PopItem();

                    if (mEffect != null)
                        {
                        if (gameObject != null)
                            {
                            var watcher = mEffect.GetComponent<EffectWatcher>();
                            if (watcher != null)
                            {
                                watcher.ResetEffect();
                            }

                            var controlData = mEffect.GetComponent<CharacterData>();
                            if (controlData != null)
                            {
                                // The controller exists only for this call: it turns the flag's
                                // CharacterData to face up and play Stand.
                                var flagController = new SingleDirNpcController(controlData);
                                flagController.Init();
                                flagController.direction = GameDefine.Direction.Up;
                                flagController.Play("Stand");
                            }

                            mEffect.transform.SetParent(gameObject.transform, false);

                            mEffect.transform.localRotation = Quaternion.Euler(0, 0, 45);

                            if (mGridType == 1)
                            {
                                mEffect.transform.localScale = new Vector3(300, 300, 300);
                            }
                            else
                            {
                                mEffect.transform.localScale = new Vector3(300, 300, 300);
                            }

                            // The stored tile x and y are truncated to ints and z is ignored. The
                            // resulting UI position goes to SetLocalPosition, while the flag's own
                            // localPosition below is set separately.
                            Vector3 vPos = WorldMapManager.Instance.TileMap.GetUIPosByData((int)mTilePos.x, (int)mTilePos.y);
                            SetLocalPosition(vPos);

                            Vector3 vOffset = Vector3.zero;
                            // The offsets are fixed per side and grid type. Mine uses the same
                            // offset for both grid types, and Side.NULL leaves the flag at zero.
                            if (mGridType == 1)
                            {
                                switch (mSide)
                                {
                                    case Side.Mine:
                                        vOffset = new Vector3(-92, 101, 0);
                                        break;
                                    case Side.Alliance:
                                        vOffset = new Vector3(-141, 52, 0);
                                        break;
                                    case Side.Enemy:
                                        vOffset = new Vector3(-25, 168, 0);
                                        break;
                                }
                            }
                            else
                            {
                                switch (mSide)
                                {
                                    case Side.Mine:
                                        vOffset = new Vector3(-92, 101, 0);
                                        break;
                                    case Side.Alliance:
                                        vOffset = new Vector3(-161, 32, 0);
                                        break;
                                    case Side.Enemy:
                                        vOffset = new Vector3(-12, 181, 0);
                                        break;
                                }
                            }
                            mEffect.transform.localPosition = vOffset;
                        }
                    }
                }
            }
        }

        protected override void Disabled()
        {
            // Because mSide is reset here, a later ChangeState with the previous side still counts
            // as a change.
            mSide = Side.NULL;
            if (null != prefabPools)
            {
                // While the pool is still loading nothing has been popped, so there is nothing to
                // push.
                if (mEffect != null && prefabPools.Loaded)
                {
                    prefabPools.PushItem(mEffect);
                    mEffect = null;
                }
            }

            if(mFlagController != null)
            {
                mFlagController.Destroy();
            }
        }

        public override void Destroy()
        {
            Disabled();
            if (gameObject != null)
            {
                Object.Destroy(gameObject);
            }
            base.Destroy();
        }


        UnityEngine.GameObject mEffect = null;
        AutoPrefabPools prefabPools;
        SingleDirNpcController mFlagController;
    }
}
