/*
 * Finds the main, main-city and fight cameras by tag and caches them, and picks one of them from
 * the current scene type. It also runs two effects on the fight camera as coroutines on
 * API.UpdateFrame. The shake circles the camera around a saved position with a radius that shrinks
 * to zero. The zoom changes the orthographic size, holds it, and then returns to a size saved
 * before the first of any overlapping zooms. mZoomCount tracks how many zooms are running, so that
 * only the first one records the size to return to.
 */
using Civilization.Core.Helpers;
using System.Collections;
using UnityEngine;
using Civilization.Launch.Helpers;
namespace Civilization.GameLogic.Manager
{

    public class CameraManager
    {
        private Camera mMainCamera;//主场景摄像机
        private Camera mMainCityCamemra;//主城摄像机
        private Camera mFightCamera;//战场摄像机
        /// <summary>
        /// Handle of the most recent shake, kept so StopFightShakeCamera can stop it.
        /// </summary>
        Coroutine coroutine = null;
        Vector3 orginalPos;
        float orginalOrthographicSize;
        /// <summary>
        /// Number of zoom coroutines still running. While it is above 0, a new zoom keeps the size
        /// saved earlier instead of capturing the current one.
        /// </summary>
        int mZoomCount = 0;

        public CameraManager() { ;}

        
        public Camera MainCamera
        {
            get
            {
                // Unity reports a destroyed camera as equal to null, so after a scene change the
                // tag lookup runs again.
                if (mMainCamera == null)
                {
                    GameObject main = GameObject.FindGameObjectWithTag("MainCamera");
                    if (main != null)
                    {
                        mMainCamera = main.GetComponent<Camera>();
                    }
                }
                return mMainCamera;
            }
        }
        /// <summary>
        /// ui摄像机
        /// </summary>
        public Camera UICamera
        {
            get { return Helper.GUI.uiCamera; }
        }


        /// <summary>
        /// 主城摄像机
        /// </summary>
        public Camera MainCityCamera
        {
            get
            {
                if (mMainCityCamemra == null)
                {
                    GameObject main = GameObject.FindGameObjectWithTag("MainCityCamera");
                    if (main != null)
                    {
                        mMainCityCamemra = main.GetComponent<Camera>();
                    }
                }
                return mMainCityCamemra;
            }
        }

        /// <summary>
        /// 战场摄像机
        /// </summary>
        /// <returns></returns>
        public Camera FightCamera
        {
            get
            {
                if (mFightCamera == null)
                {
                    GameObject main = GameObject.FindGameObjectWithTag("FightCamera");
                    if (main != null)
                    {
                        mFightCamera = main.GetComponent<Camera>();
                    }
                }
                return mFightCamera;
            }
        }


        /// <summary>
        /// 当前场景摄像机
        /// </summary>
        public Camera CurSceneCamera
        {
            get
            {
                // Any scene type not listed here gives null.
                switch (API.Scene.CurSceneType)
                {
                    case SceneManager.SceneType.MainScene:
                        return this.MainCamera;
                    case SceneManager.SceneType.MainCityScene:
                        return this.MainCityCamera;
                    case SceneManager.SceneType.FightScene:
                        return this.FightCamera;
                }
                return null;
            }
        }



        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            mMainCamera = null;
            mMainCityCamemra = null;
            // Only the main and main-city cameras are cleared here. mFightCamera keeps its
            // reference and is looked up again only once Unity reports it as destroyed.
            mZoomCount = 0;
        }


        /// <summary>
        /// 战斗摄像机震动
        /// </summary>
        /// <param name="shakeStrength">震动强度</param>
        /// <param name="rate">基础频率参数</param>
        /// <param name="shakeTime">震动时间</param>
        public void StartFightShakeCamera(float shakeStrength = 0.2f, float rate = 14, float shakeTime = 0.4f)
        {
            // The position saved before the shake is the centre the shake circles around.
            orginalPos = FightCamera.transform.position;
            coroutine = API.UpdateFrame.StartCoroutine(ShakeCamera(FightCamera, shakeStrength, rate, shakeTime));
        }

        public void StopFightShakeCamera()
        {
            // Only the most recently started shake is stopped, and the camera stays wherever that
            // shake last placed it.
            API.UpdateFrame.StopCoroutine(coroutine);
        }

        IEnumerator ShakeCamera(Camera camera, float shakeStrength = 0.2f, float rate = 14, float shakeTime = 0.4f)
        {
            float t = 0;
            // The duration is capped at 2. For example, a shakeTime of 3 runs for 2.
            if (shakeTime > 2)
            {
                shakeTime = 2;
            }
            float fEndTime = Time.time + shakeTime;

            // speed makes t go from 0 to about 1 over the shake. For example, shakeTime 0.4 gives
            // speed 2.5, so a 1/60 frame adds about 0.042 to t.
            float speed = 1 / shakeTime;

            while (Time.time < fEndTime)
            {
                t += Time.deltaTime * speed;
                Vector3 vTemp = Vector3.zero;
                vTemp.x = Mathf.Sin(rate * t);
                vTemp.y = Mathf.Cos(rate * t);
                vTemp.z = 0;
                // The offset moves around a circle whose radius shrinks from shakeStrength to 0 as
                // t nears 1. With rate 14 the angle covers about 14 radians over the whole shake.
                camera.transform.position = orginalPos + vTemp * Mathf.Lerp(shakeStrength, 0, t);
                yield return null;
            }
        }


        public  void FightZoomInAndZoomOutCamera(float zoomInTime,
                                          float zoomWaitTime, 
                                          float zoomOutTime, 
                                          float zoomDist)
        {
            try
            {
                // The starting size, when no zoom is running, is saved in a field that the zoom-out step goes back to.
                if (mZoomCount <= 0)
                {
                    mZoomCount = 0;
                    orginalOrthographicSize = FightCamera.orthographicSize;
                }
                // The counter goes up before the coroutine starts, and the coroutine lowers it
                // when it ends or when the camera is missing.
                mZoomCount++;
                API.UpdateFrame.StartCoroutine(ZoomInAndZoomOutCamera(FightCamera, zoomInTime, zoomWaitTime, zoomOutTime, zoomDist));
            }
            catch (System.Exception e)
            {
                // If the call throws, the counter is lowered again and the size is reset, so a
                // failed start does not block the next zoom from recording a fresh size.
                if (mZoomCount > 0)
                {
                    mZoomCount--;
                }
                FightCamera.orthographicSize = orginalOrthographicSize;
                LogHelper.LogError(e.ToString());
            }
            
        }

        IEnumerator ZoomInAndZoomOutCamera(Camera camera,
                                          float zoomInTime,
                                          float zoomWaitTime,
                                          float zoomOutTime,
                                          float zoomDist)
        {
            float t = 0;
            if (camera == null)
            {
                if (mZoomCount > 0)
                {
                    mZoomCount--;
                }
                yield break;
            }
            // The zoom-in starts from the current size, which may already be mid-zoom when another
            // zoom is running.
            float fOrthographicSize = camera.orthographicSize;
        
            while (t < zoomInTime)
            {
                t += Time.deltaTime;
                // Mathf.Lerp clamps its fraction to 1, so an overshooting last frame ends exactly
                // at the target. For example, a size of 5 with zoomDist -1 ends at 4. A duration
                // of 0 skips its loop entirely.
                camera.orthographicSize = Mathf.Lerp(fOrthographicSize, fOrthographicSize + zoomDist, t / zoomInTime);
                yield return null;
            }
            t = 0;
            // Holds the zoomed size for zoomWaitTime before zooming back out.
            while (t < zoomWaitTime)
            {
                t += Time.deltaTime;
                yield return null;
            }
            t = 0;
            while (t < zoomOutTime)
            {
                t += Time.deltaTime;
                // The zoom goes back to orginalPos size; a second zoom started before this ends
                // keeps the same target.
                camera.orthographicSize = Mathf.Lerp(fOrthographicSize + zoomDist, orginalOrthographicSize, t / zoomOutTime);
                yield return null;
            }
            // Lowered only after the zoom-out has finished, so the next zoom recaptures the size
            // only once all running zooms are done.
            if (mZoomCount > 0)
            {
                mZoomCount--;
            }
        }
    }
}
