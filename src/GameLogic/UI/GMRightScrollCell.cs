/*
 * Scroll-list cell that shows one GMPanelService.GMItem as a name label and an editable command
 * field. Its Execute button bubbles a GMRightScrollExecute event carrying the field's current text
 * together with the item. Init resolves the child widgets and must run before SetData or
 * OnExecuteHandler, which both use them.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class GMRightScrollCell : ScrollCellBase
    {
        /// <summary>
        /// Event id that listeners match on; the payload's first entry is the typed string and the
        /// second is the GMItem.
        /// </summary>
        public const int GMRightScrollExecute = 1001;
        private CInputField mInputText;
        private CText mGMName;
        private Button mExecute;
        private GMPanelService.GMItem mItem;
        public override void Init()
        {
            mGMName = GetChild<CText>("GmName");
            mInputText = GetChild<CInputField>("Content");
            mExecute = GetChild<Button>("Execute");
            mExecute.onClick.AddListener(OnExecuteHandler);
        }

        void OnExecuteHandler()
        {
            string str = mInputText.text;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(str);
            varStore.AddObject(mItem);
            DispatchEvent(new BubbleEvent(GMRightScrollCell.GMRightScrollExecute, varStore));
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            mItem = value as GMPanelService.GMItem;
            if (mItem != null)
            {
                mGMName.text = mItem.Name;
                mInputText.text = mItem.Command;
            }
        }

        public override void Destroy()
        {
            mItem = null;
            mExecute.onClick.RemoveListener(OnExecuteHandler);
            base.Destroy();
        }
    }
}
