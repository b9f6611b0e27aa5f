/*
 * Turns each client request into one call of GameSock.Send, with a Request value as the message
 * code and a fresh VarStore holding the arguments. SendStrings and SendMotion build the two common
 * shapes: strings only, or an int mode followed by floats. The other methods fill their stores by
 * hand. A null string always goes out as an empty string, so the server sees as many values as the
 * method has parameters. Every method returns what GameSock.Send returns, which is false when
 * there is no live connection or the write failed; nothing is kept to send later.
 */
using Civilization.Core.Var;
using SysUtils;

namespace ClientNet
{
    /// <summary>
    /// The client's requests to the game server, each one message of GameSock: its code a
    /// Request and its values the request's arguments in the order of the method's parameters.
    /// A custom message carries its custom id first, then its own values.
    /// </summary>
    public class GameSender : IGameSender
    {
        /// <summary>
        /// Each value goes out as the message code through the int cast in Send, so a number here
        /// is exactly what the server receives; renumbering or reordering changes the protocol.
        /// </summary>
        public enum Request
        {
            Login = 1,
            LoginByString = 2,
            LoginByShield = 3,
            LoginVerify = 4,
            LoginReconnect = 5,
            ChooseRole = 6,
            CreateRole = 7,
            DeleteRole = 8,
            ReviveRole = 9,
            ClientReady = 10,
            RetEncode = 11,
            GetVerify = 12,
            Custom = 13,
            Select = 14,
            Speech = 15,
            WorldInfo = 16,
            WorldInfo2 = 17,
            Tracert = 18,
            Move = 19,
            Jump = 20,
            JumpTo = 21,
            Fly = 22,
        }

        /// <summary>
        /// The socket that owns this sender; GameSock.Init creates the sender with itself, and all
        /// sending and the local address go through it.
        /// </summary>
        private readonly GameSock mSock;

        public GameSender(GameSock sock)
        {
            mSock = sock;
        }

        private bool Send(Request request, VarStore args)
        {
            return mSock.Send((int)request, args);
        }

        /// <summary>
        /// Adds each value as a wide string in the order given; for example Login("a", null, "d")
        /// sends three values: "a", "" and "d".
        /// </summary>
        private bool SendStrings(Request request, params string[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            for (int i = 0; i < values.Length; i++)
            {
                args.AddWideStr(values[i] ?? string.Empty);
            }
            return Send(request, args);
        }

        /// <summary>
        /// Writes mode as an int, then the floats in order, so the message holds 1 + values.Length
        /// values; requests that share a code differ on the wire only by that count.
        /// </summary>
        private bool SendMotion(Request request, int mode, params float[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(mode);
            for (int i = 0; i < values.Length; i++)
            {
                args.AddFloat(values[i]);
            }
            return Send(request, args);
        }

        /// <summary>
        /// The custom id leads and the values of args follow, so an args of two values makes a
        /// message of three.
        /// </summary>
        public bool Custom(int msg_id, VarStore args)
        {
            VarStore message = VarStore.CreateVarStore();
            message.AddInt(msg_id);
            message.Append(args);
            return Send(Request.Custom, message);
        }

        public bool Custom(ref VarStore args)
        {
            return Send(Request.Custom, args);
        }

        public bool RequestJump(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed, float jump_speed, float gravity)
        {
            return SendMotion(Request.Jump, iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, move_speed, jump_speed, gravity);
        }

        public bool RequestJumpTo(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed)
        {
            return SendMotion(Request.JumpTo, iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, move_speed);
        }

        public bool RequestFly(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqY, float fReqZ, float fSpeed, float fOrient)
        {
            return SendMotion(Request.Fly, iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqY, fReqZ, fSpeed, fOrient);
        }

        /// <summary>
        /// The three Move overloads share Request.Move and differ only in how many floats follow
        /// the mode: five here, six with orient, four in the short form, giving messages of 6, 7
        /// and 5 values.
        /// </summary>
        public bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ)
        {
            return SendMotion(Request.Move, iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ);
        }

        public bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float orient)
        {
            return SendMotion(Request.Move, iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, orient);
        }

        public bool RequestMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float orient)
        {
            return SendMotion(Request.Move, iMode, fsrcX, fsrcY, fsrcZ, orient);
        }

        /// <summary>
        /// The id goes first as a UniqueID value, which NetMessage writes as ident then serial;
        /// func_id follows it.
        /// </summary>
        public bool Select(UniqueID ident, int func_id)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddUniqueID(ident);
            args.AddInt(func_id);
            return Send(Request.Select, args);
        }

        public bool Speech(string info)
        {
            return SendStrings(Request.Speech, info);
        }

        /// <summary>
        /// A null store is packed by NetMessage as a count of zero, so these requests carry only a
        /// code and an empty body.
        /// </summary>
        public bool ClientReady()
        {
            return Send(Request.ClientReady, null);
        }

        public bool ClientRetEncode()
        {
            return Send(Request.RetEncode, null);
        }

        public bool GetVerify()
        {
            return Send(Request.GetVerify, null);
        }

        public bool GetWorldInfo(int type)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(type);
            return Send(Request.WorldInfo, args);
        }

        public bool GetWorldInfo2(int type, string info)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(type);
            args.AddWideStr(info ?? string.Empty);
            return Send(Request.WorldInfo2, args);
        }

        public bool ChooseRole(string role_name)
        {
            return SendStrings(Request.ChooseRole, role_name);
        }

        /// <summary>
        /// Returns an empty string when no socket is open, as GameSock.GetLocalAddress does.
        /// </summary>
        public string GetLocalAddress()
        {
            return mSock.GetLocalAddress();
        }

        public bool ReviveRole(string role_name)
        {
            return SendStrings(Request.ReviveRole, role_name);
        }

        public bool DeleteRole(string role_name)
        {
            return SendStrings(Request.DeleteRole, role_name);
        }

        public bool LoginByString(string account, string login_string, string device_uid)
        {
            return SendStrings(Request.LoginByString, account, login_string, device_uid);
        }

        public bool Login(string account, string password, string device_uid)
        {
            return SendStrings(Request.Login, account, password, device_uid);
        }

        /// <summary>
        /// args is sent as the whole body with nothing added; the ref parameter is never reassigned
        /// here.
        /// </summary>
        public bool CreateRole(ref VarStore args)
        {
            return Send(Request.CreateRole, args);
        }

        public bool LoginByShield(string account, string password, string login_string, string device_uid)
        {
            return SendStrings(Request.LoginByShield, account, password, login_string, device_uid);
        }

        public bool LoginVerify(string account, string password, string verify, string device_uid)
        {
            return SendStrings(Request.LoginVerify, account, password, verify, device_uid);
        }

        /// <summary>
        /// Built by hand because a bool sits among the strings: four strings, then in_stub, then
        /// two more strings, seven values in all. Moving the bool shifts every position after it.
        /// </summary>
        public bool LoginReconnect(string account, string password, string login_string, string device_uid, bool in_stub, string role_name, string role_info)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr(account ?? string.Empty);
            args.AddWideStr(password ?? string.Empty);
            args.AddWideStr(login_string ?? string.Empty);
            args.AddWideStr(device_uid ?? string.Empty);
            args.AddBool(in_stub);
            args.AddWideStr(role_name ?? string.Empty);
            args.AddWideStr(role_info ?? string.Empty);
            return Send(Request.LoginReconnect, args);
        }

        /// <summary>
        /// The uint is cast to int in the default unchecked context, which keeps its 32 bits, so
        /// 4294967295 goes out as the int -1.
        /// </summary>
        public bool SendTracert(uint type)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)type);
            return Send(Request.Tracert, args);
        }

        /// <summary>
        /// No UDP channel is kept.
        /// </summary>
        public bool UdpOpen(string strIp, int nPort)
        {
            return false;
        }

        /// <summary>
        /// There is nothing to close, so this always reports success.
        /// </summary>
        public bool UdpClose()
        {
            return true;
        }
    }
}
