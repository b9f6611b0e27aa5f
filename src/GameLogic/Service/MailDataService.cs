/*
 * Owns the mail record for the session. Create makes it, Start registers the row-change callback
 * and queries it, Stop clears it, and Destroy frees it. Queries read the record's rows on every
 * call: sorting is by post time, tabs fold backstage mail into system mail, and the unread checks
 * test bReadFlag. Each row change updates the set of received serials, may raise the got-mail
 * notice, and is always re-sent as MailRecord_Change with the mail and the mode.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Holds the mail record, answers the mail panel's and the red point's questions about it and
    /// raises MailRecord_Change with the changed mail whenever a row changes.
    /// </summary>
    public class MailDataService : BaseService
    {
        private MailRecord mMailRecord;

        // 本次登录收到的新邮件
        private List<string> mReceivedMailSerial = new List<string>();

        public MailDataService()
        {
        }

        public List<MailData> MailData
        {
            // With no record or no data, a new empty list is returned each time, so adding to it
            // changes nothing.
            get { return mMailRecord != null && mMailRecord.Data != null ? mMailRecord.Data : new List<MailData>(); }
        }

        /// <summary>
        /// Backstage mail is shown on the system tab; every other type has a tab of its own.
        /// </summary>
        public static SYETEM_MAIL_TYPE TurnMailType(SYETEM_MAIL_TYPE type)
        {
            // For example, a backstage mail and a system mail both map to MAIL_TYPE_SYSTEM, so
            // IsSystemMail is true for both.
            if (type == SYETEM_MAIL_TYPE.MAIL_TYPE_BACKSTAGE)
            {
                return SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM;
            }
            return type;
        }

        public static bool IsSystemMail(SYETEM_MAIL_TYPE type)
        {
            // Both backstage and system mail count as system mail, because the check runs through
            // TurnMailType.
            return TurnMailType(type) == SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM;
        }

        /// <summary>
        /// The mail of one tab, newest first.
        /// </summary>
        public List<MailData> GetMailDataListByType(SYETEM_MAIL_TYPE type)
        {
            // The requested type is mapped once and each mail is mapped in the loop, so asking for
            // backstage or for system gives the same list.
            SYETEM_MAIL_TYPE tab = TurnMailType(type);
            List<MailData> list = new List<MailData>();
            List<MailData> sortList = GetSortMailList();
            for (int i = 0; i < sortList.Count; i++)
            {
                if (TurnMailType(sortList[i].eMailType) == tab)
                {
                    list.Add(sortList[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// All mail, newest first; mail posted at the same time keeps its record order.
        /// </summary>
        public List<MailData> GetSortMailList()
        {
            // Reading the property gives the live row list, or an empty list when there is no
            // record; null rows are filtered out below.
            List<MailData> data = MailData;
            List<MailData> list = new List<MailData>(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i] != null)
                {
                    list.Add(data[i]);
                }
            }
            // List.Sort is not stable, so the record order breaks ties.
            List<int> order = new List<int>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                order.Add(i);
            }
            // Indices are sorted instead of mails so the original position can break ties. For
            // example, post times [5, 9, 5] give the order [1, 0, 2]: 9 comes first, then the two
            // mails at 5 in record order.
            order.Sort((a, b) =>
            {
                int c = list[b].lPostTime.CompareTo(list[a].lPostTime);
                // Comparing b to a makes later post times come first.
                return c != 0 ? c : a.CompareTo(b);
            });
            List<MailData> sorted = new List<MailData>(list.Count);
            for (int i = 0; i < order.Count; i++)
            {
                sorted.Add(list[order[i]]);
            }
            return sorted;
        }

        public bool GetUnreadMail()
        {
            return GetUnreadMailCount() > 0;
        }

        public bool GetUnreadMailByType(SYETEM_MAIL_TYPE type)
        {
            SYETEM_MAIL_TYPE tab = TurnMailType(type);
            List<MailData> data = MailData;
            for (int i = 0; i < data.Count; i++)
            {
                // The scan stops at the first unread mail of the tab, so it does not count them
                // all.
                if (data[i] != null && !data[i].bReadFlag && TurnMailType(data[i].eMailType) == tab)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null rows are skipped; read mail and mail of every tab are counted together.
        /// </summary>
        public int GetUnreadMailCount()
        {
            int count = 0;
            List<MailData> data = MailData;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i] != null && !data[i].bReadFlag)
                {
                    count++;
                }
            }
            return count;
        }

        public void ClearReceivedMailSerial()
        {
            // Once the list is cleared, a later ADD of a serial already seen will raise the
            // got-mail notice again.
            mReceivedMailSerial.Clear();
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The record lives from Create to Destroy; Stop only empties it.
                mMailRecord = new MailRecord();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The callback is registered before the query, so rows the query delivers pass
                // through OnMailRecordChange.
                mMailRecord.RegistCallback(OnMailRecordChange);
                mMailRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The callback is removed before Clear, so emptying the record does not send
                // MailRecord_Change.
                mMailRecord.UnRegistCallback(OnMailRecordChange);
                mMailRecord.Clear();
                mReceivedMailSerial.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // This assumes Create ran; mMailRecord is dereferenced without a null check.
                mMailRecord.Destory();
                mMailRecord = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A mail added after the first query counts as newly received and brings up the got-mail
        /// notice.
        /// </summary>
        private void OnMailRecordChange(RecordMode mode, Record<MailData> record, MailData item, int row)
        {
            // An ADD whose serial is already listed falls through every branch, so no notice is
            // shown, but the event below is still sent.
            if (mode == RecordMode.ADD && item != null && !mReceivedMailSerial.Contains(item.strSerialNo))
            {
                mReceivedMailSerial.Add(item.strSerialNo);
                // Mail that arrives already read is added to the list without raising the notice.
                if (!item.bReadFlag)
                {
                    API.CommonUI.ShowGotMail(1);
                }
            }
            else if (mode == RecordMode.REMOVE && item != null)
            {
                // Removing a serial lets a later ADD of the same mail count as new again.
                mReceivedMailSerial.Remove(item.strSerialNo);
            }
            else if (mode == RecordMode.CLEAR)
            {
                mReceivedMailSerial.Clear();
            }

            // The event goes out for every mode, including CLEAR, where item may be null.
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(item);
            // Listeners read the mail as the first value and the mode as the second int, so the
            // two adds must stay in this order.
            vs.AddInt((int)mode);
            API.Event.Send(EventDefine.MailRecord_Change, vs);
        }
    }
}
