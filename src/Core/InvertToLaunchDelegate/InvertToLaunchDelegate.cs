/*
 * Registers game-side text, asset, sound, billing and view-distance functions with DelegateProxy,
 * so code that holds only the proxy can call them. SetDelegate does the registration, and
 * GetAtlasResourceHead is one of the functions it registers.
 */
using Civilization.Core.Helpers;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Define;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using API = Civilization.GameLogic.API;

namespace Civilization.Core.InvertToLaunchDelegate
{
    class InvertToLaunchDelegate
    {
        static InvertToLaunchDelegate mInstance;

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static InvertToLaunchDelegate Instance
        {
            get
            {
                if (mInstance != null)
                    return mInstance;

                mInstance = new InvertToLaunchDelegate();
                return mInstance;
            }
        }

        public void SetDelegate()
        {
            DelegateProxy.Instance.SetGetUIStringProxy(API.Text.GetUIString);
            // Passes this instance's GetAtlasResourceHead, so the singleton answers path-head
            // requests made through the proxy.
            DelegateProxy.Instance.SetResourceHeadPath(GetAtlasResourceHead);
            DelegateProxy.Instance.SetLoadAssetProxy(Helper.Asset.LoadAsset);
            DelegateProxy.Instance.SetLoadShaderProxy(Helper.Asset.LoadShader);
            DelegateProxy.Instance.SetAsyncLoadAsset(Helper.Asset.LoadAssetAsync);
            DelegateProxy.Instance.SetInstanceProxy(Helper.Asset.Instantiate);
            DelegateProxy.Instance.SetGetSpritesProxy(Helper.Asset.LoadAllSpriteAsset);
            DelegateProxy.Instance.SetPlayUISound(API.Sound.PlayUIAudio);
            DelegateProxy.Instance.SetBillingLanguageProxy(Helper.Sdk.Abroad.SetBillingLanguage);
            DelegateProxy.Instance.SetGetViewDistanceProxy(API.Setting.GetViewDistance);
        }

        /// <summary>
        /// Maps a head type to a resource path root: 1 gives the UI atlas path, 2 the font atlas
        /// path, 3 the hero photo path; any other value, such as 0, gives an empty string.
        /// </summary>
        public string GetAtlasResourceHead(int headType)
        {
            switch (headType)
            {
                case 1:
                    return ResourceDefine.UI_ATLAS_PATH;
                case 2:
                    return ResourceDefine.FONT_ATLAS_PATH;
                case 3:
                    return ResourceDefine.HeroPhotoPath;
            }
            return string.Empty;
        }
    }
}
