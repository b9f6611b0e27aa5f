/*
 * Shows the system settings panel and handles its close, repair and screen-recording buttons.
 * Listeners are attached in Start and removed in Stop before the panel is hidden. Repair first
 * asks for confirmation. On OK it clears the local asset-bundle cache, deletes the version and
 * local file list, clears locally stored data and quits. Closing goes back through the UI service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Lanuch.Utils;
using Civilization.Launch;
using UnityEngine;

namespace Civilization.GameLogic.Service {
    public class SystemSettingPanelService : BaseService {

        private SystemSettingPanel mPanel;

        public SystemSettingPanelService() {

        }

        public override bool Create() {
            if (base.Create()) {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null) {
            if (base.Start(varStore)) {
                mPanel = Helper.GUI.ShowPanel<SystemSettingPanel>(varStore);
                mPanel.AddEventListener((int)EventID.CLOSE_PANEL_UI, OnCloseHandler);
                mPanel.AddEventListener((int)EventID.REPAIR_BUTTON, OnRepairHandler);
                mPanel.AddEventListener((int)EventID.REPLAY_SWITCHKIT, OnReplayKitSwitchHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The listeners are removed before the panel is hidden and the reference is dropped, so
        /// the next Start can add them again without duplicates.
        /// </summary>
        public override bool Stop() {
            if (base.Stop()) {
                mPanel.RemoveEventListener((int)EventID.CLOSE_PANEL_UI, OnCloseHandler);
                mPanel.RemoveEventListener((int)EventID.REPAIR_BUTTON, OnRepairHandler);
                mPanel.RemoveEventListener((int)EventID.REPLAY_SWITCHKIT, OnReplayKitSwitchHandler);
                Helper.GUI.HidePanel<SystemSettingPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy() {
            if (base.Destroy()) {
                Helper.GUI.DestroyPanel<SystemSettingPanel>();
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

        /// <summary>
        /// 开始/结束录制
        /// </summary>
        private void OnReplayKitSwitchHandler(BubbleEventBase bEvent) {
            // Toggles on the current RecordState: an active recording is stopped, otherwise a new
            // one is started.
            if (API.CommonUI.RecordState) {
                API.CommonUI.StopRecord();
            } else {
                API.CommonUI.StartRecord();
            }
        }

        /// <summary>
        /// 执行修复操作
        /// </summary>
        private void OnRepairHandler(BubbleEventBase bEvent) {
           
            // Only the OK callback is supplied, so Cancel simply closes the box and nothing is
            // deleted.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SystemSetting_20"), MessageBoxType.OK_CANCEL, OnClickOkHandler, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// 确认执行修复操作
        /// </summary>
        private void OnClickOkHandler(VarStore @var) {
            // The quit comes after every deletion, so the cache, the version file, the file list
            // and the local data are all gone before the app exits.
            BundleHelper.ClearLocalCacheAB();
            QFileUtils.DeleteFile(LaunchInfo.GetAssetbundletPath("version.ini"));
            QFileUtils.DeleteFile(LaunchInfo.GetAssetbundletPath("localfile.files"));
            LocalSecretMsg mLocalSecretMsg = new LocalSecretMsg();
            mLocalSecretMsg.ClearLocalData();
            LaunchUtils.OnErrorQuit();
        }

        /// <summary>
        /// 关闭系统设置界面
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent) {
            API.UIService.Close<SystemSettingPanelService>();
        }
    }
}
