/*
 * Callback signature that receives a single ObjectEvent.
 */
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Delegate
{
  public delegate void OnEventDelegate(ObjectEvent oEvent);
}
