/*
 * Contract for objects whose teardown is deferred, with a flag recording destruction.
 */
namespace Civilization.Core.Interface
{
  public interface IDelayDestroy
  {
    bool Destroied { set; get; }

    void DelayDestroy();
  }
}
