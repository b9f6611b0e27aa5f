/*
 * Feeds hand-built VarStore rows to the server-data records and checks the client objects they
 * fill. Each nested subclass exposes one record's protected ReadItemData. It either returns the
 * filled item or adds it to Data, so the look-ups Obtained, GetExchangeDataByRow and the mail
 * service's sorting run over known rows. MailDataService gets its record through reflection on the
 * private field mMailRecord.
 */
using System.Collections.Generic;
using System.Reflection;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.Launch.Define;
using Xunit;

namespace Civilization.Tests.Data
{
    /// <summary>
    /// Server table rows read into their client objects by the records, and the look-ups the
    /// services make over them.
    /// </summary>
    public class RecordRowTests
    {
        /// <summary>
        /// Reads one row as row 0 and returns the item without adding it to Data.
        /// </summary>
        private class TaxationRows : TaxationGetRecord
        {
            public TaxationData Read(VarStore row)
            {
                TaxationData item = new TaxationData();
                ReadItemData(0, item, row);
                return item;
            }
        }

        private class ResourceRows : ResourceRecord
        {
            public ResourceInfo Read(VarStore row)
            {
                ResourceInfo item = new ResourceInfo();
                ReadItemData(0, item, row);
                return item;
            }
        }

        /// <summary>
        /// Reads at the next row number and adds the item to Data, which Obtained searches.
        /// </summary>
        private class QQNoteRows : QQNoteLVRecord
        {
            public void Add(VarStore row)
            {
                QQNoteLVData item = new QQNoteLVData();
                ReadItemData(Data.Count, item, row);
                Data.Add(item);
            }
        }

        private class MarchRows : MyMarchingRecord
        {
            public MarchInfo Read(VarStore row)
            {
                MarchInfo item = new MarchInfo();
                ReadItemData(0, item, row);
                return item;
            }
        }

        private class DailyAffairsRows : DailyAffairsRecord
        {
            public DailyAffairsData Read(int row, VarStore varStore)
            {
                DailyAffairsData item = new DailyAffairsData();
                ReadItemData(row, item, varStore);
                return item;
            }
        }

        private class ExchangeRows : ExchangeRecord
        {
            public void Add(int row, VarStore varStore)
            {
                ExchangeItemData item = new ExchangeItemData();
                ReadItemData(row, item, varStore);
                Data.Add(item);
            }
        }

        private class MailRows : MailRecord
        {
            public void Add(VarStore varStore)
            {
                MailData item = new MailData();
                ReadItemData(Data.Count, item, varStore);
                Data.Add(item);
            }
        }

        /// <summary>
        /// Each value's runtime type picks the Add call. Anything that is not an int, long or short
        /// is cast to string, so another type throws InvalidCastException.
        /// </summary>
        private static VarStore Row(params object[] values)
        {
            VarStore varStore = VarStore.CreateVarStore();
            foreach (object value in values)
            {
                if (value is int)
                {
                    varStore.AddInt((int)value);
                }
                else if (value is long)
                {
                    varStore.AddInt64((long)value);
                }
                else if (value is short)
                {
                    varStore.AddShort((short)value);
                }
                else
                {
                    varStore.AddString((string)value);
                }
            }
            // Reading starts wherever the cursor stands unless the record rewinds it.
            varStore.Position = values.Length;
            return varStore;
        }

        /// <summary>
        /// Builds a mail row in the order the record reads it: serial, type, sender, title,
        /// content, an empty string, post time, the read flag as 1 or 0, and a trailing 0.
        /// </summary>
        private static VarStore MailRow(string serial, SYETEM_MAIL_TYPE type, long postTime, bool read)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(serial);
            varStore.AddInt((int)type);
            varStore.AddWideStr("sender");
            varStore.AddWideStr("title");
            varStore.AddWideStr("content");
            varStore.AddString(string.Empty);
            varStore.AddInt64(postTime);
            varStore.AddInt(read ? 1 : 0);
            varStore.AddInt(0);
            return varStore;
        }

        [Fact]
        public void TaxationRowIsRereadFromItsFirstColumn()
        {
            // The cursor stands past the single value, so getting 350 back shows the taxation
            // record rewinds to column 0.
            Assert.Equal(350, new TaxationRows().Read(Row(350)).TaxationNum);
        }

        [Fact]
        public void ResourceRowSkipsTheTwoModifierColumnsAndKeepsTheTotals()
        {
            ResourceRows record = new ResourceRows();
            // The columns are type, amount and maximum, then eight ints, and finally the
            // production percentage 75. Of those eight, only the hour consumption 5 is checked.
            VarStore row = Row((short)ResType.RESOURCE_TYPE_CROP, 1200L, 5000L, 60, 10, 20, 30, 5, 111, 222, 75);

            ResourceInfo info = record.Read(row);

            Assert.Equal(ResType.RESOURCE_TYPE_CROP, info.sType);
            Assert.Equal(1200L, info.lNum);
            Assert.Equal(5000L, info.lMaxNum);
            Assert.Equal(5, info.mHourConsume);
            Assert.Equal(75, info.nProductionPercentage);
            // Reading a crop row also sets the record's Crop and MaxCrop totals.
            Assert.Equal(1200L, record.Crop);
            Assert.Equal(5000L, record.MaxCrop);
        }

        [Fact]
        public void NoteLevelGiftCountsOnlyTheLevelsTaken()
        {
            QQNoteRows record = new QQNoteRows();
            Assert.False(record.Obtained(3));

            record.Add(Row(3));
            record.Add(Row(7));

            Assert.True(record.Obtained(3));
            Assert.True(record.Obtained(7));
            // Obtained matches exact levels: 5 lies between 3 and 7 but was not taken.
            Assert.False(record.Obtained(5));
        }

        [Fact]
        public void MarchRowGivesRouteEndsTimesAndTroops()
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddString("army-1");
            row.AddString("player-1");
            row.AddWideStr("Name");
            row.AddWideStr("Guild");
            row.AddInt((int)MarchInfo.Relation.REL_TYPE_ENEMY);
            row.AddInt((int)MarchType.PURPOSE_TYPE_FIGHT);
            row.AddInt((int)SubMarchState.PURPOSE_SUB_TYPE_MARCH);
            row.AddInt(10);
            row.AddInt(20);
            row.AddInt(300);
            row.AddInt(7);
            row.AddInt64(1000L);
            row.AddInt64(1600L);
            row.AddInt(85);
            row.AddString("Hero_1");
            row.AddString("city-1");
            row.AddInt64(5000L);
            // The "x" is skipped, and 1 and 2 become the rider and archer types the assertion
            // expects.
            row.AddString("1,x,2");
            row.AddShort(3);
            row.AddInt(2);
            row.AddShort(4);
            row.AddInt(1);
            row.AddInt(9);
            row.AddInt(0);

            MarchInfo march = new MarchRows().Read(row);

            Assert.Equal("army-1", march.uniqueId);
            Assert.Equal(MarchInfo.Relation.REL_TYPE_ENEMY, march.relation);
            Assert.Equal(MarchType.PURPOSE_TYPE_FIGHT, march.eventType);
            // The route starts at (10, 20) and ends at (300, 7).
            Assert.Equal(10f, march.startDataPos.x);
            Assert.Equal(7f, march.endDataPos.y);
            Assert.Equal(1600L, march.endTime);
            Assert.Equal(85, march.moveSpeed);
            Assert.Equal(new[] { GameDefine.SoldierType.SOLDIER_TYPE_RIDER, GameDefine.SoldierType.SOLDIER_TYPE_ARCHER }, march.soldierTypes);
            Assert.Equal((short)3, march.marchStyleID);
            Assert.Equal(9, march.pathUniqueId);
            // The end tile packed as x in the high half and y in the low half.
            Assert.Equal((300u << 16) | 7u, march.EndCoord);
        }

        [Fact]
        public void DailyAffairRowKeepsItsRowAndTheChosenOptions()
        {
            // The columns are id 12, choose state 0 and history "3,x,,8". The non-numeric and
            // empty entries are dropped, leaving 3 and 8, and the row argument 4 is kept as Row.
            DailyAffairsData affair = new DailyAffairsRows().Read(4, Row(12, 0, "3,x,,8"));

            Assert.Equal(12, affair.DailyAffairsID);
            Assert.Equal(AffairsChooseState.AFFAIRS_CAN_CHOOSE, affair.CanChoose);
            Assert.Equal(new List<int> { 3, 8 }, affair.HistoryDailyAffairs);
            Assert.Equal(4, affair.Row);

            DailyAffairsData fresh = new DailyAffairsRows().Read(0, Row(13, 1, string.Empty));
            // An empty history string gives an empty list.
            Assert.Empty(fresh.HistoryDailyAffairs);
        }

        [Fact]
        public void ExchangeIsFoundByItsTableRow()
        {
            ExchangeRows record = new ExchangeRows();
            record.Add(0, Row(501, 1, 3));
            record.Add(1, Row(502, 0, 5));

            // Found by the row number passed to ReadItemData. Row 2 was never added, so that
            // look-up gives null.
            ExchangeItemData item = record.GetExchangeDataByRow(1);

            Assert.Equal(502, item.ExchangeID);
            Assert.Equal(5, item.MaxTimes);
            Assert.Null(record.GetExchangeDataByRow(2));
        }

        [Fact]
        public void PersonalBuildingTileComesFromThePackedCoordinate()
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(4);
            // 1234 << 16 is 80871424, and OR 567 gives 80871991; SetDate takes 1234 from the high
            // half as X and 567 from the low half as Y.
            row.AddInt64((long)((1234u << 16) | 567u));
            row.AddInt(30);
            row.AddWideStr("Tower");
            row.AddInt(2);
            row.AddInt(1);
            row.AddInt(6);
            // Five Int64 times, 100 to 104, of which the last, 104, becomes lUpgradeTime.
            for (int i = 0; i < 5; i++)
            {
                row.AddInt64(100L + i);
            }
            row.AddInt(3);
            row.AddInt(8);
            row.AddShort(42);

            PersonalBuildRecordData data = new PersonalBuildRecordData();
            data.SetDate(row);

            Assert.Equal((ushort)1234, data.BuildPosX);
            Assert.Equal((ushort)567, data.BuildPosY);
            Assert.Equal(2, data.Level);
            Assert.Equal(104L, data.lUpgradeTime);
            Assert.Equal(8, data.nBuildMaxArmyCount);
            Assert.Equal((ushort)42, data.CenterRoadPoints);
        }

        [Fact]
        public void MailListIsNewestFirstAndBackstageMailCountsAsSystemMail()
        {
            MailRows record = new MailRows();
            record.Add(MailRow("a", SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER, 100L, true));
            record.Add(MailRow("b", SYETEM_MAIL_TYPE.MAIL_TYPE_BACKSTAGE, 300L, false));
            record.Add(MailRow("c", SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD, 300L, true));
            record.Add(MailRow("d", SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM, 200L, true));
            MailDataService service = new MailDataService();
            // Puts the record into the private field the service reads, so no server is involved.
            typeof(MailDataService).GetField("mMailRecord", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, record);

            List<string> order = new List<string>();
            foreach (MailData mail in service.GetSortMailList())
            {
                order.Add(mail.strSerialNo);
            }
            // The list is newest first by post time. b and c share 300 and come out in the order
            // they were added, then d at 200 and a at 100.
            Assert.Equal(new List<string> { "b", "c", "d", "a" }, order);

            List<MailData> system = service.GetMailDataListByType(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);
            // The backstage mail b counts as system mail, so the system list holds b and d.
            Assert.Equal(2, system.Count);
            // b is the only unread mail and counts under the system type, while the guild mail c
            // was read, so the unread count is 1.
            Assert.True(service.GetUnreadMailByType(SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM));
            Assert.False(service.GetUnreadMailByType(SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD));
            Assert.Equal(1, service.GetUnreadMailCount());
        }
    }
}
