/// <summary>
/// Forwards role and channel events to the native SDK. Most calls reach Android only; create-role
/// and level-up also reach iOS, and purchases reach iOS only.
/// </summary>
public class TrackChannelService : IPlatformService
{
    public override void CreateService()
    {
        base.CreateService();
    }

    /*
     * 渠道登陆后提交角色信息
     */
    public void ChannelTrackSubmitLogin(int level, string rolename, string roleid, int viplevel, string serverid, string servername, string accountid, string extra)
    {
        // Only Android reports this login; on iOS the call does nothing.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("callectSubmitLogin", null, level, rolename, roleid, viplevel, serverid, servername, accountid, extra);
        }
    }

    /**
     * 提交角色信息创建角色
     * @param rolename 角色名
     * @param roleid 角色id
     * @param serverid 游戏区服id
     * @param servername 游戏区服name
     * @param extra 其它信息
     */
    public void ChannelTrackCreateRole(string rolename, string roleid, string serverid, string servername, string extra)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("callCreateRoleFunction", null, rolename, roleid, serverid, servername, extra);
        }

        // iOS receives only serverid and roleid, split over two calls; the role name, server name
        // and extra are not sent there.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSAFtrackCreateRole(serverid);
            TrackServeriOS.iOStrackCreateRole(roleid);
        }
    }

    /**
     * 角色升级
     * @param level 级别
     * @param rolename 角色名
     * @param roleid 角色id
     * @param serverid 游戏区服id
     * @param servername 游戏区服name
     * @param extra 其它信息
     */
    public void ChannelTrackRoleLevelUp(int level, string rolename, string roleid, string serverid, string servername, string extra)
    {

        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("callRoleLevelUpFunction", null, level, rolename, roleid, serverid, servername, extra);
        }
        // iOS gets only the level; the role and server details go to Android alone.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSAFtrackRoleLevel(level);
        }
    }

    /**
     * 进入渠道的个人中心
     */
    public void ChannelEnterUserCenter()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("enterUserCenterFunction", null);
        }
    }

    /**
     * 角色任务统计
     * @param taskID 任务ID
     * @param taskName 任务名称
     * @param serverID 服务器ID
     * @param serverName 服务器名称
     */
    public void ChannelTrackRoleSubmitTask(int taskID, string taskName, string serverID, string serverName)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("roleSubmitTaskFunction", null, taskID, taskName, serverID, serverName);
        }
    }

    /**
     * 消费元宝上报接口
     * @param cost 元宝数
     * @param serverID 服务器ID
     * @param serverName 服务器名称
     */
    public void ChannelTrackRoleCost(int cost, string serverID, string serverName)
    {
        SnailSDKUtil.CallStaticRegister("roleCostFunction", null, cost, serverID, serverName);
    }

    /**
     * 角色排名上报统计
     * @param rank 排名
     * @param serverID 服务器ID
     * @param serverName 服务器名称
     */
    public void ChannelTrackRoleRank(int rank, string serverID, string serverName)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("roleRankFunction", null, rank, serverID, serverName);
        }
    }

    /**
     * 角色好友上报统计
     * @param friends 好友数
     * @param serverID 服务器ID
     * @param serverName 服务器名称
     */
    public void ChannelTrackFriendNumbers(int friends, string serverID, string serverName)
    {

        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("friendNumFunction", null, friends, serverID, serverName);
        }
    }

    /** 
     * 消费订单统计
     * @param type 消费方式： 1.游戏道具 2.游戏服务
     * @param name 商品名称
     * @param id 商品ID
     * @param num 数量
     * @param channel 渠道名称
     * @param currency 货币
     * @param price 价格
     * @param isSuccess 是否成功
	 */
    public void ChannelTrackPurchase(string type, string name, string id, int num, string channel, string currency, int price, bool isSuccess)
    {
        // Purchases are reported on iOS only; on Android this method does nothing.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.ChannelTrackPurchase(type, name, id, num, channel, currency, price, isSuccess);
        }
    }
}
