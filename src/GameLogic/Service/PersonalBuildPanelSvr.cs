/*
 * Drives the personal building chooser. Start shows PersonalBuildPanel with the caller's VarStore
 * and records the map position from its first two ints. A build click forwards the panel's data,
 * prefixed with 0, to PersonalBuildUPanelSvr, and each show event selects the panel's first
 * toggle. Listeners are added and removed only when ShowPanel returned a panel.
 */
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class PersonalBuildPanelSvr : BaseService
    {
        private PersonalBuildPanel mPanel;

        private int nDataPosX;
        private int nDataPosY;

        public PersonalBuildPanelSvr()
        {
        }

        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
            {
                return false;
            }

            mPanel = Helper.GUI.ShowPanel<PersonalBuildPanel>(varStore);
            if (mPanel != null)
            {
                // Rewinds the read cursor so that the two sequential GetInt calls read entries 0
                // and 1, X then Y, wherever the store's position was left.
                varStore.Position = 0;
                nDataPosX = varStore.GetInt();
                nDataPosY = varStore.GetInt();

                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(PersonalBuildPanel.CLICK_BUILD, OnClickBuild);
            }

            return true;
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (mPanel == null)
                return;
            // Runs on every show event, so the first toggle is selected each time the panel
            // appears.
            mPanel.ActiveFirstToggle();
        }



        private void OnClickBuild(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                int nDataPosX = uiEvent.data.GetInt(0);
                int nDataPosY = uiEvent.data.GetInt(1);
                int nCityType = uiEvent.data.GetInt(2);
                VarStore vs = VarStore.CreateVarStore();
                // The leading 0 equals UIType.NewBuild in PersonalBuildUPanelSvr, and the click
                // data follows it. A click carrying X, Y and a city type yields the store 0, X, Y,
                // city type.
                vs.AddInt(0);
                vs.Append(uiEvent.data);
                API.UIService.Open<PersonalBuildUPanelSvr>(vs);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent = null)
        {
            API.UIService.Close<PersonalBuildPanelSvr>();
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }

            // The guard matches Start, which adds these listeners only when a panel was returned.
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.RemoveEventListener(PersonalBuildPanel.CLICK_BUILD, OnClickBuild);
            }
            // The panel is hidden even when Start obtained no panel.
            Helper.GUI.HidePanel<PersonalBuildPanel>();

            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            Helper.GUI.DestroyPanel<PersonalBuildPanel>();

            return true;
        }

        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }

            return true;
        }
    }
}
