// Stand-in for ResolutionMode of Unity UI Extensions (UnityEngine.UI.Extensions): how finely a line
// renderer subdivides its points.
namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None,
        PerSegment,
        PerLine
    }
}
