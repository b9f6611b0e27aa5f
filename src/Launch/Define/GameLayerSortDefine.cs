/*
 * Sorting-layer names as string constants: Default plus seven levels named from Lowest to Highest,
 * for assigning a renderer's sortingLayerName by name.
 */
using UnityEngine;

namespace Civilization.Launch.Define
{
    public class GameLayerSortDefine
    {
        public const string Layer_Default="Default";
        public const string Layer_Lowest = "Lowest";
        public const string Layer_Lower = "Lower";
        public const string Layer_Low = "Low";
        public const string Layer_Normal = "Normal";
        public const string Layer_High = "High";
        public const string Layer_Higher = "Higher";
        public const string Layer_Highest = "Highest";
    }
}
