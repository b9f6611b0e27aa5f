/*
 * Resolves sprite names to the sprites serialized on this component through a dictionary built on
 * first use.
 */
using System.Collections.Generic;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// The root component of a UI atlas prefab: the atlas's sprites, found by sprite name.
    /// </summary>
    [AddComponentMenu("UI/Extends/ImageAtlas")]
    public class ImageAtlas : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] m_Sprites = new Sprite[0];

        /// <summary>
        /// Built once on the first GetSprite; later changes to m_Sprites are not picked up.
        /// </summary>
        private Dictionary<string, Sprite> mSpriteDic;

        public Sprite GetSprite(string spriteName)
        {
            if (mSpriteDic == null)
            {
                mSpriteDic = new Dictionary<string, Sprite>();
                for (int i = 0; i < m_Sprites.Length; i++)
                {
                    if (m_Sprites[i] != null)
                    {
                        // Null entries are skipped, and when names repeat the later sprite wins.
                        mSpriteDic[m_Sprites[i].name] = m_Sprites[i];
                    }
                }
            }
            Sprite sprite;
            // A null spriteName is looked up as an empty string, since TryGetValue throws on a
            // null key; a missing name leaves sprite null.
            mSpriteDic.TryGetValue(spriteName ?? string.Empty, out sprite);
            return sprite;
        }
    }
}
