/*
 * Shows the report form for one player and turns the player's choices into a single bubbled event
 * for the owning panel. OnStart finds the widgets and wires the buttons. OnShow fills in the name
 * and clears the text each time the form opens. OnDestroy unhooks both buttons before the base
 * teardown runs.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Reporting a player: the player's name (slot 0 of the store), a choice of reasons (the
    /// toggles' indexes are the report types) and a free text. The report button bubbles
    /// EventType.CE_CLICK with the chosen type and the text; the close button UIEventType.UI_CLOSE.
    /// </summary>
    public class InformPlayerPanel : IPanel
    {
        private CText mPlayerName;
        private CToggleGroup mTypeGroup;
        private CInputField mInput;
        private Button mInformBtn;
        private Button mCloseBtn;

        public InformPlayerPanel() : base("InformPlayerPanel", true)
        {
        }

        public override void OnStart()
        {
            mPlayerName = GetChild<CText>("UIFrame/PlayerName");
            mTypeGroup = GetChild<CToggleGroup>("UIFrame/Types");
            mInput = GetChild<CInputField>("UIFrame/Input");
            mInformBtn = GetChild<Button>("UIFrame/InformBtn");
            mCloseBtn = GetChild<Button>("UIFrame/CloseBtn");
            if (mInformBtn != null)
            {
                mInformBtn.onClick.AddListener(OnClickInform);
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // With no store, or an empty one, the name keeps whatever it showed the previous time
            // the form was open.
            if (mPlayerName != null && varStore != null && varStore.GetCount() > 0)
            {
                mPlayerName.text = varStore.GetWideStr(0);
            }
            if (mInput != null)
            {
                // Cleared on every show so that text typed for one player is not sent with the
                // next report.
                mInput.text = string.Empty;
            }
        }

        private void OnClickInform()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The order in the store is what the listener reads: the report type as an int at
            // index 0, then the text at index 1. Without a toggle group the type falls back to 0.
            varStore.AddInt(mTypeGroup != null ? mTypeGroup.GetSelectedIndex() : 0);
            varStore.AddWideStr(mInput != null ? mInput.text : string.Empty);
            DispatchEvent(new BubbleEvent(EventType.CE_CLICK, varStore));
        }

        private void OnClickClose()
        {
            DispatchEvent(new BubbleEvent(UIEventType.UI_CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mInformBtn != null)
            {
                mInformBtn.onClick.RemoveListener(OnClickInform);
                mInformBtn = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            base.OnDestroy();
        }
    }
}
