/*
 * A scroll list cell that shows one CollectionsPropData entry, either as a heading or as a body
 * paragraph, and sizes itself to fit the text. Init caches the two text widgets. SetData shows the
 * widget matching the entry's kind, fills it and writes the cell height. OnClickItem dispatches an
 * empty event to the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class Coll_Detai_PropScrollCellClass : ScrollCellBase
    {
        public const int ON_CLICK_ITEM = 12345;
        private CText mTitleTxt;
        private CText mDescText;

        public Coll_Detai_PropScrollCellClass()
        {
        }

        /// <summary>
        /// The wider line spacing is set before any text is assigned, so the preferredHeight read
        /// in SetData already includes it.
        /// </summary>
        public override void Init()
        {
            mTitleTxt = GetChild<CText>("TitlePart/Title");
            mDescText = GetChild<CText>("content");
            if (mDescText != null){
                mDescText.lineSpacing = 1.1f;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Height is the text's preferred height plus padding scaled by font size: a 20-point
        /// description 60 high gives 60 + 2 + 12 = 74, and a 20-point title 30 high gives 30 + 5 +
        /// 24 = 59. A value that is not CollectionsPropData leaves the cell unchanged.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            float currHeight = 0f;
            CollectionsPropData data = value as CollectionsPropData;
            if (data != null){
                mTitleTxt.transform.parent.gameObject.SetActive(data.type == CollectionsPropData.Type.Title);
                mDescText.gameObject.SetActive(data.type == CollectionsPropData.Type.Desc);
                switch (data.type){
                    case CollectionsPropData.Type.Desc:
                        mDescText.text = data.content;
                        currHeight = mDescText.preferredHeight + 2f + mDescText.fontSize * 0.6f;
                        break;
                    case CollectionsPropData.Type.Title:
                        mTitleTxt.text = data.content;
                        currHeight = mTitleTxt.preferredHeight + 5f + mTitleTxt.fontSize * 1.2f;
                        break;
                }
                // The height goes to both the rect and the LayoutElement so the rect and any
                // parent layout reading the element agree.
                RectTransform trans = GetComponent<RectTransform>();
                trans.sizeDelta = new Vector2(trans.sizeDelta.x, currHeight);
                LayoutElement element = GetComponent<LayoutElement>();
                element.preferredHeight = currHeight;
            }
        }

        /// <summary>
        /// The store is empty, so the event carries no data about the entry.
        /// </summary>
        public void OnClickItem()
        {
            VarStore varStore = VarStore.CreateVarStore();
            UIEvent eve = new UIEvent(ON_CLICK_ITEM, varStore);
            DispatchEvent(eve);
        }
    }
}
