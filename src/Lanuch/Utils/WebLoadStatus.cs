namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// WLS_MAX is a count sentinel, not a status.
    /// </summary>
    public enum WebLoadStatus
	{
		WLS_INIT,				// 后面参考当前状态时，判定时不用去判定它
		WLS_WAIT,				// 在下载状态
		WLS_SUCCESS,			// 成功
		WLS_ERROR,				// 因为连接异常导致下载失败
		WLS_TIMEOUT,			// 下载阻塞超过10s导致的下载失败
		WLS_MAX
	};
}
