/*
 * Builds the redeploy menu for an alliance building tile. After the base setup it adds one
 * alliance-build button, in the guild style when the tile belongs to the alliance or to no one and
 * in the enemy style otherwise, then positions the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.UI
{
    public class AllianceBuildStyle : RedeployStyle
    {
        public AllianceBuildStyle(RedeployPanel parent, GameObject template, Lanuch.Serializer.RedeployButtonSerializer Ser)
            : base(parent, template, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Alliance_Build;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // Without both building info and tile info no build button is added, but positioning
            // still runs.
            if (mBuildInfo != null && mTileInfo != null)
            {
                if (mTileInfo.Adscription == TileAds.GRID_BELONG_ALLIANCE
                    || mTileInfo.Adscription == 0)                
                {   
                    CreateAllianceBuildButton(RedeployStyle.ButtonBelong.Guild);
                }
                else
                {
                    CreateAllianceBuildButton(RedeployStyle.ButtonBelong.Enemy);
                }
            }

            SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
