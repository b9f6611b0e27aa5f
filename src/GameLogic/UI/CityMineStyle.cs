using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Base of the tile menus of the player's own cities (main city, sub-city and attached
    /// cities).
    /// </summary>
    public abstract class CityMineStyle : RedeployStyle
    {
        public CityMineStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
        }
    }
}
