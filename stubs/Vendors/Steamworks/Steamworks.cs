// Stand-in for Steamworks.NET (the C# wrapper of Valve's Steam API) and its SteamManager script. No Steam
// client runs here, so SteamManager.Initialized is false and the Steam API refuses calls as it does
// before SteamAPI.Init has succeeded.
using System;

public static class SteamManager
{
    public static bool Initialized
    {
        get { return false; }
    }
}

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public EResult m_eResult;
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public uint m_unAppID;
        public ulong m_ulOrderID;
    }

    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        private Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        /// <summary>
        /// Registers func for T; the Steam client would call it when T arrives, and none runs here.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        /// <summary>
        /// Unregisters the callback.
        /// </summary>
        public void Dispose()
        {
            m_Func = null;
        }
    }

    internal static class InteropHelp
    {
        public static void TestIfAvailableClient()
        {
            if (!SteamManager.Initialized) throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            InteropHelp.TestIfAvailableClient();
            return new CSteamID();
        }

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            InteropHelp.TestIfAvailableClient();
            pcbTicket = 0;
            return new HAuthTicket();
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            InteropHelp.TestIfAvailableClient();
            return null;
        }
    }
}
