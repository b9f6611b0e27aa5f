/*
 * Keeps a client-side list of barbarian entries in step with a server-backed record and mirrors
 * each change onto the world map. Start registers a change callback on the record and then queries
 * it. The rows the query reports therefore go through the same handler as later changes. Each
 * handled change updates the list first and then forwards the item to the world map manager when
 * one is loaded. Stop unregisters the callback and empties the record, the list and the spy-type
 * selection. Reset runs Stop then Start to rebuild from a fresh query.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;
using UnityEngine;
using Civilization.Core.Helpers;
namespace Civilization.GameLogic.Service
{
    public class BarbarianService : BaseService
    {
        /// <summary>
        /// Server-side record whose row changes reach OnBarbarianInfoRecordChange once Start has
        /// registered the callback.
        /// </summary>
        private BarbarianRecord mBarbarianRecord;
        /// <summary>
        /// Entries are added on ADD and removed on REMOVE; UPDATE leaves this list as it is.
        /// </summary>
        private List<BarbarianInfo> mBarbarianInfoList;
        /// <summary>
        /// A spy-type selection held for other callers; this service itself only resets it to NONE
        /// in Create and Stop.
        /// </summary>
        private SpyType mFindSpyType;
       


        public BarbarianService()
            : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mBarbarianRecord = new BarbarianRecord();
                mBarbarianInfoList = new List<BarbarianInfo>();
                mFindSpyType = SpyType.NONE;
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The callback is registered before QueryData so that rows the query reports also
                // reach the handler.
                this.mBarbarianRecord.RegistCallback(OnBarbarianInfoRecordChange);
                this.mBarbarianRecord.QueryData();

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mBarbarianRecord.UnRegistCallback(this.OnBarbarianInfoRecordChange);
                this.mBarbarianRecord.Clear();
                this.mBarbarianInfoList.Clear();
                this.mFindSpyType = SpyType.NONE;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                this.mBarbarianRecord.Destory();
                this.mBarbarianInfoList = null;

                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop empties the list and the record before Start queries again, so the entries
                // are not doubled.
                this.Stop();
                this.Start();


                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so holders see later record changes.
        /// </summary>
        public List<BarbarianInfo> BarbarianInfoList
        {
            get { return mBarbarianInfoList; }
        }

        public SpyType FindSpyType
        {
            get 
            {
                return mFindSpyType;
            }
            set 
            {
                mFindSpyType = value;
            }
        }

        private void OnBarbarianInfoRecordChange(RecordMode mode, Record<BarbarianInfo> record, BarbarianInfo item, int row)
        {
            if (mode == RecordMode.ADD)//增加
            {
                mBarbarianInfoList.Add(item);
                if (API.Scene.WorldMapMgr != null)
                {
                    API.Scene.WorldMapMgr.AddMapBarbarian(item);
                }

            }
            else if (mode == RecordMode.UPDATE)//更新
            {
                if (API.Scene.WorldMapMgr != null)
                {
                    API.Scene.WorldMapMgr.UpdateMapBarbarian(item);
                }

            }
            else if (mode == RecordMode.REMOVE)//移除
            {
                // Remove uses BarbarianInfo equality, drops the first match and leaves the list
                // unchanged when nothing matches.
                mBarbarianInfoList.Remove(item);
                if (API.Scene.WorldMapMgr != null)
                {
                    // The map is told only the id of the removed entry, not the object.
                    API.Scene.WorldMapMgr.DeleteMapBarbarian(item.id);
                }

            }
            else if (mode == RecordMode.CLEAR)//清空
            {
                // Like the other cases, CLEAR calls the map manager only when it exists.
                mBarbarianInfoList.Clear();
                if (API.Scene.WorldMapMgr != null)
                {
                    API.Scene.WorldMapMgr.ClearAllBarbarian();
                }

            }
        }

    }

}
