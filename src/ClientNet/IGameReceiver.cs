using OnNetSystemEvent = Civilization.Launch.Delegate.OnNetSystemEvent;

namespace ClientNet
{
    // 服务器消息接收
    public interface IGameReceiver
    {
        /// <summary>
        /// One callback per event id of NetEventCode; registering again replaces it.
        /// </summary>
        bool RegistCallBack(int iEventID, OnNetSystemEvent callBack);

        bool RemoveCallBack(int iEventID);

        // 角色列表
        int GetRoleCount();

        int GetRoleIndex(int index);

        string GetRoleName(int index);

        string GetRolePara(int index);

        int GetRoleSysFlags(int index);

        int GetRoleDeleted(int index);

        string GetServerInfo(int index);

        // 心跳间隔，单位：秒
        uint GetBeatInterval();
    }
}
