/*
 * Shows the unlock-area red point when any region in the city's unlock-area record is in the
 * CANUNLOCK state. Init computes the value and subscribes to UnLockAreaRecord_Change only when a
 * city object was supplied. Every change event reruns the same scan, and Destroy removes the
 * subscription.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;
using RegionState = Civilization.Logic.InnerCity.RegionState;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.RedPoint
{
    public class UnLockAreaRedPoint : BaseRedPoint
    {
        private VirtualCityObject virtualCity;
        public UnLockAreaRedPoint(VirtualCityObject cityObject) : base(RedPointType.RED_TYPE_UNLOCK_AREA)
        {
            virtualCity = cityObject;
        }

        public override bool Init()
        {
            if (virtualCity!=null)
            {
                UpdateVaule();
                API.Event.Add(EventDefine.UnLockAreaRecord_Change, OnRecordChange);
            }
            return true;
        }

        void UpdateVaule()
        {
            if (virtualCity!=null)
            {
                if (virtualCity.GetUnlockAreaRecord!=null && virtualCity.GetUnlockAreaRecord.Data !=null)
                {
                    if (virtualCity.GetUnlockAreaRecord.Data.Count>0)
                    {
                        // Stops at the first CANUNLOCK region. For example, a non-CANUNLOCK region
                        // followed by a CANUNLOCK one returns true at index 1.
                        for (int i = 0; i < virtualCity.GetUnlockAreaRecord.Data.Count; i++)
                        {
                            if (virtualCity.GetUnlockAreaRecord.Data[i].mRegionState==RegionState.CANUNLOCK)
                            {
                                Value = true;
                                return;
                            }
                        }
                    }
                }
            }
            // Reached for a null city, a null or empty record, or a record with no unlockable
            // region.
            Value = false;
        }

        void OnRecordChange(GameLogic.Event.ObjectEvent oEvent)
        {
            UpdateVaule();
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.UnLockAreaRecord_Change, OnRecordChange);
            base.Destroy();
        }
    }
}
