using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One mail, a row of "system_mail_rec". For system and backstage mail the sender, title and
    /// content are text keys.
    /// </summary>
    public class MailData
    {
        public string strSerialNo { get; private set; }
        public SYETEM_MAIL_TYPE eMailType { get; private set; }
        public string strSendName { get; private set; }
        public string strMailTitle { get; private set; }
        public string strMailContent { get; private set; }
        public string strItem { get; private set; }
        public long lPostTime { get; private set; }
        public bool bReadFlag { get; private set; }
        public bool bPickFlag { get; private set; }

        /// <summary>
        /// The content as shown: the text of the key for system and backstage mail, the written
        /// text for the rest.
        /// </summary>
        public string strProcessMailContent
        {
            get
            {
                if (eMailType == SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM || eMailType == SYETEM_MAIL_TYPE.MAIL_TYPE_BACKSTAGE)
                {
                    return API.Text.GetUIString(strMailContent);
                }
                return strMailContent;
            }
        }

        /// <summary>
        /// Position in the list the mail panel shows; set by the panel.
        /// </summary>
        public int nIndex { get; set; }

        /// <summary>
        /// Columns: serial number, type, sender, title, content, attachment, post time, read flag,
        /// attachment-taken flag.
        /// </summary>
        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            strSerialNo = varStore.GetString();
            eMailType = (SYETEM_MAIL_TYPE)varStore.GetInt();
            strSendName = varStore.GetWideStr();
            strMailTitle = varStore.GetWideStr();
            strMailContent = varStore.GetWideStr();
            strItem = varStore.GetString();
            lPostTime = varStore.GetInt64();
            bReadFlag = varStore.GetInt() == 1;
            bPickFlag = varStore.GetInt() == 1;
        }
    }

    public class MailRecord : Record<MailData>
    {
        public MailRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_MAILRECORD)
        {
        }

        protected override void ReadItemData(int row, MailData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
