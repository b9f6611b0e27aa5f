/*
 * Timer callback receiving an integer count plus a VarStore.
 */
using Civilization.Core.Var;

namespace Civilization.Core.Timer
{
  public delegate void OnTimerCountEvent(int iCount, VarStore varStore);
}
