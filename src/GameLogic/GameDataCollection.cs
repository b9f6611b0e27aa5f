using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic
{
    /// <summary>
    /// The steps of a session that are timed for the statistics log, in the order the start-up
    /// opens them.
    /// </summary>
    public enum DataCollectionEvent
    {
        resource_update,
        enter_forward,
        enter_back,
        activation,
        game_launch,
        resource_load,
        create_role,
        login,
        enter_game,
        quit_game,
        offline,
        register,
    }

    /// <summary>
    /// Times each step from StartCollect to EndCollect and writes the result, with the server and
    /// account set by DataCollect, to the log. An EndCollect without an open StartCollect writes
    /// nothing; a step can be started again after it ends.
    /// </summary>
    public class GameDataCollection
    {
        private Dictionary<DataCollectionEvent, float> mStartTimes = new Dictionary<DataCollectionEvent, float>();
        private int mServerId;
        private string mServerIp = string.Empty;
        private string mAccount = string.Empty;
        private string mRoleName = string.Empty;

        public void DataCollect(int serverId, string serverIp, string account, string roleName)
        {
            mServerId = serverId;
            mServerIp = serverIp;
            mAccount = account;
            mRoleName = roleName;
        }

        public void StartCollect(DataCollectionEvent evt)
        {
            mStartTimes[evt] = Time.realtimeSinceStartup;
        }

        public void EndCollect(DataCollectionEvent evt, bool success = false)
        {
            float startTime;
            if (!mStartTimes.TryGetValue(evt, out startTime))
            {
                return;
            }
            mStartTimes.Remove(evt);
            LogHelper.Log("GameDataCollection ", evt.ToString(), " success = ", success, " seconds = ", Time.realtimeSinceStartup - startTime,
                " server = ", mServerId, " ", mServerIp, " account = ", mAccount, " role = ", mRoleName);
        }
    }
}
