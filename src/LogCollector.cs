/*
 * Captures Unity error and exception log messages into local text files and uploads them,
 * compressed, to an HTTP endpoint together with a JSON block of device and player metadata. While
 * the static loginBefore is true (from startup, or after OnDisable), records overwrite a single
 * LogBefore.txt; after AwakeInit they go to a ring of maxCount numbered files (log_0.txt,
 * log_1.txt, and so on) under the platform's UnityLog folder. AwakeInit stores the metadata,
 * rebuilds slot state from disk, uploads leftovers and subscribes HandleLog once. WriteErrorText
 * appends to the current slot and, once its byte count reaches maxkb, uploads every registered
 * slot. Each upload coroutine cuts from the file only the bytes it sent.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using LitJson;
using System.Text;

public class LogCollector : MonoBehaviour
{
    /// <summary>
    /// Device description made of "key:value;" pairs built by SetSystemInfo; it is written at the
    /// start of each slot file, on the write where writeLength is 0.
    /// </summary>
    StringBuilder moblieInfo = new StringBuilder();
    /// <summary>
    /// Path of each slot file, or string.Empty when the slot holds nothing to upload; LogSendServer
    /// sends only slots whose path is non-empty and whose file exists.
    /// </summary>
    string[] mfileInfo;
    /// <summary>
    /// Number of uncompressed bytes read for each slot's latest upload, which the upload coroutine
    /// cuts from the front of the file.
    /// </summary>
    int[] sentLength;
    string urls;
    string version;
    string projectName;
    string roleName;
    string guid;
    string devicever;
    string osver;
    string ptime;
    string fmemory;
    string gameId;
    /// <summary>
    /// Platform tag sent as the JSON "type" field; it is set only as a side effect of reading path.
    /// </summary>
    string type;
    string lifespan;
    string channelId;
    string userAccount;
    string sceneid;
    string sdkVersion;
    string totalMemory;
    string isRoot;
    string crashPackage;

    /// <summary>
    /// Slot currently appended to, from 0 to maxCount - 1.
    /// </summary>
    int indexLead = 0;
    int maxCount = 10;
    /// <summary>
    /// Compared against writeLength, which counts UTF-8 bytes, so the default 30000 is a byte
    /// threshold that triggers an upload.
    /// </summary>
    public int maxkb = 30000;
    /// <summary>
    /// Guards the logMessageReceived subscription so that AwakeInit and LoginBefore add HandleLog
    /// at most once.
    /// </summary>
    bool bHandleLog = false;
    DateTime lastWrite;
    /// <summary>
    /// Bytes written to the current slot since it was chosen; zero means the next write begins with
    /// the device header.
    /// </summary>
    long writeLength = 0;
    bool iswifi = false;
    string modlieType = string.Empty;

    string prefix = "log_";

    StringBuilder builder = new StringBuilder();
    /// <summary>
    /// Last recorded error message and its stored stack trace (at most 50 characters), used by
    /// HandleLog to drop repeats.
    /// </summary>
    string lastlogString = string.Empty;
    string laststackTrace = string.Empty;

    /// <summary>
    /// Appends hardware facts to moblieInfo, so callers clear it first; the last entry takes
    /// whatever modlieType holds at call time.
    /// </summary>
    private void SetSystemInfo()
    {
        SetMoblieInfo("OperatingSystem " , SystemInfo.operatingSystem.ToString());
        SetMoblieInfo("processorType" , SystemInfo.processorType.ToString());
        SetMoblieInfo("processorCount" , SystemInfo.processorCount.ToString());
        SetMoblieInfo("systemMemorySize" , SystemInfo.systemMemorySize.ToString());
        SetMoblieInfo("graphicsMemorySize" , SystemInfo.graphicsMemorySize.ToString());
        SetMoblieInfo("graphicsDeviceName" , SystemInfo.graphicsDeviceName.ToString());
        SetMoblieInfo("graphicsDeviceVendor" , SystemInfo.graphicsDeviceVendor.ToString());
        SetMoblieInfo("graphicsDeviceID" , SystemInfo.graphicsDeviceID.ToString());
        SetMoblieInfo("graphicsDeviceVendorID" , SystemInfo.graphicsDeviceVendorID.ToString());
        SetMoblieInfo("graphicsDeviceVersion" , SystemInfo.graphicsDeviceVersion.ToString());
        SetMoblieInfo("graphicsShaderLevel" , SystemInfo.graphicsShaderLevel.ToString());
        SetMoblieInfo("supportsShadows" , SystemInfo.supportsShadows.ToString());
        SetMoblieInfo("supportsImageEffects" , SystemInfo.supportsImageEffects.ToString());
        SetMoblieInfo("/n modlieType", modlieType);
    }

    /// <summary>
    /// Appends one pair; for example ("processorCount", "8") adds "processorCount:8;".
    /// </summary>
    public void SetMoblieInfo( string type , string info )
    {
        moblieInfo.Append( type+":");
        moblieInfo.Append( info+";");
    }
    
    /// <summary>
    /// Log folder for the current platform: beside the Assets folder on Windows, Mac and in the
    /// editor, and under persistentDataPath on iPhone, Android and UWP. Reading it also sets
    /// modlieType and type, so the JSON "type" field is filled only once path has been read; with
    /// no platform flag set it returns a single space.
    /// </summary>
    public string path
    {
        get
        {
            if ( Civilization.Launch.LaunchInfo.bWin || Civilization.Launch.LaunchInfo.bMac || Civilization.Launch.LaunchInfo.bEditor )
            {
                modlieType = "Unity : Editr";
                type = "Unity";
                return Application.dataPath + "/../UnityLog";
            }
            else if ( Civilization.Launch.LaunchInfo.bIPhone )
            {
                modlieType = "Unity : Iphone";
                type = "ios";
                return Application.persistentDataPath + "/UnityLog";
            }
            else if ( Civilization.Launch.LaunchInfo.bAndroid )
            {
                modlieType = "Unity : Android";
                type = "android";
                return Application.persistentDataPath + "/UnityLog";
            }
            else if ( Civilization.Launch.LaunchInfo.bUWP )
            {
                modlieType = "Unity : UWP";
                type = "uwp";
                return Application.persistentDataPath + "/UnityLog";
            }
            return " ";
        }
    }

    /// <summary>
    /// Slot file name; for example count 3 gives "log_3.txt".
    /// </summary>
    private string getFileName( int count )
    {
        return prefix + count.ToString() + ".txt";
    }
    
    /// <summary>
    /// The getter falls back to a built-in default endpoint when nothing has been set, so it never
    /// returns null or empty.
    /// </summary>
    string url
    {
        set
        {
            urls = value;
        }
        get
        {
            if (string.IsNullOrEmpty(urls))
            {
                urls = "http://crashlogs.mobilegame.example/crashlogs/api/comm/unity";
            }

            return urls;
        }
    }

    public void   SetURL( string surl )
    {
        InitURL( surl );
    }

    /// <summary>
    /// Called with true, it uploads every registered slot and restarts writing at slot 0 with a
    /// fresh device header.
    /// </summary>
    public void isNetwork(bool isBool)
    {
        iswifi = false;
        if(isBool && iswifi == false)
        {
            LogSendServer();
            writeLength = 0;
            indexLead = 0;
        }
        else
        {
            mfileInfo[indexLead] = FilePath(indexLead);
            indexLead = (indexLead == maxCount -1) ? 0 : indexLead++;
            writeLength = 0;
            if (indexLead == maxCount - 1)
                indexLead = 0;
            else
                indexLead++;
            FileInfo t = new FileInfo(mfileInfo[indexLead]);
            if (t.Exists)
            {
                File.Delete(mfileInfo[indexLead]);
            }
        }
    }

    /// <summary>
    /// Must run before records can go to the slot ring, because it allocates mfileInfo and
    /// sentLength, which FileLead, WriteErrorText and the upload code index into.
    /// </summary>
    public void AwakeInit( string version, 
                                        string projectName, 
                                        string roleName, 
                                        string guid, 
                                        string devicever, 
                                        string osver, 
                                        string ptime, 
                                        string fmemory,
                                        string gameId,
                                        string lifespan,
                                        string sceneid,
                                        string userAccount,
                                        string channelId,
                                        string sdkVersion,
                                        string totalMemory,
                                        string isRoot,
                                        string crashPackage )
    {
        // Switches HandleLog from the single pre-login file to the slot ring.
        loginBefore = false;
        // Null arguments become empty strings, so every JSON field sent later is a string.
        if( version == null ) version = string.Empty;
        if( projectName == null ) projectName = string.Empty;
        if( roleName == null ) roleName = string.Empty;
        if( guid == null ) guid = string.Empty;
        if( devicever == null ) devicever = string.Empty;
        if( osver == null ) osver = string.Empty;
        if( ptime == null ) ptime = string.Empty;
        if( fmemory == null ) fmemory = string.Empty;
        if( gameId == null ) gameId = string.Empty;
        if( lifespan == null ) lifespan = string.Empty;
        if( sceneid == null ) sceneid = string.Empty;
        if( userAccount == null ) userAccount = string.Empty;
        if( channelId == null ) channelId = string.Empty;
        if( sdkVersion == null ) sdkVersion = string.Empty;
        if( totalMemory == null ) totalMemory = string.Empty;
        if( isRoot == null ) isRoot = string.Empty;
        if( crashPackage == null ) crashPackage = string.Empty;

        this.version = version;
        this.projectName = projectName;
        this.roleName = roleName;
        this.guid = guid;
        this.devicever = devicever;
        this.osver = osver;
        this.ptime = ptime;
        this.fmemory = fmemory;
        this.gameId = gameId;
        this.lifespan = lifespan;
        this.sceneid = sceneid;
        this.userAccount = userAccount;
        this.channelId = channelId;
        this.sdkVersion = sdkVersion;
        this.totalMemory = totalMemory;
        this.isRoot = isRoot;
        this.crashPackage = crashPackage;

        // Cleared first so that calling AwakeInit again does not duplicate the device header.
        moblieInfo.Remove(0, moblieInfo.Length);
        SetSystemInfo();
        // Passes the current url back through InitURL; because the getter supplies the default,
        // this stores the default when nothing was set.
        InitURL(url);

        if (Civilization.Launch.LaunchInfo.bEditor || Civilization.Launch.LaunchInfo.bWin || Civilization.Launch.LaunchInfo.bMac)
        {
            modlieType = "Unity : Editr";
        }
        else if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            modlieType = "Unity : Iphone";
        }
        else if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            modlieType = "Unity : Andriod";
        }

        // Sized by maxCount before FileLead fills them from disk, so this order is required.
        mfileInfo = new string[maxCount];
        sentLength = new int[maxCount];
        FileLead();
        // Uploads any LogBefore.txt left over from before this call.
        SendLogErrorBefore();
        Civilization.Launch.Helpers.LogHelper.LogWarning("AwakeInit");
        if ( !bHandleLog )
        {
            Application.logMessageReceived += HandleLog;
            bHandleLog = true;
        }
    }

    /// <summary>
    /// Unsubscribes HandleLog and sends any later records to the pre-login file; loginBefore is
    /// static, so this affects every LogCollector.
    /// </summary>
    void OnDisable()
    {
        if ( bHandleLog )
        {
            bHandleLog = false;
            Application.logMessageReceived -= HandleLog;
        }
        loginBefore = true;
    }

    /// <summary>
    /// Records only Error and Exception messages; empty messages and all other log types are
    /// ignored.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (string.IsNullOrEmpty(logString))
        {
            return;
        }
        builder.Remove(0, builder.Length);
        if (type == LogType.Error || type == LogType.Exception)
        {
            // Repeat suppression: a message equal to the previous one is dropped if its stack
            // trace, cut to its first 50 characters, matches the stored one, so the same message
            // logged twice with identical traces writes one record.
            if (lastlogString == logString)
            {
                if (!string.IsNullOrEmpty(stackTrace))
                {
                    if (stackTrace.Length >= 50)
                    {
                        string lastString = stackTrace.Substring(0, 50);
                        if (lastString == laststackTrace)
                        {
                            return;

                        }
                        else
                        {
                            laststackTrace = lastString;
                        }
                    }
                    else
                    {
                        if (laststackTrace == stackTrace)
                        {
                            return;
                        }
                        else
                        {
                            laststackTrace = stackTrace;
                        }
                    }
                }
                else
                {
                    // A repeated message with no stack trace is always dropped, and the stored
                    // trace is cleared.
                    laststackTrace = string.Empty;
                    return;
                }
            }
            // Record layout: a newline and the log type, then the LogStringDef markers for time,
            // modlieType, message and stack trace, each field except the trace followed by a comma
            // and a newline.
            lastlogString = logString;
            builder.Append("\n");
            builder.Append(type.ToString().Substring(0));
            builder.Append(LogStringDef.LOG_RECORD_BEGIN_FLAG);
            builder.Append(System.DateTime.Now);
            builder.Append(",");
            builder.Append("\n");
            builder.Append(modlieType);
            builder.Append(",");
            builder.Append("\n");
            builder.Append(LogStringDef.LOG_RECORD_LOG_STR_FLAG);
            builder.Append(logString);
            builder.Append(",");
            builder.Append("\n");
            builder.Append(LogStringDef.LOG_RECORD_STACK_TRACE_FLAG);
            builder.Append(stackTrace);
            // Pre-login records overwrite LogBefore.txt; after AwakeInit they are appended to the
            // current slot.
            if (loginBefore)
            {
                WriteLoginErrorText(builder.ToString());
            }
            else
            {
                WriteErrorText(builder.ToString());
            }
        }

    }

    /// <summary>
    /// Appends one record to the current slot file and adds its UTF-8 byte count to writeLength.
    /// </summary>
    public void WriteErrorText(string outPut)
    {
        try
        {
            FileStream l = new System.IO.FileStream(FilePath(indexLead), FileMode.Append);
            string log;
            if (writeLength == 0)
            {

                // The first write into a slot carries the device header, so each uploaded file
                // describes its device.
                log = moblieInfo.ToString() + "\n" + outPut;
            }
            else
            {
               log = outPut;
            }
            Byte[] outInfo = System.Text.Encoding.UTF8.GetBytes(log);
            writeLength += outInfo.Length;
            
            // Registers the slot so that LogSendServer will upload it.
            if (mfileInfo[indexLead] == string.Empty)
            {
                mfileInfo[indexLead] = FilePath(indexLead);
            }


            l.Write(outInfo, 0, outInfo.Length);
            l.Close();
            
            // Reaching maxkb goes through isWIFI, which ends in isNetwork(true): every registered
            // slot is uploaded and writing restarts at slot 0.
            if (!iswifi)
            {
                if (writeLength >= maxkb)
                {
                    isWIFI();
                }
            }
        }
        catch (IOException ioe)
        {
            LogHelper.LogError(ioe.ToString());
        }
    }

    public void MoblieInfo(string log)
    {
        
        builder.Remove(0, builder.Length);
    }

    private string  FilePath(int index)
    {
        return path + "/" + getFileName(index);
    }
    
    /// <summary>
    /// Rebuilds slot state from disk: files over 5 MB (5 * 1024 * 1024 = 5,242,880 bytes) and empty
    /// files are deleted, the others are registered, and the most recently written one becomes the
    /// current slot with its size as writeLength. When such a file was picked, every registered
    /// slot is uploaded and writing restarts at slot 0; otherwise indexLead falls back from -1 to
    /// 0.
    /// </summary>
    private void FileLead()
    {
        indexLead = -1;
        writeLength = 0;
        for (int i = 0; i < maxCount; i++)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }


            FileInfo info = new FileInfo(FilePath(i));

            if (info.Exists && info.Length <= 5 * 1024 * 1024 && info.Length > 0)
            {
                mfileInfo[i] = FilePath(i);
                // lastWrite is a field, so this comparison also counts the newest time seen by
                // earlier calls.
                if (lastWrite < info.LastWriteTime)
                {
                    lastWrite = info.LastWriteTime;
                    indexLead = i;
                    writeLength = info.Length;
                }
            }
            else
            {
                if (info.Exists && (info.Length > 5 * 1024 * 1024 || info.Length <= 0))
                {
                    File.Delete(FilePath(i));
                    continue;
                }
                mfileInfo[i] = string.Empty;
            }
        }

        if (indexLead == -1)
        {
            indexLead = 0;
        }

        if (writeLength > 0)
        {
            LogSendServer();
            writeLength = 0;
            indexLead = 0;
        }

        // 链接上直接发送
        if (!iswifi)
        {
            if (writeLength >= maxkb)
            {
                isWIFI();
            }
        }
    }

    void isWIFI()
    {
        iswifi = true;
        isNetwork(iswifi);

    }

    /// <summary>
    /// Starts one upload coroutine per registered slot whose file exists; the uploads run
    /// concurrently.
    /// </summary>
    public void LogSendServer()
    {
        for (int i = 0; i < maxCount; i++)
        {
            if( mfileInfo[i] != string.Empty && File.Exists(mfileInfo[i]) )
                SendRequest(i);
        }
    }
    
    /// <summary>
    /// Null or empty values are ignored, which keeps the previous or default endpoint.
    /// </summary>
    public void InitURL(string url)
    {
        LogHelper.LogWarning("InitURL " + url);
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        this.url = url;
    }

    /// <summary>
    /// Returns the full contents of the slot file, or null when the index is past the array or the
    /// slot is not registered.
    /// </summary>
    private byte[] mFileText(int index)
    {
        if( mfileInfo != null && index < mfileInfo.Length )
        {
            string temfile = mfileInfo[index];
            if (!string.IsNullOrEmpty(temfile))
            {

                return File.ReadAllBytes(temfile);
            }
        }
        return null;
    }
    
    /// <summary>
    /// Builds a multipart form with the metadata as JSON in "params" and the compressed slot file
    /// as "file".
    /// </summary>
    private void SendRequest(int index)
    {
        WWWForm form = new WWWForm();
        LitJson.JsonData json = new JsonData();
        json["version"] = version;
        json["projectName"] = projectName;
        json["roleName"] = roleName;
        json["guid"] = guid;
        json["device"] = devicever;
        json["osver"] = osver;
        json["ptime"] = ptime;
        json["fmemory"] = fmemory;
        json["gameId"] = gameId;
        json["type"] = type;
        json["lifespan"] = lifespan;
        json["sceneid"] = sceneid;
        json["userAccount"] = userAccount;
        json["channelId"] = channelId;
        json["sdkVersion"] = sdkVersion;
        json["totalMemory"] = totalMemory;
        json["isRoot"] = isRoot;
        json["crashPackage"] = crashPackage;
        form.AddField("params", json.ToJson());

        // Reset before reading, so if reading or compressing fails it stays 0 and a later
        // successful response removes nothing from the file.
        sentLength[index] = 0;
        try
        {
            byte[] data = mFileText(index);
            form.AddBinaryData("file", CompressHelper.compress(data), "Log.zip", "UTF-8");
            // Stores the raw byte length, not the compressed size, because the coroutine cuts this
            // many bytes from the file.
            sentLength[index] = data.Length;

        }
        catch (Exception e)
        {
            LogHelper.LogError("Catch = " + e.ToString());
        }
        if (!string.IsNullOrEmpty(url))
        {
            StartCoroutine(SendRequest(url, form, index));
        }
    }
    IEnumerator SendRequest( string url, WWWForm form , int index )
    {
        WWW www = new WWW(url, form);
        yield return www;
        // Only a successful response removes the uploaded bytes, and frees the slot once nothing
        // is left. On failure the file stays on disk for a later retry.
        if (www.error == null)
        {
            byte[] rest = null;
            if (File.Exists( mfileInfo[index] ))
            {
                byte[] all = File.ReadAllBytes(mfileInfo[index]);
                // Bytes past sentLength were appended while the upload was in progress, so they
                // are kept; for example, 1200 bytes sent from a file that is now 1500 bytes long
                // leaves it holding the last 300.
                if (all.Length > sentLength[index])
                {
                    rest = new byte[all.Length - sentLength[index]];
                    Array.Copy(all, sentLength[index], rest, 0, rest.Length);
                    File.WriteAllBytes(mfileInfo[index], rest);
                }
                else
                {
                    File.Delete(mfileInfo[index]);
                }
            }
            // rest stays null when the file was deleted or missing, and then the slot is
            // unregistered.
            if (rest == null)
                mfileInfo[index] = string.Empty;
            yield return true;
        }
        else
        {
            UnityEngine.Debug.Log("Reprot Event:  Submit Exception Reprot Failed! " + www.error + "," + www.isDone);
        }
    }
    /// <summary>
    /// Static, so it is shared by all instances; it is true from startup, so records go to
    /// LogBefore.txt until AwakeInit clears it.
    /// </summary>
    public static bool loginBefore = true;
    private string pathBefore = "/LogBefore.txt";
    /// <summary>
    /// Starts capture before AwakeInit: it makes sure the folder exists and subscribes HandleLog
    /// once.
    /// </summary>
    public void LoginBefore()
    {
        loginBefore = true;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (!bHandleLog)
        {
            Application.logMessageReceived += HandleLog;
            bHandleLog = true;
        }
    }
    /// <summary>
    /// FileMode.Create truncates the file, so LogBefore.txt holds only the most recent pre-login
    /// record.
    /// </summary>
    public void WriteLoginErrorText(string outPut)
    {
        try
        {
            FileStream l = new System.IO.FileStream(path+pathBefore, FileMode.Create);
            Byte[] outInfo = System.Text.Encoding.UTF8.GetBytes(outPut);
            l.Write(outInfo, 0, outInfo.Length);
            l.Close();
        }
        catch (IOException ioe)
        {
            LogHelper.LogError(ioe.ToString());
        }
    }
    /// <summary>
    /// Uploads LogBefore.txt only if it exists; the file is deleted only after a successful
    /// response.
    /// </summary>
    private void SendLogErrorBefore()
    {
       if(isShowLoginLog())
       {
            WWWForm form = new WWWForm();
            LitJson.JsonData json = new JsonData();
            json["version"] = version;
            json["projectName"] = projectName;
            json["roleName"] = roleName;
            json["guid"] = guid;
            json["device"] = devicever;
            json["osver"] = osver;
            json["ptime"] = ptime;
            json["fmemory"] = fmemory;
            json["gameId"] = gameId;
            json["type"] = type;
            json["lifespan"] = lifespan;
            json["sceneid"] = sceneid;
            json["userAccount"] = userAccount;
            json["channelId"] = channelId;
            json["sdkVersion"] = sdkVersion;
            json["totalMemory"] = totalMemory;
            json["isRoot"] = isRoot;
            json["crashPackage"] = crashPackage;
            form.AddField("params", json.ToJson());

            try
            {
                // If reading or compressing fails, the error is logged and the form is still sent,
                // without the file.
                form.AddBinaryData("file", CompressHelper.compress(File.ReadAllBytes(path+pathBefore)), "Log.zip", "UTF-8");

            }
            catch (Exception e)
            {
                LogHelper.LogError("Catch = " + e.ToString());
            }
            if (!string.IsNullOrEmpty(url))
            {
                StartCoroutine(SendRequestBefore(url, form));
            }
            Civilization.Launch.Helpers.LogHelper.LogWarning("SendLogErrorBefore");
       }
    }
    IEnumerator SendRequestBefore(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
           DeleteLoginLog();
            yield return true;
        }
        else
        {
            UnityEngine.Debug.Log("Reprot Event:  Submit Exception Reprot Failed! " + www.error + "," + www.isDone);
        }
    }
    /// <summary>
    /// Reports whether LogBefore.txt exists, and creates the log folder as a side effect.
    /// </summary>
    public bool isShowLoginLog()
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        FileInfo info = new FileInfo(path + pathBefore);
        if (info.Exists)
        {
            return true;
        }
        else
        {
        }
        return false;
    }
    public void DeleteLoginLog()
    {
        if (File.Exists(path + pathBefore))
        {
            File.Delete(path + pathBefore);
        }
    }
}
/// <summary>
/// Markers written between the fields of each HandleLog record; for example, the record start reads
/// "Error:  Time" followed by the current time and a comma.
/// </summary>
public class LogStringDef
    {
        public static string LOG_RECORD_BEGIN_FLAG = ":  Time";

        public static string LOG_RECORD_LOG_STR_FLAG = ":  logString = ";

        public static string LOG_RECORD_STACK_TRACE_FLAG = ":  stackTrace = ";
      
    }
