/*
 * Shows one world-map weather effect by loading a prefab from the world-map effect folder
 * asynchronously and parenting the spawned object under the main camera. Start either reactivates
 * the object already spawned or begins the load. Stop hides the object and Destroy removes it, and
 * both do nothing before the load has finished. The camera is looked up in the constructor and
 * again in the load callback, so a camera that appears later is still used. The object is only
 * assigned when the asynchronous load completes, so calling Start twice before then starts two
 * loads.
 */
using UnityEngine;
using Civilization.GameLogic.Define;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 天气管理器（雨，雪，晴朗等天气特效）
    /// </summary>
    public class WeatherManager
    {
        #region Private Enum

        /// <summary>
        /// 天气类型
        /// </summary>
        public enum WeatherType
        {
            /// <summary>
            /// Each value corresponds to one of the three path fields below.
            /// </summary>
            Rain,
            Snow,
            Sunny
        }

        #endregion

        #region Private Var

        /// <summary>
        /// 当前相机
        /// </summary>
        private GameObject camera;

        /// <summary>
        /// 节点内容 
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// 节点内容地址
        /// </summary>
        private readonly string SnowPath = API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "Snow");

        /// <summary>
        /// Each path is built once per instance by joining the shared world-map effect folder with
        /// the prefab name.
        /// </summary>
        private readonly string RainPath = API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "Rain");

        private readonly string SunnyPath = API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "Sunny");

        #endregion

        #region Public Method

        /// <summary>
        /// 构造
        /// </summary>
        public WeatherManager()
        {
            // If there is no main camera yet, camera stays null and OnLoadComplete tries the
            // lookup again.
            if (API.Camera.MainCamera != null)
            {
                camera = API.Camera.MainCamera.gameObject;
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            // An existing object is reused; a new load only starts while gameObject is still null.
            if(gameObject != null)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                Create();
            }
        }

        private void Create()
        {
            // The switch expression is the constant Sunny, so only the Sunny branch runs and the
            // rain and snow paths are not loaded here.
            switch (WeatherType.Sunny)
            {
                case WeatherType.Rain:
                    Helper.Asset.LoadAssetAsync(RainPath, OnLoadComplete);
                    break;
                case WeatherType.Snow:
                    Helper.Asset.LoadAssetAsync(SnowPath, OnLoadComplete);
                    break;
                case WeatherType.Sunny:
                    Helper.Asset.LoadAssetAsync(SunnyPath, OnLoadComplete);
                    break;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (gameObject != null && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            if (gameObject != null)
            {
                // The field is not cleared here. Once Unity has destroyed the object, its
                // overloaded equality makes the field compare equal to null, so a later Start
                // loads a new copy.
                GameObject.Destroy(gameObject);
            }
        }

        #endregion

        #region Private Method

        private void OnLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // A null asset leaves gameObject null, so the next Start tries the load again.
            if (oAsset != null)
            {
                // The clone of the loaded prefab replaces any earlier reference held in
                // gameObject.
                gameObject = Helper.Asset.Instantiate(oAsset) as GameObject;
                if (camera == null && API.Camera.MainCamera != null)
                {
                    camera = API.Camera.MainCamera.gameObject;
                }
                // Parenting with worldPositionStays false keeps the prefab's local offset, so the
                // effect follows the main camera.
                if (camera != null)
                {
                    gameObject.transform.SetParent(camera.transform, false);
                }
            }
        }

        #endregion
    }
}
