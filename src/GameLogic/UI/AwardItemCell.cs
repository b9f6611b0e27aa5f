/*
 * Displays one award entry in a scroll list from an AwardItemCellData. Init caches the child
 * widgets once, and each SetData call then reconfigures them for the item it is given. A Hero item
 * shows a hero photo and hides the count. Any other type shows a raw image and the count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class AwardItemCell : ScrollCellBase
    {
        RawImage cRawImage;
        CPhotoImage heroImage;
        CText numText;        //数量
        CText nameText;        //名字

        public AwardItemCell()
        {
        }

        /// <summary>
        /// Looks up the child widgets by their paths. SetData uses these references without null
        /// checks, so Init has to run first.
        /// </summary>
        public override void Init()
        {
            cRawImage = GetChild<RawImage>("RawImage");
            numText = GetChild<CText>("Count");
            nameText = GetChild<CText>("Name");
            heroImage = GetChild<CPhotoImage>("HeroImage");
        }

        public override void SetData(object value)
        {
            // Anything that is not an AwardItemCellData is ignored after the base call, and the
            // widgets keep whatever the previous item showed.
            base.SetData(value);
            AwardItemCellData data = value as AwardItemCellData;
            if (data != null)
            {
                if(data.itemType == AwardItemCellData.ItemType.Hero)
                {
                    cRawImage.gameObject.SetActive(false);
                    heroImage.gameObject.SetActive(true);
                    heroImage.SetTexture(API.UITools.GetHeroPath(data.ItemName));
                    // The count is hidden for heroes and shown again for other types, so a
                    // reused cell never keeps it hidden.
                    numText.gameObject.SetActive(false); 
                }
                else
                {
                    cRawImage.gameObject.SetActive(true);
                    heroImage.gameObject.SetActive(false);
                    API.UITools.SetRawImage(cRawImage, data.ItemResPath);
                    numText.gameObject.SetActive(true);
                    numText.text = data.ItemCount.ToString();
                }
                // The name is set in both branches. It is looked up through the text service using
                // ItemName rather than strID.
                nameText.text = API.Text.GetStringPlus(data.ItemName);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
