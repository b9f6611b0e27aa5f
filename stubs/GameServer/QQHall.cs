// Stand-in for the game's server: logins by the QQ game hall's string, and the hall's session
// that the hall's client hands over after entry (600/19). No hall is asked about a key: the
// account of an OpenID is made at its first hall login, which keeps the key it brings, and each
// later login and session of that OpenID must bring that key again.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        private const string QQ_HALL_LOGIN = "#qqdating_gmid";

        // The hall's key of each OpenID that has logged in through the hall.
        private readonly Dictionary<string, string> mHallKeys = new Dictionary<string, string>();

        /// <summary>
        /// The OpenID that a hall login string signs in, or null: "#qqdating_gmid" and the
        /// OpenKey, then the OpenID, the zone, an empty field and the hall's extension, comma
        /// separated; the key must be that OpenID's (kept at its first hall login).
        /// </summary>
        private string HallLogin(string validate)
        {
            if (validate == null || !validate.StartsWith(QQ_HALL_LOGIN, StringComparison.Ordinal))
                return null;
            string[] fields = validate.Substring(QQ_HALL_LOGIN.Length).Split(',');
            if (fields.Length < 2 || fields[0].Length == 0 || fields[1].Length == 0)
                return null;
            if (!mHallKeys.ContainsKey(fields[1]))
                mHallKeys[fields[1]] = fields[0];
            return mHallKeys[fields[1]] == fields[0] ? fields[1] : null;
        }

        /// <summary>
        /// 600/19 (OpenID, OpenKey, PfKey): the hall's session of the role's account. The role's
        /// blue diamond is the hall's membership, which no player of this hall has: its type,
        /// level and year are 0. A session that is not the account's is refused.
        /// </summary>
        private void OnQQHallSession(GameSession session, VarStore args)
        {
            string key;
            if (args.GetString(1) != session.Account.Name || !mHallKeys.TryGetValue(args.GetString(1), out key) || key != args.GetString(2))
            {
                Console.WriteLine("GameServer: a hall session not of the account " + session.Account.Name + " refused");
                return;
            }
            ChangeProp(session, "BJ_Type", VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeProp(session, "BJ_Level", VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeProp(session, "BJ_IsYear", VAR_TYPE.VAR_TYPE_INT, 0);
        }
    }
}
