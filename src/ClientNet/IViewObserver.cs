using Civilization.Core.Net;

namespace ClientNet
{
    /// <summary>
    /// Told by ViewSystem of the changes to one view; item is the item ident of the object the
    /// change is about, -1 for the view itself.
    /// </summary>
    public interface IViewObserver
    {
        int ViewIdent { get; }

        void OnViewEvent(ViewMode mode, int item);
    }
}
