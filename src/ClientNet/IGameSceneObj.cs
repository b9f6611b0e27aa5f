namespace ClientNet
{
    // 客户端场景内物件
    public interface IGameSceneObj : IGameObj
    {
    }
}
