/*
 * Builds the action buttons for the player's own main city: garrison, optional auto-garrison,
 * redeploy, alliance transport, main city, and a help button that depends on the world's state.
 * Create reads the world-trend service to choose the help type and whether auto-garrison appears.
 * The private ShowButton overload then creates the buttons, followed by the inherited ShowButton
 * and layout.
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
    public class MineMainCityStyle : CityMineStyle
    {
        protected Button mDiaoDong;
        protected Button mZhuJun;
        protected Button mAutoZhuShou;
        protected Button mZhuCheng;
        protected Button mYunShu;
        protected Button m_AllianceArmy;
        protected Button mHelp;

        public MineMainCityStyle(RedeployPanel parent, GameObject button, RedeployButtonSerializer Ser) : base(parent, button, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.MainCity_Mine;
        }

        /// <summary>
        /// Each path calls the same three steps in the same order: add this style's buttons, then
        /// the inherited ShowButton, then SetPostion.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                // Any age id of 1 or above counts as war. It is tested before the peace check, so
                // it wins even if InPeaceWorld would also be true.
                if (worldTrendDataService != null && (int)worldTrendDataService.CurAgeId >= 1)
                {
                    this.ShowButton(true, MineMainCityStyle.eHelpType.War);
                    this.ShowButton();
                    base.SetPostion();
                    return;
                }
                // In a peace world, auto-garrison is left out and the help button opens the peace
                // help.
                if (worldTrendDataService != null && worldTrendDataService.InPeaceWorld())
                {
                    this.ShowButton(false, MineMainCityStyle.eHelpType.Peace);
                    this.ShowButton();
                    base.SetPostion();
                    return;
                }
            }
            // This is reached when the trend service is not running, returns null, or reports
            // neither state. Auto-garrison is shown and no help button is created.
            this.ShowButton(true, MineMainCityStyle.eHelpType.None);
            this.ShowButton();
            base.SetPostion();
        }

        /// <summary>
        /// flag controls only the auto-garrison button. Garrison, redeploy, transport and main-city
        /// buttons are always created.
        /// </summary>
        private void ShowButton(bool flag, MineMainCityStyle.eHelpType helpType)
        {
            this.mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickZhuJun));
            if (flag)
            {
                this.mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickAutoZhujun));
            }
            this.mDiaoDong = CreateButton(RedeployStyle.RedeployButtonStyle.DiaoDong, new UnityEngine.Events.UnityAction(this.mParent.OnClickDiaoDong));
            this.mYunShu = CreateButton(RedeployStyle.RedeployButtonStyle.YunShu, new UnityEngine.Events.UnityAction(this.mParent.OnClickAllianceTransport));
            this.mZhuCheng = CreateButton(RedeployStyle.RedeployButtonStyle.MainCity, new UnityEngine.Events.UnityAction(this.mParent.OnClickZhuCheng));
            MineMainCityStyle.eHelpType eHelpType = helpType;
            // Peace binds help to OnClickHelpPeace and War binds it to OnClickHelpWar. None
            // creates no help button, so mHelp keeps whatever value it already had.
            if (eHelpType != MineMainCityStyle.eHelpType.Peace)
            {
                if (eHelpType == MineMainCityStyle.eHelpType.War)
                {
                    this.mHelp = CreateButton(RedeployStyle.RedeployButtonStyle.Help, new UnityEngine.Events.UnityAction(this.mParent.OnClickHelpWar));
                }
            }
            else
            {
                this.mHelp = CreateButton(RedeployStyle.RedeployButtonStyle.Help, new UnityEngine.Events.UnityAction(this.mParent.OnClickHelpPeace));
            }
        }

        public override void Hide()
        {
            base.Hide();
        }

        private enum eHelpType
        {
            None,
            Peace,
            War
        }
    }
}
