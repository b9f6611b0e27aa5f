/*
 * Displays a single block of text in a scrollable grid and closes when its close button is
 * clicked. OnShow takes the text from slot 0 of the VarStore, and UpdateContent sizes the grid
 * cell to fit that text.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;


namespace Civilization.GameLogic.UI
{
    public class UIKingPanel : IPanel
    {
        CButton mClose;
        GridLayoutGroup mGridContent;
        CText mcontent;

        public UIKingPanel() : base("UIKingPanel", true)
        {

        }

        public override void OnStart()
        {
            mClose = GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnCloseHandler);
            mGridContent = GetChild<GridLayoutGroup>("LoopVerticalScrollRect (1)/Content");
            mcontent = GetChild<CText>("LoopVerticalScrollRect (1)/Content/content");
        }

        private void OnCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Without a VarStore, the previous text stays in place.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null)
            {
                string content = varStore.GetString(0);
                UpdateContent(content);
            }


            base.OnShow(varStore);
        }

        private void UpdateContent(string str)
        {
            mcontent.text = str;
            // The height is the preferred height of the text, which already includes line spacing.
            float height = mcontent.preferredHeight;
            mGridContent.cellSize = new Vector2(mGridContent.cellSize.x, height);
            // The bottom padding is set to the same height; for example, a preferred height of 300
            // gives a cell 300 high and 300 of bottom padding.
            mGridContent.padding.bottom = (int)height;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The listener added in OnStart is removed before the base teardown.
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }
            base.OnDestroy();
        }
    }
}
