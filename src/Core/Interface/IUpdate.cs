/*
 * Per-frame update contract with one parameterless Update method.
 */
namespace Civilization.Core.Interface
{
  public interface IUpdate
  {
    void Update();
  }
}
