/*
 * Result callback that delivers its output in a VarStore.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Delegate
{
  public delegate void OnResultVarStoreDelegate(VarStore varStore);
}
