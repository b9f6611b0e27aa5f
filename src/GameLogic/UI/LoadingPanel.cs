/*
 * Loading screen panel. OnStart binds the progress bar, labels, background and logo. It loads the
 * background from the local textures folder and the logo from LocalDefine.LogoPath. Progress turns
 * a count into the bar's fill and a percent label, while show, hide and destroy just defer to the
 * base panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Launch.Define;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class LoadingPanel : IPanel
    {
        Image mBackground;
        Image mForeground;
        CText mcontent;
        CText mVersion;
        CText mrate;
        CRawImage mBgTex;
        CRawImage mLogo;
        public LoadingPanel() : base("LoadingPanel", true)
        {           
        }

        public override void OnStart()
        {
            mBackground = GetChild<Image>("Progress/Slide/Background");
            mForeground = GetChild<Image>("Progress/Slide/Foreground");
            mcontent = GetChild<CText>("Progress/content");
            mVersion = GetChild<CText>("Version");
            mrate = GetChild<CText>("rate");
            mBgTex = GetChild<CRawImage>("BgTex");
            if (mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, "Local/Textures/" + "LoginBackground");
            }
            mLogo = GetChild<CRawImage>("logo");
            if(mLogo != null)
            {
                mLogo.texture = Helper.Asset.LoadAsset<Texture>(LocalDefine.LogoPath);
                // Sizes the logo to its texture's pixel size.
                mLogo.SetNativeSize();
            }
           
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
        }
        /// <summary>
        /// A total of zero or less returns early and leaves the bar and label unchanged. Otherwise,
        /// cur 45 and total 60 give 0.75, so the fill is 0.75 and the label is "75%". The int cast
        /// truncates, so 0.999 shows "99%", and a cur above total is not clamped.
        /// </summary>
        public void Progress(float cur,float total)
        {
            if(total <= 0)
            {
                return;
            }
            float current = cur / total;            
            if(mForeground != null)
            {
                mForeground.fillAmount = current;
            }            
            mcontent.text = (int)(current * 100) + "%";
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
