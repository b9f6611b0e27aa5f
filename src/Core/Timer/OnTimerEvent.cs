/*
 * Timer callback that receives only a VarStore, with no count.
 */
using Civilization.Core.Var;

namespace Civilization.Core.Timer
{
  public delegate void OnTimerEvent(VarStore varStore);
}
