/*
 * Shows one GMPanelService.GMMenuItem by name in a scroll cell. When its button is clicked, the
 * cell dispatches a BubbleEvent carrying the item, so a handler above it can react to the
 * selection.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic;
using Civilization.Core.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;

namespace Civilization.GameLogic.UI
{
    public class GMLeftScrollCell : ScrollCellBase
    {
        /// <summary>
        /// Event ID for the selection; listeners match on it.
        /// </summary>
        public const int SelectedEvent = 1001;

        private Button mButton;
        private CText mText;

        public override void Init()
        {
            mButton = GetChild<Button>("CButton");
            mText = GetChild<CText>("CButton/Text");
            mButton.onClick.AddListener(OnSelectItemHandler);
        }

        public override void SetData(object value)
        {
            base.SetData (value);
            GMPanelService.GMMenuItem menuItem = value as GMPanelService.GMMenuItem;
            // Any other value leaves the label as it was.
            if (menuItem != null)
            {
                mText.text = menuItem.Name;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            mButton.onClick.RemoveListener(OnSelectItemHandler);
        }

        private void OnSelectItemHandler()
        { 
            // If the cell's data isn't a menu item, the store carries null and the event is still
            // dispatched.
            GMPanelService.GMMenuItem menuItem = GetData() as GMPanelService.GMMenuItem;
            VarStore vStore = VarStore.CreateVarStore();
            vStore.AddObject(menuItem);
            DispatchEvent(new BubbleEvent(SelectedEvent, vStore));
        }
    }
}
