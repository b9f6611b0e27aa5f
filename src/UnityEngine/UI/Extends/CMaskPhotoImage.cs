namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A CPhotoImage shown through a mask (a portrait cut to the icon's shape).
    /// </summary>
    [AddComponentMenu("UI/Extends/CMaskPhotoImage", 51)]
    public class CMaskPhotoImage : CPhotoImage
    {
    }
}
