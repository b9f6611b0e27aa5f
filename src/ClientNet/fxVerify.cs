/*
 * Holds static hooks that the host sets through the SetFxVerify_ methods, plus device and login
 * state. Initalize checks that the account, password and version hooks are present and records the
 * device id. UnInitalize runs the release and AntiDebuggerStop hooks. All of it is process-wide
 * static state shared by every caller.
 */
using System;

namespace ClientNet
{
    /// <summary>
    /// The verify layer of the connection: the host's hooks (UnityVerify) that encode the login
    /// fields and give the verify strings of the requests, set before Initalize, and the address
    /// of the game server the client logged in to.
    /// </summary>
    public static class fxVerify
    {
        public delegate string StringHook(string value);

        public delegate string VerifyHook();

        public delegate void CodeHook(int code);

        public delegate bool CheckHook();

        public delegate void ActionHook();

        /// <summary>
        /// Initalize checks only the account, password and version hooks; the others may stay null.
        /// </summary>
        private static StringHook mEncodeAccount;
        private static StringHook mEncodePassword;
        private static StringHook mChooseRoleVerify;
        private static StringHook mCustomVerify;
        private static StringHook mLoginVerify;
        private static VerifyHook mInterface;
        private static VerifyHook mRetEncodeVerify;
        private static VerifyHook mSelectVerify;
        private static VerifyHook mVersion;
        private static ActionHook mRelease;
        private static CodeHook mSetClientCode;
        private static CodeHook mSetClientCond;
        private static CheckHook mAntiDebuggerCheck;
        private static ActionHook mAntiDebuggerStop;

        /// <summary>
        /// Turns true only in Initalize after the hook check passes, and false again in
        /// UnInitalize.
        /// </summary>
        public static bool Initalized { get; private set; }

        public static string DeviceUid { get; private set; }

        public static string LoginAddress { get; private set; }

        public static int LoginPort { get; private set; }

        /// <summary>
        /// Each setter replaces any earlier hook. Passing null clears it, which makes Initalize
        /// throw for the three required hooks.
        /// </summary>
        public static void SetFxVerify_EncodeAccount(StringHook hook) { mEncodeAccount = hook; }

        public static void SetFxVerify_EncodePassword(StringHook hook) { mEncodePassword = hook; }

        public static void SetFxVerify_GetChooseRoleVerify(StringHook hook) { mChooseRoleVerify = hook; }

        public static void SetFxVerify_GetCustomVerify(StringHook hook) { mCustomVerify = hook; }

        public static void SetFxVerify_GetInterface(VerifyHook hook) { mInterface = hook; }

        public static void SetFxVerify_GetLoginVerify(StringHook hook) { mLoginVerify = hook; }

        public static void SetFxVerify_GetRetEncodeVerify(VerifyHook hook) { mRetEncodeVerify = hook; }

        public static void SetFxVerify_GetSelectVerify(VerifyHook hook) { mSelectVerify = hook; }

        public static void SetFxVerify_GetVersion(VerifyHook hook) { mVersion = hook; }

        public static void SetFxVerify_Release(ActionHook hook) { mRelease = hook; }

        public static void SetFxVerify_fnSetClientCode(CodeHook hook) { mSetClientCode = hook; }

        public static void SetFxVerify_fnSetClientCond(CodeHook hook) { mSetClientCond = hook; }

        public static void SetFxVerify_AntiDebuggerCheck(CheckHook hook) { mAntiDebuggerCheck = hook; }

        public static void SetFxVerify_AntiDebuggerStop(ActionHook hook) { mAntiDebuggerStop = hook; }

        /// <summary>
        /// Throws when the host has not set its hooks.
        /// </summary>
        public static void Initalize(string strDeviceUid)
        {
            // For example, with only the account and password hooks set, the missing version hook
            // makes this throw and Initalized stays false.
            if (mEncodeAccount == null || mEncodePassword == null || mVersion == null)
                throw new InvalidOperationException("fxVerify hooks are not set");
            // A null device id is stored as an empty string.
            DeviceUid = strDeviceUid ?? string.Empty;
            Initalized = true;
        }

        public static void UnInitalize()
        {
            // The release hook runs only after a successful Initalize, while AntiDebuggerStop runs
            // whenever it is set, even if Initalize never ran.
            if (Initalized && mRelease != null)
                mRelease();
            if (mAntiDebuggerStop != null)
                mAntiDebuggerStop();
            Initalized = false;
        }

        public static void SetLoginInfo(string strServerIP, int iPort)
        {
            // Stored as given, with no check, and independent of Initalize.
            LoginAddress = strServerIP;
            LoginPort = iPort;
        }
    }
}
