/*
 * Ties the service lifecycle to SystemInputPanel: Start shows it with the given VarStore, Stop
 * hides it and Destroy destroys it. Each step runs only when the matching base step succeeds.
 */
namespace Civilization.GameLogic.Service {
    using Civilization.Core.Helpers;
    using Civilization.Core.UI;
    using Civilization.Core.Var;
    using Civilization.GameLogic.UI;

    public class SystemInputPanelService : BaseService {

        public SystemInputPanelService() {

        }

        public override bool Create() {
            if (base.Create()) {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null) {
            if (base.Start(varStore)) {
                Helper.GUI.ShowPanel<SystemInputPanel>(varStore);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hiding here instead of destroying leaves removal of the panel to Destroy.
        /// </summary>
        public override bool Stop() {
            if (base.Stop()) {
                Helper.GUI.HidePanel<SystemInputPanel>();
                return true;
            }
            return false;
        }

        public override bool Destroy() {
            if (base.Destroy()) {
                Helper.GUI.DestroyPanel<SystemInputPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset() {
            if (base.Reset()) {
                return true;
            }
            return false;
        }
    }
}
