/*
 * Keeps two tables filled from server messages: on/off states of game features, and which update
 * modules the server has announced. Init attaches two network handlers. Each handler reads a
 * comma-separated string from slot 2 of the incoming VarStore and writes its entries into its
 * table. Feature queries treat unknown IDs as enabled, while module queries treat unknown IDs as
 * off. Reset empties both tables and leaves the handlers attached; Destroy empties them and
 * detaches the handlers.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;

namespace Civilization.GameLogic.GameFuncSwitch
{
    /// <summary>
    /// 游戏功能开关管理
    /// </summary>
    public class GameFuncManager : IDestroy
    {
        /// <summary>
        /// 字典数据
        /// </summary>
        Dictionary<SWITCH_FUNCTION, bool> dictionary;

        /// <summary>
        /// 模块的字典
        /// </summary>
        private Dictionary<SWITCH_UPDATA_MODULE, bool> updateDictionary;
        /// <summary>
        /// 构造方法
        /// </summary>
        public GameFuncManager()
        {
            dictionary = new Dictionary<SWITCH_FUNCTION, bool>();
            updateDictionary = new Dictionary<SWITCH_UPDATA_MODULE, bool>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Handlers are attached here, not in the constructor, so messages that arrive before
            // Init are never stored.
            API.Recived.RegistCustomCallback((int)EBackCode.SC_FUNCTION_SWITCH, OnMessageHanlder);
            API.Recived.RegistCustomCallback((int)EBackCode.SC_UPDATE_LIST, OnModuleMessageHanlder);
        }

        /// <summary>
        /// 收到功能开关消息信息
        /// </summary>
        private void OnMessageHanlder(VarStore varStore)
        {
            // The payload string is taken from index 2 of the message.
            int argsCount = 2;
            string value = varStore.GetString(argsCount++);
            if (!string.IsNullOrEmpty(value))
            {
                // Expected shape is "id:value" pairs joined by commas. For example "3:1,5:0"
                // stores feature 3 as enabled and feature 5 as disabled. A pair that does not
                // split into exactly two parts, such as "7" or "7:1:2", is skipped.
                string[] funcArray = API.StringHelper.Split(value, ',', System.StringSplitOptions.RemoveEmptyEntries);
                if (funcArray != null && funcArray.Length > 0)
                {
                    SWITCH_FUNCTION funcID = default(SWITCH_FUNCTION);
                    bool funcValue = false;
                    string funcArgs = string.Empty;
                    for (int i = 0, length = funcArray.Length; i < length; ++i)
                    {
                        funcArgs = funcArray[i];
                        if (!string.IsNullOrEmpty(funcArgs))
                        {
                            string[] values = API.StringHelper.Split(funcArgs, ':', System.StringSplitOptions.RemoveEmptyEntries);
                            if (values != null && values.Length == 2)
                            {
                                funcID = (SWITCH_FUNCTION)API.StringHelper.IntParse(values[0], 0);
                                // Only a value that parses to 1 counts as enabled, so "5:2" stores
                                // false.
                                funcValue = (API.StringHelper.IntParse(values[1], 0)).Equals(1);
                                // Features this message does not mention keep their earlier state,
                                // because the table is never cleared here.
                                if (dictionary.ContainsKey(funcID))
                                {
                                    dictionary[funcID] = funcValue;
                                }
                                else
                                {
                                    dictionary.Add(funcID, funcValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 服务端推送更新列表
        /// </summary>
        private void OnModuleMessageHanlder(VarStore varStore)
        {
            int argsCount = 2;
            string value = varStore.GetString(argsCount++);
            // The payload is a plain comma list of module IDs. For example "4,7" marks modules 4
            // and 7 as true.
            string[] funcArray = API.StringHelper.Split(value, ',', System.StringSplitOptions.RemoveEmptyEntries);
            if (funcArray != null && funcArray.Length > 0)
            {
                SWITCH_UPDATA_MODULE funcID = SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_MIN;
                string funcArgs = string.Empty;
                for (int i = 0, length = funcArray.Length; i < length; ++i)
                {
                    funcArgs = funcArray[i];
                    funcID = (SWITCH_UPDATA_MODULE)API.StringHelper.IntParse(funcArgs, 0);
                    if (updateDictionary.ContainsKey(funcID))
                    {
                        // This handler only ever writes true, so a module stays marked until Reset
                        // or Destroy clears the table.
                        updateDictionary[funcID] = true;
                    }
                    else
                    {
                        updateDictionary.Add(funcID, true);
                    }
                }

            }
        }

        /// <summary>
        /// 获取某个功能的启用状态
        /// </summary>
        public bool GetGameFuncSate(SWITCH_FUNCTION funcID)
        {
            bool value = false;

            // When bInternet is set, one feature is forced off whatever the server sent. In both
            // branches a stored value wins if present.
            if (Launch.LaunchInfo.bInternet)
            {
                if (funcID == SWITCH_FUNCTION.SWITCH_FUNCTION_GLOBAL_EAIGIFT)
                    return false;

                if (dictionary.TryGetValue(funcID, out value))
                {
                    return value;
                }
            }
            else if (dictionary.TryGetValue(funcID, out value))
            {
                return value;
            }


            // A feature the server never mentioned reads as enabled.
            return true;
        }

        /// <summary>
        /// 获得模块开启状态
        /// </summary>
        public bool GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE funcID)
        {
            bool value = false;

            // A module the server never listed reads as false, the opposite default from
            // GetGameFuncSate.
            if (updateDictionary.TryGetValue(funcID, out value))
            {
                return value;
            }

            return value;
        }

        /// <summary>
        /// 有与文明有关的新宝藏模块
        /// </summary>
        /// <returns></returns>
        public bool IsHaveNewTreasureModeWithCivilization()
        {
            bool bIsActive = false;
            //检查是否有宝藏活动
            AllianceActivityDataService service = API.DataService.Get<AllianceActivityDataService>();
            if (service != null)
            {
                // Any non-null result for activity 41 counts as an active treasure activity and
                // short-circuits the module check.
                bIsActive = (service.GetAllianceActivity(41) != null);
                // Otherwise the treasure module flag is read through API.GameFunc, not directly
                // from this instance's updateDictionary.
                if (bIsActive)
                    return true;
            }

            //检查更新模块是否有新宝藏
            return (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE));
        }
        /// <summary>
        ///  重置方法
        /// </summary>
        public void Reset()
        {
            // Each handler is detached and then attached again, so both stay active after a reset.
            // The tables are then emptied, so every feature reads as enabled again until a new
            // switch message arrives.
            API.Recived.UnRegistCustomCallback((int)EBackCode.SC_FUNCTION_SWITCH, OnMessageHanlder);
            API.Recived.RegistCustomCallback((int)EBackCode.SC_FUNCTION_SWITCH, OnMessageHanlder);
            API.Recived.UnRegistCustomCallback((int)EBackCode.SC_UPDATE_LIST, OnModuleMessageHanlder);
            API.Recived.RegistCustomCallback((int)EBackCode.SC_UPDATE_LIST, OnModuleMessageHanlder);
            dictionary.Clear();
            updateDictionary.Clear();
        }

        /// <summary>
        /// Detaches both handlers and empties both tables; Reset attaches the handlers again,
        /// Destroy does not.
        /// </summary>
        public void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)EBackCode.SC_FUNCTION_SWITCH, OnMessageHanlder);
            API.Recived.UnRegistCustomCallback((int)EBackCode.SC_UPDATE_LIST, OnModuleMessageHanlder);
            dictionary.Clear();
            updateDictionary.Clear();

        }

    }
}
