using Civilization.Launch.Define;
using UnityEngine;

namespace Civilization.Core.UI
{
    /// <summary>
    /// Sits on the UI camera and replays the touch effect where the screen is pressed.
    /// </summary>
    public class CameraTouchEffect : MonoBehaviour
    {
        private Camera mCamera;
        private GameObject mEffect;

        void Start()
        {
            mCamera = GetComponent<Camera>();
            GameObject prefab = Resources.Load(LocalDefine.TouchEffect) as GameObject;
            if (prefab != null)
            {
                mEffect = Instantiate(prefab, transform);
                mEffect.SetActive(false);
            }
        }

        void Update()
        {
            if (mEffect != null && mCamera != null && Input.GetMouseButtonDown(0))
            {
                Vector3 position = mCamera.ScreenToWorldPoint(Input.mousePosition);
                position.z = transform.position.z + mCamera.nearClipPlane;
                mEffect.transform.position = position;
                // Turned off and on so that a running effect starts over.
                mEffect.SetActive(false);
                mEffect.SetActive(true);
            }
        }
    }
}
