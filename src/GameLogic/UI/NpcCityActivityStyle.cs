/*
 * Builds the buttons for an activity NPC city from the tile's owner. An unowned tile gets a
 * move-city button, an owned tile gets Battle and GroupAttack, and with no tile info nothing is
 * added.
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
    public class NpcCityActivityStyle : RedeployStyle
    {
        protected Button mMoveCity;

        public NpcCityActivityStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.NPC_City_Activity;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // With no tile info, mMoveCity is cleared and no button is created, but layout still
            // runs.
            if (this.mTileInfo == null)
            {
                this.mMoveCity = null;
            }
            else if (this.mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
            {
                this.mMoveCity = CreateButton(RedeployStyle.RedeployButtonStyle.ActivityMoveCity, new UnityEngine.Events.UnityAction(this.mParent.OnClickActivityMoveCity));
            }
            else
            {
                // Any ownership other than GRID_BELONG_NULL gives the attack pair. The GroupAttack
                // button is stored in the inherited field adb.
                this.mChuZheng = CreateButton(RedeployStyle.RedeployButtonStyle.Battle, new UnityEngine.Events.UnityAction(this.mParent.OnClickChuZheng));
                this.adb = CreateButton(RedeployStyle.RedeployButtonStyle.GroupAttack, new UnityEngine.Events.UnityAction(this.mParent.OnGroupClickAttack));
            }
            base.SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
