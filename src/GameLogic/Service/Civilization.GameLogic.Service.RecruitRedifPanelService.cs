/*
 * Runs the recruitment panel for one city building: Start reads the building type, building ID,
 * city UID and city object, then requests three config tables asynchronously. Each load callback
 * calls OpenPanel, which builds the panel only once all three tables are present and the
 * bOpenPanel guard is still clear. The panel's recruit event is checked against the crop balance,
 * using totals summed over the per-city dictionary that Create fills from CityInfoService. The
 * order then goes to the server directly or after an OK/CANCEL prompt. Stop frees the tables and
 * hides the panel, and Destroy unregisters the server callback and clears the dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Net;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Define;

using Helper = Civilization.Core.Helpers.Helper;
using Civilization.Launch;
using Civilization.Launch.Event;

using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.Service
{
    public class RecruitRedifPanelService : BaseService
    {
        //徵召界面
        RecruitRedifPanel mPanel;
        //徵召配置表
        RecruitingRedifSerializer mRecruitingRedif;
        //配置表 军团消耗配置
        CorpsCostSerializer mCorpsCost;
        //资源配置表
        ResourcesIconSerializer resources;

        /// <summary>
        /// Keyed by city UID and filled only in Create. The first entry for a UID is kept and later
        /// duplicates are skipped. Destroy clears it, and OnRecruitRedif sums its per-city counts.
        /// </summary>
        private Dictionary<string,RedifInfo> dictionary = new Dictionary<string, RedifInfo>();

        public enum C2S_RECRUIT_SUB
        {
            C2S_SUB_MSG_RECRUIT=1,
            C2S_SUB_MSG_RECRUIT_CANCEL=2,
            C2S_SUB_MSG_RECRUIT_COUNT=3,
            C2S_SUB_MSG_DEL_RECRUIT=4,

        }

        //建造类型
        int mBuildType = 0;

        //建造id
        int mBuildID = 0;
        // 城市唯一id
        string CityUID = string.Empty;
        // 城市对象
        VirtualCityObject cityObject;

        /// <summary>
        /// Set when the panel is shown so that the later load callbacks do not open it again. Stop
        /// clears it so that the next Start can open the panel.
        /// </summary>
        bool bOpenPanel = false;

        public RecruitRedifPanelService()
        {            
        }

        #region Serializer
        /// <summary>
        /// 建筑升级表
        /// </summary>
        private InnerCityBuildSerializer _mInnerCityBuildSerializer;
        /// <summary>
        /// Loaded on first access from a path joined from ResourceDefine.XMLPath, the role's inner
        /// city style name, "/" and "InnerCityBuild". If the load yields null, the next access
        /// tries again.
        /// </summary>
        private InnerCityBuildSerializer mInnerCityBuildSerializer
        {
            get
            {
                if (_mInnerCityBuildSerializer == null)
                {
                    _mInnerCityBuildSerializer = API.Serial.GetSerializer<InnerCityBuildSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath,
                                                                    ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "InnerCityBuild"));
                }
                return _mInnerCityBuildSerializer;
            }
        }
        #endregion
        public override bool Create()
        {
            if (base.Create())
            {
               // The server recruit message is registered once per Create and unregistered in
               // Destroy, so these two calls must stay paired.
               API.Recived.RegistCustomCallback((int)SERVER_PLAYER_CUSTOM_MSG.S2C_MSG_RECRUIT, OnReciveBuildRecruitMsg);            

                // If CityInfoService is not running when Create runs, the dictionary stays empty,
                // and OnRecruitRedif's totals then count only the requested number.
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
                    if (cityInfoService != null)
                    {
                        List<ExtraCity> extraCityList = cityInfoService.ExtraCityList;
                        List<City> cityList = cityInfoService.CityList;
                        if(cityList!=null)
                        {
                            City city = null;
                            for(int i=0;i<cityList.Count;i++)
                            {
                                city = cityList[i];
                                if(city!=null&& !string.IsNullOrEmpty(city.strUID))
                                {
                                    if (!dictionary.ContainsKey(city.strUID))
                                    {
                                        // Regular cities are stored with type 0 for the main city
                                        // and 1 for any other city. Their positions are copied,
                                        // and the flag and the two object slots are left false and
                                        // null.
                                        dictionary.Add(city.strUID, new RedifInfo(city.strUID, city.strName, city.nMainCity ? 0 : 1, city.nPosX,city.nPosY, false, null, null));
                                    }
                                }
                            }
                        }
                        if (extraCityList != null)
                        {
                            ExtraCity city = null;
                            for (int i = 0; i < extraCityList.Count; i++)
                            {
                                city = extraCityList[i];
                                if (city != null && !string.IsNullOrEmpty(city.CityUID))
                                {
                                    if (!dictionary.ContainsKey(city.CityUID))
                                    {
                                        // Extra cities get type 2. They are added after regular
                                        // cities, so a UID present in both lists keeps its
                                        // regular-city entry.
                                        dictionary.Add(city.CityUID, new RedifInfo(city.CityUID, city.CityName, 2, city.PosX,city.PosY, false, null, null));
                                    }
                                }
                            }
                        }
                    }
                }
               return true;
            }
            return false;
        }

        /// <summary>
        /// Returns early on a null or empty store. Otherwise it reads the int child type starting
        /// at position 2.
        /// </summary>
        void OnReciveBuildRecruitMsg(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
            {
                return;
            }
            varstore.Position = 2;

            int msgChildType = varstore.GetInt();
            if (msgChildType == (int)SERVER_PLAYER_CUSTOM_CHILD.S2C_CHILD_RECRUIT_UPDATE)
            {

            }
        }

        /// <summary>
        /// The three load callbacks work the same way: each stores its table with an `as` cast and
        /// calls OpenPanel. A cast that fails leaves the field null, and the panel then waits.
        /// </summary>
        void OnRecruitingRedifLoad(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            if(serializer!=null)
            {
                mRecruitingRedif = serializer as RecruitingRedifSerializer;
                OpenPanel();                         
            }
        }

        void OnCorpsCost(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            if(serializer!=null)
            {
                mCorpsCost = serializer as CorpsCostSerializer;
                OpenPanel();
            }
        }

        void OnCommonResLoad(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                resources = serializer as ResourcesIconSerializer;
                OpenPanel();
            }
        }

        void OpenPanel()
        {
            if (!bOpenPanel)
            {
                // All three tables are required. Whichever callback arrives last is the one that
                // actually opens the panel.
                if (mRecruitingRedif != null && mCorpsCost != null && resources != null)
                {
                    // If a RecruitRedifPanel is already shown, nothing happens and bOpenPanel
                    // stays false, so a later call can still try again.
                    if (!Helper.GUI.HasPanel<RecruitRedifPanel>())
                    {
                        bOpenPanel = true;
                        // The panel must read the values from this store in exactly the order they
                        // are added. The order is: icon table, training count, per-minute rate,
                        // max, building data, crop, wood, metal and stone, corps type, the two
                        // rates, existing count, and cost info.
                        VarStore varStore = VarStore.CreateVarStore();
                        //资源图片
                        varStore.AddObject(resources);
                        //建筑比例                   
                        RecruitingredifInfo buildInfo = mRecruitingRedif.GetRecruitingredifInfo(mBuildType, GetBuildLevel());
                        // No config row for this building type and level means the two ints are
                        // written as zeros, which keeps the later positions aligned.
                        if (buildInfo != null)
                        {
                            varStore.AddInt(buildInfo.TrainingNum);
                            varStore.AddInt(buildInfo.RecruitPerMin);
                        }
                        else
                        {
                            varStore.AddInt(0);
                            varStore.AddInt(0);
                        }
                        //最大徵召
                        varStore.AddInt64(GetMaxRedif());
                        //建筑徵召数据
                        varStore.AddObject(GetBuildingRecruitData(this.CityUID, mBuildType));
                        long currAddCrop = 0;
                        long currAddWood = 0;
                        long currAddMetal = 0;
                        long currAddStone = 0;
                        // The four resource amounts stay 0 when ResourceInfoService is not running
                        // or returns null.
                        if (API.DataService.StateRunning<ResourceInfoService>())
                        {
                            ResourceInfoService resData = API.DataService.Get<ResourceInfoService>();
                            if (resData != null)
                            {
                                currAddCrop = resData.Crop;
                                currAddWood = resData.Wood;
                                currAddMetal = resData.Metal;
                                currAddStone = resData.Stone;
                            }
                        }
                        varStore.AddInt64(currAddCrop);
                        varStore.AddInt64(currAddWood);
                        varStore.AddInt64(currAddMetal);
                        varStore.AddInt64(currAddStone);
                        int corpsType = GetCorpsType();
                        varStore.AddInt(corpsType);
                        float speedAdd = 0;
                        float costRed = 0;
                        // Both rates start at 0 here, because GetRecTime leaves them untouched
                        // when the city object is missing or the corps type does not match.
                        GetRecTime(corpsType, ref speedAdd, ref costRed);
                        varStore.AddFloat(speedAdd);
                        varStore.AddFloat(costRed);
                        varStore.AddInt64(GetHasExistRedif(CityUID, corpsType));
                        varStore.AddObject(GetCorpsCostInfo(corpsType));
                        mPanel = Helper.GUI.ShowPanel<RecruitRedifPanel>(varStore);
                        // These listeners are removed again in Stop before the panel is hidden.
                        mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                        mPanel.AddEventListener(RecruitRedifPanel.RECRUIT_REDIF, OnRecruitRedif);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the city's base maximum for the building's troop kind plus its extra limit. It
        /// returns 0 when cityObject is null or the build type matches none of the cases.
        /// </summary>
        long GetMaxRedif()
        {
            long maxRedif = 0;
            if(cityObject!=null)
            {
                switch (mBuildType)
                {
                    // The two RECRUITING_CAVALRY_SPEED build types read the infantry maximum and
                    // the infantry extra limit.
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_RECRUITING_CAVALRY_SPEED://徵召场
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_RECRUITING_CAVALRY_SPEED_EXT:
                        maxRedif = cityObject.GetCityResourceRecord.MaxRedifInfantry;
                        maxRedif += cityObject.InfRecruitExtLimit;
                        break;
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_CALLUP_CAVALRY:
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_CALLUP_CAVALRY_EXT:
                        maxRedif = cityObject.GetCityResourceRecord.MaxRedifCavalry;
                        maxRedif += cityObject.CavRecruitExtLimit;
                        break;
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_CALLUP_ARCHER:
                    case (int)eSpecInnerCityType.Spec_BT_BTYPE_CALLUP_ARCHER_EXT:
                        maxRedif = cityObject.GetCityResourceRecord.MaxRedifArcher;
                        maxRedif += cityObject.ArcRecruitExtLimit;
                        break;
                }
            }
            return maxRedif;
        }
        /// <summary>
        /// Converts the city's stored integers for the given corps type by dividing by 10000. For
        /// example, a stored speed value of 1500 becomes 0.15f.
        /// </summary>
        void GetRecTime(int mCropType, ref float speedAdd,ref float costRed)
        {
            if(cityObject!=null)
            {
                switch(mCropType)
                {
                    case (int)RecruitRedifInfo.RepType.R_INFANTRY:
                        speedAdd = (float)cityObject.InfRecruitSpeedAdd * 1.0f / 10000.0f;
                        costRed = (float)cityObject.InfRecruitCostRed * 1.0f / 10000.0f;
                        break;
                    case (int)RecruitRedifInfo.RepType.R_CAVARY:
                        speedAdd = (float)cityObject.CavRecruitSpeedAdd * 1.0f / 10000.0f;
                        costRed = (float)cityObject.CavRecruitCostRed * 1.0f / 10000.0f;
                        break;
                    case (int)RecruitRedifInfo.RepType.R_ARCHERAY:
                        speedAdd = (float)cityObject.ArcRecruitSpeedAdd * 1.0f / 10000.0f;
                        costRed = (float)cityObject.ArcRecruitCostRed * 1.0f / 10000.0f;
                        break;
                }
            }
        }

        /// <summary>
        /// Looks the city up again by UID through API.Recived rather than using the cityObject
        /// field. Only the last two digits of the type choose the count.
        /// </summary>
        long GetHasExistRedif(string strUID,int originalType)
        {
            if (!string.IsNullOrEmpty(strUID))
            {
                VirtualCityObject obj = API.Recived.FindVirtualObject(strUID) as VirtualCityObject;
                if (obj != null)
                {
                    // For example, an originalType of 102 gives 102 % 100 = 2, which returns
                    // RedifCavalry. Remainders other than 1, 2 and 3 fall through to 0.
                    int typeRed = originalType % 100;
                    if (typeRed == 1)
                    {
                        return obj.RedifInfantry;
                    }

                    if (typeRed == 2)
                    {
                        return obj.RedifCavalry;
                    }

                    if (typeRed == 3)
                    {
                        return obj.RedifArcher;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 点击徴召按钮
        /// </summary>
        /// <param name="bEvent"></param>
        void OnRecruitRedif(BubbleEventBase bEvent)
        {
            BubbleEvent bEvt = bEvent as BubbleEvent;
            if(bEvt!=null&&bEvt.data!=null)
            {
                // The panel's event data carries the requested count as its first int, so the read
                // is rewound to 0 first.
                bEvt.data.Position = 0;
                int redifNum = bEvt.data.GetInt();   
                ResourceInfoService resourceInfoService= API.DataService.Get<ResourceInfoService>();
                if(resourceInfoService!=null)
                {
                    ResourceInfo resourceInfo= resourceInfoService.GetResource(ResType.RESOURCE_TYPE_CROP);
                    if(resourceInfo!=null)
                    {
                        int cropIncrement = resourceInfo.nIncrement;
                        int hourComsume= resourceInfo.mHourConsume;
                        int addComsume = 0;
                        long currRedifCount = 0;
                        long currInfantryCount = 0;
                        long currCavalryCount = 0;
                        long currArcherCount = 0;
                        // Each troop kind adds both RedifCount and RedifNum from every city entry.
                        // This grand total drives the extra crop consumption below.
                        foreach(var value in dictionary)
                        {
                            if(value.Value!=null)
                            {
                                currInfantryCount += value.Value.Infantry.RedifCount + value.Value.Infantry.RedifNum;
                                currCavalryCount += value.Value.Cavalry.RedifCount + value.Value.Cavalry.RedifNum;
                                currArcherCount += value.Value.Archer.RedifCount + value.Value.Archer.RedifNum;
                            }
                        }
                        long totalRedifCount = currInfantryCount + currCavalryCount + currArcherCount + redifNum;
                        // Only the part of the new request above 600000 adds consumption, which is
                        // the smaller of redifNum and the excess. For example, with 599000 already
                        // counted and redifNum 5000, the total is 604000 and the excess is 4000.
                        // Since 5000 > 4000, overPlus is 4000 and addComsume is 400.
                        if(totalRedifCount>600000L)
                        {
                            long overPlus = 0;
                            if(redifNum> totalRedifCount- 600000L)
                            {
                                overPlus = totalRedifCount- 600000L;
                            }
                            else
                            {
                                overPlus = redifNum;
                            }
                            addComsume = (int)(overPlus / 10);
                        }
                        // When the crop increment cannot cover the hourly consumption plus the
                        // extra amount, the player must confirm in a message box. Otherwise the
                        // order is sent at once.
                        if (cropIncrement < hourComsume + addComsume)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            // The two branches build the same payload: the int 1, which equals
                            // C2S_SUB_MSG_RECRUIT in the enum above, then the build type, the city
                            // UID and the count.
                            varStore.AddInt(1);
                            varStore.AddInt(mBuildType);
                            varStore.AddString(CityUID);
                            varStore.AddInt(redifNum);
                            string content = API.Text.GetUIString("RecruitRedifPanelPrompt");
                            API.CommonUI.ShowMsgBox(content, MessageBoxType.OK_CANCEL, MsgOkCallBack, varStore);
                        }
                        else
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(1);
                            varStore.AddInt(mBuildType);
                            varStore.AddString(CityUID);
                            varStore.AddInt(redifNum);
                            Helper.Net.SendCustom((int)CLIENT_GAME_CUSTOM.C2S_MSG_RECRUIT, varStore);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked by the OK/CANCEL message box with the payload that OnRecruitRedif passed to it,
        /// and forwards that payload unchanged as the recruit message.
        /// </summary>
        public void MsgOkCallBack(VarStore var)
        {          
            Helper.Net.SendCustom((int)CLIENT_GAME_CUSTOM.C2S_MSG_RECRUIT, var);   
        }

        /// <summary>
        /// 获取军团消耗信息
        /// </summary>
        /// <param name="mCropType"></param>
        /// <returns></returns>
        CorpsCostInfo GetCorpsCostInfo(int mCropType)
        {
            if (mCorpsCost != null)
            {
                return mCorpsCost.GetCorpsCostInfo(mCropType);
            }
            return null;
        }
        /// <summary>
        /// 根据建筑类型获取兵种类型
        /// </summary>
        int GetCorpsType()
        {
            if (mInnerCityBuildSerializer != null)
            {
                InnerCityBuildInfo buildInfo = mInnerCityBuildSerializer.GetBuildInfo(mBuildType);
                if (buildInfo != null)
                {
                    return buildInfo.SoldierLvType;
                }
            }      
            return 0;
        }

        /// <summary>
        /// Finds the building record whose chunk ID equals mBuildID and returns its level. It
        /// returns 0 when there is no city object, no records, or no match.
        /// </summary>
        int GetBuildLevel()
        {
            if (cityObject != null&&cityObject.GetBuildingRecord!=null&&cityObject.GetBuildingRecord.Data!=null&&cityObject.GetBuildingRecord.Data.Count>0)
            {
                SBuildingInfo buildInfo = null;
                for(int i=0;i<cityObject.GetBuildingRecord.Data.Count;i++)
                {
                    buildInfo = cityObject.GetBuildingRecord.Data[i];
                    if(buildInfo!=null)
                    {
                        if(buildInfo.mChunkID.Equals(mBuildID))
                        {
                            return buildInfo.mBuildLevel;
                        }
                    }
                }   
            }
            return 0;
        }

        /// <summary>
        /// Reads the recruit record for the build type from the city found by UID. It returns null
        /// when the city, its record or the entry is missing.
        /// </summary>
        BuildingRecruitData GetBuildingRecruitData(string CityUID, int mBuildType)
        {
            VirtualCityObject city = API.Recived.FindVirtualObject(CityUID) as VirtualCityObject;
            if (city != null&&city.GetBuildingRecruitRecord!=null)
            {
                BuildingRecruitData data=city.GetBuildingRecruitRecord.GetData(mBuildType);
                if(data!=null)
                {
                    return data;
                }
            }
            return null;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null)
                {
                   // Start expects the store to hold an int build type, an int build ID, the city
                   // UID string and the city object, in that order. A null store keeps the
                   // previous values.
                   varStore.Position = 0;
                   mBuildType = varStore.GetInt();
                   mBuildID = varStore.GetInt();
                   CityUID= varStore.GetString();
                   cityObject = varStore.GetObject() as VirtualCityObject;
                }
                // The three requests can complete in any order. OpenPanel only proceeds once every
                // table field is set.
                API.Serial.GetSerializerAsync<RecruitingRedifSerializer>(OnRecruitingRedifLoad);
                API.Serial.GetSerializerAsync<CorpsCostSerializer>(OnCorpsCost);
                API.Serial.GetSerializerAsync<ResourcesIconSerializer>(OnCommonResLoad);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The tables loaded in Start are destroyed here, and the fields are cleared so
                // the next loads must all arrive again.
                if(mRecruitingRedif!=null)
                {
                    mRecruitingRedif.Destroy();
                    mRecruitingRedif = null;
                }
                if (mCorpsCost != null)
                {
                    mCorpsCost.Destroy();
                    mCorpsCost = null;
                }
                if(resources!=null)
                {
                    resources.Destroy();
                    resources = null;
                }
                // The flag is cleared together with the tables so that a later Start reloads
                // everything and opens the panel again.
                bOpenPanel = false;
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(RecruitRedifPanel.RECRUIT_REDIF, OnRecruitRedif);
                }
                Helper.GUI.HidePanel<RecruitRedifPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes the registration made in Create, clears the cached city entries, and destroys the
        /// panel instead of only hiding it as Stop does.
        /// </summary>
        public override bool Destroy()
        {
            if(base.Destroy())
            {
                API.Recived.UnRegistCustomCallback((int)SERVER_PLAYER_CUSTOM_MSG.S2C_MSG_RECRUIT, OnReciveBuildRecruitMsg);  
                dictionary.Clear();
                Helper.GUI.DestroyPanel<RecruitRedifPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds no state reset of its own; the dictionary, build fields and tables are left as they
        /// are.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
               return true;
            }
            return false;
        }

        #region UI
        /// <summary>
        /// The panel's close event is turned into a request to API.UIService to close this service.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<RecruitRedifPanelService>();
        }
        #endregion
    }
}
