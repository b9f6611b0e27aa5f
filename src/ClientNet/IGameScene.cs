using System;
using SysUtils;
using intptr = System.IntPtr;

namespace ClientNet
{
    // 客户端场景对象
    public interface IGameScene : IGameObj
    {
        // 场景内物件
        IGameSceneObj GetSceneObj(UniqueID object_ident);

        // 场景里的物件列表
        void GetSceneObjList(ref Civilization.Core.Var.VarStore args, ref Civilization.Core.Var.VarStore result);

        // 场景里物件的数量
        int GetSceneObjCount();
    }
}
