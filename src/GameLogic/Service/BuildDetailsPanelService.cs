/*
 * Shows a details panel for one building in the main city. Start reads a building type and id,
 * then gathers from MainCityDataService and MainCitySceneService the build info, the building
 * unit, a detail object for the unit's level and the level itself. The panel opens only when every
 * lookup succeeds; otherwise Start still returns true with no panel. When the panel raises its
 * cancel event, a confirm box offers to cancel the building's upgrade or its recruiting. The
 * chosen callback sends a custom network message that carries the city UID.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class BuildDetailsPanelService : BaseService
    {
        //UI
        private BuildDetailsPanel mPanel;
        /// <summary>
        /// Together with mBuildID, read in Start and reused by the cancel callbacks.
        /// </summary>
        private int mBuildType;
        private int mBuildID;

        public BuildDetailsPanelService()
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

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null)
                {
                    if (varStore.GetCount() > 0)
                    {
                        // Position is reset to 0 so the reads start at the first entry whatever
                        // was read from the store before. The first int is the type and the second
                        // is the id.
                        varStore.Position = 0;
                        mBuildType = varStore.GetInt();
                        mBuildID = varStore.GetInt();

                        if (API.DataService.StateRunning<MainCityDataService>())
                        {
                            var service = API.DataService.Get<MainCityDataService>();
                            if (service != null)
                            {
                                // The panel gets a new store, not the caller's, holding in order:
                                // the build info for the type, the building unit, the detail
                                // created for its current level, and that level as an int.
                                VarStore vs = VarStore.CreateVarStore();
                                vs.AddObject(service.GetBuildInfo(mBuildType));

                                if (API.SceneService.StateRunning<MainCitySceneService>())
                                {
                                    var scene = API.SceneService.Get<MainCitySceneService>();
                                    if (scene != null)
                                    {
                                        var _build = scene.buildingHelper.GetBuildUnit(mBuildID);
                                        if (_build != null)
                                        {
                                            vs.AddObject(_build);
                                            vs.AddObject(service.detailFactory.Create(mBuildType, _build.GetLevel()));
                                            vs.AddInt(_build.GetLevel());
                                            mPanel = Helper.GUI.ShowPanel<BuildDetailsPanel>(vs);
                                            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                                            mPanel.AddEventListener(BuildDetailsPanel.CanleBuild, OnCanleHanlder);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Returns true even when no panel was shown, which is why Stop checks mPanel for
                // null.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks the building up again when the event arrives, so its current state decides which
        /// message box appears. Upgrading is checked first, so a building that is both upgrading
        /// and recruiting is only offered the upgrade cancel.
        /// </summary>
        private void OnCanleHanlder(BubbleEventBase bEvent)
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                var scene = API.SceneService.Get<MainCitySceneService>();
                if (scene != null)
                {
                    var _build = scene.buildingHelper.GetBuildUnit(mBuildID);
                    if (_build == null)
                    {
                        return;
                    }
                    if (_build.Upgrading)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UICanleBuild"), MessageBoxType.OK_CANCEL, CanleUpGrade);
                    }
                    else if (_build.Recruiting)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UICanleRecruit"), MessageBoxType.OK_CANCEL, CanleRecruitRedif);
                    }
                }
            }
        }

        /// <summary>
        /// Callback given to the message box. It ignores its argument and sends 2, the building
        /// type, the building id and the city UID, in that order, on the building message.
        /// </summary>
        private void CanleUpGrade(Core.Var.VarStore mVarsore)
        {
            VarStore mVs = VarStore.CreateVarStore();
            mVs.AddInt(2);
            mVs.AddInt(mBuildType);
            mVs.AddInt(mBuildID);
            mVs.AddString(GetCityUID());
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, mVs);
        }

        /// <summary>
        /// Returns an empty string when the main city scene is not running, and the messages are
        /// still sent with that empty UID.
        /// </summary>
        private string GetCityUID()
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                return API.SceneService.Get<MainCitySceneService>().CityUID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike CanleUpGrade, the message carries no building id: only 2, the building type and
        /// the city UID.
        /// </summary>
        private void CanleRecruitRedif(Core.Var.VarStore mVarsore)
        {
            VarStore mVs = VarStore.CreateVarStore();
            mVs.AddInt(2);
            mVs.AddInt(mBuildType);
            mVs.AddString(GetCityUID());
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF, mVs);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners are removed only if Start actually showed the panel, but HidePanel is
                // called either way.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(BuildDetailsPanel.CanleBuild, OnCanleHanlder);
                }
                Helper.GUI.HidePanel<BuildDetailsPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }
         
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BuildDetailsPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<BuildDetailsPanelService>();
        }
    }
}
