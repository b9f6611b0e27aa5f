/*
 * A scroll cell for the world treasure list. Init caches the image and name text. SetData loads
 * the image from the data's path through UITools and fills UI_Item_Num with the localized name and
 * the count. Values of any other type are ignored.
 */
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class SubTrasureScoll : ScrollCellBase
    {

        private CRawImage cRawImage;
        private CText nameTxt;

        public SubTrasureScoll()
        {

        }

        public override void Init()
        {
            cRawImage = GetChild<CRawImage>("rawTex");
            nameTxt = GetChild<CText>("imgNameBg/text");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            SubTrasureScollData Idata = value as SubTrasureScollData;
            if (Idata != null)
            {
                API.UITools.SetRawImage(cRawImage, Idata.ItemPath);
                nameTxt.text = API.Text.GetUIString("UI_Item_Num", API.Text.GetUIString(Idata.ItemName), Idata.Count);
            }

        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
