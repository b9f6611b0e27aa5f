/*
 * Gives graphics one shared material made lazily from the UI default material, and turns any
 * material grey or back by switching a shader keyword on or off.
 */
namespace UnityEngine
{
    /// <summary>
    /// The material the project's own graphics draw with, and the grey switch on materials that
    /// greyed-out icons and actors use.
    /// </summary>
    public static class UIGraphicExtension
    {
        private const string GRAY_KEYWORD = "UI_GRAY";

        private static Material mDefaultMaterial;

        public static Material s_defaultMaterial
        {
            get
            {
                if (mDefaultMaterial == null)
                {
                    // Made on first access as a copy of the default graphic material, so keyword
                    // changes on it leave the default untouched. A destroyed copy compares equal
                    // to null, so the next access makes another.
                    mDefaultMaterial = new Material(UnityEngine.UI.Graphic.defaultGraphicMaterial);
                }
                return mDefaultMaterial;
            }
        }

        public static bool IsGray(this Material material)
        {
            return material != null && material.IsKeywordEnabled(GRAY_KEYWORD);
        }

        public static void SetGray(this Material material, bool isGray)
        {
            // A null material is ignored here, just as IsGray reports false for it.
            if (material == null)
            {
                return;
            }
            if (isGray)
            {
                material.EnableKeyword(GRAY_KEYWORD);
            }
            else
            {
                material.DisableKeyword(GRAY_KEYWORD);
            }
        }
    }
}
