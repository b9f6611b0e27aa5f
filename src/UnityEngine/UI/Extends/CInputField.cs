/*
 * A subclass of InputField that adds only its component menu entry.
 */
namespace UnityEngine.UI.Extends
{
    [AddComponentMenu("UI/Extends/CInputField", 31)]
    public class CInputField : InputField
    {
    }
}
