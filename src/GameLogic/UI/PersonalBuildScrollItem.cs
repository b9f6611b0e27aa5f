/*
 * Scroll cell that shows one building offered by PersonalBuildPanel: its image, its name and a tip
 * saying why it can or cannot be built. SetData takes a PerCellData, checks grid level, castle
 * level and materials in that order, and enables the button when building is allowed or the role's
 * GM flag is 1. A click bubbles PersonalBuildPanel_ChooseBuild with the build config as object 0,
 * which the panel turns into its build event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using API = Civilization.GameLogic.API;

namespace Civilization.GameLogic.UI
{
    public class PersonalBuildScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Bubble event id the panel listens for on its scroll rect.
        /// </summary>
        public const int PersonalBuildPanel_ChooseBuild = 2001;

        Button mButton;
        RawImage mImageBuild;
        CText mTextDesc;
        CText mTextBuildName;

        PersonalBuildPanel.PerCellData mCellData = null;

        public override void Init()
        {
            mImageBuild = this.GetChild<RawImage>("image");
            mButton = this.GetChild<Button>("BG");
            mButton.onClick.AddListener(this.OnClickChooseBuild);

            mTextDesc = this.GetChild<CText>("txtBuildDesc");
            mTextBuildName = this.GetChild<CText>("BuildName");
        }

        private void OnClickChooseBuild()
        {
            // Uses the cell data from the last SetData; the build config is the only object
            // stored.
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mCellData.mPerBuildInfo);
            Launch.Event.BubbleEvent e = new Launch.Event.BubbleEvent(PersonalBuildPanel_ChooseBuild, store);
            DispatchEvent(e);
        }

        public override void Destroy()
        {
            base.Destroy();
            // After the base teardown, references are cleared and the click listener is unhooked.
            mImageBuild = null;
            if (this.mButton != null)
            {
                this.mButton.onClick.RemoveListener(this.OnClickChooseBuild);
                mButton = null;
            }

            mCellData = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            EffectTypeSerializer des = API.Serial.GetSerializer<EffectTypeSerializer>();

            this.mCellData = value as PersonalBuildPanel.PerCellData;
            // Without the effect serializer or a build config with at least one level, the cell
            // keeps whatever it showed before.
            if (des == null || this.mCellData == null || this.mCellData.mPerBuildInfo == null
                || mCellData.mPerBuildInfo.lvInfoArr == null || mCellData.mPerBuildInfo.lvInfoArr.Length == 0)
            {
                return;
            }

            /// 建筑头像
            string texAssetPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", mCellData.mPerBuildInfo.lvInfoArr[0].UITexture);
            UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(texAssetPath);
            if (atlas != null)
            {
                mImageBuild.texture = atlas.texture;
            }

            /// 按钮是否可以点击及提示文本
            bool canBuild = true;
            string tips = string.Empty;
            string desc = API.StringHelper.StringBuilder( API.Text.GetUIString(mCellData.mPerBuildInfo.BuildingDesc) );

            // Cells flagged for neutral, new land or guild-fight treasure land use the alternate
            // castle requirement.
            int needLv = mCellData.isNeutralOrNewLandOrGuildFightInTreasureMode ? 
                mCellData.mPerBuildInfo.lvInfoArr[0].NeedCastleLevelConfusion : 
                mCellData.mPerBuildInfo.lvInfoArr[0].NeedCastleLevel;

            tips = desc;
            // Only the first failing check sets the tip: grid level, then castle level, then
            // materials. The grid check fails when the level list is non-empty, lacks this grid's
            // level, and CanBuildNormalBuild also refuses; the tip then shows the list's first
            // level.
            if (mCellData.mPerBuildInfo.BuildGridLevel != null
                && mCellData.mPerBuildInfo.BuildGridLevel.Count > 0
                && !mCellData.mPerBuildInfo.BuildGridLevel.Contains(mCellData.gridLv)
                && !Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfoSer.CanBuildNormalBuild(mCellData.mPerBuildInfo, mCellData.mnResType, mCellData.gridLv))
            {
                tips = API.StringHelper.StringBuilder(API.Text.GetUIString("PersonBuilding18", mCellData.mPerBuildInfo.BuildGridLevel[0]), "\n", desc);
                canBuild = false;
            }
            else if (mCellData.castleLv < needLv)
            {
                // Castle level 4 against a requirement of 6 shows PersonBuilding17 with 6 and
                // blocks building.
                canBuild = false;
                tips = API.StringHelper.StringBuilder(API.Text.GetUIString("PersonBuilding17", needLv), "\n", desc);
            }
            else if (mCellData.mPerBuildInfo != null
                && mCellData.mPerBuildInfo.lvInfoArr != null
                && mCellData.mPerBuildInfo.lvInfoArr.Length > 0)
            {
                DPersonalBuildInfo.LvInfo lvInfo = mCellData.mPerBuildInfo.lvInfoArr[0];
                if (lvInfo != null)
                {
                    /// 消耗的材料
                    string item = string.Empty;
                    bool isCanBuy = true;
                    // Each item the player holds fewer of than required is appended with its
                    // required count and name, each followed by a space, and the joined text fills
                    // PersonBuilding19.
                    for (int i = 0; i < lvInfo.ItemConsume.Count; ++i)
                    {
                        int cardCount = API.DataService.Get<MaterialInfoService>()
                            .GetMaterialCardCount(lvInfo.ItemConsume[i].ItemName);
                        if (cardCount < lvInfo.ItemConsume[i].ItemVaule)
                        {
                            canBuild = false;
                            isCanBuy = false;
                            item = API.StringHelper.StringBuilder(
                                item,
                                API.Text.GetUIString(
                                    "UI_BuyNum", 
                                    lvInfo.ItemConsume[i].ItemVaule,
                                    API.Text.GetNameString(lvInfo.ItemConsume[i].ItemName)),
                                " "
                                );
                        }
                    }

                    if (!isCanBuy)
                    {
                        tips = API.Text.GetUIString("PersonBuilding19", item);
                        tips = API.StringHelper.StringBuilder(tips, "\n", desc);
                    }
                }
            }

            mTextDesc.text = tips;
            mTextBuildName.text = API.Text.GetUIString(mCellData.mPerBuildInfo.Name);

            // GM roles can always click, but the image still turns gray when a check fails.
            mButton.interactable = canBuild || API.Role.PbGMFlag == 1;
            mImageBuild.color = canBuild ? Color.white : Color.gray;
        }

        private void ShowlPic(RawImage rawImage, string strPath)
        {
            if (rawImage != null)
            {
                Object tResObj = Helper.Asset.LoadAsset(strPath);
                Texture tTexture = tResObj as Texture;
                if (tTexture != null)
                {
                    rawImage.texture = tTexture;
                }
                else
                {
                    Helper.Asset.UnLoadAsset(tResObj);
                }
            }
        }
    }
}
