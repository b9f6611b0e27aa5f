/*
 * Scene object for a city plot. Init reads position, model path, lock flag and chunk id from a
 * VarStore; SetModel takes the model from the global pool named by its path or loads it; OnRemove
 * pushes it back to that pool. The collider is enabled only while the plot is locked.
 */
using UnityEngine;

using System;

using Civilization.Core.Pools;

using Civilization.Core.Var;

using Civilization.Launch.Utils;

using Civilization.Core.Helpers;

using Civilization.GameLogic.Define;

using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public sealed class ChunkUnit : BaseBuildUint
    {
        [SerializeField]
        private int mChunkID;

        /// <summary>
        /// Unlocked plots have their collider disabled, applied both in SetUnLock and when the
        /// model loads.
        /// </summary>
        [SerializeField]
        private bool bUnLock = false;
        public ChunkUnit()
        : base()
        {

        }
        public override BuildUintType GetBuildUintType()
        {
            return BuildUintType.Chunk;
        }
        public int GetChunkID()
        {
            return mChunkID;
        }

        public bool GetbUnLock()
        {
            return bUnLock;
        }

        public void SetUnLock(bool Unlock)
        {
            bUnLock = Unlock;
            SetCollider(!bUnLock);
        }
        /// <summary>
        /// VarStore order: a skipped int, position, model file name, unlock flag and chunk id. The
        /// path joins BuildModelPath, the current style name, a slash and the file name. Returns
        /// false.
        /// </summary>
        public override bool Init(Rect rect, VarStore varstore = null)
        {
            mBuildRect = rect;
            if (varstore != null)
            {
                varstore.Position = 0;
                int Index = varstore.GetInt();
                Vector3 vPos = varstore.GetVector3();
                strModelPath = API.StringHelper.StringBuilder(ResourceDefine.BuildModelPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", varstore.GetString());
                bUnLock = varstore.GetBool();
                mChunkID = varstore.GetInt();

                SetPosition(vPos);
            }
            bInit = true;
            return false;
        }
        /// <summary>
        /// Falls back to loading and instantiating the asset when the pool is missing or empty;
        /// OnLoadComplete receives null if that also fails.
        /// </summary>
        public override void SetModel(VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strModelPath))
            {
                OnModelLoad();
                return;
            }
            PrefabPools poolItem = API.GlobalPool.PopPool(strModelPath);
            GameObject pTarget = null;
            if (poolItem != null)
            {
                pTarget = poolItem.PopItem();
            }
            if (pTarget == null)
            {
                UnityEngine.Object oAsset = Helper.Asset.LoadAsset(strModelPath);
                if (oAsset != null)
                {
                    pTarget = Instantiate(oAsset) as GameObject;
                }
            }
            OnLoadComplete(pTarget, varStore);
        }

        protected override void OnModelLoad()
        {
            SetLayer();
            SetCollider(!bUnLock);
            SetSpriteSortLayer("Low");
        }

        /// <summary>
        /// Pushes only when both the pool and the model exist; otherwise the model is left as it
        /// is.
        /// </summary>
        public override void OnRemove()
        {
            PrefabPools poolItem = API.GlobalPool.PopPool(strModelPath);
            if (poolItem != null && mModel != null)
            {
                poolItem.PushItem(mModel);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
