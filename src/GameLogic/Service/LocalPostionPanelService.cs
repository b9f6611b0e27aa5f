/*
 * Builds the list of the player's own positions for a jump panel. Start clears the shared
 * dictionary and both lists, then fills the city list from owned cities and from army return
 * points outside those cities. Only when the role has a guild name does it also ask the server for
 * guild building info, and then it opens the panel. A reply of type 70 adds forts to the same
 * dictionary and to the fort list and refreshes the panel, so forts can appear after cities are
 * already shown. Clicking an entry moves the world map to its coordinates and closes the service.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    public class LocalPostionPanelService : BaseService
    {
        private LocalPostionPanel mPanel = null;
        /// <summary>
        /// Shared by cities and forts to skip duplicates; city keys start with the city name and
        /// fort keys with the server id, so a city named A at (10, 20) has key A_10_20.
        /// </summary>
        private Dictionary<string, LocalItemCellData> dictionary = new Dictionary<string, LocalItemCellData>(); //名字_posx_poy
        /// <summary>
        /// Display lists handed to the panel; every entry in them was also added to the dictionary,
        /// except forts already present under the same key.
        /// </summary>
        private List<LocalItemCellData> city = new List<LocalItemCellData>();
        private List<LocalItemCellData> fort = new List<LocalItemCellData>();

        public LocalPostionPanelService() : base() { }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback((ushort)ENetWorkCmd.S2C_ALLIANCE, OnAllianceHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                dictionary.Clear();
                city.Clear();
                fort.Clear();
                //部落城市+1
                GetCityList();
                // The do/while(false) lets break skip the guild query when the role has no guild
                // name; the body runs at most once.
                do
                {
                    if(string.IsNullOrEmpty(API.Role.GuildName))
                    {
                        break;
                    }
                    QueryCityInfos();
                } while (false);

                // The panel opens before any guild reply arrives; forts show up on a later
                // FreshPanel.
                OpenPanel();
                return true;
            }
            return false;
        }

        private void OpenPanel()
        {
            mPanel = Helper.GUI.ShowPanel<LocalPostionPanel>();
            mPanel.AddEventListener(UIEventType.CE_ShowEnd, OnPanleShow);
            mPanel.AddEventListener(UIEventType.UI_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(EventType.CE_CLICK, OnJumpToHandler);
        }

        private void OnPanleShow(BubbleEventBase bEvent)
        {
            FreshPanel();
        }

        public void FreshPanel()
        {
            if (mPanel != null && city != null && fort != null)
            {
                mPanel.FreshPanle(city, fort);
            }
        }

        #region 排序规则
        /// <summary>
        /// Comparison for List.Sort: main cities come first, then higher army count, then cities
        /// before non-cities, then higher level. A negative result puts datax first, so for two
        /// non-main entries with 5 and 3 armies the 5-army entry returns -1 and sorts ahead.
        /// </summary>
        private int SortByArmyCount(LocalItemCellData datax,LocalItemCellData datay)
        {
            int nMainCity = SortByIsMainCity(datax,datay);
            if(nMainCity != 0)
            {
                return nMainCity;
            }
            if(datay.ArmyNum > datax.ArmyNum)
            {
                return 1;
            }
            else if (datay.ArmyNum < datax.ArmyNum)
            {
                return -1;
            }
            return SortByIsCity(datax, datay);
        }

        /// <summary>
        /// Returns -1 when only datax is a main city and 1 when only datay is; otherwise 0, letting
        /// the caller fall through to army count.
        /// </summary>
        private int SortByIsMainCity(LocalItemCellData datax,LocalItemCellData datay)
        {
            if(datay.bMainCity && !datax.bMainCity)
            {
                return 1;
            }
            if(!datay.bMainCity && datax.bMainCity)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Ties here fall through to SortByLevel, which ranks the higher level first and returns 0
        /// when levels are equal.
        /// </summary>
        private int SortByIsCity(LocalItemCellData datax, LocalItemCellData datay)
        {
            if (datay.bIsCity && !datax.bIsCity)
            {
                return 1;
            }
            if (!datay.bIsCity && datax.bIsCity)
            {
                return -1;
            }
            return SortByLevel(datax, datay);
        }

        private int SortByLevel(LocalItemCellData datax, LocalItemCellData datay)
        {
            if (datay.Level > datax.Level)
            {
                return 1;
            }
            else if (datay.Level < datax.Level)
            {
                return -1;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Returns 0 when ArmyInfoService is not running or not found, so every count shown is then
        /// 0.
        /// </summary>
        private int GetCityArmyCount(string cityUid)
        {
            if(API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
                if(service != null)
                {
                    return service.GetCityArmyCount(cityUid);
                }
            }
            return 0;
        }

        /// <summary>
        /// Overload for fort positions, looked up by coordinates instead of by city uid.
        /// </summary>
        private int GetCityArmyCount(int PosX,int PosY)
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
                if (service != null)
                {
                    return service.GetFortArmyCount(PosX, PosY);
                }
            }
            return 0;
        }

        private void OnJumpToHandler(BubbleEventBase bEvent)
        {
            if(bEvent != null)
            {
                // Only a UIEvent whose data slot 0 holds a LocalItemCellData triggers the jump;
                // anything else is ignored.
                UIEvent uI = bEvent as UIEvent;
                if (uI != null)
                {
                    if(uI.data != null && uI.data.GetCount() > 0)
                    {
                        LocalItemCellData itemData = uI.data.GetObject(0) as LocalItemCellData;
                        if(itemData != null)
                        {
                            // Moves the world map to the entry's coordinates first, then closes
                            // this service.
                            WorldMapManager.Instance.OnWorldMapGotoPos(itemData.PosX,itemData.PosY,true,false,0,0);
                            API.UIService.Close<LocalPostionPanelService>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理是否有同盟废墟
        /// </summary>
        /// <param name="args"></param>
        private void OnAllianceHandler(VarStore args)
        {
            // Reading starts at index 2, and each read advances nPos, so fields must be read in
            // exactly the order the server writes them.
            int nPos = 2;
            int ntype = args.GetInt(nPos++);
            // Replies of any other type are ignored and leave the fort list untouched.
            if(ntype == 70)
            {
                // Each of the n entries spans four slots (a wide string and three ints), so n = 2
                // consumes slots 4 through 11.
                int n = args.GetInt(nPos++);
                if(n > 0)
                {
                    //获取所有的废墟.
                    for(int i = 0;i < n;i ++)
                    {
                        string GameServerID = args.GetWideStr(nPos++);
                        int nPosX = args.GetInt(nPos++);
                        int nPosY = args.GetInt(nPos++);
                        int level = args.GetInt(nPos++);

                        string key = API.StringHelper.StringBuilder(GameServerID,"_",nPosX,"_",nPosY);
                        // Fort entries use the server id as both uid and name, GUILD_FORT as the
                        // position, and the level taken from the reply.
                        LocalItemCellData data = new LocalItemCellData(GameServerID, GameServerID, nPosX, nPosY, ARMY_POS.GUILD_FORT, GetCityArmyCount(nPosX,nPosY),level,false);
                        if(!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key,data);
                        }
                        // The list add has its own Contains check, independent of the dictionary
                        // check above.
                        if(!fort.Contains(data))
                        {
                            fort.Add(data);
                        }
                    }
                }
                // The sort and refresh happen even when n is 0.
                fort.Sort(SortByArmyCount);
                // FreshPanel skips the refresh when mPanel is null, so a reply after Stop does not
                // touch the panel.
                FreshPanel();
            }
        }

        private void QueryCityInfos()
        {
            VarStore msgData = VarStore.CreateVarStore();
            msgData.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_BUILD_INFO);
            Helper.Net.SendCustom((ushort)Net.ENetWorkCmd.C2S_ALLIANCE, msgData);
        }

        private void GetCityList()
        {
            // Nothing is added unless CityInfoService is running and has at least one city; army
            // return points are only considered in that case.
            if(API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                if(service != null)
                {
                    List<City> citys = service.CityList;
                    if(citys != null && citys.Count > 0)
                    {
                        foreach (var item in citys)
                        {
                            //获取摆在自己地块上面和自己堆叠的军队.
                            if(item != null)
                            {
                                string key = API.StringHelper.StringBuilder(item.strName, "_", item.nPosX, "_", item.nPosY);
                                // A city whose name and position match an existing key is skipped.
                                if (!dictionary.ContainsKey(key))
                                {
                                    LocalItemCellData data = new LocalItemCellData(item.strUID, item.strName, item.nPosX, item.nPosY, ARMY_POS.CITY_PRESIDENT, GetCityArmyCount(item.strUID),item.Level, true);
                                    dictionary.Add(key, data);
                                    city.Add(data);
                                }
                            }
                        }

                        ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                        if(armyInfoService != null)
                        {
                            // Armies whose strCityUID matches an owned city's strUID are skipped,
                            // since that city was added above; each remaining army adds its return
                            // point.
                            List<ArmyInfo> armys = armyInfoService.GetArmyGeneralsUID();
                            if(armys != null && armys.Count > 0)
                            {
                                foreach(var item in armys)
                                {
                                    bool bIn = false;
                                    foreach(var ownedCity in citys)
                                    {
                                        if(ownedCity.strUID == item.strCityUID)
                                        {
                                            bIn = true;
                                        }
                                    }
                                    if(bIn)
                                    {
                                        continue;
                                    }
                                    //获取返还点的城市军队
                                    string key = API.StringHelper.StringBuilder(item.strPosCityName, "_", item.nReturnX, "_", item.nReturnY);
                                    if (!dictionary.ContainsKey(key))
                                    {
                                        // Return-point entries get level 1 and GUILD_FORT but go
                                        // into the city list, keyed by the position city name and
                                        // the return coordinates.
                                        LocalItemCellData data = new LocalItemCellData(item.strCityUID, item.strPosCityName,item.nReturnX , item.nReturnY, ARMY_POS.GUILD_FORT, GetCityArmyCount(item.strCityUID),1, true);
                                        dictionary.Add(key, data);
                                        city.Add(data);
                                    }
                                }
                            }
                        }

                        // Sorting happens once after both passes, so return-point entries are
                        // ranked together with the owned cities.
                        city.Sort(SortByArmyCount);
                    }
                }
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if(mPanel != null)
                {
                    // Listeners are removed before the panel is hidden; the S2C_ALLIANCE callback
                    // stays registered until Destroy.
                    mPanel.RemoveEventListener(UIEventType.UI_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(UIEventType.CE_ShowEnd, OnPanleShow);
                    mPanel.RemoveEventListener(EventType.CE_CLICK, OnJumpToHandler);
                    mPanel = null;
                }
                Helper.GUI.HidePanel<LocalPostionPanel>();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback((ushort)ENetWorkCmd.S2C_ALLIANCE, OnAllianceHandler);
                Helper.GUI.DestroyPanel<LocalPostionPanel>();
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
            API.UIService.Close<LocalPostionPanelService>();
        }

    }
}
