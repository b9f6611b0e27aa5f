/*
 * Chooses the button set for a personal building from who owns the tile it stands on. The owner
 * class is mapped to a ButtonBelong value and passed to CreatePersonalBuildButton, and layout then
 * runs. The tile is looked up again from WorldTile at (mnDatax, mnDatay) and cast to ushort.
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
    public class PersonalBuildStyle : RedeployStyle
    {
        public PersonalBuildStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.Personal_Build;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)this.mnDatax, (ushort)this.mnDatay);
            // Both the build info and the fresh tile lookup must exist. If either is null, no
            // personal-build buttons are made, but layout still runs.
            if (this.mBuildInfo != null && tileInfo != null)
            {
                // The player's own tile maps to Self, and the player's alliance's tile maps to
                // Guild.
                if (tileInfo.Adscription == TileAds.GRID_BELONG_SELF)
                {
                    this.CreatePersonalBuildButton(RedeployStyle.ButtonBelong.Self);
                }
                else if (tileInfo.Adscription == TileAds.GRID_BELONG_ALLIANCE)
                {
                    this.CreatePersonalBuildButton(RedeployStyle.ButtonBelong.Guild);
                }
                else if (tileInfo.Adscription == TileAds.GRID_BELONG_NEUTRAL_ALLIANCE ||
                         tileInfo.Adscription == TileAds.GRID_BELONG_NOT_IN_ALLIANCE ||
                         tileInfo.Adscription == TileAds.GRID_BELONG_EMENY_ALLIANCE ||
                         tileInfo.Adscription == TileAds.GRID_BELONG_OTHER ||
                         tileInfo.Adscription == TileAds.GRID_BELONG_NULL)
                {
                    // Neutral-alliance, no-alliance, enemy-alliance, other and unowned tiles all
                    // share the Enemy button set.
                    this.CreatePersonalBuildButton(RedeployStyle.ButtonBelong.Enemy);
                }
                else
                {
                    // Any ownership value not listed above falls back to Neutral.
                    this.CreatePersonalBuildButton(RedeployStyle.ButtonBelong.Neutral);
                }
            }

            base.SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
