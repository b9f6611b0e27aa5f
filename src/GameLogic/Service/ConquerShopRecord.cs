/*
 * Defines the row type and record for conquer-shop purchases. Each row holds an item id, a count
 * and a timestamp, read from a VarStore in that order. The record finds rows by item id, and each
 * row reports whether its item can be bought today by comparing the server date of its timestamp
 * with the current one.
 */
using Civilization.Core.Var;
using Civilization.Core.Net;
using System;

using UnityEngine;
namespace Civilization.GameLogic.Service
{

    public class ConquerShopRecordData
    {
        public int ItemID;
        public int Times;
        public long Seconds;

        public bool TodayCanBuy
        {
            get
            {
                DateTime recordDataTime = API.GameTime.ConvertSecsToServerDataTime(Seconds);
                DateTime curServerDataTime = API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp);
                // Only the day of the year is compared. For example, a purchase on day 45 checked
                // on day 45 gives false, and checked on day 46 gives true.
                if (recordDataTime.DayOfYear == curServerDataTime.DayOfYear)
                {
                    return false;
                }
                return true;
            }
        }
    }

    public class ConquerShopRecord : Record<ConquerShopRecordData>
    {
        public ConquerShopRecord()
            :base(Define.RecordNameDefine.CSSHOPREC)
        {

        }

        protected override void ReadItemData(int row, ConquerShopRecordData item, VarStore varStore)
        {
            // Position is reset to 0 so the three columns are always read from the start of the
            // row's store.
            varStore.Position = 0;
            item.ItemID = varStore.GetInt();
            item.Times = varStore.GetInt();
            item.Seconds = varStore.GetInt64();
        }

        /// <summary>
        /// Returns the first row with the given id and stops searching there; returns null when
        /// Data is null or no row matches.
        /// </summary>
        public ConquerShopRecordData GetConquerShopRecordDataByID(int ID)
        {
            ConquerShopRecordData recordData = null;
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    ConquerShopRecordData tempData = Data[i];
                    if (tempData.ItemID == ID)
                    {
                        recordData = tempData;
                        break;
                    }
                }
            }
            return recordData;
        }
    }
}
