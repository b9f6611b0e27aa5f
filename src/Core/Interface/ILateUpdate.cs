/*
 * Late per-frame callback contract; Prior exposes an integer callers may order by.
 */
namespace Civilization.Core.Interface
{
  public interface ILateUpdate
  {
    int Prior { get; }

    void LateUpdate();
  }
}
