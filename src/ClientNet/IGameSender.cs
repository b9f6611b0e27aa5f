/*
 * Lists the requests a client can send to the game server. GameSender sends each as one socket
 * message whose values follow the parameter order, and each method returns false when the message
 * could not be written.
 */
using SysUtils;
using Civilization.Core.Var;

namespace ClientNet
{
    // 客户端消息发送
    public interface IGameSender
    {
        /// <summary>
        /// msg_id is placed before the values of args, so the server sees every value of args
        /// shifted by one position.
        /// </summary>
        bool Custom(int msg_id, VarStore args);

        /// <summary>
        /// args holds the whole custom message, its id first.
        /// </summary>
        bool Custom(ref VarStore args);

        bool RequestJump(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed, float jump_speed, float gravity);

        bool RequestJumpTo(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed);

        bool RequestFly(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqY, float fReqZ, float fSpeed, float fOrient);

        bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ);

        bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float orient);

        bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float orient);

        bool Select(UniqueID ident, int func_id);

        bool Speech(string info);

        bool ClientReady();

        bool ClientRetEncode();

        bool GetVerify();

        bool GetWorldInfo(int type);

        bool GetWorldInfo2(int type, string info);

        bool ChooseRole(string role_name);

        string GetLocalAddress();

        bool ReviveRole(string role_name);

        bool DeleteRole(string role_name);

        bool LoginByString(string account, string login_string, string device_uid);

        bool Login(string account, string password, string device_uid);

        /// <summary>
        /// args is the whole body of the request and is sent without additions.
        /// </summary>
        bool CreateRole(ref VarStore args);

        bool LoginByShield(string account, string password, string login_string, string device_uid);

        bool LoginVerify(string account, string password, string verify, string device_uid);

        /// <summary>
        /// in_stub travels as a bool value between device_uid and role_name.
        /// </summary>
        bool LoginReconnect(string account, string password, string login_string, string device_uid, bool in_stub, string role_name, string role_info);

        /// <summary>
        /// The uint travels as a 32-bit int.
        /// </summary>
        bool SendTracert(uint type);

        /// <summary>
        /// GameSender keeps no UDP channel and always returns false here.
        /// </summary>
        bool UdpOpen(string strIp, int nPort);

        bool UdpClose();
    }
}
