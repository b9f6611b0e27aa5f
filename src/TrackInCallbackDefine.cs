/// <summary>
/// Holds the message names the native side uses to answer TrackInService. Each string is also the
/// key under which CreateService registers a handler, so both sides must spell it identically.
/// </summary>
public class TrackInCallbackDefine
{
    public const string ON_TRIM_MEMORY_LISTENER = "onUnityTrimMemoryListener"; // 内存不足通知
    public const string ON_SEND_UPDATE_INFO = "onSendUpdateInfo";
    public const string ON_SEND_KARTUN_TO_SERVER = "onSendkartunToServer";
    public const string ON_UPLOAD_LOG_FILE = "onUploadLogFile";
    public const string ON_UPLOAD_LOG_FILE_BY_ZIP = "onUploadLogFileByZip";
    public const string ON_SYNC_UPLOAD_LOG_FILE_BY_ZIP = "onSyncUploadLogFileByZip";
}
