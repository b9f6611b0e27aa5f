/*
 * Holds the march purpose that one CollectItemScoll cell shows, set once in the constructor.
 */
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class CollectItemScollData
    {
        public CollectItemScollData(MarchType type)
        {
            MarchType = type;
        }

        public MarchType MarchType { get; private set; }
    }
}
