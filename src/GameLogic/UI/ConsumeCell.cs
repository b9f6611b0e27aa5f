/*
 * Shows one text entry in a scrolling list. ConsumeItem holds the string, and ConsumeCell, after
 * finding its children in Init, writes strContent into its label in SetData.
 */
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class ConsumeItem
    {
        public string strContent;
        public string strImageName;
        public ConsumeItem()
        {

        }

        public ConsumeItem(string content)
        {
            strContent = content;
        }
    }

    public class ConsumeCell : ScrollCellBase
    {
        private CText mTextContent;
        private CImage mImage;

        public override void Init()
        {
            mTextContent = GetChild<CText>("text");
            mImage= GetChild<CImage>("text/Image");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            ConsumeItem item = value as ConsumeItem;
            // base.SetData has already stored the value. A null or wrongly typed item therefore
            // stays as the cell's data, only an error is logged, and the label keeps its old text.
            if (item == null)
            {
                LogHelper.LogError("ConsumeItem is NULL");
                return;
            }
            if (mTextContent != null)
            {
                mTextContent.text = item.strContent;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            mImage = null;
            mTextContent = null;
        }
    }
}
