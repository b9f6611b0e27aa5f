/*
 * Stores client data in local binary files and reads it back with BinaryWriter and BinaryReader:
 * per-friend chat histories, a per-server player style map, region state and region version
 * caches, and guide dialog records, which are also read from TextAsset resources. LocalSecretMsg
 * keeps no state, and each method that touches a file opens and closes its own stream. A loader
 * must read fields in exactly the order its saver wrote them, because no file carries field tags.
 * Loaders treat a missing or zero-length file as null or empty, and keep whatever complete data
 * they read before an EndOfStreamException. NewSaveLocalRegionThread packages a region save
 * delegate with its data so the save can run as a ThreadJob.
 */
namespace Civilization.GameLogic.UI
{
    using System;
    using System.Collections.Generic;
   
    using UnityEngine;
    using System.Text;
    using System.IO;
    using System.Threading;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.ServerData;
    using Civilization.Launch.Helpers;
    using Civilization.GameLogic.Xml;
    using Civilization.Core.Var;
    using Civilization.Core.Helpers;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.GameLogic.Define;
    using Civilization.Logic.InnerCity;
    using Civilization.GameLogic;
    using Civilization.Core;
    using Civilization.GameLogic.Tools;
    using RegionState = Civilization.GameLogic.Service.RegionState;
    /// <summary>
    /// Paths come from LocalPathDefine and, for some files, from API.Role values such as ServerID
    /// or UniqueId, so a load finds a saved file only while those values are the same as when it
    /// was written.
    /// </summary>
    public class LocalSecretMsg
    {
        public LocalSecretMsg()
        {

        }


        /// <summary>
        /// 清除本地信息
        /// </summary>
        public void ClearLocalData()
        {
            // Each save below checks Directory.Exists and recreates its folder, so region and
            // style saves still work after this call.
            QFileUtils.DeleteDir(LocalPathDefine.mNewLocalRegionVersionPath, true);
            QFileUtils.DeleteDir(LocalPathDefine.mLocalRegionVersionPath, true);
            QFileUtils.DeleteDir(LocalPathDefine.mLocalSecretPathRoot, true);
            QFileUtils.DeleteDir(LocalPathDefine.mLocalPubPathRoot, true);
        }

        /// <summary>
        /// 读取所有聊天本地文件
        /// </summary>
        public List<FriendChatData> LoadAllFile()
        {
            // Each file name in the chat root is taken as a player UID, because SaveFriendFile
            // names every file after its UID. GetFiles lists only files, not subfolders. A missing
            // root gives an empty list. A zero-length file makes LoadFriendFile return null, and
            // that null is still added, so callers can get null entries.
            DirectoryInfo dir = new DirectoryInfo(LocalPathDefine.mLocalRootPath);
            List<FriendChatData> List = new List<FriendChatData>();
            if (dir.Exists)
            {
                FileInfo[] arrFiles = dir.GetFiles();
                foreach (FileInfo file in arrFiles)
                {
                    FriendChatData fdata = LoadFriendFile(file.Name);
                    List.Add(fdata);
                }
            }
            return List;
        }
        /// <summary>
        /// 读取单独玩家聊天记录
        /// </summary>
        public FriendChatData LoadFriendFile(string playerUID)
        {
            if (string.IsNullOrEmpty(playerUID))
            {
                LogHelper.LogError("playerUID is NULL at SaveFriendFile");
                return null;
            }
            // The path is the root followed directly by the UID, the same string that
            // SaveFriendFile and DelFriendFile build, so all three reach the same file.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRootPath, playerUID);

            if (!File.Exists(filePath)) { return null; }
            FriendChatData retData = null;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // A zero-length file returns null rather than an empty FriendChatData.
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return null;
                    }
                    // The default BinaryReader encoding is UTF-8, which matches the UTF-8 writer
                    // in CreatFriendFile, so length-prefixed strings decode the same way.
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // The file starts with a header of PlayerUID and Name, followed by records
                        // of Name, Context, Timer as Int64 and the comma-joined extra string. No
                        // record count is stored.
                        retData = new FriendChatData();
                        retData.PlayerUID = br.ReadString();
                        retData.Name = br.ReadString();
                        retData.mChatRecordList.Clear();
                        ChatData data = null;
                        // This loop only ends when a read runs past the end and throws
                        // EndOfStreamException, which the catch below treats as the normal finish.
                        // A record cut off partway is dropped, because Add runs only after all
                        // four reads succeed.
                        while (true)
                        {
                            string name = br.ReadString();
                            string context = br.ReadString();
                            long timer = br.ReadInt64();
                            string stringExt = br.ReadString();
                            // A record counts as Self when its sender name equals the current
                            // role's name.
                            data = new ChatData(name, context, timer, name.Equals(API.Role.Name), stringExt);
                            retData.mChatRecordList.Add(data);
                            // 设置对方昵称
                            if (!data.Self)
                            {
                                // The header name is replaced by the last sender that is not Self.
                                // For example, header "A" with records from "B" and from self ends
                                // with Name "B".
                                retData.Name = name;
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // This is the normal exit: retData holds every complete record that was read.
                    LogHelper.LogWarning("read to end");
                    // 在最后读取完
                }
                catch (IOException e)
                {
                    // On any other IO error the object returned may be null or only partly filled.
                    LogHelper.LogError(e.Message);
                }
            }
            return retData;
        }

        /// <summary>
        /// 删除单独玩家聊天记录
        /// </summary>
        public void DelFriendFile(string playerUID)
        {
            // This builds the same root-plus-UID path as the load and save methods. A file that is
            // not there is ignored.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRootPath, playerUID);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        /// <summary>
        /// 保存我的好友聊天数据文件
        /// </summary>
        public void SaveFriendFile(FriendChatData data)
        {
            // data must not be null, because its PlayerUID is read before any other check.
            if (string.IsNullOrEmpty(data.PlayerUID))
            {
                LogHelper.LogError("playerUID is NULL at SaveFriendFile");
                return;
            }
            if (!Directory.Exists(LocalPathDefine.mLocalRootPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mLocalRootPath);
            }
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRootPath, data.PlayerUID);

            // A new file gets the header and all records. An existing file is opened in Append
            // mode, so only records are added and the header written on the first save never
            // changes. Each call appends every record in the list passed in, so the file grows by
            // that many records each time.
            if (!File.Exists(filePath))
            {
                CreatFriendFile(data, filePath, FileMode.OpenOrCreate);
            }
            else
            {
                CreatFriendFile(data, filePath, FileMode.Append);
            }
        }
        /// <summary>
        /// 创建好友聊天数据文件
        /// </summary>
        private void CreatFriendFile(FriendChatData fdata, string path, FileMode mode)
        {
            // FileMode.Append only works with FileAccess.Write, which is what is given here.
            // OpenOrCreate is used only when the file does not exist, so it acts as a create.
            using (FileStream fs = new FileStream(path, mode, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {
                            if (mode == FileMode.Append)
                            {
                                // This trims the caller's own list object to its last 100 entries,
                                // and only on the append path. The file itself is never trimmed,
                                // so it can hold more than 100 records in total.
                                CheckChatCount(ref fdata.mChatRecordList);
                                ChatData data = null;
                                for (int i = 0; i < fdata.mChatRecordList.Count; i++)
                                {
                                    data = fdata.mChatRecordList[i];
                                    // BinaryWriter.Write(string) throws ArgumentNullException on
                                    // null, and only IOException is caught here, so Name, Context
                                    // and the extra string must not be null.
                                    wr.Write(data.Name);
                                    wr.Write(data.Context);
                                    wr.Write(data.Timer);
                                    string stringExt = GetChatDataStr(data);
                                    wr.Write(stringExt);
                                }
                            }
                            else
                            {
                                wr.Write(fdata.PlayerUID);
                                wr.Write(fdata.Name);
                                ChatData data = null;
                                for (int i = 0; i < fdata.mChatRecordList.Count; i++)
                                {
                                    data = fdata.mChatRecordList[i];
                                    wr.Write(data.Name);
                                    wr.Write(data.Context);
                                    wr.Write(data.Timer);
                                    string stringExt = GetChatDataStr(data);
                                    wr.Write(stringExt);
                                }
                            }
                            // Closing the writer also closes fs, so the later fs.Close and
                            // fs.Dispose run on a stream that is already closed and have no
                            // further effect.
                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// This keeps the last 100 items, on the assumption that the newest are at the end. For
        /// example, 130 items give len 30, and thirty RemoveAt(0) calls leave items 30 to 129.
        /// </summary>
        void CheckChatCount(ref List<ChatData> list)
        {
            if (list.Count > 100)
            {
                int len = list.Count - 100;
                for (int i = 0; i < len; i++)
                {
                    list.RemoveAt(0);
                }
            }
        }

        string GetChatDataStr(ChatData chat)
        {
            if (chat != null)
            {
                // Thirteen fields are joined with commas in a fixed order, UID through HeadFrame.
                // LoadFriendFile passes this string to ChatData unchanged, so any code that splits
                // it depends on this exact order.
                return API.StringHelper.StringBuilder(chat.UID, ",", chat.Level, ",", chat.MainCityLevel, ",", chat.MainCityPosX, ",", chat.MainCityPosY, ",", chat.GuildName, ",", chat.GuildShort, ",", chat.GuildPosition, ",", chat.HeadIcon, ",", chat.Nobility, ",", chat.GuildState, ",", chat.ServerID, ",", chat.HeadFrame);
            }
            else
            {
                return string.Empty;
            }
        }

        #region 新 玩家皮肤最新 版本

        /// <summary>
        /// One file is kept per server, named "Style_" plus API.Role.ServerID. It holds pairs of a
        /// string key and an Int32 value with no count. FileMode.Create truncates the file, so each
        /// save replaces the whole map. A null map returns early and leaves the old file in place.
        /// </summary>
        public void NewSavePlayerStyleFile(Dictionary<string, int> playerStyleDic)
        {

            if (playerStyleDic == null)
            {
                return;
            }



            if (!Directory.Exists(LocalPathDefine.mNewLocalRegionVersionPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mNewLocalRegionVersionPath);
            }

            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mNewLocalRegionVersionPath, "Style_", API.Role.ServerID);
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {

                            foreach (var item in playerStyleDic)
                            {
                                wr.Write(item.Key);
                                wr.Write(item.Value);
                            }

                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    }

                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// Unlike the region loaders, a missing or zero-length file gives an empty dictionary here,
        /// not null.
        /// </summary>
        public Dictionary<string, int> NewLoadPlayerCityStyleFile()
        {
            Dictionary<string, int> playerInCityStyleDic = new Dictionary<string, int>();

            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mNewLocalRegionVersionPath, "Style_", API.Role.ServerID);

            if (!File.Exists(filePath)) { return playerInCityStyleDic; }

            Dictionary<int, List<RegionState>> tempData = new Dictionary<int, List<RegionState>>();
            string tmp_PlayerUID = string.Empty;
            int tmp_InCityStyle = 0;

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return playerInCityStyleDic;
                    }
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // Pairs are read until Position reaches Length. A key without its value at
                        // the end throws EndOfStreamException, and the pairs read before it are
                        // kept.
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            tmp_PlayerUID = br.ReadString();
                            tmp_InCityStyle = br.ReadInt32();

                            // If a key appears more than once, the last value read wins.
                            if (playerInCityStyleDic.ContainsKey(tmp_PlayerUID))
                            {
                                playerInCityStyleDic[tmp_PlayerUID] = tmp_InCityStyle;
                            }
                            else
                            {
                                playerInCityStyleDic.Add(tmp_PlayerUID, tmp_InCityStyle);
                            }
                        }
                        br.Close();
                    }

                    fs.Close();
                    fs.Dispose();
                }
                catch (EndOfStreamException)
                {
                    LogHelper.LogWarning("read to end");
                    // 在最后读取完
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
            return playerInCityStyleDic;
        }



        /// <summary>
        /// 保存服务器主城 最新的 region 文件
        /// </summary>
        public void NewSaveRegionFile(Dictionary<int, List<RegionState>> list, List<RegionVersionData> regionVersionDatas)
        {
            PrivateNewSaveRegionFile(list, regionVersionDatas);
        }

        public void PrivateNewSaveRegionFile(Dictionary<int, List<RegionState>> list, List<RegionVersionData> regionVersionDatas)
        {
            // Both folders are created before the null check, so null input still leaves the
            // folders in place but writes no file.
            if (!Directory.Exists(LocalPathDefine.mNewLocalRegionVersionPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mNewLocalRegionVersionPath);
            }

            if (!Directory.Exists(LocalPathDefine.mNewLocalRegionDataPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mNewLocalRegionDataPath);
            }

            if (list == null || regionVersionDatas == null)
            {
                return;
            }

            RegionVersionData version = null;
            // This builds a lookup of versions keyed by province. Null entries are skipped, and
            // the first entry for each province wins. For example, two entries for province 5 keep
            // only the first one's uID.
            Dictionary<int, RegionVersionData> regionVersionDic = new Dictionary<int, RegionVersionData>(regionVersionDatas.Count);

            for (int i = 0; i < regionVersionDatas.Count; i++)
            {
                version = regionVersionDatas[i];
                if (version == null)
                {
                    continue;
                }

                if (!regionVersionDic.ContainsKey(version.nProvinceId))
                {
                    regionVersionDic.Add(version.nProvinceId, version);
                }
            }



            RegionState regionState = null;
            List<RegionState> stateLst = null;

            // All provinces go into one file named "RRR". FileMode.Create truncates it, so the
            // file always matches the most recent call.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mNewLocalRegionDataPath, "RRR");
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {

                            // Each province record holds the province id as Int32, version.uID,
                            // which NewLoadRegionDataFile reads as Int64, a state count as Int32,
                            // and then that many states. Only provinces that have a version entry
                            // are written, so states for a province missing from
                            // regionVersionDatas are not saved.
                            foreach (KeyValuePair<int, RegionVersionData> item in regionVersionDic)
                            {
                                version = item.Value;
                                if (version == null)
                                {
                                    continue;
                                }


                                wr.Write(item.Key);
                                wr.Write(version.uID);

                                if (list.ContainsKey(item.Key) && list[item.Key] != null)
                                {
                                    stateLst = list[item.Key];
                                    // The count written is the number of non-null states, because
                                    // null states are skipped below. This keeps
                                    // NewLoadRegionDataFile in step with the data.
                                    int validCount = 0;
                                    for (int i = 0; i < stateLst.Count; i++)
                                    {
                                        if (stateLst[i] != null)
                                        {
                                            validCount++;
                                        }
                                    }
                                    wr.Write(validCount);
                                    for (int i = 0; i < stateLst.Count; i++)
                                    {
                                        regionState = stateLst[i];
                                        if (regionState == null)
                                        {
                                            continue;
                                        }

                                        // The loader reads AreaID as Int32 and then two strings.
                                        // PlayerUID and GuildName must not be null, because
                                        // BinaryWriter.Write(string) throws ArgumentNullException,
                                        // which is not caught here.
                                        wr.Write(regionState.AreaID);
                                        wr.Write(regionState.PlayerUID);
                                        wr.Write(regionState.GuildName);
                                    }

                                }
                                else
                                {
                                    // A province that has a version but no state list is written
                                    // with a count of 0. It loads back as an empty list.
                                    wr.Write(0);
                                }

                            }
                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            // The writer is closed here so its buffered bytes are flushed before
                            // the error is logged. The using block would also dispose it.
                            wr.Close();
                            LogHelper.LogError(e.Message);
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }

            }

        }

        /// <summary>
        /// 加载服务端  主城 最新的  region 文件
        /// </summary>
        public Dictionary<int, List<RegionState>> NewLoadRegionDataFile(ref Dictionary<int, long> versionDic)
        {
            // When the file is missing, this returns before versionDic is touched, so the caller's
            // dictionary keeps its old contents. A zero-length file clears or creates versionDic
            // and then returns null.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mNewLocalRegionDataPath, "RRR");

            if (!File.Exists(filePath)) { return null; }

            // versionDic is passed by ref, so when it is null a new dictionary is created and
            // handed back to the caller.
            if (versionDic != null)
            {
                versionDic.Clear();
            }
            else
            {
                versionDic = new Dictionary<int, long>();
            }

            Dictionary<int, List<RegionState>> tempData = new Dictionary<int, List<RegionState>>();

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return null;
                    }
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int pro_Id = br.ReadInt32();
                            long ver = br.ReadInt64();
                            int couont = br.ReadInt32();

                            // If a province id repeats, the first version read is kept.
                            if (!versionDic.ContainsKey(pro_Id))
                            {
                                versionDic.Add(pro_Id, ver);
                            }

                            List<RegionState> stateLst = new List<RegionState>();
                            for (int i = 0; i < couont; i++)
                            {
                                RegionState state = new RegionState();
                                state.AreaID = br.ReadInt32();
                                state.PlayerUID = br.ReadString();
                                state.GuildName = br.ReadString();
                                stateLst.Add(state);
                            }
                            // Add throws ArgumentException on a repeated province id, and that
                            // exception is not caught. PrivateNewSaveRegionFile writes each
                            // province at most once, so files it writes never repeat an id.
                            tempData.Add(pro_Id, stateLst);
                        }
                        br.Close();
                    }

                    fs.Close();
                    fs.Dispose();
                }
                catch (EndOfStreamException)
                {
                    // If the file is cut off inside a province's states, that province's version
                    // is already in versionDic but the province is missing from the result.
                    // Provinces read in full before that point are returned.
                    LogHelper.LogWarning("read to end");
                    // 在最后读取完
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
            return tempData;
        }



        /// <summary>
        /// 加载区域状态版本状态信息
        /// </summary>
        public Dictionary<int, long> LoadRegionVersionFile()
        {
            // The file is named after API.Role.UniqueId, so each role keeps its own version file.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRegionVersionPath, API.Role.UniqueId);

            if (!File.Exists(filePath)) { return null; }

            Dictionary<int, long> tempData = new Dictionary<int, long>();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return null;
                    }
                    using (BinaryReader br = new BinaryReader(fs, System.Text.Encoding.UTF8))
                    {
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int provinceId = br.ReadInt32();
                            long uid = br.ReadInt64();
                            // If a province id repeats, the first uID is kept.
                            if (!tempData.ContainsKey(provinceId))
                            {
                                tempData.Add(provinceId, uid);
                            }
                        }
                        br.Close();
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (EndOfStreamException)
                {
                    LogHelper.LogWarning("read to end");
                    // 在最后读取完
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
            return tempData;
        }

        /// <summary>
        /// 保存主城都城战区域状态版本信息
        /// </summary>
        public void SaveRegionVersionFile(List<RegionVersionData> regionVersionDatas)
        {
            // regionVersionDatas and every item in it must not be null, because the foreach would
            // throw a NullReferenceException that is not caught. Duplicate provinces are all
            // written, and LoadRegionVersionFile keeps the first one.
            if (!Directory.Exists(LocalPathDefine.mLocalRegionVersionPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mLocalRegionVersionPath);
            }

            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRegionVersionPath, API.Role.UniqueId);
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {

                            foreach (RegionVersionData item in regionVersionDatas)
                            {
                                wr.Write(item.nProvinceId);
                                wr.Write(item.uID);

                            }
                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// 保存主城都城战区域状态信息 
        /// </summary>
        public void SaveRegionFile(Dictionary<int, List<LocalRegion>> list)
        {
            if (!Directory.Exists(LocalPathDefine.mLocalRegionVersionPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mLocalRegionVersionPath);
            }

            // The file holds blocks of: province key as Int32, item count, then for each item its
            // count, the byte length and the raw bytes. The length prefix lets LoadRegionDataFile
            // read back exactly the right number of bytes. Each item's bytes must not be null.
            string filePath = LocalPathDefine.mLocalRegionDataPath;
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {

                            foreach (var item in list)
                            {
                                wr.Write(item.Key);
                                wr.Write(item.Value.Count);
                                for (int i = 0; i < item.Value.Count; i++)
                                {
                                    wr.Write(item.Value[i].count);
                                    wr.Write(item.Value[i].bytes.Length);
                                    wr.Write(item.Value[i].bytes);
                                }
                            }
                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
        }
        /// <summary>
        /// 加载区域状态信息
        /// </summary>
        public Dictionary<int, List<LocalRegion>> LoadRegionDataFile()
        {
            // This is the same mLocalRegionDataPath that SaveRegionFile writes. Dictionary keys
            // are unique, so Add below never sees a repeated province in a file written by that
            // method.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mLocalRegionDataPath);
            if (!File.Exists(filePath)) { return null; }

            Dictionary<int, List<LocalRegion>> tempData = new Dictionary<int, List<LocalRegion>>();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return null;
                    }
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int pro_Id = br.ReadInt32();
                            int count = br.ReadInt32();
                            List<LocalRegion> items = new List<LocalRegion>();
                            for (int i = 0; i < count; i++)
                            {
                                LocalRegion item = new LocalRegion();
                                item.count = br.ReadInt32();
                                int length = br.ReadInt32();
                                // ReadBytes returns a shorter array instead of throwing when the
                                // stream ends early. A cut-off last blob is therefore kept short,
                                // and the loop then ends because Position equals Length.
                                item.bytes = br.ReadBytes(length);
                                items.Add(item);
                            }
                            tempData.Add(pro_Id, items);
                        }
                        br.Close();
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (EndOfStreamException)
                {
                    LogHelper.LogWarning("read to end");
                    //在最后读取完
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
            return tempData;
        }
        /// <summary>
        /// 加载指引对话文件
        /// </summary>
        public VarStore LoadGuideDataFile(string index)
        {
            // The folder comes from DJoinCountrySer's battle guide path for the role's AncientID.
            // If there is no serializer or the path is empty, the BuildStyle name of the role's
            // InnerCityStyle is used instead. The asset path is FightGuidePath, then that folder,
            // then "/", then index.
            VarStore vs = VarStore.CreateVarStore();
            string mPath = string.Empty;

            DJoinCountrySer _DJoinCountry = API.Serial.GetXmlSerializer<DJoinCountrySer>(string.Empty);
            if (_DJoinCountry != null)
            {
                mPath = API.StringHelper.StringBuilder(_DJoinCountry.GetBattleGuidePathByID(API.Role.AncientID.ToString()));
            }

            if (string.IsNullOrEmpty(mPath))
            {
                // Enum ToString gives the member name for a defined value and the number as text
                // for an undefined one. For example, a value with no BuildStyle member becomes a
                // folder name such as "7".
                mPath = ((BuildStyle)API.Role.InnerCityStyle).ToString();
            }

            string path = API.StringHelper.StringBuilder(ResourceDefine.FightGuidePath, mPath, "/", index);
            TextAsset asset = Helper.Asset.LoadAsset(path, null) as TextAsset;
            // A missing asset returns an empty VarStore. The record order is string, string,
            // Int32, string, string, string, the same layout SaveGuideDataFile writes.
            if (asset != null)
            {
                using (MemoryStream readStream = new MemoryStream(asset.bytes, false))
                {
                    try
                    {
                        using (BinaryReader br = new BinaryReader(readStream, System.Text.Encoding.UTF8))
                        {
                            vs.AddString(br.ReadString());
                            vs.AddString(br.ReadString());
                            vs.AddInt(br.ReadInt32());
                            vs.AddString(br.ReadString());
                            vs.AddString(br.ReadString());
                            vs.AddString(br.ReadString());
                            br.Close();
                        }
                        readStream.Close();
                    }
                    catch (EndOfStreamException)
                    {
                        // If the asset is too short, the VarStore keeps the values added before
                        // the failure, so callers can receive fewer than six values.
                        LogHelper.LogWarning("read to end");
                        //在最后读取完
                    }
                    catch (IOException e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }
            }
            return vs;
        }


        /// <summary>
        /// 加载战斗指引文件
        /// </summary>
        public VarStore LoadFightDataFile(string name)
        {
            VarStore retValue = VarStore.CreateVarStore();
            // Unlike LoadGuideDataFile, the name is placed directly under FightGuidePath with no
            // style folder. It reads the same six-value layout.
            string path = API.StringHelper.StringBuilder(ResourceDefine.FightGuidePath, name);
            TextAsset asset = Helper.Asset.LoadAsset(path, null) as TextAsset;
            if (asset != null)
            {
                using (MemoryStream ms = new MemoryStream(asset.bytes, false))
                {

                    try
                    {
                        using (BinaryReader br = new BinaryReader(ms, System.Text.Encoding.UTF8))
                        {
                            retValue.AddString(br.ReadString());
                            retValue.AddString(br.ReadString());
                            retValue.AddInt(br.ReadInt32());
                            retValue.AddString(br.ReadString());
                            retValue.AddString(br.ReadString());
                            retValue.AddString(br.ReadString());
                            br.Close();
                        }
                        ms.Close();
                    }
                    catch (EndOfStreamException)
                    {
                        LogHelper.LogWarning("read to end");
                        //在最后读取完
                    }
                    catch (IOException e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// 保存指引对话文件
        /// </summary>
        public void SaveGuideDataFile(VarStore var, int index)
        {
            if (!Directory.Exists(LocalPathDefine.mlocalGuideDataPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mlocalGuideDataPath);
            }

            // The file is named after the integer index in the local guide folder. FileMode.Create
            // replaces any earlier file with that index.
            string filePath = API.StringHelper.StringBuilder(LocalPathDefine.mlocalGuideDataPath, index);
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter wr = new BinaryWriter(fs, System.Text.Encoding.UTF8))
                    {
                        try
                        {
                            // Position is reset so reading starts at the first value, whatever was
                            // read from var before. var must hold, in order, two strings, an int
                            // and three strings, to match the read calls below.
                            var.Position = 0;
                            VarStore va = VarStore.CreateVarStore();
                            wr.Write(var.GetString());
                            wr.Write(var.GetString());
                            wr.Write(var.GetInt());
                            wr.Write(var.GetString());
                            wr.Write(var.GetString());
                            wr.Write(var.GetString());
                            wr.Close();
                        }
                        catch (IOException e)
                        {
                            LogHelper.LogError(e.Message);
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (IOException e)
                {
                    LogHelper.LogError(e.Message);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one friend's chat file in memory. PlayerUID is also the file name, and mChatRecordList
    /// keeps records in file order, with appended records at the end.
    /// </summary>
    public class FriendChatData
    {
        public int index;
        public string PlayerUID = string.Empty;
        public string Name = string.Empty;
        /// <summary>
        /// When saved in append mode, this list is trimmed in place by CheckChatCount.
        /// </summary>
        public List<ChatData> mChatRecordList = new List<ChatData>();

        public bool bFlag = false;
    }

   

    /// <summary>
    /// A ThreadJob that keeps a region state dictionary, a version list and a delegate whose
    /// signature matches NewSaveRegionFile, and calls that delegate once in Execute.
    /// </summary>
    public class NewSaveLocalRegionThread : ThreadJob
    {
        public delegate void NewSaveLocalRegionDel(Dictionary<int, List<RegionState>> p, List<RegionVersionData> regionVersionDatas);
        public NewSaveLocalRegionThread(Dictionary<int, List<RegionState>> regionStateD, List<RegionVersionData> regionVersionDatas, NewSaveLocalRegionDel saveAction)
        {
            // isBreak starts true, and Stop sets it to false before calling the base Stop.
            isBreak = true;
            mRegionStateDic = regionStateD;
            mRegionVersionDatas= regionVersionDatas;
            mSaveAction = saveAction;
        }

        public Dictionary<int, List<RegionState>> mRegionStateDic { get; private set; }
        public List<RegionVersionData> mRegionVersionDatas { get; private set; }
        public NewSaveLocalRegionDel mSaveAction { get; private set; }

        public bool isBreak {get;set;}

        /// <summary>
        /// Two jobs count as equal when they hold the same dictionary instance, even if their
        /// version lists or delegates differ. Two destroyed jobs, whose dictionaries are both null,
        /// also compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            NewSaveLocalRegionThread thread = obj as NewSaveLocalRegionThread;
            return thread != null && thread.mRegionStateDic == mRegionStateDic;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Execute()
        {
            // Nothing runs if the dictionary or delegate is null. A null version list is still
            // passed on, and PrivateNewSaveRegionFile then creates its folders and returns without
            // writing a file.
            if (mRegionStateDic != null&&mSaveAction!=null)
        {
            mSaveAction(mRegionStateDic, mRegionVersionDatas);
        }
        }

        public override void Stop()
        {
            isBreak = false;
            base.Stop();
        }

        public override void Destroy()
        {
            // Dropping these references means an Execute call after Destroy does nothing, because
            // mRegionStateDic is now null.
            if (mRegionStateDic != null)
            {
                mRegionStateDic = null;
            }

            if (mRegionVersionDatas != null)
            {
                mRegionVersionDatas = null;
            }
            base.Destroy();
        }
    }

}
