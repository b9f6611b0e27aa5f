using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Loads the UI's atlases by name and keeps them until cleared: image atlases (the UI's
    /// sprites), texture atlases (hero photos and other large pictures) and fonts. Each is a
    /// prefab with the atlas component on its root, in the folder of its kind (the UI atlas, font
    /// atlas and hero photo paths of ResourceDefine).
    /// </summary>
    public class AtlasManager
    {
        private static AtlasManager mInstance;

        public static AtlasManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new AtlasManager();
                }
                return mInstance;
            }
        }

        private Dictionary<string, ImageAtlas> mImageAtlasDic = new Dictionary<string, ImageAtlas>();
        private Dictionary<string, TextureAtlas> mTextureAtlasDic = new Dictionary<string, TextureAtlas>();
        private Dictionary<string, FontAtlas> mFontAtlasDic = new Dictionary<string, FontAtlas>();

        public ImageAtlas GetAtlas(string atlasName)
        {
            return GetLoaded(mImageAtlasDic, ResourceDefine.UI_ATLAS_PATH, atlasName);
        }

        public TextureAtlas GetTextureAtlas(string textureName)
        {
            return GetLoaded(mTextureAtlasDic, ResourceDefine.HeroPhotoPath, textureName);
        }

        public FontAtlas GetFont(string fontName)
        {
            return GetLoaded(mFontAtlasDic, ResourceDefine.FONT_ATLAS_PATH, fontName);
        }

        /// <summary>
        /// Hands the texture atlas to callBack with varStore, at once when it is loaded already,
        /// else when its load completes (with null when it cannot be loaded).
        /// </summary>
        public void GetTextureAtlasAsync(string textureName, TextureAtlasLoadedDelegate callBack, VarStore varStore)
        {
            TextureAtlas textureAtlas;
            if (!string.IsNullOrEmpty(textureName) && mTextureAtlasDic.TryGetValue(textureName, out textureAtlas) && textureAtlas != null)
            {
                if (callBack != null)
                {
                    callBack(textureAtlas, varStore);
                }
                return;
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddString(textureName);
            store.AddDelegate(callBack);
            store.AddObject(varStore);
            DelegateProxy.Instance.OnAsyncLoadAsset(ResourceDefine.HeroPhotoPath + textureName, OnTextureAtlasLoaded, store);
        }

        private void OnTextureAtlasLoaded(Object oAsset, string strFileName, VarStore store)
        {
            string textureName = store.GetString(0);
            TextureAtlasLoadedDelegate callBack = store.GetDelegate(1) as TextureAtlasLoadedDelegate;
            VarStore varStore = store.GetObject(2) as VarStore;
            TextureAtlas textureAtlas = null;
            GameObject go = oAsset as GameObject;
            if (go != null)
            {
                textureAtlas = go.GetComponent<TextureAtlas>();
                if (textureAtlas != null)
                {
                    mTextureAtlasDic[textureName] = textureAtlas;
                }
            }
            if (callBack != null)
            {
                callBack(textureAtlas, varStore);
            }
        }

        public void ClearImageAtlas()
        {
            mImageAtlasDic.Clear();
        }

        public void ClearTextureAtlas()
        {
            mTextureAtlasDic.Clear();
        }

        public void ClearAtlasDic()
        {
            ClearImageAtlas();
            ClearTextureAtlas();
        }

        /// <summary>
        /// Also forgets the fonts, whose folder follows the language.
        /// </summary>
        public void ResetAtlasDic()
        {
            ClearAtlasDic();
            mFontAtlasDic.Clear();
        }

        private T GetLoaded<T>(Dictionary<string, T> dic, string folder, string name) where T : Component
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            T atlas;
            if (dic.TryGetValue(name, out atlas) && atlas != null)
            {
                return atlas;
            }
            GameObject go = DelegateProxy.Instance.OnLoadAsset(folder + name) as GameObject;
            atlas = go != null ? go.GetComponent<T>() : null;
            if (atlas != null)
            {
                dic[name] = atlas;
            }
            return atlas;
        }
    }
}
