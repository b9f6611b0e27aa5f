/*
 * Wraps the record of collectible map coordinates, exposing its list, a membership test, an index
 * lookup and callback registration. Create builds the record, Start queries it, Stop clears it,
 * Destroy releases it, and Reset runs Stop then Start.
 */
using System.Collections.Generic;
using UnityEngine;
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 数据名称：CollectPosRecord
    /// 数据说明：可采集坐标
    /// 包含数据：CollectPos
    /// CollectPos
    /// {
    ///     int nPosX; //坐标x
    ///     int nPosY; //坐标y
    /// }
    /// </summary>
    public class CollectPosService : BaseService
    {
        /// <summary>
        /// Operations on bookmarks sent on custom message 102.
        /// </summary>
        public enum COLLECT_POSINFO_TYPE
        {
            COLLECT_POSINFO_TYPE_DEL = 3,
        }

        /// <summary>
        /// Null before Create and after Destroy. Every member except Datas checks for that before
        /// using it.
        /// </summary>
        private CollectPosRecord mCollectPosRecord;

        /// <summary>
        /// Returns the live list and expects the record to exist.
        /// </summary>
        public List<CollectPos> Datas
        {
            get { return mCollectPosRecord.Data; }
        }
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (mCollectPosRecord != null)
                {
                    // Only queries the data; this service registers no callback of its own.
                    mCollectPosRecord.QueryData();
                }
                return true;
            }
            return false;

        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mCollectPosRecord != null)
                {
                    // Clears rows but keeps the instance for the next Start.
                    mCollectPosRecord.Clear();
                }
                return true;
            }
            return false;

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Unlike CollectDataService, Create always builds a new record even if one exists.
                mCollectPosRecord = new CollectPosRecord();
                return true;
            }
            return false;

        }


        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mCollectPosRecord != null)
                {
                    mCollectPosRecord.Destory();
                    mCollectPosRecord = null;
                }

                return true;
            }
            return false;
        }


        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }



        /// <summary>
        /// Linear scan for an exact coordinate match. It returns false when the record is missing
        /// or the list is empty.
        /// </summary>
        public bool Contains(int posX, int posY)
        {
            if (mCollectPosRecord == null)
            {
                return false;
            }
            for (int i = 0; i < mCollectPosRecord.Data.Count; i++)
            {
                if (mCollectPosRecord.Data[i].nPosX == posX && mCollectPosRecord.Data[i].nPosY == posY)
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Silently ignored before Create or after Destroy, so a callback registered then is never
        /// attached.
        /// </summary>
        public void RegistCallback(Civilization.Core.Net.DelegateFunction<CollectPos> callback)
        {
            if (mCollectPosRecord == null)
            {
                return;
            }
            mCollectPosRecord.RegistCallback(callback);
        }

        /// <summary>
        /// Also silently ignored when the record is missing.
        /// </summary>
        public void UnRegistCallback(Civilization.Core.Net.DelegateFunction<CollectPos> callback)
        {
            if (mCollectPosRecord == null)
            {
                return;
            }
            mCollectPosRecord.UnRegistCallback(callback);
        }

        /// <summary>
        /// Returns 0 when the record is missing; otherwise it returns whatever the record's own
        /// GetIndex gives for the coordinates.
        /// </summary>
        public int GetIndex(int posX, int posY)
        {
            if (mCollectPosRecord == null)
            {
                return 0;
            }
            return mCollectPosRecord.GetIndex(posX, posY);
        }
    }
}
