/*
 * A scroll cell that shows a texture and a localized name. Init caches the child image and text.
 * SetData fills them from a SingulairtySeedScrollItemData, and ignores any other value type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 奇点种子界面滚动子项
    /// </summary>
    public class SingulairtySeedScrollItem : ScrollCellBase
    {
        private CRawImage cRawImage;
        private CText nameTxt;

        public SingulairtySeedScrollItem()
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
            SingulairtySeedScrollItemData Idata = value as SingulairtySeedScrollItemData;
            if (Idata!=null)
            {
                cRawImage.texture = Idata.ItemTexture;
                // The name key is localized first, then placed into UI_Item_Num as its only
                // argument.
                nameTxt.text = API.Text.GetUIString("UI_Item_Num",API.Text.GetUIString(Idata.ItemName));
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
