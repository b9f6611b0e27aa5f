namespace UnityEngine.UI.Extends
{
    [AddComponentMenu("UI/Extends/CCanvasScaler", 101)]
    public class CCanvasScaler : CanvasScaler
    {
        /// <summary>
        /// Applies the scale settings now rather than at the next update.
        /// </summary>
        public void ForceScale()
        {
            Handle();
        }
    }
}
