/*
 * Builds confirmation dialogs for moving a city and changing a city's role, then sends
 * CM_CHANGE_CITY requests whose first int is a C2S_CONVERTCITY_MSG sub-command once the player
 * confirms. Most entry points fill a VarStore in one fixed layout and open CommonTpsPanelService
 * with it. The layout is: title key, body text, MessageBoxType, OK callback, a nested VarStore of
 * arguments, a null delegate and a null object. The OK callbacks read their arguments in the order
 * they were written into that nested store. Relocation reads the ImmediatelyMoveCity game config
 * as a two-part comma list and checks it against the role's migration count, migration timer and
 * CapitalService silver.
 */
using Civilization.Core.Event;
using Civilization.GameLogic.UI;
using System;
using Civilization.GameLogic.Manager;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using System.Collections.Generic;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
    public class CityConvertService : BaseService
    {  
        /// <summary>
        /// Sub-command written as the first int of every CM_CHANGE_CITY payload built here. Five of
        /// these values are sent by this class: MIGRATION, SETTINGS1, PORST1, MIGRATION_PAY and
        /// MIGRATION_RUINS. The values are not contiguous, so do not treat them as indexes.
        /// </summary>
        public enum C2S_CONVERTCITY_MSG
        {
            CS_SUB_MSG_MAIN_MIGRATION = 1,
            CS_SUB_MSG_MAIN_SETTINGS1 = 3,
            CS_SUB_MSG_MAIN_PORST1 = 4,
            CS_SUB_MSG_MAIN_MIGRATION_PAY = 5,
            CS_SUB_MSG_MAIN_MIGRATION_RUINS = 6,
            CS_SUB_MSG_SELECT_BORN_REGION = 7,
            CS_SUB_MSG_WANDER_MAIN = 8,
            CS_SUB_MSG_EXTRA_CLEAR = 9,
            CS_SUB_MSG_MIGRATION_ISLAND_SURVIVE = 10,
            CS_SUB_MSG_RANMDOM_CITY = 11
        }

        /// <summary>
        /// Direction passed to SubCityToFuShuCity. It chooses the dialog text and is sent to the
        /// server as an int in the PORST1 request.
        /// </summary>
        public enum CITYCORFLAG
        {
            SUBTOFUSHU = 1,
            FUSHUTOSUB = 2
        }
        /// <summary>
        /// CityType values that SetMainCity accepts. Any other value is ignored without a dialog.
        /// </summary>
        private const int SubCity = 0;
        private const int ExtraCity = 1;

        public CityConvertService()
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
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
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

        /// <summary>
        /// Asks the player to confirm before relocating to (x, y). The nested store holds [0] x and
        /// [1] y, which OnSureActivityConver reads back.
        /// </summary>
        public void SetActivityMoveCity(int x, int y)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString("ActivityMoveCityTitle");
            varStore.AddString(API.Text.GetUIString("ActivityMoveCityDesc"));
            varStore.AddInt((int)MessageBoxType.OK_CANCEL);
            CommonTpsPanelService.MsgOkCallBack okCallback = OnSureActivityConver;
            varStore.AddDelegate(okCallback);
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(x);
            store.AddInt(y);
            varStore.AddObject(store);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        /// <summary>
        /// Does nothing on a null or empty store. After sending the MIGRATION_RUINS request with
        /// the same coordinates, it closes the city panel right away without waiting for the server
        /// reply.
        /// </summary>
        public void OnSureActivityConver(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
                return;

            int x = varStore.GetInt(0);
            int y = varStore.GetInt(1);

            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_RUINS);
            store.AddInt(x);
            store.AddInt(y);
            Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, store);

            API.UIService.Close<CityPanleService>();
        }

        /// <summary>
        /// Both branches open a confirmation dialog whose OK handler is OnSureConver, so sub and
        /// extra cities reach the server through the same MIGRATION request.
        /// </summary>
        public void SetMainCity(int CityType, string CityUID)
        {
            if (CityType == SubCity)
            {
                SubCityToMainCity(CityUID);
            }
            else if (CityType == ExtraCity)
            {
                ExtraCityToMainCity(CityUID);
            }
        }

        private void SubCityToMainCity(string CityUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString("CityBranchToMainTitle");

            // Remaining cooldown is MoveCoolTime minus the server time. For example, 1000 − 400 =
            // 600 is positive, so it is formatted with ConvertSecondToDate. Zero or a negative
            // value selects the NoTime text instead.
            long time = API.Role.MoveCoolTime - API.GameTime.GetServerTimestamp;
            if (time > 0)
            {
                varStore.AddString(API.Text.GetUIString("CityBranchToMainDesc", API.Tools.ConvertSecondToDate(time)));
            }
            else
            {
                varStore.AddString(API.Text.GetUIString("CityBranchToMainDescNoTime"));
            }

            varStore.AddInt((int)MessageBoxType.OK_CANCEL);
            CommonTpsPanelService.MsgOkCallBack okCallback = OnSureConver;
            varStore.AddDelegate(okCallback);
            VarStore store = VarStore.CreateVarStore();
            store.AddString(CityUID);
            varStore.AddObject(store);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        public void ImmediatelyMoveCity(int posx, int posy, bool bNew)
        {    
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString("ImmediatelyMoveCityTile");
            int dimondCost = 0;
            int moveCount = 0;
            // The config is parsed the same way in MoveCityCondition, and the two must stay in
            // step. If the split does not give exactly two entries, both values stay 0 and the
            // move is free.
            string[] configs = API.StringHelper.Split(API.Text.GetGameConfigString(Define.GameConfigDefine.ImmediatelyMoveCity), ',', StringSplitOptions.RemoveEmptyEntries);
            if (configs.Length  ==2)
            {
                moveCount = API.StringHelper.IntParse(configs[0], 0);
                dimondCost = API.StringHelper.IntParse(configs[1], 0);
            }
           
            // Moves below the free count cost nothing. With config "3,100", a MigrateCount of 2
            // gives cost 0 and a MigrateCount of 3 gives cost 100.
            if (API.Role.MigrateCount < moveCount)
            {
                dimondCost = 0;
            }

            string strNext = "00:00:00";
            // A negative remainder is clamped to 0, so the dialog shows a zero wait once the timer
            // has passed.
            long time = API.Role.NextMigrateTime - API.GameTime.GetServerTimestamp;
            if(time < 0)
            {
                time = 0;
            }
           
            strNext = API.Tools.ConvertSecondToDate(time);
            // bNew only chooses a different text key. Both keys get the same three arguments:
            // count, cost and wait.
            if (bNew)
            {
                varStore.AddString(API.Text.GetUIString("ImmediatelyMoveCityNewDesc", API.Role.MigrateCount, dimondCost, strNext));
            }
            else
            {
                varStore.AddString(API.Text.GetUIString("ImmediatelyMoveCityDesc", API.Role.MigrateCount, dimondCost, strNext));
            }

            varStore.AddInt((int)MessageBoxType.OK_CANCEL);
            CommonTpsPanelService.MsgOkCallBack okCallback = OnSureMoveCity;
            varStore.AddDelegate(okCallback);
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(posx);
            store.AddInt(posy);
            // The cost stored here, from when the dialog opened, decides in OnSureMoveCity whether
            // a second paid confirmation is shown. MoveCityCondition recomputes its own price from
            // the config.
            store.AddInt(dimondCost);
            varStore.AddObject(store);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        /// <summary>
        /// Runs MoveCityCondition again at confirm time, because the timer or the silver may have
        /// changed while the dialog was open. The request holds [0] MIGRATION_PAY, [1] x and [2] y;
        /// the cost itself is not sent. A positive cost shows a second dialog whose OK sends
        /// through OnSureCost, and zero sends at once.
        /// </summary>
        private void OnSureMoveCity(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
                return;

            if (MoveCityCondition())
            {
                int x = varStore.GetInt(0);
                int y = varStore.GetInt(1);
                int cost = varStore.GetInt(2);
                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_PAY);
                store.AddInt(x);
                store.AddInt(y);
                if (cost > 0)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("ImmediatelyMoveCity005", cost), MessageBoxType.OK_CANCEL, OnSureCost, store);
                }
                else
                {
                    Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, store);
                }
            }
        }

        /// <summary>
        /// Second step of a paid relocation. The store is sent as it arrives.
        /// </summary>
        private void OnSureCost(VarStore var)
        {
            Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, var);
        }

        /// <summary>
        /// Opens an OK-only information dialog. No callback or argument slots are added, so this
        /// class gets nothing back when it is dismissed.
        /// </summary>
        public void OnShowOccupation(string cityName, string effect, string regionName)
        {  
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString("OccupationEffectTile");         
            varStore.AddString(API.Text.GetUIString("OccupationEffect", cityName, effect, cityName));
            varStore.AddInt((int)MessageBoxType.OK);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        /// <summary>
        /// Returns false with a system message while NextMigrateTime is still in the future. The
        /// silver check is skipped if CapitalService is not running or is null. With no valid
        /// config, moveCount and dimondCost are both 0, so the check passes for any non-negative
        /// silver.
        /// </summary>
        private bool MoveCityCondition()
        {
            if (API.Role.NextMigrateTime > API.GameTime.GetServerTimestamp)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ImmediatelyMoveCity004"), SystemType.Text, false);
                return false;
            }

            int moveCount = 0;
            int dimondCost = 0;
            string[] configs = API.StringHelper.Split(API.Text.GetGameConfigString(Define.GameConfigDefine.ImmediatelyMoveCity), ',', StringSplitOptions.RemoveEmptyEntries);
            if (configs.Length == 2)
            {
                moveCount = API.StringHelper.IntParse(configs[0], 0);
                dimondCost = API.StringHelper.IntParse(configs[1], 0);
            }

            // The silver check runs from MigrateCount == moveCount on, the same point where
            // ImmediatelyMoveCity starts charging.
            if (API.Role.MigrateCount >= moveCount)
            {
                if (API.DataService.StateRunning<CapitalService>())
                {
                    CapitalService capitalService = API.DataService.Get<CapitalService>();
                    if (capitalService != null)
                    {
                        if (capitalService.Silver < dimondCost)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruit016"), SystemType.Text, false);
                            // When silver is too low, the shop opens only if the OpenPayPanel
                            // config is exactly "1". Either way the move is refused.
                            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                            {
                                API.UIService.Open<ShopPanelService>();
                            }

                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Works like SubCityToMainCity but uses the sub-city text keys. It also ends in
        /// OnSureConver with the UID at index 0.
        /// </summary>
        private void ExtraCityToMainCity(string CityUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString("CitySubToMainTitle");

            long time = API.Role.MoveCoolTime - API.GameTime.GetServerTimestamp;
            if (time > 0)
            {
                varStore.AddString(API.Text.GetUIString("CitySubToMainDesc", API.Tools.ConvertSecondToDate(time)));
            }
            else
            {
                varStore.AddString(API.Text.GetUIString("CitySubToMainDescNoTime"));
            }
            varStore.AddInt((int)MessageBoxType.OK_CANCEL);
            CommonTpsPanelService.MsgOkCallBack okCallback = OnSureConver;
            varStore.AddDelegate(okCallback);
            VarStore store = VarStore.CreateVarStore();
            store.AddString(CityUID);
            varStore.AddObject(store);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        /// <summary>
        /// Closes the city panel straight after SendConverSubCityMsg returns. If that call opened
        /// the army warning, the panel is already closed before the player answers it.
        /// </summary>
        public void OnSureConver(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
                return;

            string CityUID = varStore.GetString(0);
            SendConverSubCityMsg(CityUID);
            API.UIService.Close<CityPanleService>();
        }

        /// <summary>
        /// An empty UID logs an error and sends nothing. When bMarchArmyInfo is true, an extra
        /// OK/CANCEL warning stands between the player and the request; otherwise the request is
        /// sent at once.
        /// </summary>
        private void SendConverSubCityMsg(string CityUID)
        {
            if (string.IsNullOrEmpty(CityUID))
            {
                LogHelper.LogError("CityUID is Null ");
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddString(CityUID);

            if (bMarchArmyInfo())
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("CitySubToMainByArmy"), Civilization.GameLogic.UI.MessageBoxType.OK_CANCEL, OnSureConverCity, var);
            }
            else
            {
                OnSureConverCity(var);
            }
        }

        /// <summary>
        /// Request layout is [0] MIGRATION and [1] city UID, read from index 0 of the store it is
        /// given.
        /// </summary>
        private void OnSureConverCity(VarStore var)
        {
            string UID = var.GetString(0);
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION);
            store.AddString(UID);
            Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, store);
        }

        /// <summary>
        /// Returns true only when the role has no main city position and a running
        /// MarchingRecordService lists at least one of the player's armies. If a main city exists,
        /// it returns false whatever armies are marching.
        /// </summary>
        private bool bMarchArmyInfo()
        {
            if (API.Role.MainCityPos == IntVector2.NONE)
            {
                if (API.DataService.StateRunning<MarchingRecordService>())
                {
                    List<MarchInfo> list = API.DataService.Get<MarchingRecordService>().MineArmy;
                    if (list != null && list.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sends at once with no dialog. The payload is [0] SETTINGS1 and [1] Index.
        /// </summary>
        public void SelectRegion(int Index)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_SETTINGS1);
            varStore.AddInt(Index);
            Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, varStore);
        }

        public void SubCityToFuShuCity(CITYCORFLAG flag,string CityUID)
        {
            var varStore = VarStore.CreateVarStore();
            // Only the two defined CITYCORFLAG values add a title and body.
            if (flag == CITYCORFLAG.SUBTOFUSHU)
            {
                varStore.AddString("CityBranchToSubTitle");
                varStore.AddString(API.Text.GetUIString("CityBranchToSubDesc"));
            }
            else if (flag == CITYCORFLAG.FUSHUTOSUB)
            {
                varStore.AddString("CitySubToBranchTitle");
                varStore.AddString(API.Text.GetUIString("CitySubToBranchDesc"));
            }
            varStore.AddInt((int)MessageBoxType.OK_CANCEL);
            CommonTpsPanelService.MsgOkCallBack okCallback = OnSureSubToFushu;
            varStore.AddDelegate(okCallback);
            VarStore store = VarStore.CreateVarStore();
            // The nested store holds [0] flag and [1] UID, which OnSureSubToFushu reads back by
            // those indexes.
            store.AddInt((int)flag);
            store.AddString(CityUID);
            varStore.AddObject(store);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            API.UIService.Open<CommonTpsPanelService>(varStore);
        }

        /// <summary>
        /// Places the flag and UID after PORST1, so the request is [0] PORST1, [1] flag, [2] UID.
        /// </summary>
        private void OnSureSubToFushu(VarStore varStore)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_PORST1);
            store.AddInt(varStore.GetInt(0));
            store.AddString(varStore.GetString(1));
            Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, store);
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
