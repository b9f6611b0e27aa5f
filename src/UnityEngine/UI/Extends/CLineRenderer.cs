/*
 * Builds a MaskableGraphic mesh of separate quads, one per pair of consecutive Points, textured
 * with the sprite chosen through SetSprite. Changing Points or the sprite marks the graphic dirty,
 * so OnPopulateMesh runs again on the next rebuild.
 */
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A UI line through Points (local positions), drawn with a sprite of an atlas: each segment
    /// is a quad as wide as the sprite (with UseNativeSize) or as lineThickness.
    /// </summary>
    [AddComponentMenu("UI/Extends/CLineRenderer", 50)]
    public class CLineRenderer : MaskableGraphic
    {
        public float lineThickness = 2f;
        public ResolutionMode ImproveResolution;
        public bool UseNativeSize;

        /// <summary>
        /// Starts empty, not null, so OnPopulateMesh needs no null check.
        /// </summary>
        private Vector2[] mPoints = new Vector2[0];
        private Sprite mSprite;

        public Vector2[] Points
        {
            get { return mPoints; }
            // Null becomes an empty array; editing elements of the returned array does not mark
            // the mesh dirty, so assign a new array to redraw.
            set
            {
                mPoints = value ?? new Vector2[0];
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            // Without a sprite the base Graphic texture is used.
            get { return mSprite != null ? mSprite.texture : base.mainTexture; }
        }

        public void SetSprite(ImageAtlas imageAtlas, string spriteName)
        {
            mSprite = imageAtlas != null ? imageAtlas.GetSprite(spriteName) : null;
            // Material dirty because mainTexture follows the sprite; vertices dirty because with
            // UseNativeSize the thickness comes from the sprite height. A null atlas or unknown
            // name leaves mSprite null.
            SetMaterialDirty();
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            // With UseNativeSize and a sprite 8 pixels tall the line is 8 units thick, whatever
            // lineThickness says.
            float thickness = UseNativeSize && mSprite != null ? mSprite.rect.height : lineThickness;
            // Starts at 1 so each pass joins point i-1 to point i; fewer than two points adds
            // nothing.
            for (int i = 1; i < mPoints.Length; i++)
            {
                Vector2 start = mPoints[i - 1];
                Vector2 end = mPoints[i];
                // side is the segment direction turned 90 degrees and scaled to half the
                // thickness; e.g. (0,0) to (10,0) at thickness 2 gives side (0,1), so the corners
                // are (0,-1), (0,1), (10,1), (10,-1). Two equal points give a zero side and a quad
                // of no area.
                Vector2 side = new Vector2(start.y - end.y, end.x - start.x).normalized * (thickness / 2f);
                int first = vh.currentVertCount;
                // u runs 0 to 1 along the segment and v 0 to 1 across it.
                vh.AddVert(start - side, color, new Vector2(0f, 0f));
                vh.AddVert(start + side, color, new Vector2(0f, 1f));
                vh.AddVert(end + side, color, new Vector2(1f, 1f));
                vh.AddVert(end - side, color, new Vector2(1f, 0f));
                // Two triangles over the four corners just added; neighbouring segments share no
                // vertices.
                vh.AddTriangle(first, first + 1, first + 2);
                vh.AddTriangle(first + 2, first + 3, first);
            }
        }
    }
}
