/*
 * Builds the redeploy menu for an empty tile that an alliance may build on. It extends
 * TileNoneStyle with a build button and, for one province range, a sea-defence button.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.UI
{
    public class AllianceConstructionStyle : TileNoneStyle
    {
        private Button mJianShe;//建设
        protected Button mSeaDefend;//海上部署
        
        public AllianceConstructionStyle(RedeployPanel parent, GameObject template, Lanuch.Serializer.RedeployButtonSerializer Ser)
            : base(parent, template, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Tile_Build;
        }

        public override void Create(VarStore varStore)
        {   
            base.Create(varStore);
            int nRegionProID = WorldMapManager.Instance.GetRegionProvinceId(mnRegionId);
            // bChancelPoint is false only for province ids 31000 to 31999, because integer
            // division keeps the thousands part (31500 / 1000 = 31).
            bool bChancelPoint = nRegionProID / 1000 != 31;
            // On layer 0 with an unowned tile, both extra buttons require that province range. The
            // sea-defence button also needs the "ShowSeaDefend" config string to equal "1". Any
            // other tile always gets the build button.
            if (mLayerType == 0 && mTileInfo != null && mTileInfo.Adscription == 0)
            {
                var gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
                //海面判断
                if (!bChancelPoint && gameConfigSer != null && gameConfigSer.GetGameConfigById("ShowSeaDefend") == "1")
                {
                    mSeaDefend = CreateButton(RedeployStyle.RedeployButtonStyle.Sea_Defend, mParent.OnClickSeaDefend);
                }
                if (!bChancelPoint)
                {
                    mJianShe = CreateButton(RedeployStyle.RedeployButtonStyle.JianShe, mParent.OnClickAllianceBuild);
                } 
            }
            else
            {
                mJianShe = CreateButton(RedeployStyle.RedeployButtonStyle.JianShe, mParent.OnClickAllianceBuild);
            }
            SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }

    }
}
