using System.Collections.Generic;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// The root component of a texture atlas prefab (hero photos and other large pictures): named
    /// sprites cut from one texture. The names and sprites are serialized side by side, and
    /// OnAfterDeserialize pairs them up.
    /// </summary>
    [AddComponentMenu("UI/Extends/TextureAtlas")]
    public class TextureAtlas : MonoBehaviour
    {
        [SerializeField]
        private string[] m_Names = new string[0];
        [SerializeField]
        private Sprite[] m_Sprites = new Sprite[0];

        private Dictionary<string, Sprite> mSpriteDic;

        public void OnAfterDeserialize()
        {
            mSpriteDic = new Dictionary<string, Sprite>();
            for (int i = 0; i < m_Names.Length && i < m_Sprites.Length; i++)
            {
                mSpriteDic[m_Names[i]] = m_Sprites[i];
            }
        }

        public string[] GetNames()
        {
            return m_Names;
        }

        public Sprite GetSprite(string spriteName)
        {
            if (mSpriteDic == null)
            {
                OnAfterDeserialize();
            }
            Sprite sprite;
            mSpriteDic.TryGetValue(spriteName ?? string.Empty, out sprite);
            return sprite;
        }
    }
}
