/*
 * Renders one alliance building option in a scroll list. SetData shows a resource warning when the
 * building cannot be built, loads its preview texture from a tile-map atlas and sets the localized
 * description. Clicking the cell sends a BubbleEvent with id AllianceBuildPanel_ChooseBuild that
 * carries the cell's current data object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    public class AllianceBuildLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id for a build choice; listeners must compare against this value to recognise the
        /// click.
        /// </summary>
        public const int AllianceBuildPanel_ChooseBuild = 2001;

        private Button mButton = null; //当前cell按钮
        private RawImage mImageBuild = null; //建造的对象
        private CText mTextDesc = null; //描述
        private CText mTextWarn = null; //资源不足提示

        public AllianceBuildLoopScrollItem()
        { }

        public override void Init()
        {
            mImageBuild = this.GetChild<RawImage>("image");
            mButton = this.GetChild<Button>("BG");
            mButton.onClick.AddListener(OnClickChooseBuild);
            mTextWarn = this.GetChild<CText>("txtWarn");
            mTextDesc = this.GetChild<CText>("txtBuildDesc");
        }
        

        private void OnClickChooseBuild()
        {
            VarStore v = VarStore.CreateVarStore();
            // GetData returns the value stored by base.SetData, so the event carries whatever
            // object was last set on the cell.
            v.AddObject(GetData());
            var evt = new BubbleEvent(AllianceBuildPanel_ChooseBuild, v);
            DispatchEvent(evt);
        }

        public override void Destroy()
        {
            base.Destroy();
            mImageBuild = null;

            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickChooseBuild);
                mButton = null;
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            DAllianceBuildInfo data = value as DAllianceBuildInfo;
            if (data == null)
            {
                return;
            }

            // NeedRes is used as a UI string key for the warning text; buildable entries only hide
            // the label.
            if (data.CanBuild)
            {
                mTextWarn.gameObject.SetActive(false);
            }
            else
            {
                mTextWarn.text = API.Text.GetUIString(data.NeedRes);
                mTextWarn.gameObject.SetActive(true);
            }

            // The atlas is looked up under the tile-map prefab folder plus TextureName; if it does
            // not load, the image keeps its current texture.
            string atlasPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", data.TextureName);
            UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(atlasPath);
            if (atlas != null)
            {
                mImageBuild.texture = atlas.texture;
            }

            mTextDesc.text = API.Text.GetUIString(data.Desc);
        }

        /// <summary>
        /// Loads an asset by path and assigns it only if it is a Texture; any other loaded object
        /// is unloaded again.
        /// </summary>
        private void ShowlPic(RawImage rawImage, string strPath)
        {
            if (rawImage != null)
            {
                UnityEngine.Object picObj = Helper.Asset.LoadAsset(strPath);

                Texture aTexture = picObj as Texture;
                if (null != aTexture)
                {
                    rawImage.texture = aTexture;
                }
                else
                {
                    Helper.Asset.UnLoadAsset(picObj);
                }
            }
        }

    }
}
