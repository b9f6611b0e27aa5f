namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// The root component of a font prefab: the font that texts of the current language use.
    /// </summary>
    [AddComponentMenu("UI/Extends/FontAtlas")]
    public class FontAtlas : MonoBehaviour
    {
        public Font font;
    }
}
