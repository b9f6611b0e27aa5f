/*
 * Callback signature carrying a FileBinder, named for the point when all files have loaded.
 */
using Civilization.Core.Asset;
using Civilization.Core.UI;

namespace Civilization.Core.UI
{
    public delegate void OnFileLoadedAll(FileBinder panelInfo);
}
