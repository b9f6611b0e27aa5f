using Civilization.Core.Var;

namespace ClientNet
{
    public interface IStubSender
    {
        /// <summary>
        /// isSafe and isResend default to false, so a two-argument call sends with neither option
        /// set.
        /// </summary>
        bool SendMsgToMember(int msg_type, ref VarStore args, bool isSafe = false, bool isResend = false);

        /// <summary>
        /// 登录前的请求信息
        /// </summary>
        /// <param name="prop_sceneid"></param>
        /// <param name="role_name"></param>
        /// <param name="role_uid"></param>
        /// <param name="token"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        bool LoginLocalService(int prop_sceneid, string role_name, string role_uid, string token, ref VarStore args);
    }
}
