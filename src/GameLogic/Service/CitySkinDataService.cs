/*
 * Holds the record of owned inner skins and lets other code test whether a skin style is owned and
 * subscribe to changes in that record. Create builds the record, Start queries it and registers
 * this class's own handler, Stop clears it and removes that handler, Destroy releases it, and
 * Reset runs Stop then Start.
 */
using System.Collections.Generic;
using UnityEngine;
using ClientNet.VirtualObejct;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using static Civilization.GameLogic.Manager.SceneManager;

namespace Civilization.GameLogic.Service
{
    public class CitySkinDataService : BaseService
    {
        /// <summary>
        /// Null before Create and after Destroy. The register methods and lifecycle methods check
        /// for that, while InnerSkinData and ContainsSkinId expect the record to exist.
        /// </summary>
        private InnerSkinRecord innerSkinRecord;
        public CitySkinDataService()
        { 

        }

        /// <summary>
        /// Returns the record's live list of owned skins.
        /// </summary>
        public List<InnerSkinData> InnerSkinData
        {
            get { return innerSkinRecord.Data; }
        }

        /// <summary>
        /// 是否包含指定的皮肤
        /// </summary>
        public bool ContainsSkinId(int id)
        {
            // Compares each entry's nStyle with id and returns true on the first match; an empty
            // list gives false.
            for (int i = 0; i < innerSkinRecord.Data.Count; i++)
            {
                if (innerSkinRecord.Data[i].nStyle == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 注册系统皮肤更改回调函数
        /// </summary>
        public void RegisterInnerSkinHandler(Civilization.Core.Net.DelegateFunction<InnerSkinData> callback)
        {
            // Does nothing before Create or after Destroy.
            if (innerSkinRecord != null)
            {
                innerSkinRecord.RegistCallback(callback);
            }
        }

        /// <summary>
        /// 取消注册系统皮肤更改回调函数
        /// </summary>
        public void UnregisterInnerSkinHandler(Civilization.Core.Net.DelegateFunction<InnerSkinData> callback)
        {
            if (innerSkinRecord != null)
            {
                innerSkinRecord.UnRegistCallback(callback);
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (innerSkinRecord != null)
                {
                    // Queries before registering the handler, the reverse of CityInfoService's
                    // city record.
                    innerSkinRecord.QueryData();
                    innerSkinRecord.RegistCallback(OnInnerSkinRecordChange);
                }
                return true;
            }
            return false;
        }

        private void OnInnerSkinRecordChange(RecordMode mode, Record<InnerSkinData> record, InnerSkinData item, int row)
        {
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (innerSkinRecord != null)
                {
                    // Clears the rows and removes only this class's handler; the record instance
                    // is kept for the next Start.
                    innerSkinRecord.Clear();
                    innerSkinRecord.UnRegistCallback(OnInnerSkinRecordChange);
                }
                return true;
            }
            return false;
        }

        public override bool Create()
        {
            if (base.Create())
            {
                innerSkinRecord = new InnerSkinRecord();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (innerSkinRecord != null)
                {
                    innerSkinRecord.Destory();
                    innerSkinRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Start receives the default null VarStore.
                Stop();
                Start();
                return true;
            }
            return false;
        }
    }
}
