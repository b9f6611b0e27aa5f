/*
 * A subclass of Text that adds only its component menu entry.
 */
namespace UnityEngine.UI.Extends
{
    [AddComponentMenu("UI/Extends/CText", 50)]
    public class CText : Text
    {
    }
}
