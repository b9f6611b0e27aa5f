/*
 * Opens the construction panel for one empty plot of the main city and turns the player's choice
 * into the next step. Start reads the plot id, looks up that plot's chunk info from the main-city
 * data service and hands it to the panel. On confirm, a building type still under its limit leads
 * either to a dialogue or to the upgrade-build service, with a store of type index, plot id and 0.
 * A type already at its limit shows a message box instead.
 */
using UnityEngine;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Helpers;
using ClientNet.VirtualObejct;
using Civilization.Lanuch.Serializer;


namespace Civilization.GameLogic.Service
{
    public class ConstructPanelService : BaseService
    {
        private ConstructPanel mPanel = null;
        /// <summary>
        /// Plot id taken from entry 0 of the start store; it is passed on to the dialogue check and
        /// the upgrade-build step.
        /// </summary>
        private int mBlankID;
        public ConstructPanelService() : base() { }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mBlankID = varStore.GetInt(0);
                // The panel and its listeners are only set up when the main-city data service is
                // running; Stop only touches mPanel when it was set.
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCity = API.DataService.Get<MainCityDataService>();
                    if (mainCity != null)
                    {
                        InnerCityChunkInfo cellInfo = mainCity.GetInnerCityChunkInfo(mBlankID);

                        // The panel receives a store whose only entry is the plot's chunk info.
                        VarStore evVar = VarStore.CreateVarStore();
                        evVar.AddObject(cellInfo);
                        mPanel = Helper.GUI.ShowPanel<ConstructPanel>(evVar);
                        mPanel.AddEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);
                        mPanel.AddEventListener((int)ConstructPanel.EventDefine.SureConstruct, OnSureConstruct);
                    }
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);
                    mPanel.RemoveEventListener((int)ConstructPanel.EventDefine.SureConstruct, OnSureConstruct);
                }
                Helper.GUI.HidePanel<ConstructPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ConstructPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The close event calls Stop directly, which unhooks the listeners and hides the
            // panel.
            Stop();
        }

        private void OnSureConstruct(BubbleEventBase bEvent)
        {
            if (bEvent == null || mPanel == null)
                return;

            ConstructCellData constructData = mPanel.GetCurSelect();
            if (constructData == null)
                return;

            // Example: with mCurCount 2 and mMaxCount 3 a new build goes ahead; at 3 of 3 the full
            // message is shown instead.
            if (constructData.mCurCount < constructData.mMaxCount)
            {
                // Entries are the type index, the plot id and 0, in that order; the same store
                // goes to the dialogue check and, if no dialogue is shown, to the upgrade-build
                // service.
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(constructData.mIndex);
                store.AddInt(mBlankID);
                store.AddInt(0);

                // When a dialogue is shown the method returns here, so the upgrade-build service
                // is not opened and this service is not closed.
                if (API.UITools.OnShowDialogue(store, constructData.mIndex, 0, 0, DCDialogInnerBuildKVInfo.EnumFunType.Construct))
                {
                    return;
                }
                API.UIService.Open<UpgradeBuildPanelService>(store);
            }
            else
            {
                // The text is the localized UIConstructFull string filled with the localized item
                // name and the maximum count, shown with only an OK button.
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIConstructFull", API.Text.GetUIString(constructData.strItemName), constructData.mMaxCount), MessageBoxType.OK, null, null, null, null,
                    string.Empty, string.Empty, string.Empty, false, false);
            }
            // Reached both after opening the upgrade-build service and after showing the full
            // message.
            API.UIService.Close<ConstructPanelService>();
        }
    }
}
