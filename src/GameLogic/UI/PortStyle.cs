/*
 * Builds the buttons for a port: a garrison button always, plus an auto-garrison button except
 * during a peace world. The world-trend service decides the case, and layout runs on both paths.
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
    public class PortStyle : RedeployStyle
    {
        private Button mZhuJun;
        protected Button mAutoZhuShou;

        public PortStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.Port;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // The peace case needs the trend service running, non-null, and reporting
            // InPeaceWorld. Only then is auto-garrison left out.
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null && worldTrendDataService.InPeaceWorld())
                {
                    this.ShowButton(false);
                    base.SetPostion();
                    return;
                }
            }
            // This is reached when the service is not running or reports no peace world, so
            // auto-garrison is shown by default.
            this.ShowButton(true);
            base.SetPostion();
        }

        /// <summary>
        /// flag only controls auto-garrison. The garrison button is created on every call.
        /// </summary>
        private void ShowButton(bool flag)
        {
            this.mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickZhuJun));
            if (flag)
            {
                this.mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickAutoZhujun));
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
