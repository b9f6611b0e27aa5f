/*
 * A subclass of ScrollRect that adds only its component menu entry.
 */
namespace UnityEngine.UI.Extends
{
    [AddComponentMenu("UI/Extends/CScrollRect", 37)]
    public class CScrollRect : ScrollRect
    {
    }
}
