/*
 * Shows one general as a card: Init looks up the child widgets by path, and SetData then fills in
 * the name, level, soldier-type icon, stars and portrait. SetData also keeps the general so
 * callers can read it back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;


namespace Civilization.GameLogic.UI
{
    public class HeroCardItem : MonoBehaviour
    {
        private CText lblName;
        private GameObject objSelected;
        private RawImage rawImageGeneral;
        private CText mLvl;
        private CImage mSodierType;
        private CImage mStar;
        private GridLayoutGroup mStarGroup;

        public General general { get; private set; }

        /// <summary>
        /// Must run before SetData, because SetData writes through these fields, which stay null
        /// until found here.
        /// </summary>
        public void Init()
        {
            mStarGroup = API.UITools.GetChild<GridLayoutGroup>("Stars", gameObject);
            lblName = API.UITools.GetChild<CText>("name", gameObject);
            objSelected = API.UITools.GetChild("Selected", gameObject);
            rawImageGeneral =API. UITools.GetChild<RawImage>("image", gameObject);
            mLvl = API.UITools.GetChild<CText>("LevelBG/Lv", gameObject);
            mSodierType = API.UITools.GetChild<CImage>("SoldierType", gameObject);
            mStar = API.UITools.GetChild<CImage>("Stars/Image", gameObject);
        }

        public void SetData(General general)
        {
            this.general = general;
            lblName.text = API.Text.GetNameString(general.strID);
            mLvl.text = API.Text.GetUIString("UI_Level", general.nLevel);
            // The sprite name is built from the fixed prefix "SoldierType" and the general's
            // soldier number, so each soldier type needs a matching sprite.
            string sr = API.StringHelper.StringBuilder("SoldierType", general.nSoldier);
            mSodierType.ChangeSprite(sr);
            // HeroManager lays out the stars inside the group from the general's color and stage,
            // using the hero-card style.
            HeroManager.Instance.SetHereStar(mStarGroup, general.nColor, general.nStage, HeroManager.Card_Type.HeroCard);
            API.UITools.SetHeroImage(rawImageGeneral, general.strID, false);
        }

        public void Destroy()
        {

        }
    }
}
