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

        /// <summary>
        /// The buttons every city of the player's own offers after its style's: protection on or
        /// off, as the city's protection state allows (a city in a ruins battle can't open one),
        /// and the city's defence upgrade.
        /// </summary>
        protected void ShowButton()
        {
            if (mBuildInfo != null)
            {
                if (mBuildInfo.CantThroughWhenProtect())
                {
                    CreateButton(RedeployButtonStyle.CancelAvoid, mParent.OnClickCancelAvoid);
                }
                else if (mBuildInfo.CanManualOpenProtect() && !API.UITools.bRuinsBattle(mBuildInfo.ServerX, mBuildInfo.ServerY))
                {
                    CreateButton(RedeployButtonStyle.Avoid, mParent.OnClickAvoid);
                }
            }
            CreateButton(RedeployButtonStyle.CityDefendUpgrade, mParent.OnClickCityDefendUpgrade);
        }
    }
}
