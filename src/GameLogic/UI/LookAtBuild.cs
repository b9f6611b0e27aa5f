/*
 * Pins a UI element over a point in the world. Init stores the world position and the target
 * canvas, and Start picks the main or main-city camera by the current scene type and caches the
 * RectTransform. Every LateUpdate then projects the point to the screen and into the canvas's
 * local space. Nothing moves until Init has run and a camera was found.
 */
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class LookAtBuild : MonoBehaviour
    {
        /// <summary>
        /// Set only by Init; until then UpdatePos() returns at once, since the canvas is still
        /// unset.
        /// </summary>
        private bool bInit = false;
        private RectTransform rectTransform;
        private Canvas canvas;
        private Camera mMainCamera;
        private Vector3 mWorldPos;
        /// <summary>
        /// Updates the position.
        /// </summary>
        /// <param name="vector">Vector.</param>
        public void UpdatePos(Vector3 vector)
        {
            // Only stores the target; the element moves on the next LateUpdate.
            mWorldPos = vector;
        }
        /// <summary>
        /// 初始化LookAtBuild
        /// </summary>
        /// <param name="vector"></param>
        public void Init(Vector3 vector,Canvas _canvas){
            mWorldPos = vector;
            canvas = _canvas;
            bInit = true;
        }

        private void  Start()
        {
            // Any other scene type leaves the camera null, so UpdatePos() never moves the element.
            if (API.Scene.CurSceneType == GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                mMainCamera = API.Camera.MainCamera;
            }
            else if (API.Scene.CurSceneType == GameLogic.Manager.SceneManager.SceneType.MainCityScene)
            {
                mMainCamera = API.Camera.MainCityCamera;
            }
                
            rectTransform = GetComponent<RectTransform>();
        }

        private void LateUpdate()
        {
            UpdatePos();
        }

        public void UpdatePos()
        {
            if (!bInit)
            {
                return;
            }
            if (rectTransform == null)
            {
                return;
            }
            if (mMainCamera == null)
            {
                return;
            }

            // The world point becomes screen pixels through the scene camera, then a point local
            // to the canvas rect; if that second conversion fails, the previous position is kept.
            Vector3 temp = mMainCamera.WorldToScreenPoint(mWorldPos);
            Vector2 pos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, temp, canvas.worldCamera, out pos))
            { 
                rectTransform.anchoredPosition3D = pos;
            }
        }
    }

}
