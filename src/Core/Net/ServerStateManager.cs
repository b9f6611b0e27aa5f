/*
 * Loads the selectable server list from a text resource into a dictionary keyed by server id. The
 * list is kept by a lazily created single instance. GetInstance loads it on first use, and
 * RequestServerState loads it again. Parse turns each valid line into a ServerInfo, numbering the
 * accepted lines in order. Lookups by IP or id read the loaded dictionary, and dataIsReady tells
 * whether the last load succeeded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Civilization.Launch.Helpers;

namespace Civilization.Core.Net
{
    /// <summary>
    /// The list of game servers the player can choose, keyed by server id, with their state.
    /// It is read from the settings file Resources/ServerList.txt: one server a line, its words
    /// split by tabs or spaces: id, name, ip, port, state (ServerState), recommend and new
    /// (ServerStyle), area, special type (SpecialType); '#' starts a comment line.
    /// </summary>
    public class ServerStateManager
    {
        /// <summary>
        /// Resources.Load takes the path relative to a Resources folder and without the file
        /// extension.
        /// </summary>
        public const string SERVER_LIST_PATH = "ServerList";

        private static ServerStateManager mInstance;

        public Dictionary<string, ServerInfo> serverList = new Dictionary<string, ServerInfo>();

        public bool dataIsReady { get; private set; }

        /// <summary>
        /// Only the first call creates the instance and reads the list; later calls return it
        /// unchanged.
        /// </summary>
        public static ServerStateManager GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new ServerStateManager();
                mInstance.Load();
            }
            return mInstance;
        }

        /// <summary>
        /// Reads the list again and calls back once it is in.
        /// </summary>
        public void RequestServerState(Action callback)
        {
            // When loading fails, dataIsReady stays false and serverList keeps its earlier
            // contents. The callback runs synchronously either way.
            dataIsReady = false;
            Load();
            if (callback != null)
            {
                callback();
            }
        }

        private void Load()
        {
            UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(SERVER_LIST_PATH);
            // A missing or empty resource only logs a warning and leaves the current list in
            // place.
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                LogHelper.LogWarning("ServerStateManager: no server list at ", SERVER_LIST_PATH);
                return;
            }
            serverList = Parse(asset.text);
            dataIsReady = true;
        }

        public static Dictionary<string, ServerInfo> Parse(string text)
        {
            Dictionary<string, ServerInfo> list = new Dictionary<string, ServerInfo>();
            // Splitting on '\n' and trimming each line also removes the '\r' of Windows line
            // endings.
            string[] lines = text.Split('\n');
            int no = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Id, name, ip and port are required; the later words are optional and read as 0
                // when absent.
                if (words.Length < 4)
                {
                    LogHelper.LogWarning("ServerStateManager: bad server line ", line);
                    continue;
                }
                ServerInfo info = new ServerInfo();
                // No and Index count accepted lines only, so comments and bad lines leave no gaps.
                // For example, a comment line followed by two servers gives 0 and 1.
                info.No = no;
                info.Index = no;
                info.ID = words[0];
                info.Name = words[1];
                info.IP = words[2];
                info.Port = Number(words, 3);
                info.State = (ServerState)Number(words, 4);
                info.Recommend = (ServerStyle)Number(words, 5);
                info.NewService = (ServerStyle)Number(words, 6);
                info.Area = Number(words, 7);
                info.mSpecialType = (SpecialType)Number(words, 8);
                // A repeated id replaces the earlier entry, but the counter still advances. For
                // ids A, A, B the map holds A with No 1 and B with No 2.
                list[info.ID] = info;
                no++;
            }
            return list;
        }

        private static int Number(string[] words, int index)
        {
            // A missing word or one that is not a plain integer gives 0; for example "80x" reads
            // as 0.
            int value = 0;
            if (index < words.Length)
                int.TryParse(words[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public ServerInfo GetServerByIP(string ip)
        {
            // Several servers may share an IP; the first one found in dictionary order is
            // returned.
            foreach (ServerInfo info in serverList.Values)
            {
                if (info.IP == ip)
                    return info;
            }
            return null;
        }

        public ServerInfo GetServerByServerId(string id)
        {
            ServerInfo info;
            // A null id gives null instead of the exception Dictionary.TryGetValue would throw.
            if (id != null && serverList.TryGetValue(id, out info))
                return info;
            return null;
        }
    }
}
