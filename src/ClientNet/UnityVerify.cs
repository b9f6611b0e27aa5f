namespace ClientNet
{
    /// <summary>
    /// The host's side of fxVerify. The login fields go to the server as they are typed, and
    /// the requests carry no verify strings of their own.
    /// </summary>
    public static class UnityVerify
    {
        public static string UVFxVerify_EncodeAccount(string account) { return account ?? string.Empty; }

        public static string UVFxVerify_EncodePassword(string password) { return password ?? string.Empty; }

        public static string UVFxVerify_GetChooseRoleVerify(string roleName) { return string.Empty; }

        public static string UVFxVerify_GetCustomVerify(string value) { return string.Empty; }

        public static string UVFxVerify_GetInterface() { return string.Empty; }

        public static string UVFxVerify_GetLoginVerify(string account) { return string.Empty; }

        public static string UVFxVerify_GetRetEncodeVerify() { return string.Empty; }

        public static string UVFxVerify_GetSelectVerify() { return string.Empty; }

        public static string UVFxVerify_GetVersion() { return string.Empty; }

        public static void UVFxVerify_Release() { }

        public static void UVFxVerify_fnSetClientCode(int code) { }

        public static void UVFxVerify_fnSetClientCond(int cond) { }

        public static bool UVFxVerify_AntiDebuggerCheck() { return false; }

        public static void UVFxVerify_AntiDebuggerStop() { }
    }
}
