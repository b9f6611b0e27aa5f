namespace ClientNet
{
    // 客户端观察对象内物件
    public interface IGameViewObj : IGameObj
    {
    }
}
