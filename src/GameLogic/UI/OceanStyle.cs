/*
 * Adds a sea-defend button to an unowned ocean tile when the tile's province id falls in the 31000
 * to 31999 range and the ShowSeaDefend config value is exactly "1". Every other ocean tile keeps
 * only the base buttons.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using System.IO;
using System.Net.Sockets;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Civilization.GameLogic.UI
{
    public class OceanStyle : RedeployStyle
    {
        protected Button mSeaDefend;

        public OceanStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.Ocean;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            int regionProvinceId = WorldMapManager.Instance.GetRegionProvinceId(this.mnRegionId);
            // The check uses integer division, so flag is false only when the thousands part is
            // 31. For example, 31005 / 1000 = 31 gives false, while 30999 / 1000 = 30 gives true.
            bool flag = regionProvinceId / 1000 != 31;
            if (this.mLayerType == WorldLayerType.LayerTile && this.mTileInfo != null && this.mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
            {
                GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
                // The button also needs the tile layer, an unowned tile, a loaded config
                // serializer, and the config string "1". Any other value, such as "true", hides
                // it.
                if (!flag && gameConfigSerializer != null && gameConfigSerializer.GetGameConfigById("ShowSeaDefend") == "1")
                {
                    this.mSeaDefend = CreateButton(RedeployStyle.RedeployButtonStyle.Sea_Defend, new UnityEngine.Events.UnityAction(this.mParent.OnClickSeaDefend));
                }
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
