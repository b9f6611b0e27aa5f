/*
 * Runs the power-creation screen as a service. On start it plays the background and ambient sound
 * and opens CreatPowerPanelService as a ground panel with the same VarStore. On stop it stops that
 * sound and closes the panel. Create, Destroy and Reset only pass the base result through.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using UnityEngine;
using Transform = UnityEngine.Transform;

namespace Civilization.GameLogic.Service
{
    public class CreatePowerSceneService : BaseService
    {
        #region private Value

        private GameObject videoObject;

        #endregion

        #region public Function

        public CreatePowerSceneService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start needs both a non-null varStore and a successful base start. With a null store, the
        /// &amp;&amp; short-circuits, so base.Start is never called, nothing plays or opens, and
        /// false is returned.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (varStore != null && base.Start(varStore))
            {
                API.Sound.PlayBGAndAmbSound();
                OpenCreatPowerService(varStore);
                return true;
            }
            return false;
        }

        private void OpenCreatPowerService(VarStore var)
        {
            API.UIService.OpenGround<CreatPowerPanelService>(var);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Sound.StopBGAndAmbSound();
                // The panel is closed only after base.Stop succeeds, so a refused stop leaves the
                // sound and panel as they were.
                API.UIService.Close<CreatPowerPanelService>();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
