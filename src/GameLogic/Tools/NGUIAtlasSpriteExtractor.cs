using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Cuts sprites of an NGUI atlas out into textures of their own, for the RawImages of the UGUI
    /// panels that show the world map's art.
    /// </summary>
    public static class NGUIAtlasSpriteExtractor
    {
        public class SpriteEntry
        {
            public Texture2D tex;

            /// <summary>
            /// Frees the cut-out texture.
            /// </summary>
            public void Release()
            {
                if (tex != null)
                {
                    UnityEngine.Object.Destroy(tex);
                    tex = null;
                }
            }
        }

        public static SpriteEntry ExtractSprite(UIAtlas atlas, int index, bool mipChain = false)
        {
            if (atlas == null || atlas.spriteList == null || index < 0 || index >= atlas.spriteList.Count)
            {
                return null;
            }
            return Extract(atlas, atlas.spriteList[index], mipChain);
        }

        public static SpriteEntry ExtractSprite(UIAtlas atlas, string spriteName, bool mipChain = false)
        {
            if (atlas == null)
            {
                return null;
            }
            UISpriteData data = atlas.GetSprite(spriteName);
            return data != null ? Extract(atlas, data, mipChain) : null;
        }

        /// <summary>
        /// Every sprite of the atlas in the atlas's order; sprites that can't be cut out are left
        /// out.
        /// </summary>
        public static List<SpriteEntry> ExtractAllSprites(UIAtlas atlas, bool mipChain = false)
        {
            List<SpriteEntry> list = new List<SpriteEntry>();
            if (atlas == null || atlas.spriteList == null)
            {
                return list;
            }
            for (int i = 0; i < atlas.spriteList.Count; ++i)
            {
                SpriteEntry entry = Extract(atlas, atlas.spriteList[i], mipChain);
                if (entry != null)
                {
                    list.Add(entry);
                }
            }
            return list;
        }

        private static SpriteEntry Extract(UIAtlas atlas, UISpriteData data, bool mipChain)
        {
            Texture2D atlasTex = atlas.texture as Texture2D;
            if (atlasTex == null || data.width <= 0 || data.height <= 0)
            {
                return null;
            }
            // The sprite's y counts from the top of the atlas, the texture's rows from the bottom.
            int y = atlasTex.height - data.y - data.height;
            Texture2D tex = new Texture2D(data.width, data.height, TextureFormat.RGBA32, mipChain);
            tex.SetPixels(atlasTex.GetPixels(data.x, y, data.width, data.height));
            tex.Apply();
            SpriteEntry entry = new SpriteEntry();
            entry.tex = tex;
            return entry;
        }
    }
}
