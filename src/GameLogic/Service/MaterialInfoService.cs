/*
 * Keeps the player's item cards in a dictionary keyed by item ID, mirroring a MaterialDataView
 * that is filled from the server. Start, entering the game and switching to the main scene all go
 * through one named two-second timer. Its handler creates the view, registers the change callback
 * and queries the view. View changes then add, update or remove cache entries, filled in with
 * config data by UpdateMatCard, and are rebroadcast as MaterialInfoDataView_Change. The query
 * methods rebuild the cache from the view when it is empty, filter cards by config type and check
 * material needs, and two send methods post item-use and donate requests.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;
using Civilization.GameLogic.Net;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service       
{
    public class MaterialInfoService : BaseService
    {
        /// <summary>
        /// The server-backed view stays null until the delayed query handler first runs. EnterGame
        /// and OnSwitchScene test it to decide whether a query is still needed.
        /// </summary>
        MaterialDataView mMaterialDataView;
        /// <summary>
        /// 玩家物品信息列表
        /// </summary>
        private Dictionary<string, MaterialCard> materials;

        /// <summary>
        /// Timer name shared by QueryMaterialData, which checks for it before creating one, and by
        /// Stop, which destroys it, so at most one query timer is pending.
        /// </summary>
        private const string DelayQuery = "DelayQueryDataHandler";

        public MaterialInfoService() : base() { }

        public override bool Create()
        {
            if(base.Create())
            {
                // 物品信息初始化
                materials = new Dictionary<string, MaterialCard>();

                // Both handlers call QueryMaterialData only while the view has not been built.
                API.Event.Add(EventDefine.EnterGameSuccess, EnterGame);
                API.Event.Add(EventDefine.Scene_Switch, OnSwitchScene);
                return true;
            }
            return false;
        }
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start does not query at once; it arms the delayed timer.
                QueryMaterialData();
                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if(base.Stop())
            {
                API.Event.Remove(EventDefine.EnterGameSuccess, EnterGame);
                API.Event.Remove(EventDefine.Scene_Switch, OnSwitchScene);
                // Destroying the timer here cancels a query still waiting out its two seconds.
                API.Timer.DestroyTimer(DelayQuery);
                if (mMaterialDataView != null)
                {
                    // The view object is kept after Stop, so a later DelayQueryDataHandler reuses
                    // it and only has to register the callback again.
                    mMaterialDataView.UnRegistCallback(OnMaterialDataViewChange);
                    mMaterialDataView.Clear();
                }
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if(base.Destroy())
            {
                if (materials != null)
                {
                    materials.Clear();
                    materials = null;
                }
                if (mMaterialDataView != null)
                {
                    mMaterialDataView.Destory();
                    mMaterialDataView = null;
                }

                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if(base.Reset())
            {
                // Stop removes the timer and the callback, and Start arms the delayed query again.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        // 进入游戏
        private void EnterGame(ObjectEvent oEvent)
        {
            if (mMaterialDataView == null)
            {
                QueryMaterialData();
            }
        }
        
        private void OnSwitchScene(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null)
            {
                // The first int of the scene-switch payload is read as the new SceneType. Only a
                // switch into the main scene while no view exists triggers a query.
                var sceneType = (SceneManager.SceneType)varStore.GetInt(0);                
                if (sceneType == SceneManager.SceneType.MainScene && mMaterialDataView == null)
                {
                    QueryMaterialData();
                }
            }
        }

        private void QueryMaterialData()
        {
            // If the timer already exists the call does nothing, so several triggers within two
            // seconds produce one query.
            if (!API.Timer.IsHaveTimer(DelayQuery))
            {
                // Runs DelayQueryDataHandler after 2 seconds with no payload.
                API.Timer.CreateNormalTimer(DelayQuery, 2f, DelayQueryDataHandler, null);
            }
        }

        private void DelayQueryDataHandler(VarStore var)
        {
            if (mMaterialDataView == null)
            {
                mMaterialDataView = new MaterialDataView();
            }

            if (mMaterialDataView != null)
            {
                // Removing the callback before adding it keeps it registered once, even when the
                // handler runs again on an existing view, as after Stop and Start.
                mMaterialDataView.UnRegistCallback(OnMaterialDataViewChange);
                mMaterialDataView.RegistCallback(OnMaterialDataViewChange);
                mMaterialDataView.QueryData();
            }
        }

        // 道具信息列表更新
        private void OnMaterialDataViewChange(ViewMode mode, DataView<MaterialCard> view, MaterialCard item, int obj_index = -1)
        {
            // A null item is acted on only for removals, which are handled by slot index below.
            if (item != null)
            {
                switch (mode)
                {
                    case ViewMode.ADDVIEWOBJ:
                        // An add for an ID already cached is ignored, so the first card stays.
                        if (!materials.ContainsKey(item.strID))
                        {
                            UpdateMatCard(ref item, item.strID);
                            materials.Add(item.strID, item);
                        }
                        break;
                    case ViewMode.REMOVEOBJ:
                        if (materials.ContainsKey(item.strID))
                        {
                            materials.Remove(item.strID);
                        }
                        break;
                    case ViewMode.UPDATEVIEWOBJ:
                        // An update for an ID that is not cached is dropped, not inserted.
                        if(materials.ContainsKey(item.strID))
                        {
                            UpdateMatCard(ref item, item.strID);
                            materials[item.strID] = item;
                        }
                        break;
                    case ViewMode.DELETAVIEW:
                        // DELETAVIEW empties the whole cache.
                        materials.Clear();
                        break;
                }
            }
            else if (mode == ViewMode.REMOVEOBJ)
            {
                // A removal with no item is resolved by obj_index and drops every cached card
                // stored at that slot.
                RemoveMat(obj_index);
            }
            // Every notification is forwarded, including ignored duplicates. Listeners get the
            // mode as the first int and the item, possibly null, as the object.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)mode);
            varStore.AddObject(item);
            API.Event.Send(EventDefine.MaterialInfoDataView_Change, varStore);
        }


        private void RemoveMat(int objIndex)
        {
            // Negative indexes, including the default -1, remove nothing.
            if(objIndex > -1)
            {
                // Keys are collected first and removed afterwards, because a Dictionary cannot be
                // changed while it is being enumerated.
                List<string> _KeyList = new List<string>();
                foreach(KeyValuePair<string, MaterialCard> _pair in materials)
                {
                    if(_pair.Value != null && _pair.Value.obj_index == objIndex)
                    {
                        _KeyList.Add(_pair.Key);
                    }
                }

                for (int _i = 0; _i < _KeyList.Count; _i++)
                {
                    materials.Remove(_KeyList[_i]);
                }
            }
        }


        /// <summary>
        /// Looks the ID up in the SuperItemSer config. When an entry is found, the card is marked
        /// for material display and the config data is copied into it. When none is found, the card
        /// is left as it was.
        /// </summary>
        private void UpdateMatCard(ref MaterialCard card, string id)
        {
            DSuperItemInfo matItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(id);
            if (matItemInfo != null)
            {
                card.mShowCardType = General.ShowCardsType.Metrial;
                card.SetConfigData(matItemInfo);
            }
            else
            {

            }
        }

        /// <summary>
        /// Fills the cache lazily, and only when it is null or empty. If the view already holds
        /// data, the cache is rebuilt from it. If the view holds nothing yet, a new query is
        /// started and the cache stays empty until change callbacks arrive. Nothing happens while
        /// the view does not exist.
        /// </summary>
        void JudgeMaterialData()
        {
            if (mMaterialDataView != null)
            {
                if (materials == null || materials.Count == 0)
                {
                    materials = new Dictionary<string, MaterialCard>();
                    if (mMaterialDataView.Data == null || mMaterialDataView.Data.Count == 0)
                    {
                        mMaterialDataView.QueryData();
                    }
                    else
                    {
                        foreach (var item in mMaterialDataView.Data)
                        {
                            MaterialCard card = item.Value;
                            UpdateMatCard(ref card, card.strID);
                            materials.Add(card.strID, card);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether every required material with a non-empty ID is covered by stock plus
        /// equipped amounts, and fills lackMats with the shortfalls. Example: needing A=5 with 3 in
        /// stock and 2 equipped counts as covered; with 1 equipped, A is reported as lacking 1. A
        /// material absent from the cache is reported as lacking its full amount, whatever is
        /// equipped.
        /// </summary>
        public bool ContainsMats(Dictionary<string, int> needMatsDic, Dictionary<string, int> equipedMatsDic, ref Dictionary<string, int> lackMats)
        {
            if (needMatsDic == null || equipedMatsDic == null)
            {
                // On null input, lackMats is left untouched.
                return false;
            }

            // lackMats is replaced, so any dictionary passed in is discarded.
            lackMats = new Dictionary<string, int>();
            int _containNumber = 0, _matAmount = 0, _needNumber = 0;
            foreach (var _needMat in needMatsDic)
            {
                if (!string.IsNullOrEmpty(_needMat.Key))
                {
                    // Only non-empty IDs count toward the target used by the final comparison.
                    _needNumber++;
                }
                if (materials.ContainsKey(_needMat.Key))
                {
                    _matAmount = materials[_needMat.Key].nAmount;
                    if (_matAmount >= _needMat.Value)
                    {
                        _containNumber++;
                    }
                    else
                    {
                        if(equipedMatsDic.ContainsKey(_needMat.Key) && _matAmount + equipedMatsDic[_needMat.Key] >= _needMat.Value)
                        {
                            _containNumber++;
                        }
                        else
                        {
                            // The shortfall subtracts stock and then the equipped amount: need 10,
                            // stock 4 and equipped 3 give 3.
                            int _lackAmount = _needMat.Value - _matAmount;
                            if (equipedMatsDic.ContainsKey(_needMat.Key))
                            {
                                _lackAmount -= equipedMatsDic[_needMat.Key];
                            }
                            lackMats[_needMat.Key] = _lackAmount;
                        }
                    }
                }
                else
                {
                    lackMats[_needMat.Key] = _needMat.Value;
                }
            }

            // An empty requirement map gives 0 >= 0, so the result is true.
            return _containNumber >= _needNumber;
        }

        /// <summary>
        /// Sub-message codes written first in the item-container requests built by SendUseItem and
        /// SendDonateMat.
        /// </summary>
        public enum CS_ITEM   //物品信息子消息
        {
            CS_SUB_MSG_USE_ITEM = 1,                  //使用物品
            CS_SUB_MSG_USE_DONATE_ITEM = 3,          // 捐献物品
        }
        //物品系统中服务端发送到客户端的消息
        public enum SC_ITEM         //物品信息子消息
        {
            SC_SUB_MSG_USE_ITEM = 1,                     //置换表配置
            SC_SUB_MSG_USE_ITEM2 = 2,
            SC_SUB_MSG_GET_ITEMS = 3,             // 现有信息
            SC_SUB_MSG_GET_REWARDID = 4,         // 奖励物品ID
            SC_SUB_MSG_HERO_GETPROP = 5,          //将领属性信息
        }

        /// <summary>
        /// 查询可筛选类型的武将卡牌
        /// </summary>
        /// <param name="filterType"></param>
        /// <returns></returns>
        public List<MaterialCard> GetMaterialCardsByFilterType(int filterType)
        {
            // Runs first so the cache is filled from the view when it is empty.
            JudgeMaterialData();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            DItemFilterRelationSer itemRelationSer = API.Serial.GetXmlSerializer<DItemFilterRelationSer>(string.Empty);
            DItemPropInfoSer itemPropSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);
            List<MaterialCard> tempList = new List<MaterialCard>();
            if (itemPropSer != null && heroSer != null && itemPropSer != null)
            {
                foreach (var item in materials)
                {
                    // Cache entries with no hero config are skipped silently.
                    var heroInfo = heroSer.GetHeroInfoByHeroId(item.Key);
                    if (heroInfo == null)
                        continue;

                    // The filter id comes from the relation config for the item's ItemType.
                    var filterId = itemRelationSer.GetFilterId(heroInfo.ItemType);
                    // Filter 100 keeps every item whose filter id is non-zero, and 101 keeps only
                    // filter id 101. Any other value needs an exact match. Example: an item with
                    // filter id 3 is returned for 100 and for 3, but not for 101.
                    if(filterType == 100 && filterId != 0)
                    {
                        tempList.Add(item.Value);
                    }
                    else if(filterType == 101)
                    {
                        if (filterId == 101)
                        {
                            tempList.Add(item.Value);
                        }
                    }
                    else if (filterId == filterType)
                    {
                        tempList.Add(item.Value);
                    }
                }
            }

            return tempList;
        }

        /// <summary>
        /// 查询可筛选类型的物品卡牌
        /// </summary>
        /// <param name="cardTypeList"></param>
        /// <returns></returns>
        public List<MaterialCard> GetMaterialCardsByCardType(List<HeroManager.Card_Type> cardTypeList, List<ResType> resTypeList)
        {
            JudgeMaterialData();
            if (cardTypeList == null)
            {
                // Returns null rather than an empty list when no type list is given; the cache has
                // already been refreshed by then.
                return null;
            }
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            List<MaterialCard> tempList = new List<MaterialCard>();

            foreach (var item in materials)
            {
                var _heroInfo = heroSer.GetHeroInfoByHeroId(item.Key);
                if (_heroInfo != null && cardTypeList.Contains((HeroManager.Card_Type)_heroInfo.ItemType))
                {
                    // Items of ItemType 5 are also filtered by the resource type from GetItemType,
                    // but only when resTypeList is non-null. A null list keeps them all.
                    if(_heroInfo.ItemType == 5)
                    {
                        if(resTypeList != null && !resTypeList.Contains(GetItemType(_heroInfo)))
                        {
                            continue;
                        }
                        else
                        {
                            tempList.Add(item.Value);
                        }
                    }
                    else
                    {
                        tempList.Add(item.Value);
                    }
                }
                else if (_heroInfo == null)
                {
                    // Unknown IDs are logged and left out of the result.
                    LogHelper.LogError("tempList[i].strID error!!!:" + item.Key);
                }
            }

            return tempList;
        }

        /// <summary>
        /// 查询可筛选类型的物品卡牌
        /// </summary>
        /// <param name="cardTypeList"></param>
        /// <returns></returns>
        public List<MaterialCard> GetMaterialCardsExceptCardType(List<HeroManager.Card_Type> cardTypeList)
        {
            // Reads straight from the view's data, not from the cache, and applies config to each
            // card it returns, so it works before the cache is built. A null type list returns
            // null, and a missing view or missing data returns an empty list.
            if (cardTypeList == null)
            {
                return null;
            }

            if (mMaterialDataView == null || mMaterialDataView.Data == null)
            {
                return new List<MaterialCard>();
            }
            List<MaterialCard> tempList = new List<MaterialCard>(mMaterialDataView.Data.Values);
            List<MaterialCard> filterList = new List<MaterialCard>();
            int count = tempList.Count;

            for (int i = 0; i < count; ++i)
            {
                // Uses the SuperItemSer config, unlike the other filters, which use
                // HeroSerializer.
                var _heroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(tempList[i].strID);
                if(_heroInfo != null)
                {

                    if (!cardTypeList.Contains((HeroManager.Card_Type)_heroInfo.ItemType))
                    {
                        tempList[i].mShowCardType = General.ShowCardsType.Metrial;
                        tempList[i].SetConfigData(_heroInfo);
                        filterList.Add(tempList[i]);
                    }
                }
                else
                {
                    LogHelper.LogError("tempList[i].strID error!!!:" + tempList[i].strID);
                }
            }

            return filterList;
        }

        /// <summary>
        /// 获得当前资源点对应物品的类型
        /// </summary>
        /// <param name="heroInfo"></param>
        /// <returns></returns>
        private ResType GetItemType(HeroInfo heroInfo)
        {
            // Maps an item ID to a ResType by one character. For IDs containing "Resources" it
            // uses the character at index 9; for "ReserveForce" it uses the one at index 12. These
            // are the positions just past those words when the ID starts with them. Digits outside
            // the listed cases, and all other IDs, give RESOURCE_TYPE_MAX.
            if (heroInfo.ID.Contains("Resources"))
            {
                var durTime = heroInfo.ID.Substring(9, 1);
                switch (durTime)
                {
                    case "1":
                        return ResType.RESOURCE_TYPE_CROP;
                    case "2":
                        return ResType.RESOURCE_TYPE_WOOD;
                    case "3":
                        return ResType.RESOURCE_TYPE_METAL;
                    case "4":
                        return ResType.RESOURCE_TYPE_STONE;
                    default:
                        break;
                }
            }
            else if (heroInfo.ID.Contains("ReserveForce"))
            {
                var durTime = heroInfo.ID.Substring(12, 1);
                switch (durTime)
                {
                    case "1":
                        return ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY;
                    case "2":
                        return ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY;
                    case "3":
                        return ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER;
                    default:
                        break;
                }
            }
            return ResType.RESOURCE_TYPE_MAX;
        }

        /// <summary>
        /// 获取物品数据
        /// </summary>
        /// <param name="UID">物品唯一ID</param>
        /// <returns></returns>
        public MaterialCard GetMaterialCard(string UID)
        {
            // Null or empty IDs, unknown IDs and null cached values all give null. Only the cache
            // is read; it is not refreshed.
            if (!string.IsNullOrEmpty(UID))
            {
                MaterialCard card = null;
                if (materials.TryGetValue(UID, out card) && card != null)
                {
                    return card;
                }
            }
            return null;
        }

        /// <summary>
        /// 查询相对应卡牌类型的物品
        /// </summary>
        /// <param name="typeList">卡牌类型list</param>
        /// <returns></returns>
        public List<MaterialCard> GetMaterialCardsByCardType(List<HeroManager.Card_Type> typeList)
        {
            // A null type list gives an empty list here, unlike the overload that also takes
            // resource types.
            JudgeMaterialData();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            List<MaterialCard> resultList = new List<MaterialCard>();
            if (typeList == null)
                return resultList;

            foreach (var item in materials)
            {
                var heroInfo = heroSer.GetHeroInfoByHeroId(item.Key);
                if (heroInfo == null)
                    continue;
                if (typeList.Contains((HeroManager.Card_Type)heroInfo.ItemType))
                {
                    // Cards of ItemType 1 get their colour refreshed from HeroManager before
                    // sorting, because nColor is the sort key.
                    if(heroInfo.ItemType == 1)
                    {
                        item.Value.nColor = HeroManager.Instance.GetHeroUpColor(item.Value.strID);
                    }
                    resultList.Add(item.Value);
                }
            }
            // Sorts by descending nColor through SortColor.
            resultList.Sort(SortColor);
            return resultList;
        }

        /// <summary>
        /// 获取相对应UID物品的数量
        /// </summary>
        /// <param name="materialId">物品唯一ID</param>
        /// <returns></returns>
        public int GetMaterialCardCount(string materialId)
        {
            // Returns 0 for empty or unknown IDs, so an absent item reads the same as zero stock.
            if (!string.IsNullOrEmpty(materialId))
            {
                MaterialCard card = null;
                if (materials.TryGetValue(materialId, out card) && card != null)
                {
                    return card.nAmount;
                }
            }
            return 0;
        }        

        // 将武将按颜色排列
        private int SortColor(General general1, General general2)
        {
            // Orders by descending nColor, so a card with colour 4 comes before one with colour 2.
            // A null first argument sorts after a non-null second.
            if (general1 == null)
            {
                if (general2 == null)
                { return 0; }
                return 1;
            }
            return general2.nColor.CompareTo(general1.nColor);
        }

        public void SendDonateMat(string matID, int amount)
        {
            // Payload order: sub-message code, item ID, amount.
            VarStore vars = VarStore.CreateVarStore();
            vars.AddInt((int)CS_ITEM.CS_SUB_MSG_USE_DONATE_ITEM);
            vars.AddString(matID);
            vars.AddInt(amount);
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ITEM_CONTAINER, vars);
        }

        public void SendUseItem(string matID, int amount = 1, string targetID = "")
        {
            // Payload order: sub-message code, item ID, amount, target ID (empty by default).
            VarStore vars = VarStore.CreateVarStore();
            vars.AddInt((int)CS_ITEM.CS_SUB_MSG_USE_ITEM);
            vars.AddString(matID);
            vars.AddInt(amount);
            vars.AddString(targetID);
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ITEM_CONTAINER, vars);
        }
    }
}
