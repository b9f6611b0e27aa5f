using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Converts positions between UI spaces.
    /// </summary>
    public static class CoordinateHelp
    {
        /// <summary>
        /// A UI world position as a local point of rect, seen through the canvas's camera (none on
        /// an overlay canvas).
        /// </summary>
        public static Vector2 UIPostionToLocalPointInRectangle(RectTransform rect, Canvas canvas, Vector3 uiPosition)
        {
            Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, uiPosition);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint);
            return localPoint;
        }
    }
}
