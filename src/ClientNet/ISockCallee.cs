using Civilization.Core.Var;

namespace ClientNet
{
    /// <summary>
    /// Told of each connection event of a game socket (SockEventType) on the main thread, before
    /// the callbacks registered for it.
    /// </summary>
    public interface ISockCallee
    {
        void OnSockEvent(SockEventType type, VarStore args);
    }
}
