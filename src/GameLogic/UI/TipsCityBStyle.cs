/*
 * Tip style for cities of type CONF_CITY_TYPE_B; the constructor sets showType, and Create adds
 * nothing beyond what the base Create does with the VarStore.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 州城提示
    /// </summary>
    public class TipsCityBStyle : RedeployTipsStyle
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TipsCityBStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_B;
        }


        /// <summary>
        /// Create this style.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            // Only the base setup runs, so this style appends no rows of its own.
            base.Create(varStore);
        }

        private void AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
        }
    }
}
