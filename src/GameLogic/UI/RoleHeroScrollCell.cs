/*
 * Scroll cell showing one hero's portrait, name and selection mark. SetData takes a
 * RoleHeroCellData, looks the hero up by its generalID in the super-item data, and shows the
 * portrait and the localized suit name. Clicking the background button bubbles
 * CreatPowerPanel.SelectHeroEvent carrying that same data object. Init has to run before SetData,
 * because SetData writes to the widgets that Init finds.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Var;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class RoleHeroScrollCell : ScrollCellBase
    {
        private CPhotoImage mHeadIcon;
        private CText mHeroNameTxt;
        private RoleHeroCellData mData;
        private CButton mBgBtn;
        private CImage mSelectGo;

        public override void ClearData()
        {
            base.ClearData();
        }

        /// <summary>
        /// Removes every listener on the background button, not only the one Init added.
        /// </summary>
        public override void Destroy()
        {
            if (this.mBgBtn != null)
            {
                this.mBgBtn.onClick.RemoveAllListeners();
                this.mBgBtn = null;
            }
            base.Destroy();
        }

        public override void Init()
        {
            this.mHeadIcon = API.UITools.GetChild<CPhotoImage>("Head/HeadBg/HeroHead", base.gameObject);
            this.mHeroNameTxt = API.UITools.GetChild<CText>("Name", base.gameObject);
            this.mBgBtn = API.UITools.GetChild<CButton>("Bg", base.gameObject);
            this.mBgBtn.onClick.AddListener(new UnityAction(this.OnSelItem));
            this.mSelectGo = API.UITools.GetChild<CImage>("Select", base.gameObject);
        }

        private void OnSelItem()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The event carries the cell's RoleHeroCellData, which is null until SetData has
            // received one.
            varStore.AddObject(this.mData);
            BubbleEvent selectHeroEvent = new BubbleEvent(CreatPowerPanel.SelectHeroEvent, varStore);
            base.DispatchEvent(selectHeroEvent);
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            this.mData = value as RoleHeroCellData;
            if (this.mData != null)
            {
                // The lookup uses generalID, not heroID. When nothing is found, the portrait and
                // name keep whatever they showed before, but the selection mark is still updated.
                DSuperItemInfo heroInfoByHeroId = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(this.mData.generalID);
                if (heroInfoByHeroId != null)
                {
                    string heroPath = API.UITools.GetHeroPath(this.mData.generalID);
                    this.mHeadIcon.SetTexture(heroPath, null);
                    // The name comes from the text key formed by prefixing HeroSuit_ to the hero's
                    // CharacterSuitID.
                    this.mHeroNameTxt.text = API.Text.GetNameString(API.StringHelper.StringBuilder(new object[] { "HeroSuit_", heroInfoByHeroId.CharacterSuitID }));
                }
                this.mSelectGo.gameObject.SetActive(base.Selected);
            }
        }
    }
}
