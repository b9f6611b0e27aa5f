/*
 * Drives the login scene's lifecycle on top of BaseService, and each override does its own work
 * only after the base step succeeds. Start plays background and ambient sound, opens the login
 * panel, and then shows either a forced-update message box or the billboard panel. Stop closes the
 * login panel and stops the sound.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Utils;
namespace Civilization.GameLogic.Service
{
    public class LoginSceneService : BaseService
    {
        public LoginSceneService()
        {
        }

        public override bool Create()
        {
            if (base.Create()) return true;

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Sound.PlayBGAndAmbSound();

                API.UIService.OpenGround<LoginPanelService>();
                
                // When Config.bForeUpdate is set, the billboard panel is not opened, and pressing
                // OK on the message box opens the URL in Config.bForeUpdatePath.
                if (Config.bForeUpdate)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("Force_Update_Desc"), MessageBoxType.OK, (var) =>
                    {
                        Application.OpenURL(Config.bForeUpdatePath);
                    });
                }
                else
                {
                    API.UIService.Open<BillboardPanelService>();    
                }
                
                API.CommonUI.Reset();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.UIService.Close<LoginPanelService>();

                API.Sound.StopBGAndAmbSound();
                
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
    }
}
