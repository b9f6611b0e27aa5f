namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// The settings a panel prefab carries on its root: its background picture, how many sorting
    /// levels its children take, the mesh renderers drawn with it, the rects moved in from the
    /// sides on wide screens, and whether the world map is hidden under it.
    /// </summary>
    [AddComponentMenu("UI/Extends/CView")]
    public class CView : MonoBehaviour
    {
        public string Background_Path;
        public Graphic Background_Img;
        public bool Disable_WorldMap;
        public short Child_Deep = 1;
        public Renderer[] Mesh_Renderer;
        public RectTransform[] mAutoResizeByScreenChangedRectTrans;
        public float mAutoResizeByScreenChangedRectTransLength;
    }
}
