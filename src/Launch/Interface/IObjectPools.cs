/*
 * Generic pool contract in which items are pushed in and popped out.
 */
namespace Civilization.Launch.Interface
{
    public interface IObjectPools<T>
    {
        void PushItem(T value);
        T PopItem();
    }
}
