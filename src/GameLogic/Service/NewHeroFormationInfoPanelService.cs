/*
 * Runs the formation info panel for one General. Start takes the General from the incoming store,
 * shows the panel, and subscribes to panel events, the general-data change event and the shared
 * custom notice callback; Stop undoes each of these before it hides the panel. The switch and
 * reset buttons become hero-cultivate custom messages that carry the General's UID and the chosen
 * formation ID. Formation changes reach the panel by two routes: a general-data refresh, which is
 * found by comparing formation arrays, and a server level-up notice, which is passed on after a
 * 0.2 second delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;

using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class NewHeroFormationInfoPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and set to null in Stop, so code that runs after Stop, such as the delayed
        /// effect, sees null and does nothing.
        /// </summary>
        private NewHeroFormationInfoPanel mPanel;
        /// <summary>
        /// The General whose formations are shown. OnGeneralInfoChange replaces it with the newer
        /// object when the UIDs match.
        /// </summary>
        private General mGeneral;

        public NewHeroFormationInfoPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The caller must put the General in slot 0 of the store. If that slot is not a General,
        /// mGeneral stays null and both send handlers quietly do nothing.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
				
                mGeneral = varStore.GetObject(0) as General;

                mPanel = Helper.GUI.ShowPanelHigh<NewHeroFormationInfoPanel>(varStore, true);
                mPanel.AddEventListener((int)EnumUIEventID.Close,OnCloseHandler);
                mPanel.AddEventListener(NewFormationUpgradeSubPanel.OnSwitchFormation, OnSwitchFormationHandler);
                mPanel.AddEventListener(NewFormationUpgradeSubPanel.OnResetFormation, OnResetFormationHandler);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Recived.RegistCustomCallback((int)Civilization.GameLogic.Net.NetReciveID.SC_Custom_Notice, OnHeroCardInfoHandler);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes exactly the listeners and callbacks that Start added. If any were left, a later
        /// event or notice would still reach this service after its panel is gone.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)EnumUIEventID.Close, OnCloseHandler);
                mPanel.RemoveEventListener(NewFormationUpgradeSubPanel.OnSwitchFormation, OnSwitchFormationHandler);
                mPanel.RemoveEventListener(NewFormationUpgradeSubPanel.OnResetFormation, OnResetFormationHandler);
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Recived.UnRegistCustomCallback((int)Civilization.GameLogic.Net.NetReciveID.SC_Custom_Notice, OnHeroCardInfoHandler);

                Helper.GUI.HidePanel<NewHeroFormationInfoPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop only hides the panel; Destroy drops the General reference and destroys the panel as
        /// well.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
				mGeneral = null;
                Helper.GUI.DestroyPanel<NewHeroFormationInfoPanel>();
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

        /// <summary>
        /// Closing goes through the UI service rather than hiding the panel here, so this service's
        /// own lifecycle handles the teardown.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<NewHeroFormationInfoPanelService>();
        }

        /// <summary>
        /// Slot 0 holds a view mode and slot 1 the updated General; updates for any other General,
        /// by UID, are ignored.
        /// </summary>
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null) return;
            VarStore data = oEvent.data;

            ViewMode viewMode = (ViewMode)data.GetInt(0);
            General general = data.GetObject(1) as General;
            if (mGeneral != null && general != null && mGeneral.strUID == general.strUID)
            {
                // The old array is taken before mGeneral is replaced, otherwise the loop would
                // compare the new array with itself.
                int[] formations = mGeneral.nFormationIDArr;
                int[] newFormations = general.nFormationIDArr;
                mGeneral = general;
                // Only the first differing slot within the shorter array's length is passed on.
                // Example: old [3,5,7] and new [3,6,7] differ at index 1, so the call is
                // UpdateFormationTab(general, 5, 6) and the loop stops.
                for (int i = 0; i < formations.Length && i < newFormations.Length; ++i)
                {
                    if (formations[i] != newFormations[i])
                    {
                        if (mPanel != null)
                        {
                            mPanel.UpdateFormationTab(mGeneral, formations[i], newFormations[i]);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the switch-use sub-message, the General's UID and the formation ID taken from slot
        /// 0 of the UI event.
        /// </summary>
        private void OnSwitchFormationHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                int formationID = uiEvent.data.GetInt(0);
                if (mGeneral != null)
                {
                    VarStore data = VarStore.CreateVarStore();
                    data.AddInt((int)EnumFormationData.CS_Fomation_Msg_Switch_Use_Fomation);
                    data.AddString(mGeneral.strUID);
                    data.AddInt(formationID);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, data);
                }
            }
        }

        /// <summary>
        /// Builds the same payload as the switch handler, except that the sub-message is the
        /// upgrade-formation ID.
        /// </summary>
        private void OnResetFormationHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                int formationID = uiEvent.data.GetInt(0);
                if (mGeneral != null)
                {
                    VarStore data = VarStore.CreateVarStore();
                    data.AddInt((int)EnumFormationData.CS_Fomation_Msg_Upgrade_Fomation);
                    data.AddString(mGeneral.strUID);
                    data.AddInt(formationID);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, data);
                }
            }
        }

        /// <summary>
        /// The notice callback is shared, so slot 1 chooses the sub-message and every type except
        /// formation level-up success falls through untouched. On success, slots 2 and 3 hold the
        /// previous and new formation IDs.
        /// </summary>
        private void OnHeroCardInfoHandler(VarStore args)
        {
            NewHeroCardInfoPanelSvr.SC_SUB_MSG robType = (NewHeroCardInfoPanelSvr.SC_SUB_MSG)args.GetInt(1);
            switch (robType)
            {
                case NewHeroCardInfoPanelSvr.SC_SUB_MSG.SC_HERO_FORMATION_LEVEL_UP_SUCESS:
                    {
                        int lastFormationID = args.GetInt(2);
                        int formationID = args.GetInt(3);
                        VarStore ids = VarStore.CreateVarStore();
                        ids.AddInt(lastFormationID);
                        ids.AddInt(formationID);
                        // The two IDs are copied in order into a new store because the delayed
                        // callback receives only that store.
                        Delay.Instance.AddDelay(0.2f, DelayShowFormationChangeEffect, ids);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the IDs back in the order they were packed. The panel check matters because the
        /// service may have been stopped during the 0.2 second wait.
        /// </summary>
        private void DelayShowFormationChangeEffect(VarStore var)
        {
            if (var == null) return;
            int lastFormationID = var.GetInt(0);
            int formationID = var.GetInt(1);
            if (mPanel != null)
            {
                mPanel.UpdateFormationTab(mGeneral, lastFormationID, formationID);
            }
        }
    }
}
