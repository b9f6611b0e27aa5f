/*
 * Builds the text for a king information panel and shows it through UIKingPanel. Create fills a
 * list of entries, each pairing a text key and a data source with a callback. Content walks that
 * list in order and joins each callback's line with newlines. OnArmyConsume parses a
 * comma-separated consumption string, appends one localized line per army type to that content,
 * and hands the result to OnPanelShow, which opens the panel and listens for its close event. The
 * close event asks the UI service to close this service, while Stop hides the panel and Destroy
 * destroys it.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Event;
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.Utils;
    using System.Collections.Generic;

    public class UIKingPanelService : BaseService
    {
        /// <summary>
        /// Sub-message identifiers for soldier consumption; both enums number their single member
        /// 1.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_SOLDIER_CONSUME = 1
        }
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_SOLDIER_CONSUME = 1
        }
        /// <summary>
        /// One panel line: UIString is the text key passed to API.Text.GetUIString, type and Name
        /// describe the source the callback checks before producing text, and onCall builds the
        /// finished line from this same entry.
        /// </summary>
        private class DataInfo
        {
            public string UIString;
            public FromType type;
            public string Name;
            public OnCall onCall;
            public DataInfo(string uistr,FromType _type , string name, OnCall call)
            {
                this.UIString = uistr;
                this.type = _type;
                this.Name = name;
                this.onCall = call;
            }
        }

        /// <summary>
        /// Panel instance from the last OnPanelShow; Stop uses it to detach the close listener and
        /// then clears it.
        /// </summary>
        Civilization.GameLogic.UI.UIKingPanel mPanel = null;
        /// <summary>
        /// Entries in display order; Content emits one line per entry in this order, so the order
        /// of the Add calls in Create is the order of the lines on the panel.
        /// </summary>
        List<DataInfo> list = new List<DataInfo>();
        /// <summary>
        /// Raw consumption string from the last OnArmyConsume call, stored even when it is empty.
        /// </summary>
        string strArmyConsume;

        /// <summary>
        /// Where an entry's number comes from: Prop reads a value from API.Role, Table counts
        /// CityInfoService's extra city list, and View counts armies carried by generals through
        /// ArmyInfoService.
        /// </summary>
        private enum FromType
        {
            Prop,
            Table,
            View,
        }

        public UIKingPanelService()
        {

        }
        /// <summary>
        /// Entries are added only once base creation succeeds. Each callback below accepts only the
        /// type and Name given here, so changing one side without the other turns that line into an
        /// empty string.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                list.Add(new DataInfo("MainCityLevel",FromType.Prop , "MainCityLevel" , OnMainCityLevel));
                list.Add(new DataInfo("SubCityCount", FromType.Prop, "SubCityCount", OnSubCityCount));
                list.Add(new DataInfo("PartCityMaxCounts", FromType.Prop, "PartCityMaxCounts", OnPartCityMaxCount));
                list.Add(new DataInfo("PartCityCount", FromType.Table, Define.RecordNameDefine.RECORDNAME_CITYEXTRARECORD, OnPartCityCount));
                list.Add(new DataInfo("ExtraCityMaxCounts", FromType.Prop, "ExtraCityMaxCounts", OnExtraCityMaxCount));
                list.Add(new DataInfo("GridAmount", FromType.Prop, "GridAmount", OnGridAmount));
                list.Add(new DataInfo("GridMaxAmount", FromType.Prop, "GridMaxAmount", OnGridMaxAmount));
                // The View entry's Name is the counter enum value written as a decimal string,
                // which is the same form OnArmyCount compares against.
                list.Add(new DataInfo("ArmyCount", FromType.View, ((int)(ClientCounter.OnlyView.BASE_COUNTER_VIEW_ARMY_NUM)).ToString(), OnArmyCount));
                list.Add(new DataInfo("CreateArmyMaxCounts", FromType.Prop, "CreateArmyMaxCounts", OnCreateArmyMaxCount));
                return true;
            }
            return false;
        }

       
        /// <summary>
        /// Reads a string at position p, for example "1:100,2:50,1:20". Pieces are split on commas
        /// and each piece on a colon, and pieces without exactly two parts are skipped. Values for
        /// a repeated key are summed, so the example gives key 1 with 120 and key 2 with 50. An
        /// empty string returns before anything is shown.
        /// </summary>
        private void OnArmyConsume(int p, VarStore args)
        {
            int position = p;
            string strUnits = args.GetString(position++);
            strArmyConsume = strUnits;

            if (string.IsNullOrEmpty(strUnits))
            {
                return;
            }

            DictionaryEx<int, int> dic = new DictionaryEx<int, int>();
            string[] nCounts = API.StringHelper.Split(strUnits, ',', System.StringSplitOptions.RemoveEmptyEntries);
            if (nCounts.Length > 0)
            {
                for (int i = 0; i < nCounts.Length; i++)
                {
                    string[] tmpType = API.StringHelper.Split(nCounts[i], ':', System.StringSplitOptions.RemoveEmptyEntries);
                    if (tmpType.Length == 2)
                    {
                        // Both parts are parsed with 0 passed as the fallback.
                        int key = API.StringHelper.IntParse(tmpType[0], 0);
                        int value = API.StringHelper.IntParse(tmpType[1], 0);
                        if (dic.ContainsKey(key))
                        {
                            dic[key] += value;
                        }
                        else
                        {
                            dic.Add(key, value);
                        }
                    }
                }
            }

            // The general lines come first. A newline is added only when they produced text, which
            // separates them from the consumption lines.
            string str = Content();
            if (!string.IsNullOrEmpty(str))
            {
                str += "\n";
            }

            // Adds one localized line per summed type, joined by newlines with none after the
            // last. A type that GetArmyConsume does not recognise still adds an empty line.
            for (int i = 0; i < dic.Count; i++)
            {
                string s = GetArmyConsume(dic.mList[i] , dic.GetValue(i));
                if (i == dic.Count - 1)
                {
                    str += s;
                }
                else
                {
                    str += s + "\n";
                }
            } 

            OnPanelShow(str);
        }
        /// <summary>
        /// Maps an army type to its consumption text key, with the amount as the text argument.
        /// Only the four listed types are recognised; any other key yields an empty string.
        /// </summary>
        private string GetArmyConsume(int key, int value)
        {
            if (key == (int)ArmyDefine.ArmyType.ArmyTypeCrop)
            {
                return API.Text.GetUIString("ArmyConsumeCrop",value);
            }
            if (key == (int)ArmyDefine.ArmyType.ArmyTypeWood)
            {
                return API.Text.GetUIString("ArmyConsumeWood", value);
            }
            if (key == (int)ArmyDefine.ArmyType.ArmyTypeMetal)
            {
                return API.Text.GetUIString("ArmyConsumeMetal", value);
            }
            if (key == (int)ArmyDefine.ArmyType.ArmyTypeStone)
            {
                return API.Text.GetUIString("ArmyConsumeStone", value);
            }
            return string.Empty;
        }

        #region Data Call

        /// <summary>
        /// Produces one panel line from an entry. Each implementation returns an empty string when
        /// the entry's type or Name is not the one it expects.
        /// </summary>
        private delegate string OnCall(DataInfo data);
        /// <summary>
        /// Like the other Prop callbacks, this joins the localized label with a value read from
        /// API.Role at the moment Content runs. The line therefore reflects the role's current
        /// value each time the panel text is built.
        /// </summary>
        private string OnCreateArmyMaxCount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                 if (data.Name.Equals("CreateArmyMaxCounts"))
                 {
                     return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.CreateArmyMaxCount);
                 }
            }
            
            return string.Empty;
        }
        /// <summary>
        /// Counts the armies that generals already carry. If ArmyInfoService is not running or
        /// returns null, the line still appears and shows 0.
        /// </summary>
        private string OnArmyCount(DataInfo data)
        {
            if (data.type == FromType.View)
            {
                if (data.Name.Equals(((int)ClientCounter.OnlyView.BASE_COUNTER_VIEW_ARMY_NUM).ToString()))
                {
                    int hasGeneralCount = 0;
                    // 获取将领已携带的部队数量
                    if (API.DataService.StateRunning<ArmyInfoService>())
                    {
                        ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
                        if (service != null)
                        {
                            hasGeneralCount = service.GetHasGeneralCount();
                        }
                    }
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), hasGeneralCount);
                }
            }
            return string.Empty;
        }
        private string OnGridMaxAmount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("GridMaxAmount"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString) , API.Role.GridMaxAmount);
                }
            }
            return string.Empty;
        }
        private string OnGridAmount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("GridAmount"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.GridAmount);
                }
            }
            return string.Empty;
        }
        private string OnExtraCityMaxCount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("ExtraCityMaxCounts"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.ExtraCityMaxCount);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Shows the number of entries in CityInfoService's extra city list. If that service is not
        /// running or is unavailable, the line shows 0.
        /// </summary>
        private string OnPartCityCount(DataInfo data)
        {
            if (data.type == FromType.Table)
            {
                if (data.Name.Equals(Define.RecordNameDefine.RECORDNAME_CITYEXTRARECORD))
                {
                    int count = 0;
                    if (API.DataService.StateRunning<CityInfoService>())
                    {
                        CityInfoService service = API.DataService.Get<CityInfoService>();
                        if (service != null)
                        {
                            count = service.ExtraCityList.Count;
                        }
                    }
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), count);
                }
            }
            return string.Empty;
        }
        private string OnPartCityMaxCount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("PartCityMaxCounts"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.PartCityMaxCount);
                }
            }
            return string.Empty;
        }
        private string OnSubCityCount(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("SubCityCount"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.SubCityCount);
                }
            }
            return string.Empty;
        }
        private string OnMainCityLevel(DataInfo data)
        {
            if (data.type == FromType.Prop)
            {
                if (data.Name.Equals("MainCityLevel"))
                {
                    return API.StringHelper.StringBuilder(API.Text.GetUIString(data.UIString), API.Role.MainCityLevel);
                }
            }
            return string.Empty;
        }
        #endregion        

        /// <summary>
        /// Start does no panel work; the panel is shown only from OnArmyConsume.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Passes the finished text as the panel's single string argument and subscribes to its
        /// close event; Stop removes that subscription.
        /// </summary>
        private void OnPanelShow(string str)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddString(str);
            mPanel = Helper.GUI.ShowPanel<UIKingPanel>(vs);
            mPanel.AddEventListener((int)BubbleEventID.EventID.UI_KINGPANEL_CLOSE, OnCloseHandler);
        }      
        /// <summary>
        /// Concatenates each entry's line in list order, adding a newline after every entry except
        /// the last. Null entries are skipped, and an entry that returns an empty string still
        /// contributes its newline. For example, three entries producing A, B and C give A newline
        /// B newline C.
        /// </summary>
        private string Content()
        {
            string str = string.Empty;
            DataInfo data = null;
            for(int i = 0 ; i < list.Count; ++i)
            {
                data = list[i];
                if (data != null)
                {
                    string s = data.onCall(data);
                    if (i == list.Count - 1)
                    {
                        str = API.StringHelper.StringBuilder(str , s);
                    }
                    else
                    {
                        str = API.StringHelper.StringBuilder(str , s , "\n");
                    }
                }
            }
            return str;
        }       
        /// <summary>
        /// Teardown happens only when base.Stop succeeds. The panel is hidden here and destroyed
        /// only in Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is only set once OnPanelShow has run since Start.
                if (mPanel != null)
                    mPanel.RemoveEventListener((int)BubbleEventID.EventID.UI_KINGPANEL_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<UIKingPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Destroys the panel object itself, unlike Stop, which only hides it.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<UIKingPanel>();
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
        /// <summary>
        /// Closing goes through the UI service rather than hiding the panel directly, so teardown
        /// follows the service lifecycle.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<UIKingPanelService>();
        }

        /// <summary>
        /// Sends a cost request whose only payload value is the cost child-message code, under the
        /// army child-message handle.
        /// </summary>
        private void QueryCityCanArmyCount()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)(ArmyDefine.CS_ARMY_SUB_CHILD_MSG.ARMY_SUB_CHILD_MSG_COST));

            Helper.Net.SendCustom((int)ArmyDefine.CS_ARMY_SUB_MSG.CS_MSG_CHILD_MESSAGE_HANDLE, vs);
        }

    }
}
