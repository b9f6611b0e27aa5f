/*
 * Opens the battle demo panel and picks its layout from the challenge type in the start arguments.
 * When that type is the formation-rank challenge, it loads the rank variant under a different
 * panel name. On Start it also loads a comma-separated list of challenge-type IDs from game
 * config. The panel and its two listeners live from Start to Stop, and the list is cleared on
 * Destroy.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;

/***
 * 
 * @Desc: 对战
 * 
 * **/
namespace Civilization.GameLogic.Service
{
    public class BattleDemoPanelService : BaseService
    {
        private BattleDemoPanel mPanel;
        /// <summary>
        /// Filled on each Start from the UnplayChallengeType config value, split on commas into
        /// ints.
        /// </summary>
        private List<int> mSupportChallengeType;

        public BattleDemoPanelService() : base()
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

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                GameConfigSerializer gsr = API.Serial.GetSerializer<GameConfigSerializer>();

                // If no GameConfigSerializer is available, the list keeps whatever value it had
                // before.
                if (gsr != null)
                {
                    string typeStr = gsr.GetGameConfigById("UnplayChallengeType");
                    mSupportChallengeType = API.StringHelper.SplitInt(typeStr, ',');
                }

                // Stays empty when no arguments are passed. ShowPanelHigher then receives an empty
                // name.
                string panelName = string.Empty;

                if (varStore != null)
                {
                    // Slot 0 is skipped: index goes from 0 to 1, GetInt reads slot 1, and index
                    // ends at 2. The challenge type must therefore be the second entry in the
                    // VarStore.
                    int index = 0;
                    index++;
                    ChallengeType challengeType = (ChallengeType)varStore.GetInt(index++);

                    // Only the formation-rank challenge uses the rank layout. Every other type,
                    // including unknown values, gets the default panel name.
                    if (challengeType == ChallengeType.CHALLENGE_FORMATION_RANK)
                    {
                        panelName = "BattleDemoRankPanel";
                    }
                    else
                    {
                        panelName = "BattleDemoPanel";
                    }
                }

                mPanel = Helper.GUI.ShowPanelHigher<BattleDemoPanel>(varStore, true, panelName);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(BattleDemoPanel.AFTER_SHOW_PANEL, OnAfterShow);
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Both listeners added in Start are removed before hiding, so neither handler can
                // run after the service stops.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(BattleDemoPanel.AFTER_SHOW_PANEL, OnAfterShow);

                Helper.GUI.HidePanel<BattleDemoPanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            // The list is released before the base state check. Start rebuilds it from config, and
            // Start is only possible again after a fresh Create.
            if (mSupportChallengeType != null)
            {
                mSupportChallengeType.Clear();
                mSupportChallengeType = null;
            }

            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BattleDemoPanel>();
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
            API.UIService.Close<BattleDemoPanelService>();
        }

        private void OnAfterShow(BubbleEventBase bEvent)
        {

        } 
    }
}
