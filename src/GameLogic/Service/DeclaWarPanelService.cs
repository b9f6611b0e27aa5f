/*
 * Runs the declare-war panel aimed at one NPC city, identified by the coordinates and names handed
 * to Start. Start reads those values, shows the panel, and subscribes to its close, after-show,
 * declare-war and stratagem events plus three server replies; Stop removes each of these and hides
 * the panel. Once the panel has shown, local checks fill part of a shared condition dictionary and
 * two requests go out. Each reply sets further conditions and redraws the panel from that same
 * dictionary. The declare-war and stratagem buttons send custom messages that carry the city
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.Service
{
    public class DeclaWarPanelService : BaseService
	{
        //NPC城市坐标
        private int mCordX;
        /// <summary>
        /// Together with mCordX, these come from the Start store. They are used for world lookups
        /// and request payloads, and for discarding declare-war replies that belong to a different
        /// city.
        /// </summary>
        private int mCordY;

        //对方联盟名称
        private string mAllianceName;

        //NPC城市名
        private string mBuildName;

        //told the panel show wat
        private DeclaWarPanel mPanel;

        //Guild's city list
        private List<AllianceCityInfo> mCityList;

        //cond list
        private SortedDictionary<DeclaCond, bool> mCondDic;

        /// <summary>
        /// Created lazily, so reading it is never null. Only OnResponseCityList adds to it, and
        /// only QueryCityInfo clears it before a new request. Destroy drops the list, and the next
        /// read builds an empty one.
        /// </summary>
        public List<AllianceCityInfo> CityList
        {
            get
            {
                if (mCityList == null)
                {
                    mCityList = new List<AllianceCityInfo>();
                }
                return mCityList;
            }
        }

        /// <summary>
        /// A sorted dictionary with an enum key orders entries by the enum's numeric value, so the
        /// panel always receives conditions in DeclaCond order from 1 to 7. It holds only the
        /// conditions set so far, so early redraws see a partial set. Entries are written only
        /// through SetCondValue.
        /// </summary>
        public SortedDictionary<DeclaCond, bool> CondDic
        {
            get
            {
                if (mCondDic == null)
                {
                    mCondDic = new SortedDictionary<DeclaCond, bool>();
                }
                return mCondDic;
            }
        }

        #region Interface

        /// <summary>
		/// Create this instance.
		/// </summary>
		public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            // Everything below needs a non-null store. With a null store the base start still
            // runs, but no panel is shown and Start returns false. The store is read positionally:
            // strings at indexes 0 and 1, ints at 2 and 3.
            if (base.Start(varStore) && varStore != null)
            {
                mAllianceName = varStore.GetString(0);
                mBuildName = varStore.GetString(1);
                mCordX = varStore.GetInt(2);
                mCordY = varStore.GetInt(3);

                // The same store is passed on to the panel, which reads it in its own way.
                mPanel = Helper.GUI.ShowPanel<DeclaWarPanel>(varStore);
                
                mPanel.AddEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.OnAfterShow, OnAfterShow);
                mPanel.AddEventListener(EventDefine_UI_DeclaWar_Panel.DeclaWar_Declawar, OnDeclaWar);
                mPanel.AddEventListener(EventDefine_UI_DeclaWar_Panel.DeclaWar_Startagem, OnStartagem);

                //Ask war info
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);

                // Declare-war replies come through the shared guild custom-message channel, so
                // OnResponseDeclaWarInfo has to filter by tag and coordinates itself.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnResponseDeclaWarInfo);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removes exactly the callbacks Start registered, server side first, then the
                // panel listeners, before hiding the panel and dropping the reference.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnResponseDeclaWarInfo);

                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList);

                mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.OnAfterShow, OnAfterShow);
                mPanel.RemoveEventListener(EventDefine_UI_DeclaWar_Panel.DeclaWar_Declawar, OnDeclaWar);
                mPanel.RemoveEventListener(EventDefine_UI_DeclaWar_Panel.DeclaWar_Startagem, OnStartagem);

                Helper.GUI.HidePanel<DeclaWarPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Order matters here: the name is shown first, and CalcData draws the panel with the local
        /// conditions. Only then are the two requests sent; their replies each redraw the panel
        /// with the conditions they add.
        /// </summary>
        private void OnAfterShow(BubbleEventBase bEvent)
        {
            mPanel.ShowBuildName(mBuildName);

            CalcData();

            QueryAllianceInfo(mAllianceName);
            QueryDeclaWarInfo();
        }

        /// <summary>
        /// Calc All Condition 
        /// </summary>
        private void CalcData()
        {
            // BeKingdom holds when the player's guild state is at least GUILD_CAPITAL.
            SetCondValue(DeclaCond.BeKingdom, API.Role.GuildState >= KeyConst.GUILD_CAPITAL);

            // Coordinates are cast to ushort for the world lookup. If no building is found there,
            // NoInvincible is left unset here, and the declare-war reply may set it later.
            WorldBuildInfo tmpWorldBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mCordX, (ushort)mCordY);
            if (tmpWorldBuildInfo != null)
            {
                SetCondValue(DeclaCond.NoInvincible, !tmpWorldBuildInfo.bProtectSCity);
            }
            mPanel.Show(CondDic, mBuildName);
        }

        /// <summary>
        /// Inserts the key or overwrites it, so repeated replies update a condition instead of
        /// failing on a duplicate key.
        /// </summary>
        private void SetCondValue(DeclaCond cond, bool v)
        { 
            if(CondDic.ContainsKey(cond))
            {
                CondDic[cond] = v;
            }
            else
            {
                CondDic.Add(cond, v);
            }
        }

        /// <summary>
        /// 判断是否盟内相邻
        /// </summary>
        public bool IsNeighbor(List<AllianceCityInfo> cityList)
        {
            // Returns true when any territory-type city in the list lies in the target's own area
            // or in an area adjacent to it. A null list, or a target coordinate with no area,
            // returns false. For example, if the target is in area 5 and one listed city is also
            // in area 5, the equal-index test returns true.
            if (cityList == null)
            {
                return false;
            }

            Area area = WorldMapManager.Instance.GetArea(mCordX, mCordY);

            if(area == null)
            {
                return false;
            }

            LogHelper.Log(API.StringHelper.StringBuilder(mBuildName, " - ", area.index.ToString()));

            for (int i = 0; i < cityList.Count; i++)
            {
                AllianceCityInfo city = cityList[i];
                // Skips null entries and any city whose Type falls outside the inclusive MIN to
                // MAX territory range.
                if (city != null && city.Type >= (int)KeyConst.GUILD_TERRITORY_TYPE.TERRITORY_TYPE_MIN
                    && city.Type <= (int)KeyConst.GUILD_TERRITORY_TYPE.TERRITORY_TYPE_MAX)
                {
                    Area tmpArea = WorldMapManager.Instance.GetArea(city.CoordX, city.CorrdY);
                    LogHelper.Log(API.StringHelper.StringBuilder(API.Text.GetRegionString(city.Name), " - ", tmpArea != null ? tmpArea.index.ToString() : string.Empty));
                    if(tmpArea != null && area != null)
                    {
                        // Adjacency is tested from both areas, so a one-sided neighbour relation
                        // still counts.
                        if(tmpArea.IsNeightbor(area.index) || area.IsNeightbor(tmpArea.index) || tmpArea.index == area.index)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Query city info
        /// </summary>
        public void QueryCityInfo()
        {
            // Clearing first matters because the city-list reply appends to CityList; without it,
            // a second query would duplicate every city.
            CityList.Clear();
            QueryCityInfos();
        }

        private void QueryCityInfos()
        {
            // The request payload is just the request tag.
            VarStore _custom = VarStore.CreateVarStore();
            _custom.AddInt((int)KeyConst.GUILD_TYPE.GUILD_TAG_REQUEST_GUILD_CITY_INFO);
            Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_GUILD_OPT, _custom);
        }

        /// <summary>
        /// Query Other Alliance Info
        /// </summary>
        private void QueryAllianceInfo(string guildname)
        {
            // No request is sent when the target is the player's own alliance, so NoLessThan stays
            // unset in that case.
            if (guildname == API.Role.GuildName)
            {
                return;
            }
            VarStore _custom = VarStore.CreateVarStore();
            _custom.AddInt((int)KeyConst.GUILD_TYPE.GUILD_TAG_REQUEST_OTHER_GUILD_INFO);
            _custom.AddWideStr(guildname);
            Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_GUILD_OPT, _custom);
        }

        /// <summary>
        /// Payload: the request tag, then the target X and Y. The reply echoes these coordinates
        /// and is matched against them.
        /// </summary>
        private void QueryDeclaWarInfo()
        {
            VarStore _custom = VarStore.CreateVarStore();
            _custom.AddInt((int)KeyConst.GUILD_TYPE.GUILD_TAG_REQUEST_DECLARE_WAR_INFO);
            _custom.AddInt(mCordX);
            _custom.AddInt(mCordY);
            Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_GUILD_OPT, _custom);
        }

        /// <summary>
        /// Sends the declare-war request for the target coordinates. No condition in CondDic is
        /// checked here.
        /// </summary>
        private void OnDeclaWar(BubbleEventBase bEvent)
        {
            VarStore _custom = VarStore.CreateVarStore();
            _custom.AddInt((int)KeyConst.GUILD_TYPE.GUILD_TAG_DECLARE_WAR);
            _custom.AddInt(mCordX);
            _custom.AddInt(mCordY);
            Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_GUILD_OPT, _custom);
        }

        /// <summary>
        /// Needs a UIEvent carrying data; anything else is ignored. The payload order is: the
        /// event's first int, the alliance name, X, Y, then the event's second and third ints. It
        /// goes out on the world-map option tag, not the guild tag.
        /// </summary>
        private void OnStartagem(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null)
            {
                return;
            }

            int index = 0;

            VarStore _custom = VarStore.CreateVarStore();

            _custom.AddInt(uiEvent.data.GetInt(index++));
            _custom.AddWideStr(mAllianceName);
            _custom.AddInt(mCordX);
            _custom.AddInt(mCordY);
            _custom.AddInt(uiEvent.data.GetInt(index++));
            _custom.AddInt(uiEvent.data.GetInt(index++));

            Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_CENTER_WORLD_MAP_OPTION, _custom);
        }

        #endregion


        #region OnResponse

        private void OnResponseDeclaWarInfo(VarStore args)
        {
            // Index 2 holds the tag and indexes 3 and 4 the coordinates. The next five ints, at
            // indexes 5 to 9, are the condition values; each index++ reads first and then
            // advances.
            int index = 2;
            int tag = args.GetInt(index++);
            if (tag != (int)KeyConst.GUILD_TYPE.GUILD_TAG_RESPONSE_DECLARE_WAR_INFO)
            {
                return;
            }

            int coordX = args.GetInt(index++);
            int coordY = args.GetInt(index++);

            if (coordX != mCordX || coordY != mCordY)
            {
                return;
            }

            // OnlyOne holds when its value is 0, City2 when its value is below
            // GUILD_LIMIT_ATTACK_AREA_NUM, DeclaFirstly when 0, and IsNeighbor when exactly 1.
            // NoInvincible holds unless the value equals the protected state, and it overwrites
            // whatever CalcData set.
            SetCondValue(DeclaCond.OnlyOne, args.GetInt(index++) == 0);
            SetCondValue(DeclaCond.City2, args.GetInt(index++) < (int)KeyConst.GUILD_LIMIT_NUM.GUILD_LIMIT_ATTACK_AREA_NUM);
            SetCondValue(DeclaCond.DeclaFirstly, args.GetInt(index++) == 0);
            SetCondValue(DeclaCond.IsNeighbor, args.GetInt(index++) == 1);
            SetCondValue(DeclaCond.NoInvincible, !(args.GetInt(index++) == (int)KeyConst.GUILD_SPECIAL_STATE.GUILD_SPECIAL_STATE_PROTECTED));
            mPanel.Show(CondDic, mBuildName);
        }

        /// <summary>
        /// Ignores the reply if AllianceService is not running or not found, or if the panel is
        /// gone. The count is read at index 3, followed by six fields per city. For example, a
        /// count of 2 reads city fields from indexes 4 to 9 and 10 to 15. A negative count stops
        /// parsing; a count of 0 adds nothing but still redraws.
        /// </summary>
        private void OnResponseCityList(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }
            AllianceService tmpService = API.DataService.Get<AllianceService>();
            if (tmpService == null)
            {
                return;
            }

            VarStore data = oEvent.data;
            if (data == null || mPanel == null)
            {
                return;
            }

            int index = 3;

            int count = data.GetInt(index++);

            if (count < 0)
            {
                return;
            }
            
            for (int i = 0; i < count; i++)
            {
                AllianceCityInfo city = new AllianceCityInfo();
                city.ID = data.GetInt(index++);
                city.Name = data.GetWideStr(index++);
                city.Type = data.GetInt(index++);
                city.CoordX = data.GetInt(index++);
                city.CorrdY = data.GetInt(index++);
                city.Level = data.GetInt(index++);
                city.strType = tmpService.GetStrTypeByCityType(city.Type);

                // For the three NPC city types, the name sent by the server is replaced with one
                // looked up by city ID.
                if ((int)KeyConst.GUILD_TERRITORY_TYPE.TERRITORY_TYPE_NPC_CITY_NORMAL == city.Type
                    || (int)KeyConst.GUILD_TERRITORY_TYPE.TERRITORY_TYPE_NPC_CITY_RICH == city.Type
                    || (int)KeyConst.GUILD_TERRITORY_TYPE.TERRITORY_TYPE_NPC_CITY_GUIDE == city.Type)
                {
                    city.Name = tmpService.GetCityNameByID(city.ID);
                }

                CityList.Add(city);
            }
            mPanel.Show(CondDic, mBuildName);
        }

        /// <summary>
        /// Reads fifteen fields in a fixed order starting at index 3, which puts GuildState at
        /// index 13 and regionId at index 17. Only GuildState feeds a condition; the other fields
        /// fill the info object.
        /// </summary>
        private void OnResponseOtherAlliance(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            VarStore data = oEvent.data;
            if (data == null || mPanel == null)
            {
                return;
            }

            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }
            AllianceService tmpService = API.DataService.Get<AllianceService>();


            int index = 3;
            OtherAlliancePanelService.AllianceInfo info = new OtherAlliancePanelService.AllianceInfo();
            info.Name = data.GetWideStr(index++);
            info.Level = data.GetInt(index++);
            info.CapitalName = data.GetWideStr(index++);
            info.Power = data.GetInt(index++);
            info.MemberCount = data.GetInt(index++);
            info.Relation = data.GetInt(index++);
            info.Apply = data.GetInt(index++);
            info.LeaderName = data.GetWideStr(index++);
            info.Notice = data.GetWideStr(index++);
            info.ShortName = data.GetWideStr(index++);
            info.GuildState = data.GetInt(index++);
            info.CityCount = data.GetInt(index++);
            info.ColorId = data.GetInt(index++);
            info.MemberCountMax = data.GetInt(index++);
            info.regionId = data.GetString(index++);

            // An empty or null region id gets a fixed UI string as its region name instead of a
            // parsed city name.
            if (string.IsNullOrEmpty(info.regionId))
            {
                info.regionName = API.Text.GetUIString("UICollect11");
            }
            else
            {
                info.regionName = tmpService.parseCityName(info.regionId);
            }

            // NoLessThan holds when the player's guild state does not exceed the other alliance's.
            // For example, 2 against 3 is true, and 4 against 3 is false.
            SetCondValue(DeclaCond.NoLessThan, API.Role.GuildState <= info.GuildState);

            mPanel.Show(CondDic, mBuildName);
        }

        #endregion

        /// <summary>
        /// Both stratagem setters forward to the panel, so they need a started service with a live
        /// mPanel.
        /// </summary>
        public void SetStratagem(int stratagemID)
        {
            mPanel.SetStratagem(stratagemID);
        }

        public void SetRandomStratagem()
        {
            mPanel.SetRandomStratagem();
        }

        /// <summary>
        /// Clears and releases both collections; the lazy properties rebuild them empty on the next
        /// access. The panel itself is destroyed here, not in Stop.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mCityList != null)
                {
                    mCityList.Clear();
                    mCityList = null;
                }

                if (mCondDic != null)
                {
                    mCondDic.Clear();
                    mCondDic = null;
                }

                Helper.GUI.DestroyPanel<DeclaWarPanel>();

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
        /// Closes through the UI service rather than hiding the panel directly.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<DeclaWarPanelService>();
        }

        /// <summary>
        /// The numeric values set the order in which CondDic presents conditions to the panel.
        /// </summary>
        public enum DeclaCond
        {
            BeKingdom = 1,
            NoLessThan = 2,
            City2 = 3,
            IsNeighbor = 4,
            NoInvincible = 5,
            DeclaFirstly = 6,
            OnlyOne = 7,
        }

    }
}
