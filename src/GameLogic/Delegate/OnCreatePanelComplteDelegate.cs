/*
 * Panel creation completion callback; its VarStore argument is optional and defaults to null.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic;

namespace Civilization.GameLogic.Delegate
{
  public delegate void OnCreatePanelComplteDelegate(IPanel panel, VarStore varStore = null);
}
