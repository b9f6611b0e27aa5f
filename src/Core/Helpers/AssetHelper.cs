/*
 * Wraps an AssetSystem that it creates in its constructor and forwards synchronous, asynchronous,
 * scene and shader loads to it, returning null or doing nothing whenever that system is absent.
 * Update drives the system once per frame through IUpdate. Serializer assets get extra handling:
 * both the synchronous and the asynchronous paths hand out a clone made with Instantiate, and the
 * asynchronous path carries the caller's callback inside the VarStore until the load finishes. The
 * remaining members are thin wrappers over Unity's Resources calls and its object creation and
 * destruction calls.
 */
using System;
using UnityEngine;
using Civilization.Core.Asset;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.LoadUtils;

namespace Civilization.Core.Helpers
{
    public class AssetHelper : BaseHelper, IUpdate
    {
        /// <summary>
        /// Set once in the constructor and never reassigned in this class.
        /// </summary>
        private AssetSystem mAsset;

        public AssetHelper()
        {
            // The system is created, passed to Init, then told OnSystemCreate, in that order,
            // before any load can reach it.
            mAsset = AllocHelper.CreateVar<AssetSystem>();
            Init(mAsset);
            mAsset.OnSystemCreate();
        }

        public override void OnSystemDestroy()
        {
            base.OnSystemDestroy();
        }

        private void OnSerializerComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // Takes back the OnSerializerLoaded delegate that LoadSerializerAsync stored in the
            // VarStore. A null store here would throw, which LoadSerializerAsync prevents by
            // creating one when none is given.
            OnSerializerLoaded callback = varStore.PopVar().GetDelegate() as OnSerializerLoaded;
            Serializer serializer = oAsset as Serializer;
            if (serializer != null)
            {
                // The callback receives a clone, so the loaded asset itself is not modified. If
                // the asset is not a Serializer, the callback still runs with null.
                serializer = Serializer.Instantiate(serializer);
            }

            // The callback is skipped when it is null or when SafeHelper.IsTargetValid rejects its
            // target.
            if (callback != null && SafeHelper.IsTargetValid(callback.Target))
            {
                callback(strFileName, serializer, varStore);
            }
        }

        //每一帧更新资源
        public void Update()
        {
            if (mAsset != null)
            {
                mAsset.OnSystemUpdate();
            }
        }

        //同步加载
        public UnityEngine.Object LoadAsset(string strFileName, VarStore varStore = null)
        {
            if (mAsset != null)
            {
                return mAsset.LoadAsset(strFileName, varStore);
            }
            return null;
        }

        public Shader LoadShader(string shaderName)
        {
            if (mAsset != null)
            {
                return mAsset.LoadShader(shaderName);
            }
            return null;
        }

        //加载当前目录下的工程文件夹中所有 Sprite类型
	    public Sprite[] LoadAllSpriteAsset(string strFilePath, VarStore varStore = null)
        {
            if (mAsset != null)
            {
                return mAsset.LoadAllSpriteAsset(strFilePath, varStore);
            }
            return null;
        }

        //加载当前目录下的工程文件夹中所有 某个类型
        public T[] LoadAllAsset<T>(string strFileName, VarStore varStore = null) where T : UnityEngine.Object
        {
            if (mAsset != null)
            {
                return mAsset.LoadAllAsset<T>(strFileName, varStore);
            }          
            return null;
        }

        public T LoadAsset<T>(string strFileName, VarStore varStore = null) where T : UnityEngine.Object
        {
            if (mAsset != null)
            {
                return mAsset.LoadAsset<T>(strFileName, varStore);
            }
            return null;
        }

        public void LoadSceneAsync(int sceneIndex, SceneLoadCallback callBack)
        {
            if (mAsset != null)
            {
                mAsset.LoadSceneAsync(sceneIndex, callBack);
            }
        }
        //异步加载
        public void LoadAssetAsync(string strFileName, AssetCallback callback, VarStore varStore = null)
        {
            if (mAsset != null)
            {
                mAsset.LoadAssetAsync(strFileName, callback, varStore);
            }
            
        }

        public void LoadAssetAsync<T>(string strFileName, AssetCallback callback, VarStore varStore = null) where T : UnityEngine.Object
        {
            if (mAsset != null)
            {
                mAsset.LoadAssetAsync<T>(strFileName, callback, varStore);
            }
        }
	    //异步加载
	    public AsyncOperation LoadAssetAsyncProgress(string strFileName, AssetCallback callback, VarStore varStore,
	        ref ResLoader.AsyncType asyncType)
	    {
	        if (mAsset != null)
	        {
	            // asyncType is passed by ref, so any value the asset system writes to it reaches
	            // the caller.
	            return mAsset.LoadAssetAsyncProgress(strFileName, callback, varStore, ref asyncType);

	        }
            return null;
	    }

        public void UnLoadAsset(UnityEngine.Object assetToUnload)
        {
            if (assetToUnload != null)
            {
                // A null argument is ignored rather than passed to Resources.UnloadAsset.
                Resources.UnloadAsset(assetToUnload);
            }
        }
	    public void UnloadUnusedAssets()
	    {
	        Resources.UnloadUnusedAssets();
	    }
        //加载序列化文件
        public Serializer LoadSerializer(string strSerializerName, VarStore varStore = null)
        {
            if (mAsset != null)
            {
                UnityEngine.Object oAsset = mAsset.LoadAsset(strSerializerName, varStore);
                if (oAsset != null)
                {
                    // Returns null both when nothing loads and when the asset is not a Serializer.
                    // Otherwise the caller owns a fresh clone, which UnLoadSerializer destroys.
                    Serializer oSerializer = oAsset as Serializer;
                    if (oSerializer != null)
                    {
                        oSerializer = Serializer.Instantiate(oSerializer);
                        return oSerializer;
                    }
                }
            }
            return null;
        }

        public void LoadSerializerAsync(string strSerializerName, OnSerializerLoaded onSerializerLoaded, VarStore varStore = null)
        {
            if (varStore == null)
            {
                varStore = VarStore.CreateVarStore();
            }
            // The callback rides in the VarStore and is popped again in OnSerializerComplete once
            // the asynchronous load reports back.
            varStore.AddDelegate(onSerializerLoaded);
            LoadAssetAsync(strSerializerName, OnSerializerComplete, varStore);
        }

        public void UnLoadSerializer(Serializer serializer)
        {
            Destroy(serializer);
        }

        //创建克隆物体
        public UnityEngine.Object Instantiate(UnityEngine.Object oPrefab)
        {
            return UnityEngine.Object.Instantiate(oPrefab);
	    }
	    //创建克隆物体
	    public UnityEngine.Object Instantiate(UnityEngine.Object oPrefab,Transform parent)
	    {
	        return UnityEngine.Object.Instantiate(oPrefab,parent);
	    }

        public UnityEngine.Object Instantiate(UnityEngine.Object oPrefab, Vector3 postion, Quaternion rotation)
        {
            // Unlike the other Instantiate overloads, this one logs a warning and returns null
            // instead of letting an exception escape. IPanel uses it for asynchronously loaded
            // panels.
            try
            {
                return UnityEngine.Object.Instantiate(oPrefab, postion, rotation);
            }
            catch (Exception e)
            {
                LogHelper.LogWarning("AssetHelper::Instantiate = ", e.Message, " oPrefab = ", oPrefab);
                return null;
            }
        }

        public void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        public void DestroyImmediate(UnityEngine.Object obj)
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }
    }
}
