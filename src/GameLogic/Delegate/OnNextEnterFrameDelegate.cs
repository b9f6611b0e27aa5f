/*
 * Deferred callback taking a VarStore, named for the next frame entry.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Delegate
{
  public delegate void OnNextEnterFrameDelegate(VarStore varStore);
}
