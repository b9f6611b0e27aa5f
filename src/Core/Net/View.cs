/*
 * View change kinds, and a callback that reports the mode, the view and the item, with obj_index
 * defaulting to -1.
 */
using Civilization.Core.Var;

namespace Civilization.Core.Net
{
  public enum ViewMode : int
  { 
    CREATE = 0, // 创建
    DELETAVIEW = 1, // 删除
    PROPUPDATE = 2, // 更新
    ADDVIEWOBJ = 3, // 新增
    REMOVEOBJ = 4,  // 移除
    UPDATEVIEWOBJ = 5 // 更新
  }

  public delegate void ViewFunction<T>(ViewMode mode, DataView<T> view, T item, int obj_index = -1);
}
