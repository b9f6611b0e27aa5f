/*
 * Runs the head-frame change panel as a service. Start opens the panel and creates a
 * HeadFrameRecord, which is asked to query its data and to report changes back to this service.
 * When an entry is added or updated, the panel refreshes its selected frame. Stop only hides the
 * panel; the record stays registered until Destroy clears it. The panel's close event goes back
 * through the UI service to close this service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class ChangeFramePanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop. The record callback checks it because the record stays
        /// registered after Stop.
        /// </summary>
        private ChangeFramePanel mPanel = null;
        private HeadFrameRecord mHeadFrameRecord;

        public ChangeFramePanelService() : base()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
                return false;
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;
            mPanel = Helper.GUI.ShowPanel<ChangeFramePanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

            // The callback is registered before QueryData, so the records the query produces can
            // reach OnHeadFrameRecordChange.
            mHeadFrameRecord = new HeadFrameRecord();
            if (mHeadFrameRecord != null)
            {
                mHeadFrameRecord.RegistCallback(OnHeadFrameRecordChange);
                mHeadFrameRecord.QueryData();
            }
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
                return false;
            // Unlike Destroy, this leaves mHeadFrameRecord alone, so record callbacks can still
            // arrive while mPanel is null.
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<ChangeFramePanel>();
            mPanel = null;
            return true;
        }

        private void OnHeadFrameRecordChange(RecordMode mode, Record<HeadFrameData> record, HeadFrameData item, int row)
        {
            switch (mode)
            {
                // ADD and UPDATE both trigger the same panel refresh, while REMOVE changes nothing
                // on the panel.
                case RecordMode.ADD:
                    if(mPanel != null)
                    {
                        mPanel.UpdateSelHeadFrame();
                    }
                    break;

                case RecordMode.REMOVE:
                    break;

                case RecordMode.UPDATE:
                    if (mPanel != null)
                    {
                        mPanel.UpdateSelHeadFrame();
                    }
                    break;

                default:
                    {
                        break;
                    }
            }
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            Helper.GUI.DestroyPanel<ChangeFramePanel>();

            // The callback is unregistered before Clear, so whatever Clear does to the record no
            // longer reaches this service.
            if (mHeadFrameRecord != null)
            {
                mHeadFrameRecord.UnRegistCallback(OnHeadFrameRecordChange);

                mHeadFrameRecord.Clear();
                mHeadFrameRecord = null;
            }
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChangeFramePanelService>();
        }


        /// <summary>
        /// Reads straight from mHeadFrameRecord, which exists only from Start until Destroy;
        /// outside that window there is no record to read.
        /// </summary>
        public List<HeadFrameData> FrameRecordData
        {
            get { return mHeadFrameRecord.Data; }
        }

        /// <summary>
        /// Linear scan by nID that returns false on an empty list. For example, with entries of nID
        /// 3 and 7, HasFrame(7) matches on the second pass.
        /// </summary>
        public bool HasFrame(int id)
        {
            for(int i = 0; i < FrameRecordData.Count; i++)
            {
                if (FrameRecordData[i].nID == id)
                    return true;
            }
            return false;
        }
    }
}
