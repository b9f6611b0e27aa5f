/*
 * Lazily created MonoBehaviour singleton that collects load requests as pooled SyncLoadUnit
 * objects. It lives on a GameObject named SyncLoad that survives scene changes. Load fills a unit
 * with the file name, the local callback, the caller's AssetCallback and VarStore, and appends it
 * to mWaitSyncLoadUni; nothing in this type starts the load itself. A unit reports a result
 * through Call, which forwards all four values to its OnResourceLoadCallBack, and is recycled
 * through Destroy into a pool sized 5.
 */
using UnityEngine;
using Civilization.Launch.Delegate;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using System;
using Civilization.Core.Var;

namespace Civilization.Core.Asset
{   
    public class ResourceLoadSync : MonoBehaviour 
    {
        /// <summary>
        /// Created on first access to Instance; later accesses reuse it.
        /// </summary>
        private static ResourceLoadSync instance = null;
        public delegate void OnResourceLoadCallBack(string filename, UnityEngine.Object o, AssetCallback assetcall, VarStore varStore);
        private List<SyncLoadUnit> mWaitSyncLoadUni = AllocHelper.CreateList<SyncLoadUnit>(0);
        public class SyncLoadUnit
        {
            public string strFileName = string.Empty;

            public OnResourceLoadCallBack callback;
            public AssetCallback assetcall;
            public VarStore varStore;

            public void Call(UnityEngine.Object o)
            {
                // The callback is skipped when SafeHelper rejects its target.
                if (callback != null && SafeHelper.IsTargetValid(callback.Target))
                {
                    callback(strFileName, o, assetcall, varStore);
                }
            }

            public void Destroy()
            {
                callback = null;
                assetcall = null;
                if (varStore != null)
                {
                    varStore = null;
                }
                // strFileName is not reset here; the next Load that reuses the unit overwrites it.
                CollectVar(this);
            }

            private static Core.Var.VarHelper mVarStores = new Core.Var.VarHelper(typeof(SyncLoadUnit), 5);

            public static SyncLoadUnit CreateVar()
            {
                return mVarStores.CreateVar() as SyncLoadUnit ;
            }

            public static void CollectVar(SyncLoadUnit unit)
            {
                mVarStores.CollectVar(unit);
            }
        }
        public static ResourceLoadSync Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject goEvent = new GameObject("SyncLoad");
                    instance = goEvent.AddComponent<ResourceLoadSync>();
                    // Without this the holder would be destroyed by the next single-mode scene
                    // load, and Instance would then create a new one.
                    GameObject.DontDestroyOnLoad(goEvent);
                }
                return instance;
            }
        }

        public void Load(string filename, OnResourceLoadCallBack Localcallback, AssetCallback assetcall, VarStore varStore)
        {
            SyncLoadUnit newUnit = SyncLoadUnit.CreateVar();
            newUnit.strFileName = filename;
            newUnit.varStore = varStore;
            newUnit.callback = Localcallback;
            newUnit.assetcall = assetcall;
            mWaitSyncLoadUni.Add(newUnit);
        }
    }
}
