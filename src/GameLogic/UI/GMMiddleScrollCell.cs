/*
 * Shows one line of debug console output as a row in a scrolling list. SetData takes a MiddleCell,
 * shows its text in its color and resizes the row to fit. Clicking the row bubbles
 * GMPanel.OnClickMidScrollEvent carrying that same MiddleCell, so the panel can reuse the text.
 */
using UnityEngine;
using Civilization.Core;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class GMMiddleScrollCell : ScrollCellBase
    {
        /// <summary>
        /// Payload of one row; GMPanel builds one for each result line it adds.
        /// </summary>
        public class MiddleCell
        {
            public string value;
            public Color color;
            public MiddleCell(string value,Color color)
            {
                this.value = value;
                this.color = color;
            }
        }
        private CText mText;
        private CImage mCImage;
        private CButton mBtn;
        public GMMiddleScrollCell() : base()
        { }
        public override void Init()
        {
            mText = this.GetChild<CText>("Text");
            mCImage = this.GetChild<CImage>("CImage");
            mBtn = this.GetChild<CButton>("Text");
            if (mBtn != null)
            mBtn.onClick.AddListener(OnClickContent);
        }

        private void OnClickContent()
        {
            MiddleCell data = this.GetData() as MiddleCell;
            if (data == null)
                return;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(data);
           // The event bubbles up to the scroll rect, where GMPanel listens for this id.
           this.DispatchEvent(new BubbleEvent((ushort)GMPanel.OnClickMidScrollEvent, varStore));
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // Data of any other type is still stored by the base, but the display is left
            // unchanged.
            MiddleCell cell = value as MiddleCell;
            if (cell != null)
            {
                mText.color = cell.color;
                mText.text = cell.value;
                // Width is fixed at 460 and height follows the wrapped text plus 15 padding, e.g.
                // a preferred height of 30 gives 460 by 45; both the background image and the
                // row's own RectTransform take this size.
                Vector2 size = new Vector2(460, mText.preferredHeight + 15);
                mCImage.rectTransform.sizeDelta = size;
                GetComponent<RectTransform>().sizeDelta = size;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (mBtn != null)
            {
                mBtn.onClick.RemoveListener(OnClickContent);
                mBtn = null;
            }
        }
    }
}
