/*
 * Keeps a UI element placed over a point in the world. Each LateUpdate projects a target
 * Transform's position plus an offset through the main city camera into screen space, converts
 * that into the canvas' local space and moves the root RectTransform there. The constructor or
 * Init supplies canvas, target and offset, and OnStart must run to fetch the camera before any
 * placement happens.
 */
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BaseHeadItem : MonoBehaviour
    {

        protected RectTransform mRoot;
        protected Canvas mCanvas;
        protected Transform mWorldPos;
        protected Camera mMainCamera;
        protected Vector3 mOffset = Vector3.zero;
        public BaseHeadItem(RectTransform go, Canvas canvas, Transform trans, Vector3 offset)
        {
            mRoot = go;
            mCanvas = canvas;
            mWorldPos = trans;
            mOffset = offset;
        }

        /// <summary>
        /// World point to follow; with no target Transform the offset alone is used as a world
        /// position.
        /// </summary>
        protected Vector3 Position
        {
            get
            {
                if (mWorldPos == null)
                {
                    return mOffset;
                }
                return mWorldPos.position + mOffset;
            }
        }

        /// <summary>
        /// Returns only the stored offset, not the projected position.
        /// </summary>
        public Vector3 RootPosition
        {
            get
            {
                return mOffset;
            }
        }

        public void SetRoot(RectTransform go)
        {
            mRoot = go;
        }

        public void Init(Canvas canvas, Transform trans, Vector3 offset)
        {
            mCanvas = canvas;
            mWorldPos = trans;
            mOffset = offset;
        }
        public virtual void OnStart()
        {
            mMainCamera = API.Camera.MainCityCamera;
        }

        public virtual void OnShow(VarStore varstore = null)
        {
        }

        public void SetLast()
        {
            if (mRoot != null)
                mRoot.transform.SetAsLastSibling();
        }

        public void SetFirst()
        {
            if (mRoot != null)
                mRoot.transform.SetAsFirstSibling();
        }

        public virtual void Active(bool active)
        {
            if (mRoot != null)
                mRoot.gameObject.SetActive(active);
        }

        /// <summary>
        /// Does nothing until OnStart has set the camera, or after Destroy clears it; the root
        /// moves only when the conversion into canvas space succeeds.
        /// </summary>
        public void UpdatePos()
        {
            if (mRoot != null && mMainCamera != null)
            {
                Vector3 canvaspos = mMainCamera.WorldToScreenPoint(Position);
                Vector2 WorldObject;
                // The canvas' own worldCamera is used for this step, separate from the main city
                // camera used for the world projection.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mCanvas.transform as RectTransform, canvaspos, mCanvas.worldCamera, out WorldObject))
                {
                    mRoot.anchoredPosition3D = WorldObject;
                }
            }
        }

        void LateUpdate()
        {
            UpdatePos();
        }
        public virtual void Destroy()
        {
            mWorldPos = null;
            mMainCamera = null;
            mCanvas = null;
        }
    }
}
