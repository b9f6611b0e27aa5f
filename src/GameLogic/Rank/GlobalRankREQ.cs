namespace Civilization.GameLogic.Rank
{
    public enum GlobalRankREQ
    {
        /// <summary>
        /// Every value is implicit. The trailing comments mark 0, 6, 11 and 16, and REQ_UNKNOWN
        /// ends at 20.
        /// </summary>
        REQ_SET_SCORE, //设置分数 0
        REQ_SET_EXTRA, //设置扩展数据
        REQ_GET_SCORE, //获取分数
        REQ_GET_EXTRA, //获取扩展数据
        REQ_GET_RANK, //获取排名
        REQ_GET_RANGE, //获取排名区间
        REQ_DEL, //删除数据 6
        REQ_SET_SCORE_EXTRA, //设置分数和扩展数据
        REQ_SET_GLOBAL_DATA, //设置全局数据
        REQ_GET_GLOBAL_DATA, //获取全局数据
        REQ_GET_RANGE_BY_SCORE, //根据分数范围获取排名
        REQ_REBUILD, //重建底层数据 11
        REQ_DESTROY, //销毁指定排名表数据
        REQ_DESTROY_ALL, //销毁所有排名表数据
        REQ_DESTROY_GLOBAL_DATA, //销毁所有的全局配置数据
        REQ_SAVE, //保存排名数据
        REQ_SHUTDOWN, //关闭排名服务器 16
        REQ_REWRITE, //重写log文件
        REQ_LIST,
        REQ_DUMP,
        REQ_UNKNOWN,
    };
}
