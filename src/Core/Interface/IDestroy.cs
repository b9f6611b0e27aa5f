/*
 * Single-method contract for objects that release themselves through Destroy.
 */
namespace Civilization.Core.Interface
{
  public interface IDestroy
  {
    void Destroy();
  }
}
