/*
 * A two-layout row for resource-profit lists. ResProfitCellData picks the layout with isState1.
 * State1 shows up to two icon-and-text pairs, and State2 shows a single line using content1. In
 * State1, GetSprite maps each item type to a sprite name. Types it does not list map to an empty
 * name, and that icon is hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class ResProfitCellData
    {
        public bool isState1;
        public AwardItemCellData.ItemType itemType1;
        public string content1;
        public AwardItemCellData.ItemType itemType2;
        public string content2;

        /// <summary>
        /// The two-pair form defaults to the State1 layout.
        /// </summary>
        public ResProfitCellData(AwardItemCellData.ItemType type1, string c1, AwardItemCellData.ItemType type2, string c2, bool state1 = true)
        {
            itemType1 = type1;
            content1 = c1;
            itemType2 = type2;
            content2 = c2;
            isState1 = state1;
        }

        /// <summary>
        /// The one-text form defaults to the State2 layout. itemType2 keeps the enum's default
        /// value and content2 stays null, which matters only if state1 is passed as true.
        /// </summary>
        public ResProfitCellData(AwardItemCellData.ItemType type1, string c1, bool state1 = false)
        {
            itemType1 = type1;
            content1 = c1;
            isState1 = state1;
        }
    }

    public class ResProfitCell : ScrollCellBase
    {
        private GameObject mState1;
        private GameObject mState2;
        private CImage mState1Img1;
        private CImage mState1Img2;
        private CText mState1Text1;
        private CText mState1Text2;
        private CText mState2Text1;

        public ResProfitCell() : base()
        {
        }

        /// <summary>
        /// All children are looked up once by path, and SetData assumes every one of them exists.
        /// </summary>
        public override void Init()
        {
            mState1 = GetChild("State1");
            mState1Img1 = GetChild<CImage>("State1/Icon1");
            mState1Img2 = GetChild<CImage>("State1/Icon2");
            mState1Text1 = GetChild<CText>("State1/Text1");
            mState1Text2 = GetChild<CText>("State1/Text2");
            mState2 = GetChild("State2");
            mState2Text1 = GetChild<CText>("State2/Text");
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            var data = value as ResProfitCellData;
            // A value of another type leaves the cell showing its previous content.
            if (data != null)
            {
                // Exactly one of the two layout roots is active at a time.
                mState1.SetActive(data.isState1);
                mState2.SetActive(!data.isState1);

                if (data.isState1)
                {
                    var sprite1 = GetSprite(data.itemType1);
                    var sprite2 = GetSprite(data.itemType2);
                    // The sprite is assigned even when its name is empty. The next lines then hide
                    // that icon, so a row with one known type shows one icon.
                    mState1Img1.ChangeSprite(sprite1);
                    mState1Img2.ChangeSprite(sprite2);
                    mState1Img1.gameObject.SetActive(!string.IsNullOrEmpty(sprite1));
                    mState1Img2.gameObject.SetActive(!string.IsNullOrEmpty(sprite2));
                    mState1Text1.text = data.content1;
                    mState1Text2.text = data.content2;
                }
                else
                {
                    mState2Text1.text = data.content1;
                }
            }
        }

        /// <summary>
        /// Only Crop, Wood, Metal, Stone and Copper have icons. Every other type returns
        /// string.Empty.
        /// </summary>
        private string GetSprite(AwardItemCellData.ItemType itemType)
        {
            switch (itemType)
            {
                case AwardItemCellData.ItemType.Crop:
                    return "UI_MainUI_liang";
                case AwardItemCellData.ItemType.Wood:
                    return "UI_MainUI_mu";
                case AwardItemCellData.ItemType.Metal:
                    return "UI_MainUI_tie";
                case AwardItemCellData.ItemType.Stone:
                    return "UI_MainUI_shi";
                case AwardItemCellData.ItemType.Copper:
                    return "UI_MainUI_yinbi";
                default:
                    return string.Empty;
            }
        }
    }
}
