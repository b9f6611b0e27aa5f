/*
 * Record change kinds, server listing enums and a typed record change callback.
 */
namespace Civilization.Core.Net
{
    public enum RecordMode
    {
        INIT = 0,
        ADD = 1,
        REMOVE = 2,
        UPDATE = 3,
        CLEAR = 4,
    }

    /// <summary>
    /// Values below 0 mark no state and maintenance; 0 to 2 rise from good to crowded load.
    /// </summary>
    public enum ServerState
    {
        None = -2,//无
        weihu = -1,//维护
        Youliang = 0,//优良
        Fanmang = 1,//繁忙
        Yongji = 2,//拥挤
    }

    public enum ServerType
    {
        All = 0,//所有
        Last = 1,//最近
        Recommend = 2//推荐
    }

    public enum ServerStyle
    {
        Normal = 0,   //普通服务器
        Recommend = 1,   //推荐服务器
        NewServer = 2 //新服务器
    }

    public enum SpecialType
    {
        China,       //中国
        Golobal      //海外
    }

    /// <summary>
    /// Reports one change of the given mode on a Record, with the affected item and its row.
    /// </summary>
    public delegate void DelegateFunction<T>(RecordMode mode, Record<T> record, T item, int row);
}
