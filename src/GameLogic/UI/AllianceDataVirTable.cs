/*
 * Turns row additions of the "Game.GuildRecNew" table into a list of AllianceData and passes that
 * list to whatever delegate is stored in m_callbacks. Each row is read as thirteen consecutive
 * values from the VarStore, starting at startIndex and moving forward. Only the add notification
 * does any work; the other ITable notifications are empty. An ADD callback is still raised for
 * other table names, carrying an empty list.
 */
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class AllianceDataVirTable : ITable
    {
        public delegate void DelegateVirTableFunction(RecordMode mode, List<AllianceData> list);

        /// <summary>
        /// Receiver of parsed rows; when it is null, SendCallFunc drops the list.
        /// </summary>
        public DelegateVirTableFunction m_callbacks;

        protected void SendCallFunc(RecordMode mode, List<AllianceData> list)
        {
            if (m_callbacks != null)
            {
                m_callbacks(mode, list);
            }
        }

        public void on_table_add(string tableName, VarStore args, int iRows, int Cols, int startIndex)
        {
            List<AllianceData> dataList = new List<AllianceData>();
            // For any other table name, parsing is skipped but the ADD callback below still fires
            // with an empty list.
            if (tableName == "Game.GuildRecNew")
            {
                for (int row = 0; row < iRows; row++)
                {
                    // Stops reading when the store holds fewer than startIndex + 4 values;
                    // startIndex has already advanced by 13 for each row read so far.
                    if (args.GetCount() < startIndex + 4)
                    {
                        break;
                    }

                    AllianceData data = new AllianceData();
                    // Each read advances startIndex, so this statement order must match the column
                    // order. nMaxMember is the tenth value, after nRequested.
                    data.nRandVal = args.GetInt(startIndex++);
                    data.strGuildName = args.GetWideStr(startIndex++);
                    data.strCaptainName = args.GetWideStr(startIndex++);
                    data.nCurMember = args.GetInt(startIndex++);
                    data.nGuildLevel = args.GetInt(startIndex++);
                    data.nInfluence = args.GetInt(startIndex++);
                    data.nJoinLevel = args.GetInt(startIndex++);
                    data.nAncientCountry = args.GetInt(startIndex++);
                    data.nRequested = args.GetInt(startIndex++);
                    data.nMaxMember = args.GetInt(startIndex++);
                    data.PlayerApplyLv = args.GetInt(startIndex++);
                    data.CloseDiplomacy = args.GetInt(startIndex++);
                    data.nLeaderLv = args.GetInt(startIndex++);
                    dataList.Add(data);
                }
            }
            // Fired once per notification with every row parsed from it.
            SendCallFunc(RecordMode.ADD, dataList);
        }

        public void on_table_change_single(string tableName, VarStore args, int iRow, int Col, int Rows, int Cols, int startIndex)
        {
        }

        public void on_table_change(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
        }

        public void on_table_delete(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
        }

        public void on_table_clear(string tableName, VarStore args, int startIndex)
        {
        }

        public void on_table_add_single(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
        }
    }
}
