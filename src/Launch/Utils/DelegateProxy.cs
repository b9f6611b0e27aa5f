/*
 * Holds one shared set of replaceable delegate slots through which launch-layer code reaches asset
 * loading, instancing and shader lookup. Each Set method stores one delegate, and the matching On
 * or Load method calls it when present; when a slot is empty the call returns null or does
 * nothing, so calls made before binding produce no result.
 */
using System;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using UnityEngine;

namespace Civilization.Launch.Utils
{
    /// <summary>
    /// The services of the game layer that launch-layer code calls. The game layer binds them at
    /// start (InvertToLaunchDelegate.SetDelegate); until then loads give null and nothing happens.
    /// </summary>
    public class DelegateProxy
    {
        private static DelegateProxy mInstance;

        /// <summary>
        /// Created on first access; every later access returns that same object, so bindings made
        /// through any caller are seen by all.
        /// </summary>
        public static DelegateProxy Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new DelegateProxy();
                }
                return mInstance;
            }
        }

        public delegate UnityEngine.Object LoadAssetProxy(string strFileName, VarStore varStore);
        public delegate void AsyncLoadAssetProxy(string strFileName, AssetCallback callback, VarStore varStore);
        public delegate UnityEngine.Object InstanceProxy(UnityEngine.Object oPrefab, Vector3 position, Quaternion rotation);
        public delegate Sprite[] GetSpritesProxy(string strFilePath, VarStore varStore);

        private Func<string, string> mGetUIString;
        private Func<int, string> mResourceHeadPath;
        private LoadAssetProxy mLoadAsset;
        private Func<string, Shader> mLoadShader;
        private AsyncLoadAssetProxy mAsyncLoadAsset;
        /// <summary>
        /// Holds the instancing delegate, apart from the static mInstance field that holds the
        /// shared DelegateProxy.
        /// </summary>
        private InstanceProxy mInstance2;
        private GetSpritesProxy mGetSprites;
        private Action<string> mPlayUISound;
        private Action<string> mBillingLanguage;
        private Func<bool> mGetViewDistance;

        /// <summary>
        /// Each setter replaces its slot outright, so the last call wins; passing null empties it,
        /// and OnLoadAsset, OnAsyncLoadAsset, OnInstantiateAsset and LoadShader then fall back to
        /// null or no action.
        /// </summary>
        public void SetGetUIStringProxy(Func<string, string> proxy) { mGetUIString = proxy; }

        public void SetResourceHeadPath(Func<int, string> proxy) { mResourceHeadPath = proxy; }

        public void SetLoadAssetProxy(LoadAssetProxy proxy) { mLoadAsset = proxy; }

        public void SetLoadShaderProxy(Func<string, Shader> proxy) { mLoadShader = proxy; }

        public void SetAsyncLoadAsset(AsyncLoadAssetProxy proxy) { mAsyncLoadAsset = proxy; }

        public void SetInstanceProxy(InstanceProxy proxy) { mInstance2 = proxy; }

        public void SetGetSpritesProxy(GetSpritesProxy proxy) { mGetSprites = proxy; }

        public void SetPlayUISound(Action<string> proxy) { mPlayUISound = proxy; }

        public void SetBillingLanguageProxy(Action<string> proxy) { mBillingLanguage = proxy; }

        public void SetGetViewDistanceProxy(Func<bool> proxy) { mGetViewDistance = proxy; }

        /// <summary>
        /// varStore defaults to null and is passed on unchanged; a null result means either nothing
        /// is bound or the bound loader itself gave null, and callers cannot tell which.
        /// </summary>
        public UnityEngine.Object OnLoadAsset(string strFileName, VarStore varStore = null)
        {
            return mLoadAsset != null ? mLoadAsset(strFileName, varStore) : null;
        }

        /// <summary>
        /// With nothing bound the callback is never invoked, so a caller waiting on it gets no
        /// signal at all.
        /// </summary>
        public void OnAsyncLoadAsset(string strFileName, AssetCallback callback, VarStore varStore)
        {
            if (mAsyncLoadAsset != null)
            {
                mAsyncLoadAsset(strFileName, callback, varStore);
            }
        }

        public UnityEngine.Object OnInstantiateAsset(UnityEngine.Object oPrefab, Vector3 position, Quaternion rotation)
        {
            // Without a bound delegate no object is made from oPrefab and null comes back.
            return mInstance2 != null ? mInstance2(oPrefab, position, rotation) : null;
        }

        public Shader LoadShader(string shaderName)
        {
            return mLoadShader != null ? mLoadShader(shaderName) : null;
        }
    }
}
