/*
 * Builds the tooltip for water tiles. Create reads the region id from slot 4 and the water type
 * from slot 5; for deep sea, lake or river it adds two rows through SetValueByType, and it then
 * calls ShowGMInfo. Other types add no rows here.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using static LayerSetting;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 湖河
    /// </summary>
    public class TipsOceanStyle : RedeployTipsStyle
    {
        private int nRegionId = 0;
        private TileInfo mTileInfo = null;
        /// <summary>
        /// The constructor.
        /// </summary>
        public TipsOceanStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_OCEAN;
        }

        /// <summary>
        /// Create this style.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            mTileInfo = varStore.GetObject(0) as TileInfo;
            nRegionId = varStore.GetInt(4);
            // Water tiles carry their type in slot 5, not in slot 2 as the city styles do.
            TypeEnum mType = (TypeEnum)varStore.GetInt(5);

            switch (mType)
            {
                case TypeEnum.DepthSea:
                    SetValueByType(API.Text.GetUIString("Redeploy_Tip_ResourceDesc4"));
                    break;
                case TypeEnum.Lake:
                    SetValueByType(API.Text.GetUIString("Lake"));
                    break;
                case TypeEnum.River:
                    SetValueByType(API.Text.GetUIString("River"));
                    break;
                default:
                    break;
            }
            ShowGMInfo();
        }

        /// <summary>
        /// Adds an Ocean row whose third field is the name followed by the level-1 defender label,
        /// then a ResDesc row built from Redeploy_Tip_ResourceDesc3 formatted with the name.
        /// </summary>
        void SetValueByType(string name)
        {
            string defendersText = API.StringHelper.StringBuilder(name, API.Text.GetUIString("UIUnLockRegion007", 1));
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Ocean, defendersText));

            string str = API.StringHelper.StringBuilder(API.Text.GetUIString("Redeploy_Tip_ResourceDesc3", name));
            strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
        }
    }
}
