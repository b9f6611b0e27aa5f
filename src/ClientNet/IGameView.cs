/*
 * Declares a view: a game object with a capacity whose items are found by int item id, counted, or
 * listed through ref VarStores.
 */
using System;
using SysUtils;
using intptr = System.IntPtr;

namespace ClientNet
{
    // 客户端观察对象
    public interface IGameView : IGameObj
    {
        int GetCapacity();

        // 查找不同Item_Ident的对象
        IGameViewObj GetViewObjByIdent(int item_ident);

        // 本观察对象中物件的数量
        int GetViewObjCount();

        // 场景里的物件列表
        void GetViewObjList(ref Civilization.Core.Var.VarStore args, ref Civilization.Core.Var.VarStore result);
    }
}
