/*
 * Service shell whose Create, Start, Stop and Destroy only forward to BaseService and report its
 * result. Reset runs Stop then Start after the base reset succeeds. OnBattleRecordChange checks
 * whether the AllianceBattlePanelService UI is running and takes no action either way.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Net;
using UnityEngine.UI;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class AllianceBattleDataService : BaseService
    {
        public AllianceBattleDataService()
        {

        }
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                return true;
            }
            return false;
        }
        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                // The results of Stop and Start are not checked; Reset returns true as soon as the
                // base reset succeeds.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        //-------------------------------------
        private void OnBattleRecordChange(RecordMode mode, Record<AliBattleData> record, AliBattleData item, int row)
        {
           // The handler only looks at whether the alliance battle panel is running, with an empty
           // branch for that case.
           if (API.UIService.StateRunning<AllianceBattlePanelService>() == true)
            {

            }
        }

    }
}
