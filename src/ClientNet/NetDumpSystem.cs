/*
 * Collects client latency and frame-rate samples, buckets them into histograms, judges whether lag
 * comes from the server, the network or the client, and posts an XML report over HTTPS.
 * ProcessEvent is the single entry point: an integer type routes a VarStore to a handler that
 * either stores addresses and names in string fields or feeds CommandDlayEvent and
 * CommandFPSEvent, which update the shared counters in m_allDelayTime and the SortInfo arrays.
 * GetResult reads those counters through DiagnosisClient and GetPostData, sends them with
 * PostRequest, and then calls Reset so the next report starts from zero. Because IsEnable returns
 * false, ProcessEvent, GetRequest and PostRequest each return false at once and nothing is
 * recorded or sent.
 */
using System;
using System.Net;
using System.Text;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using UnityEngine;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace ClientNet
{
    /// <summary>
    /// Fixed-size byte buffers; their lengths (36, 36, 64) set the most bytes each field can hold.
    /// </summary>
    public class stu_base_info
    {
        public UInt32 scene_id;
        public byte event_type;
        public byte[] src_addr = AllocHelper.CreateArray<byte>(36);
        public byte[] dst_addr = AllocHelper.CreateArray<byte>(36);
        public byte[] role_name = AllocHelper.CreateArray<byte>(64);
    }
    public class stu_delay
    {
        /// <summary>
        /// Start time in seconds from Port_GetTickCount_second; GetPostData subtracts it from the
        /// current or last time to get the play time it reports.
        /// </summary>
        public UInt32 all_fight_time;
        /// <summary>
        /// Number of trace messages counted since the last Reset; DiagnosisClient divides by it and
        /// GetResult needs it to be at least 1.
        /// </summary>
        public UInt32 all_trace_numbers;
        /// <summary>
        /// Sum of the round-trip times, in milliseconds, of the traces counted.
        /// </summary>
        public UInt32 all_delay_times;
        /// <summary>
        /// Sum of the part of each round trip credited to the network, in milliseconds.
        /// </summary>
        public UInt32 all_net_times;
        /// <summary>
        /// Number of (module, timestamp) pairs in the last trace; a different count starts a fresh
        /// series.
        /// </summary>
        public UInt16 last_args;
    }
    public class dely_msg
    {}
    public class stu_fps
    {
        public float excute_time;
        public float process_time;
    }
    public class dump_config
    {
        public bool bSendOk;            //评估完成后是否发送结果
        /// <summary>
        /// Percent thresholds used by DiagnosisClient: above this share of slow samples the
        /// matching delay type is reported.
        /// </summary>
        public uint perNetJudge;
        public uint perServerJudge;
        public uint perFpsJudge;
        public uint serverLevel;        //服务器延迟分级
        public uint netLevel;           //网络延迟分级
        public uint fpsLevel;           //fps分级
        public uint proc_msg;           //消息处理时间
    }
    public class stu_role_name
    {
        public byte[] name = AllocHelper.CreateArray<byte>(128);
    }
    public class stu_server_info
    {
        public byte[] addr = AllocHelper.CreateArray<byte>(32 + 1);
        public byte[] sys_info = AllocHelper.CreateArray<byte>(64);
    }
    public class stu_net_info
    {
        public byte[] szSection = AllocHelper.CreateArray<byte>(32 + 1);
        public byte[] szDeviceOs = AllocHelper.CreateArray<byte>(64);
        public byte[] szDeviceName = AllocHelper.CreateArray<byte>(64);
    }
    public class stu_add_server
    {
        public byte[] szDeviceAddr = AllocHelper.CreateArray<byte>(32 + 1);
        public byte[] szServerAddr = AllocHelper.CreateArray<byte>(32 + 1);
    }

    /// <summary>
    /// Keeps every counter in instance fields, so samples from all ProcessEvent calls add up until
    /// Reset clears them.
    /// </summary>
    public class NetDumper
    {
        public static class LEVEL_TYPE
        {
            /// <summary>
            /// Bucket counts for each histogram; ClassifyNet fills buckets 0 to 3 by value and puts
            /// everything larger in the last one.
            /// </summary>
            public const int MAX_NET_LEVEL = 5;
            public const int MAX_SERVER_LEVEL = 5;
            public const int MAX_FPS_LEVEL = 4;
            public const int MAX_PRCESS_CLIENT_MSG = 3;
        }
        /// <summary>
        /// One histogram slot: iValue is the count or summed time, iIndex records the slot's
        /// original position before GetDataList sorts the array.
        /// </summary>
        public struct SortInfo
        {
            public int iValue;
            public int iIndex;
        }
        /* 延迟命令字类型 */
        public static class DELAY_TYPE
        {
            /// <summary>
            /// These values are the res code written into the report.
            /// </summary>
            public const int CLIENT_NORMAL  = 0;
            public const int NET_DELAY      = 1;
            public const int SERVER_DELAY   = 2;
            public const int CLIENT_DELAY   = 3;
        }
        public static class MAX_TYPE
        {
            public const int MAX_MODULE_COUNT = 14;
            public const int MAX_PER_TIMER = 1000;
            public const int MAX_BUFFER_LEN = 2048;
            public const int PER_FPS_LEVEL = 5;             //fps分级
        }
        //Server延迟值
        private stu_delay m_allDelayTime = new stu_delay();
        /// <summary>
        /// Summed milliseconds per server module, indexed by the module number carried in each
        /// trace pair.
        /// </summary>
        private SortInfo[] m_perModelTime = AllocHelper.CreateArray<SortInfo>(MAX_TYPE.MAX_MODULE_COUNT);
        private dump_config m_config = new dump_config();

        /// <summary>
        /// File name fetched from the HTTP host by GetConfigInfo.
        /// </summary>
        private string DUMP_CONFIG = "config.xml";
        /// <summary>
        /// Count of FPS samples; DiagnosisClient divides the slowest FPS bucket by it.
        /// </summary>
        private int m_allFps = 0;
        /// <summary>
        /// Count of FPS samples whose frame deltaTime exceeded proc_msg milliseconds.
        /// </summary>
        private int m_all_out_time = 0;
        /// <summary>
        /// Millisecond tick of the previous FPS sample; the gap to the next sample gives the frame
        /// rate.
        /// </summary>
        private uint m_lastFps = 0;
        /// <summary>
        /// Set once here; GetPostData uses it as the end time when bFlag is false.
        /// </summary>
        private uint m_lastTime = 0;
        //network
        //0-100 100-200 200-300 300-400  ~400
        private SortInfo[] m_szNetLevel = AllocHelper.CreateArray<SortInfo>(LEVEL_TYPE.MAX_NET_LEVEL);
        //0-25 25-50 50-75 75-100  ~100
        private SortInfo[] m_szServerLevel = AllocHelper.CreateArray<SortInfo>(LEVEL_TYPE.MAX_SERVER_LEVEL);
        //24 19 14 0
        private SortInfo[] m_szFpsLevel = AllocHelper.CreateArray<SortInfo>(LEVEL_TYPE.MAX_FPS_LEVEL);
        /// <summary>
        /// Only cleared in Reset; no method shown writes to it.
        /// </summary>
        private SortInfo[] m_szClientMsgTime = AllocHelper.CreateArray<SortInfo>(LEVEL_TYPE.MAX_PRCESS_CLIENT_MSG);

        private string m_strDeviceNetSys = string.Empty;
        private string m_strDeviceOs = string.Empty;
        private string m_strDeviceName = string.Empty;
        private string m_strSection = string.Empty;
        /// <summary>
        /// Host (and optional port) for both the config fetch and the report post; GetResult sends
        /// nothing while it is empty.
        /// </summary>
        private string m_strHttpAddr = string.Empty;
        /// <summary>
        /// Default device address, replaced by CommandClientAddr or by CommandSetServerAddr when it
        /// gets a value longer than 4 characters.
        /// </summary>
        private string m_strDeviceAddr = string.Empty;
        private string m_strServerAddr = string.Empty;
        private string m_strRolename = string.Empty;

        /// <summary>
        /// Defaults: traces are judged in 100 ms network buckets and 25 ms server buckets, frames
        /// against 24 fps, and a slow-sample share above 10 percent flags a problem.
        /// </summary>
        public NetDumper()
        {
            //默认值
            m_config.bSendOk = true;
            m_config.perNetJudge = 10;
            m_config.perServerJudge = 10;
            m_config.perFpsJudge = 10;
            m_config.fpsLevel = 24;
            m_config.netLevel = 100;
            m_config.serverLevel = 25;
            m_config.proc_msg = 100; //100毫秒

            m_strDeviceAddr = "0.0.0.0:15000";
            // Both clocks are seeded here so the first FPS sample measures from construction, not
            // from zero.
            m_lastFps = Port_GetTickCount_miliscened();
            m_lastTime = Port_GetTickCount_second();
            m_strHttpAddr = string.Empty;
            // Reset also zeroes every histogram and sets all_fight_time to now.
            Reset();
        }

        /// <summary>
        /// Every public network and event path checks this first and returns false while it is
        /// false.
        /// </summary>
        public static bool IsEnable()
        {
            return false;
        }

        /// <summary>
        /// The cast keeps only the low 32 bits of the millisecond count, so values wrap;
        /// differences taken with unsigned subtraction stay right across one wrap. DateTime.Now is
        /// local time, so clock changes shift the result.
        /// </summary>
        uint Port_GetTickCount_miliscened()
        {
            return (uint)((DateTime.Now.Ticks) / TimeSpan.TicksPerMillisecond); 
        }
        uint Port_GetTickCount_second()
        {
            return (uint)((DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Returns whatever the chosen handler returns; unknown types, including 9 and negatives,
        /// give false.
        /// </summary>
        public bool ProcessEvent(int type, VarStore args, int len)
        {
            if (!IsEnable()) {
                return false;
            }
            // Types 10 and above are rejected before the switch.
            if (type >= 10) {
                return false;
            }

            bool bFlag = false;
            switch(type)
            {
                case 0://Normal
                    bFlag = CommandDlayEvent(args, len);
                    break;
                case 1:
                    bFlag = CommandFPSEvent(args, len);
                    break;
                case 2:
                    bFlag = CommandRoleInfo(args, len);
                    break;
                case 3:
                    bFlag = CommandSendNetInfo(args, len);
                    break;
                case 4:
                    bFlag = CommandRoleName(args, len);
                    break;
                case 5:
                    bFlag = CommandClientAddr(args, len);
                    break;
                case 7:
                    bFlag = CommandConnectServer(args, len);
                    break;
                case 8:
                    bFlag = CommandSetServerAddr(args, len);
                    break;
                case 6:
                    bFlag = CommandClientInfo(args, len);
                    break;
                default:
                    break;
            }
            return bFlag;
        }

        bool GetConfigInfo()
        {
            if (string.IsNullOrEmpty(m_strHttpAddr)) {
                return false;
            }
            string strUrl = string.Format("https://{0}/{1}?{2}", m_strHttpAddr, DUMP_CONFIG, Port_GetTickCount_miliscened());
            if (!GetRequest(strUrl, new OnResponse(OnGetConfigInfo))) {
                return false;
            }
            return true;
        }

        public delegate void OnResponse(string strXmlString);
        /// <summary>
        /// Synchronous GET with a 1000 ms timeout. Returns true on success and also on a
        /// WebException (logged as a warning); other exceptions are logged as errors and return
        /// false. The body is read as UTF-8 only when a callback is given.
        /// </summary>
        public bool GetRequest(string strUrl, OnResponse onResponse)
        {
            if (!IsEnable()) {
                return false;
            }
            try
            {
                // ServerCertificateValidationCallback is a process-wide setting, so this applies
                // to every HttpWebRequest in the process, not just this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
                request.Method = "GET";
                request.ContentType = "application/xml";
                request.Timeout = 1000;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                if (response == null) {
                    return false;
                }
                Stream rStream = response.GetResponseStream();
                if (rStream == null) {
                    response.Close();
                    return false;
                }

                if (onResponse != null)
                {
                    Encoding encoding = Encoding.GetEncoding("utf-8");
                    StreamReader readerStream = new StreamReader(rStream, encoding);
                    string strReponseString = readerStream.ReadToEnd();

                    // The callback runs before the reader and stream are closed, and an exception
                    // from it lands in the catch blocks below.
                    onResponse(strReponseString);
                    readerStream.Close();
                    rStream.Close();
                }
                response.Close();
            }
            catch (WebException e)
            {
                LogHelper.LogWarning(new object[] { strUrl, e.ToString() });
                return true;
            }
            catch (Exception e)
            {
                LogHelper.LogError(new object[] { strUrl, e.ToString() });
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts the server certificate only when the chain and name checks report no policy
        /// errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Same pattern as GetRequest but writes strBody as UTF-8 before reading the reply. Both
        /// catch blocks only log, so any failure after the enable check still returns true.
        /// </summary>
        public bool PostRequest(string strUrl, string strBody, OnResponse onResponse)
        {
            if (!IsEnable()) {
                return false;
            }
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/xml";
                request.Timeout = 1000;

                Encoding encoding = Encoding.GetEncoding("utf-8");
                byte[] data = encoding.GetBytes(strBody);

                using (var reqstream = request.GetRequestStream())
                {
                    reqstream.Write(data, 0, data.Length);
                    reqstream.Close();
                }

                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                if (response == null) {
                    return false;
                }

                Stream rStream = response.GetResponseStream();
                if (rStream == null) {
                    response.Close();
                    return false;
                }

                if (onResponse != null)
                {
                    StreamReader readerStream = new StreamReader(rStream, encoding);
                    string strReponseString = readerStream.ReadToEnd();

                    onResponse(strReponseString);
                    readerStream.Close();
                }
                rStream.Close();
                response.Close();
            }
            catch (WebException e)
            {
                LogHelper.LogWarning(new object[] { strUrl, e.ToString() });
            }
            catch (Exception e)
            {
                LogHelper.LogError(new object[] { strUrl, e.ToString() });
            }
            return true;
        }
        public void OnPause()
        { }
        public void OnResume()
        { }

        /// <summary>
        /// Argument layout: slot 0 holds the round-trip time in ms, then pairs (module index,
        /// timestamp) follow at slots 1-2, 3-4 and so on. Always returns false, whether the sample
        /// is kept or not.
        /// </summary>
        bool CommandDlayEvent(VarStore args, int len)
        {
            Int64 time = args.GetInt64(0);
            //到达目标服务器出错，设置为否则时间过长
            UInt32 dwTime = (uint)time;
            // Round trips above 60 seconds are dropped without being counted.
            if (dwTime > 60 * 1000) {
                return false;
            }

            //累计延迟包信息
            m_allDelayTime.all_delay_times += dwTime;
            m_allDelayTime.all_trace_numbers ++;

            // Number of pairs after slot 0; with 7 slots this is (7 - 1) / 2 = 3.
            UInt16 m_wArg = (UInt16)((args.GetCount() - 1) / 2);
            //保证每次计算结果是一次追踪消息包
            if (m_allDelayTime.last_args != m_wArg || m_allDelayTime.last_args == 0) {
                //新把所有值置为0
                Reset();
                // Reset has just zeroed the counters, so this makes the count 1 and the total
                // equal to this trace alone, dropping the values added above.
                m_allDelayTime.all_trace_numbers ++;
                m_allDelayTime.all_delay_times = dwTime;
                m_allDelayTime.last_args = m_wArg;
            }
            try
            {
                // An out-of-range module index or missing slot throws; the catch logs it and the
                // sample is lost after the counters above were already updated.
                int src_index = 0;
                Int64 last_time = 0;
                Int64 record_time = (Int64)(-1);

                // Example: dwTime 180 with stamps 1000, 1030, 1070 credits 30 ms to the first
                // pair's module and 40 ms to the second's; server_time is 1070 - 1000 = 70 and
                // net_time 180 - 70 = 110.
                for (int i = 0; i < m_wArg * 2; i += 2)
                {
                    int index = args.GetInt(i + 1);
                    Int64 logTime = args.GetInt64(i + 2);
                    //第一位为发送消息时间默认为0
                    if (i > 0 && i < MAX_TYPE.MAX_MODULE_COUNT) {
                        // The gap between two stamps goes to the module of the earlier stamp; the
                        // bound checks i, so only pairs 2 to 7 add time.
                        m_perModelTime[src_index].iValue += (int)(logTime - last_time);
                    }

                    src_index = index;
                    last_time = logTime;
                    // record_time takes the first timestamp, so server time is last minus first.
                    if (record_time == -1) {
                        record_time = logTime;
                    }
                }

                //服务器处理时间
                UInt32 server_time = (UInt32)(last_time - record_time);
                //网络传输时间
                UInt32 net_time = dwTime - server_time;
                //累计网络导致的延迟
                m_allDelayTime.all_net_times += net_time;

                // With the default widths, 110 ms network falls in bucket 1 and 70 ms server in
                // bucket 2.
                ClassifyNet(net_time, server_time); 
            }
            catch (Exception e)
            {
                LogHelper.LogError(new object[] { "CommandDlayEvent error", e.ToString() });
                return false;
            }
            return false;
        }
        /// <summary>
        /// Measures frame rate from the gap between successive calls, not from Time.deltaTime;
        /// always returns false.
        /// </summary>
        bool CommandFPSEvent(VarStore args, int len)
        {
            float curTime = Time.deltaTime;
            UInt32 t = Port_GetTickCount_miliscened();
            // Unsigned subtraction, so this only skips a zero gap.
            if ((t - m_lastFps) > 0)
            {
                // Example: a 40 ms gap gives 25 fps, which is at or above 24 and goes to bucket 0.
                float fFps = 1000.0f / (float)(t - m_lastFps);
                if (fFps <= 0) {
                    return false;
                }

                if (fFps >= m_config.fpsLevel) {
                    m_szFpsLevel[0].iValue ++;
                }
                else if (fFps >= (m_config.fpsLevel - 5)) {
                    // With fpsLevel 24: 19 to under 24 fps goes here (50 ms gives 20), above 14
                    // goes to bucket 2 (70 ms gives about 14.3), and 14 or less, such as 100 ms
                    // giving 10, goes to bucket 3.
                    m_szFpsLevel[1].iValue ++;
                }
                else if (fFps > (m_config.fpsLevel - 10)) {
                    m_szFpsLevel[2].iValue ++;
                }
                else {
                    m_szFpsLevel[3].iValue ++;
                }
                m_allFps++;

                //处理客户端消息耗时过久
                if ((curTime * 1000) > m_config.proc_msg) {
                    // deltaTime is in seconds, so it is scaled to ms before comparing with
                    // proc_msg.
                    m_all_out_time++;
                }
                // Only updated when a sample is taken, so the next gap is measured from here.
                m_lastFps = t;
            }
            return false;
        }
        bool CommandRoleInfo(VarStore args, int len)
        {
            return false;
        }
        /// <summary>
        /// Returns true without reading the arguments.
        /// </summary>
        bool CommandSendNetInfo(VarStore args, int len)
        {
            return true;
        }
        bool CommandRoleName(VarStore args, int len)
        {
            m_strRolename = args.GetString(0);
            return true;
        }
        bool CommandClientAddr(VarStore args, int len)
        {
            m_strDeviceAddr = args.GetString(0);
            return true;
        }
        /// <summary>
        /// Slot 0 is the server address and slot 1 the network type; restarting all_fight_time
        /// makes play time count from this connection.
        /// </summary>
        bool CommandConnectServer(VarStore args, int len)
        {
            m_strServerAddr = args.GetString(0);
            m_strDeviceNetSys = args.GetString(1);
            m_allDelayTime.all_fight_time = Port_GetTickCount_second();
            return true;
        }
        /// <summary>
        /// Slot 0 is the HTTP host and slot 1 an optional device address. The config fetch runs
        /// right after, so it uses the new host.
        /// </summary>
        bool CommandSetServerAddr(VarStore args, int len)
        {
            m_strHttpAddr = args.GetString(0);
            string addr =  args.GetString(1);
            if (!string.IsNullOrEmpty(addr) && addr.Length > 4) {
                m_strDeviceAddr = addr;
            }
            GetConfigInfo();
            return true;
        }
        /// <summary>
        /// Slots 0 to 2 are OS, device name and section; empty OS or name makes GetPostData fall
        /// back to Unity's SystemInfo.
        /// </summary>
        bool CommandClientInfo(VarStore args, int len)
        {
            m_strDeviceOs = args.GetString(0);
            m_strDeviceName = args.GetString(1);
            m_strSection = args.GetString(2);
            return false;
        }

        /// <summary>
        /// Needs a server address, role name, HTTP host and at least one trace; otherwise it
        /// returns false and keeps the counters.
        /// </summary>
        bool GetResult(bool bFlag)
        {
            if (string.IsNullOrEmpty(m_strServerAddr) || string.IsNullOrEmpty(m_strRolename) || string.IsNullOrEmpty(m_strHttpAddr)) {
                return false;
            }
            int iRes = 0;
            if (m_allDelayTime.all_trace_numbers < 1) {
                return false;
            }
            // iRes stays 0 (normal) unless DiagnosisClient finds a problem.
            DiagnosisClient(ref iRes);
            //不发送完好的诊断数据返回
            if (iRes == 0 && !m_config.bSendOk) {
                // A normal result is skipped only when bSendOk is false; by default it is still
                // sent.
                return true;
            }
            
            string xmlString = string.Format("https://{0}/netdump/", m_strHttpAddr);
            string postBody = GetPostData(bFlag, iRes);
            if (!PostRequest(xmlString, postBody, null))
            {
                LogHelper.LogWarning(new object[] { "NetDumper:: SendMsgToServer send  failed"});
                return false;
            }
            // Counters are cleared only after a post that returned true.
            Reset();
            return false;
        }

        /// <summary>
        /// Builds the report by string concatenation; the summary holds play time, trace totals,
        /// the network share and the top three buckets of each histogram.
        /// </summary>
        string GetPostData(bool bFlag, int res)
        {
            string szXml = "<net_dumper>\n";
            szXml += "\t<section>" + m_strSection + "</section>\n";
            szXml += "\t<server_addr>" + m_strServerAddr + "</server_addr>\n";
            szXml += "\t<device_addr>" + m_strDeviceAddr + "</device_addr>\n";
            szXml += "\t<device_net_sys>" + m_strDeviceNetSys + "</device_net_sys>\n";
            if (string.IsNullOrEmpty(m_strDeviceOs)) {
                szXml += "\t<device_os>" + SystemInfo.operatingSystem.ToString() + "</device_os>\n";
            } else {
                szXml += "\t<device_os>" + m_strDeviceOs + "</device_os>\n";
            }
            if (string.IsNullOrEmpty(m_strDeviceName)) {
                string tempDeviceName = SystemInfo.deviceName.ToString();
                // Re-encoding the name and decoding it as ASCII turns every byte above 0x7F into
                // '?', so the sent name holds only ASCII characters.
                byte[] deftbytes = System.Text.Encoding.Default.GetBytes(tempDeviceName);
                string realName = System.Text.Encoding.ASCII.GetString(deftbytes);
                szXml += "\t<device_name>" + realName + "</device_name>\n";
            } else {
                byte[] deftbytes = System.Text.Encoding.Default.GetBytes(m_strDeviceName);
                string realName = System.Text.Encoding.ASCII.GetString(deftbytes);
                szXml += "\t<device_name>" + realName + "</device_name>\n";
            }
            szXml += "\t<role_name>" + m_strRolename + "</role_name>\n"; 
            szXml += "\t<res>" + res + "</res>\n";
            szXml += "\t<summary>\n";
            UInt32 time_pass = 0;
            // bFlag true measures play time up to now; false measures up to m_lastTime.
            if (bFlag) {
                UInt32 current_time = Port_GetTickCount_second();
                time_pass = current_time - m_allDelayTime.all_fight_time;
                LogHelper.Log(new object[] { "NetDumper::GetResult(1) currenttime {0} all_fight_time, time:{1}", current_time, m_allDelayTime.all_fight_time });
                if (current_time < m_allDelayTime.all_fight_time) {
                    LogHelper.LogWarning(new object[] { "NetDumper::GetResult(1) error"});
                }
            } else {
                time_pass = m_lastTime - m_allDelayTime.all_fight_time;
                LogHelper.Log(new object[] { "NetDumper::GetResult(0) m_lastTime, lasttime:{0},allfighttime:{0}", m_lastTime, m_allDelayTime.all_fight_time });
                if (m_lastTime < m_allDelayTime.all_fight_time) {
                    LogHelper.LogWarning(new object[] { "NetDumper::GetResult(0) error "});
                }
            }

            szXml += "\t\t<pro_time>" + time_pass + "</pro_time>\n";
            szXml += "\t\t<trace_count>" + m_allDelayTime.all_trace_numbers + "</trace_count>\n";
            szXml += "\t\t<trace_time>" + m_allDelayTime.all_delay_times + "</trace_time>\n";
            // Integer percent of round-trip time credited to the network, e.g. 110 of 180 ms gives
            // 61.
            szXml += "\t\t<trace_net_scale>" + (100 * m_allDelayTime.all_net_times / m_allDelayTime.all_delay_times) + "</trace_net_scale>\n";
            szXml += "\t\t<per_msg_timeout>" + m_all_out_time + "</per_msg_timeout>\n";
            szXml += "\t\t<net_info>" + GetDataList(m_szNetLevel, LEVEL_TYPE.MAX_NET_LEVEL) + "</net_info>\n";
            szXml += "\t\t<server_info>" + GetDataList(m_szServerLevel, LEVEL_TYPE.MAX_SERVER_LEVEL) + "</server_info>\n";
            szXml += "\t\t<server_mode_info>" + GetDataList(m_perModelTime, MAX_TYPE.MAX_MODULE_COUNT) + "</server_mode_info>\n";
            szXml += "\t\t<fps_info>" + GetDataList(m_szFpsLevel, LEVEL_TYPE.MAX_FPS_LEVEL) + "</fps_info>\n";
            szXml += "\t</summary>\n";
            szXml += "</net_dumper>\n";
            return szXml;
        }
        /// <summary>
        /// Reverses the usual order so Array.Sort puts the largest iValue first.
        /// </summary>
        int IntComparison(SortInfo x, SortInfo y)
        {
            if (x.iValue < y.iValue)
                return +1;
            else if (x.iValue > y.iValue)
                return -1;
            return 0;
        }
        /// <summary>
        /// Writes the three largest slots as "index:percent," in descending order; count must be at
        /// least 3 for the loop below.
        /// </summary>
        string GetDataList(SortInfo[] szValue, int count)
        {
            int iCount = 0;
            string ret = string.Empty;
            // iIndex is stamped before sorting so each entry still names its original bucket after
            // the move.
            for (int i = 0; i < count; i++) {
                iCount += szValue[i].iValue;
                szValue[i].iIndex = i;
            }
            // An all-zero histogram gives this fixed string instead of dividing by zero.
            if (iCount == 0) {
                return "00:00,00:00,00:00,";
            }
            //从大到小排序
            Array.Sort(szValue, IntComparison);
            // Array.Sort reorders the caller's array itself, not a copy. Example: counts
            // {5,3,0,2,0} total 10 and give "0:50,1:30,3:20,".
            for (int i = 0; i < 3; i++) {
                // Integer percent, capped at 99 so a single full bucket shows 99 rather than 100.
                int percent = (szValue[i].iValue * 100) / iCount;
                if (percent > 99) {
                    percent = 99;
                }
                ret += string.Format("{0}:{1},", szValue[i].iIndex, percent);
            }
            return ret;
        }
        /// <summary>
        /// Checks run in a fixed order and the first hit wins: server delay, then network delay,
        /// then low frame rate. Leaves type unchanged when no trace was counted.
        /// </summary>
        void DiagnosisClient(ref int type)
        {
            if (m_allDelayTime.all_trace_numbers < 1) {
                return;
            }

            //判断延迟问题
            float per = (float)(m_szServerLevel[LEVEL_TYPE.MAX_SERVER_LEVEL - 1].iValue + m_szServerLevel[LEVEL_TYPE.MAX_SERVER_LEVEL - 2].iValue) / (float)m_allDelayTime.all_trace_numbers;
            // Share of traces in the two slowest server buckets; with 25 ms widths that is 75 ms
            // and above. Example: 3 of 20 traces gives 15, above the default 10, so SERVER_DELAY.
            per *= 100.0f;
            if (per > m_config.perServerJudge) {
                type = DELAY_TYPE.SERVER_DELAY;
                return;
            }

            // Same test on the two slowest network buckets, 300 ms and above with the default
            // width.
            per = (float)(m_szNetLevel[LEVEL_TYPE.MAX_NET_LEVEL - 1].iValue + m_szNetLevel[LEVEL_TYPE.MAX_NET_LEVEL - 2].iValue) / (float)m_allDelayTime.all_trace_numbers;
            per *= 100.0f;
            if (per > m_config.perNetJudge) {
                type = DELAY_TYPE.NET_DELAY;
                return;
            }

            //判断fps问题
            if (m_allFps < 1) {
                // With no FPS samples the client is taken as normal.
                type = DELAY_TYPE.CLIENT_NORMAL;
                return;
            }
            // Share of FPS samples in the slowest bucket, compared with perFpsJudge.
            per = (float)(m_szFpsLevel[LEVEL_TYPE.MAX_FPS_LEVEL - 1].iValue) / (float)m_allFps;
            per *= 100.0f;
            if (per > m_config.perFpsJudge) {
                type = DELAY_TYPE.CLIENT_DELAY;
            }
            else {
                type = DELAY_TYPE.CLIENT_NORMAL;
            }
        }

        /*
                          ---------------net_delay-----------
                  -msg_trans time-                          |
           ------------------------------ ------------------
           | client          (r1-s1)     |  server        |
           |                                                |
           -> rpt------------->|          |                |
           |                   |----------s1->      （s3-s1是服务器处理时间）
           |                   |          |     (s3-s2更新模块处理时间)           c3就是网络时间
           |                             s2----(s3-s2) ->ack
           |                   |<-----------s3          |
           |----------------r1<----------|                | 
           ------------------------------------------------
        */
        bool ClassifyNet(UInt32 net_delay,UInt32 server_delay)
        {
            // Bucket is the delay divided by the configured width; e.g. 250 / 100 = 2 goes to
            // bucket 2, while 450 or 1000 ms give 4 or 10 and both land in bucket 4. Always
            // returns false.
            UInt32 i_net_level = net_delay / m_config.netLevel;    //网络延迟分级
            switch (i_net_level)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    m_szNetLevel[i_net_level].iValue += 1;
                    break;
                default:
                    m_szNetLevel[4].iValue += 1;
                    break;
            }

            // Same bucketing for server time with a 25 ms width by default; 60 ms gives bucket 2.
            UInt32 i_server_level = server_delay / m_config.serverLevel;    //服务器延迟分级
            switch (i_server_level)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    m_szServerLevel[i_server_level].iValue += 1;
                    break;
                default:
                    m_szServerLevel[4].iValue += 1;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Clears every histogram and counter and restarts all_fight_time at the current second;
        /// called from the constructor, after each sent report and when a trace's pair count
        /// changes.
        /// </summary>
        void Reset()
        {
            Array.Clear(m_perModelTime,0,m_perModelTime.Length);                 //清空服务器模块延迟结果
            Array.Clear(m_szNetLevel,0, m_szNetLevel.Length);                   //各网络延迟分级数
            Array.Clear(m_szServerLevel, 0, m_szServerLevel.Length);            //各服务器延迟分级数
            Array.Clear(m_szFpsLevel, 0, m_szFpsLevel.Length);                 //fps延迟分级
            Array.Clear(m_szClientMsgTime, 0, m_szClientMsgTime.Length);         //处理客户端消息时间分级数

            m_allDelayTime.all_trace_numbers = 0;                       //追踪延迟消息总数
            m_allDelayTime.all_delay_times = 0;                         //平均延迟总计
            m_allDelayTime.all_net_times = 0;                           //总网络延迟
            m_allDelayTime.last_args = 0;                             //一次延迟消息的参数个数
            m_allDelayTime.all_fight_time = Port_GetTickCount_second(); //开始战斗时间

            m_allFps = 0;                        //测试fps信息的次数
            m_all_out_time = 0;
        }
		
		/// <summary>
		/// Receives the config text read by GetRequest.
		/// </summary>
		private void OnGetConfigInfo(string strXmlString)
        {
        }

    }
}
