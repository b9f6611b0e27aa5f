/*
 * Scene object for a region of the inner city that shows different content per RegionState: a
 * cloud while locked, an army NPC while it can be unlocked, and once unlocked it requests creation
 * of its chunks' plots and buildings and hides its own sprite. Init reads its settings and
 * resolves the model and cloud pools. OnModelLoad applies the current state and subscribes to
 * unlock records, whose changes re-run UpdateVisual. UpdateVisual first tears down what belongs to
 * other states, then builds the content for the current one.
 */
using UnityEngine;

using System;

using Civilization.Launch.Event;

using Civilization.Launch.Helpers;

using Civilization.Lanuch.Serializer;

using Civilization.GameLogic.Service;

using Civilization.GameLogic.Define;

using Civilization.GameLogic.Delegate;

using Civilization.GameLogic.ServerData;

using Civilization.Launch.Utils;

using Civilization.Launch.Utils.Character;

using Civilization.Launch.Utils.Character.Data;

using Civilization.Core.Pools;

using Civilization.Core.Var;

using Civilization.Core.Helpers;

using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public enum RegionState
    {
        NOTUNLOCK, // 未解锁
        CANUNLOCK,  //可以直接解锁
        UNLOCKED //已解锁
    };

    public sealed class RegionUnit : BaseBuildUint
    {
        [SerializeField]
        private int mRegionID;
        [SerializeField]
        private RegionState mRegionState;

        /// <summary>
        /// Pool key for the cloud shown over a locked region; an empty value means no cloud is
        /// created.
        /// </summary>
        string CloudEffectPath;

        /// <summary>
        /// NPC id created while the region is CANUNLOCK and removed in any other state.
        /// </summary>
        int mArmyID;

        GameObject CloudModel;

        /// <summary>
        /// Pool resolved in Init from strModelPath; SetModel pops from it and OnRemove pushes back
        /// to it.
        /// </summary>
        PrefabPools prefabPools;

        /// <summary>
        /// Pool resolved from CloudEffectPath that supplies and takes back CloudModel.
        /// </summary>
        PrefabPools yunPool;

        public RegionUnit()
           : base()
        {

        }

        /// <summary>
        /// Returns the region model and the current cloud instance to the pools they came from.
        /// </summary>
        public override void OnRemove()
        {
            if (prefabPools != null)
            {
                prefabPools.PushItem(mModel);
            }

            if (yunPool != null)
            {
                yunPool.PushItem(CloudModel);
            }
        }

        protected override void OnDestroy()
        {
            API.Event.Remove(EventDefine.UnLockAreaRecord_Change, UnLockAreaRecord_Change);

            base.OnDestroy();
        }

        /// <summary>
        /// Event data is a mode int, read only to advance past it, followed by an UnLockData. Any
        /// mode is accepted; only a state change for this region triggers UpdateVisual.
        /// </summary>
        private void UnLockAreaRecord_Change(GameLogic.Event.ObjectEvent oEvent)
        {

            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            oEvent.data.Position = 0;
            int eventid = oEvent.data.GetInt();

            UnLockData sUnLockArea = oEvent.data.GetObject() as UnLockData;

            if (sUnLockArea != null)
            {
                if (sUnLockArea.mRegionID.Equals(mRegionID) && sUnLockArea.mRegionState != mRegionState)
                {

                    mRegionState = sUnLockArea.mRegionState;
                    UpdateVisual();
                }
            }
        }

        /// <summary>
        /// For each chunk id in the region's config, fetches the chunk info and requests creation
        /// of its plot or building.
        /// </summary>
        private void CreatBuild()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    AreaInfoRecInfo areaInfo = mainCityDataService.GetRegionConfigInfo(GetRegionID());
                    if (areaInfo != null && areaInfo.ChunkList != null && areaInfo.ChunkList.Count > 0)
                    {
                        int mChunkindex = -1;
                        InnerCityChunkInfo mInnerCityChunkInfo = null;
                        for (int i = 0; i < areaInfo.ChunkList.Count; i++)
                        {
                            mChunkindex = areaInfo.ChunkList[i];
                            mInnerCityChunkInfo = mainCityDataService.GetInnerCityChunkInfo(mChunkindex);
                            if (mInnerCityChunkInfo != null)
                            {
                                CreatBuild(mInnerCityChunkInfo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UnlockDefault decides what is created: 0 sends CreatChunk with the chunk id, 1 or more
        /// sends CreatBuild with the chunk id and UnlockDefault, and negative values send nothing.
        /// E.g. UnlockDefault 3 on chunk 12 sends CreatBuild carrying 12 and 3.
        /// </summary>
        private void CreatBuild(InnerCityChunkInfo innerCityChunkInfo)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("CrateBuild 1"));
            if (innerCityChunkInfo == null)
            {
                return;
            }
            LogHelper.Log(API.StringHelper.StringBuilder("CrateBuild 2", "ChunkID:", innerCityChunkInfo.ChunkID, "ModelPath:", innerCityChunkInfo.ModelPath,
                         "UnlockDefault:", innerCityChunkInfo.UnlockDefault));

            if (innerCityChunkInfo.UnlockDefault < 1)
            {
                if (innerCityChunkInfo.UnlockDefault == 0)
                {
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddInt(innerCityChunkInfo.ChunkID);
                    API.Event.Send(EventDefine.CreatChunk, varstore);
                }
            }
            else
            {
                VarStore varstore = VarStore.CreateVarStore();
                varstore.AddInt(innerCityChunkInfo.ChunkID);
                varstore.AddInt(innerCityChunkInfo.UnlockDefault);
                API.Event.Send(EventDefine.CreatBuild, varstore);
            }
        }

        public int GetRegionID()
        {
            return mRegionID;
        }

        public RegionState GetRegionState()
        {
            return mRegionState;
        }

        public override BuildUintType GetBuildUintType()
        {
            return BuildUintType.Region;
        }
        /// <summary>
        /// VarStore order: a skipped int, position, model pool key, state, region id, cloud pool
        /// key and army id. The model path is used as a pool key as it is, with no style prefix.
        /// Layer, collider (off) and the Lower sort layer are set at once, and bInit lets
        /// UpdateVisual run.
        /// </summary>
        public override bool Init(Rect rect, VarStore varstore = null)
        {

            mBuildRect = rect;
            if (varstore != null)
            {
                varstore.Position = 0;
                int Index = varstore.GetInt();
                Vector3 vPos = varstore.GetVector3();
                strModelPath = varstore.GetString();
                prefabPools = API.GlobalPool.PopPool(strModelPath);
                mRegionState = (RegionState)varstore.GetInt();
                mRegionID = varstore.GetInt();
                CloudEffectPath = varstore.GetString();
                yunPool = API.GlobalPool.PopPool(CloudEffectPath);
                mArmyID = varstore.GetInt();

                SetPosition(vPos);
            }

            SetLayer();
            SetCollider(false);
            bInit = true;
            SetSpriteSortLayer("Lower");
            return true;
        }



        /// <summary>
        /// Takes the model only from the pool found in Init; there is no asset-load fallback, so
        /// OnLoadComplete may receive null.
        /// </summary>
        public override void SetModel(VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strModelPath))
            {
                OnModelLoad();
                return;
            }
            GameObject pTarget = null;
            if (prefabPools != null)
            {
                pTarget = prefabPools.PopItem();
            }
            OnLoadComplete(pTarget, varStore);
        }

        /// <summary>
        /// Applies the state before subscribing, so the first visual comes from Init's state and
        /// later ones from unlock records.
        /// </summary>
        protected override void OnModelLoad()
        {
            SetLayer();
            SetSpriteSortLayer("Lower");
            UpdateVisual();
            API.Event.Add(EventDefine.UnLockAreaRecord_Change, UnLockAreaRecord_Change);
        }

        private void UpdateVisual()
        {
            // Skipped until Init has run.
            if (!bInit)
            {
                return;
            }

            // Teardown runs with the new state already set, so it removes only what the new state
            // does not own.
            ClearModel();//清空模型

            switch (mRegionState)
            {
                case RegionState.NOTUNLOCK:
                    if (!string.IsNullOrEmpty(CloudEffectPath))
                    {
                        CreatCloud();//显示未解锁模型
                    }
                    break;
                case RegionState.CANUNLOCK:  //可以直接解锁  
                    if (API.SceneService.StateRunning<MainCitySceneService>())
                    {
                        MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                        if (mainCitySceneService != null)
                        {
                            VarStore varstore = VarStore.CreateVarStore();
                            varstore.AddInt(GetRegionID());
                            // The region id is passed along with the army NPC request.
                            mainCitySceneService.SceneHelper.CreatNpcObject(mArmyID, varstore);
                        }
                    }
                    break;
                case RegionState.UNLOCKED:  //已解锁
                    // Creation events are sent on every UpdateVisual in this state, i.e. on model
                    // load and on each change into UNLOCKED.
                    CreatBuild();
                    
                    if (mSprite != null && mSprite.sprite != null)
                    {
                        mSprite.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        /// <summary>
        /// Takes a cloud from yunPool, starts its Idle animation through a NoDirController over its
        /// NonoDirData, parents it at this region's origin with unit scale, and draws it on the
        /// Higher sorting layer.
        /// </summary>
        private void CreatCloud()
        {
            if (!bInit)
            {
                return;
            }

            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                // The state is checked again here so a cloud is only created while the region is
                // still locked.
                if (mainCitySceneService != null && mRegionState == RegionState.NOTUNLOCK)
                {
                    CloudModel = yunPool.PopItem();
                    if (CloudModel != null)
                    {
                        NonoDirData data = CloudModel.GetComponentInChildren<NonoDirData>();

                        SpriteRenderer spriteRenderer = CloudModel.GetComponentInChildren<SpriteRenderer>();
                        var controller = new NoDirController(data);
                        controller.Init();
                        CloudModel.transform.parent = transform;
                        CloudModel.transform.localPosition = Vector3.zero;
                        CloudModel.transform.localScale = Vector3.one;
                        controller.Play("Idle");
                        SetLayer();
                        spriteRenderer.sortingLayerName = "Higher";
                    }
                }
            }
        }
        /// <summary>
        /// Each part is removed only when the current state does not own it: the cloud unless
        /// NOTUNLOCK, the army NPC unless CANUNLOCK, and the sprite is shown again unless UNLOCKED.
        /// E.g. going from CANUNLOCK to UNLOCKED removes the army NPC and finds no cloud to clear.
        /// </summary>
        private void ClearModel()
        {
            if (mRegionState != RegionState.NOTUNLOCK)
            {

                if (CloudModel != null)
                {
                    yunPool.PushItem(CloudModel);
                    CloudModel = null;
                }
            }
            
            if (mRegionState != RegionState.CANUNLOCK)
            {
                if (API.SceneService.StateRunning<MainCitySceneService>())
                {
                    MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (mainCitySceneService != null)
                    {
                        mainCitySceneService.SceneHelper.RemoveNpcObject(mArmyID);
                    }
                }

            }
            
            if (mRegionState != RegionState.UNLOCKED)
            {
                if (mSprite != null && mSprite.sprite != null)
                {
                    mSprite.gameObject.SetActive(true);
                }
 
            }
        }
    }
}
