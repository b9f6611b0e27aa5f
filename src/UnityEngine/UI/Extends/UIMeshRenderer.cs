namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A mesh shown in the UI (an effect): its colour, alpha included, is its renderer's material
    /// colour.
    /// </summary>
    [AddComponentMenu("UI/Extends/UIMeshRenderer")]
    public class UIMeshRenderer : MonoBehaviour
    {
        private Color mColor = Color.white;

        public Color color
        {
            get { return mColor; }
            set
            {
                mColor = value;
                Renderer meshRenderer = GetComponent<Renderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.material.color = value;
                }
            }
        }
    }
}
