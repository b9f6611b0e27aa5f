/*
 * Exposes the player's resource holdings from a ResourceRecord: the raw list, per-type amounts and
 * per-type info rows. The record is created in Create, hooked and queried in Start, unhooked and
 * cleared in Stop, and destroyed in Destroy. Every added or updated row is forwarded as a
 * ResourceRecord_Change event carrying that row.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class ResourceInfoService : BaseService
    {
        ResourceRecord mRecord;

        #region Property
        /// <summary>
        /// 玩家资源信息列表
        /// </summary>
        public List<ResourceInfo> ResourceList
        {
            get
            {
                // With no record a new empty list is returned, so callers can iterate without null
                // checks but cannot add to the record through it.
                if (null != mRecord)
                {
                    return mRecord.Data;
                }
                return new List<ResourceInfo>();
            }
        }

        /// <summary>
        /// These amounts read mRecord without a null check, so they are valid only between Create
        /// and Destroy.
        /// </summary>
        public long Crop { get { return mRecord.Crop; } }
        public long Wood { get { return mRecord.Wood; } }
        public long Metal { get { return mRecord.Metal; } }
        public long Stone { get { return mRecord.Stone; } }

        /// <summary>
        /// Maps the four basic resource types to their amounts; any other type yields 0.
        /// </summary>
        public long Src(ResType resType)
        {
            switch (resType)
            {
                case ResType.RESOURCE_TYPE_CROP:return Crop;
                case ResType.RESOURCE_TYPE_WOOD:return Wood;
                case ResType.RESOURCE_TYPE_METAL:return Metal;
                case ResType.RESOURCE_TYPE_STONE:return Stone;
                default:return 0;
            }
        }

        #endregion
        public override bool Create()
        {
            if (base.Create())
            {
                mRecord = new ResourceRecord();
                return true;
            }
            return false;
        }

        public ResourceInfo GetResource(ResType resType)
        {
            // Returns the first row whose sType equals resType, or null if the record is missing,
            // empty or has no such row.
            if (null != mRecord && null!=mRecord.Data && mRecord.Data.Count>0)
            {
                ResourceInfo t = null;
                for(int i=0;i< mRecord.Data.Count;++i)
                {
                    t = mRecord.Data[i];
                    if (t.sType == resType)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mRecord.RegistCallback(OnResourceRecordChange);
                mRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mRecord.UnRegistCallback(OnResourceRecordChange);
                mRecord.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                mRecord.Destory();
                mRecord = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop then Start clears, re-hooks and re-queries, keeping a single callback
                // registration.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        void OnResourceRecordChange(RecordMode mode, Record<ResourceInfo> record, ResourceInfo item, int row)
        {
            // REMOVE and other modes send nothing, so listeners learn only of new or changed rows,
            // with the row itself as the payload.
            if (mode == RecordMode.UPDATE || mode==RecordMode.ADD)
            {
                VarStore v1 = VarStore.CreateVarStore();
                v1.AddObject(item);
                API.Event.Send(EventDefine.ResourceRecord_Change, v1);
            }
        }

    }
}
