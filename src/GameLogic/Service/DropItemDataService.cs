/*
 * Turns server item and drop messages into reward panels, item-use prompts and system text on the
 * client. Start registers four network callbacks and Stop removes the same four, so Reset runs
 * Stop then Start to re-register them. Drop batches are merged per config id into one dictionary
 * per drop source, and GetList turns each dictionary into award cells. The mail and fruit reward
 * handlers write a VarStore in the layout ShowRewardHandler reads back: a ShowType int, a content
 * string, an Int64 count, then the entries. ShowRewardHandler opens the full reward panel or shows
 * text, then plays a pooled effect in front of the main city camera.
 */
using System;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
    public class DropItemDataService : BaseService
    {
        /// <summary>
        /// Item kinds of a used item or its reward that open their own panel, compared with
        /// HeroInfo.ItemType.
        /// </summary>
        public enum ItemType
        {
            SUPERITEM_TYPE_FREE_MOVE_SCROLL = HeroManager.Card_Type.Scroll,
            SUPERITEM_TYPE_EXCLUISIVE_TALENT = HeroManager.Card_Type.TalentBook,
            /// <summary>
            /// The free hero card a new player is given.
            /// </summary>
            HERO_FREE_CARD = HeroManager.Card_Type.ITEMTYPE_PAYCARD_EXP + 1,
        }

        /// <summary>
        /// Sub-message ids that OnMessageCallBack compares with the int read after the message
        /// header.
        /// </summary>
        public enum S2C_DROP_MSG
        {
            DROP_ITEM_SUB_MSG_PULL_INFO = 1,
        }


        /// <summary>
        /// Drop item kinds read from each drop entry. Value 4 is not defined here, so a 4 from the
        /// server casts to an unnamed value. The type is stored on DropItem but is not part of the
        /// merge key.
        /// </summary>
        public enum DROP_ITEM
        {
            DROP_ITEM_TYPE_NONE = -1,
            DROP_ITEM_TYPE_RESOURCE = 0,//资源
            DROP_ITEM_TYPE_CAPITAL = 1,//资本
            DROP_ITEM_TYPE_HERO_CARD = 2,//英雄卡
            DROP_ITEM_TYPE_REDIF = 3,//斥候
            DROP_ITEM_TYPE_STAMINA = 5,//体力
            DROP_ITEM_TYPE_HERO_EXP = 6,//英雄经验卡
            DROP_ITEM_TYPE_MATERIAL = 7,//材料
        }

        /// <summary>
        /// Selects which of the three dictionaries in OnMessageCallBack a drop batch goes into. A
        /// value outside these three makes the batch's entries be dropped.
        /// </summary>
        public enum DROP_SOURCE
        {
            DROP_SRC_TYPE_NONE = 0,
            DROP_SRC_TYPE_DYNAMIC_RES = 1,
            DROP_SRC_TYPE_DYNAMIC_BIG_TREASURE = 2,
        }

        /// <summary>
        /// One merged drop entry. Type, source and config id are fixed at construction, and only
        /// Count changes, through UpdateNum.
        /// </summary>
        public class DropItem
        {
            public DROP_ITEM Type { get; private set; }
            public DROP_SOURCE DropSource { get; private set; }
            public string ConfigID { get; private set; }
            public int Count { get; private set; }
            public bool IsCapital
            {
                get
                {
                    return Type == DROP_ITEM.DROP_ITEM_TYPE_CAPITAL;
                }
            }
            public DropItem(DROP_ITEM type, string configID, int count, DROP_SOURCE dropSource = DROP_SOURCE.DROP_SRC_TYPE_NONE)
            {
                this.Type = type;
                this.ConfigID = configID;
                this.Count = count;
                this.DropSource = dropSource;
            }

            /// <summary>
            /// Adds num to Count when a duplicate config id arrives in the same batch. A negative
            /// num lowers the count.
            /// </summary>
            public void UpdateNum(int num)
            {
                this.Count += num;
            }
        }
        HeroSerializer heroSerializer;
        /// <summary>
        /// Fetches the hero serializer on first use and caches it. If the lookup returns null, the
        /// next access tries again.
        /// </summary>
        public HeroSerializer Hero
        {
            get
            {
                if (heroSerializer == null)
                {
                    heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                }
                return heroSerializer;
            }
        }

        public override bool Create()
        {
            return base.Create();
        }

        /// <summary>
        /// Callbacks are added only when base.Start succeeds. Stop removes the same four handlers,
        /// so a new handler must be added in both places.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {                
                API.Recived.RegistCustomCallback((int)C2S_MSG.WORLD_MSG_DIP_GET_TALENTBOOK, OnGetTalentbookHandler);
                API.Recived.RegistCustomCallback((int)C2S_MSG.WORLD_MSG_DROP_ITEM, OnMessageCallBack);
                API.Recived.RegistCustomCallback((int)C2S_MSG.WORLD_MSG_S2C_ITEM_CONTAINER, OnItemContainerHandler);
                API.Recived.RegistCustomCallback((int)C2S_MSG.WORLD_MSG_GET_AWARD_S2C, OnGetAwardHandler);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取天赋书
        /// </summary>
        void OnGetTalentbookHandler(VarStore args)
        {
            // Payload fields start at index 2. The single field read here is the talent scheme id,
            // which is forwarded as the only string of the panel's VarStore.
            int i = 2;
            string schemeId = args.GetString(i++);
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddString(schemeId);
            API.UIService.Open<ObtainFreeTalentPanelService>(varstore);
        }
        void OnItemContainerHandler(VarStore args)
        {
            // Every sub-message shares this layout: the sub-message id sits at index 2, and its
            // own fields follow from index 3 in the order read below.
            int i = 2;
            int msgId = args.GetInt(i++);
            switch (msgId)
            {
                case ITEM_CONTAINER_S2C_MSG.ITEM_CONTAINER_SUB_MSG_USE_ITEM_REWARD_S2C:
                    {
                        // Layout: showUI, item config id, amount, Int64 count, then string/int
                        // award pairs up to the end of args. For example, with 10 args the header
                        // ends at index 5, and pairs at 6–7 and 8–9 give two awards.
                        int showUI = args.GetInt(i++);
                        string itemConfigId = args.GetString(i++);
                        int itemAmount = args.GetInt(i++);
                        long count = args.GetInt64(i++);
                        string name = string.Empty;
                        // If the config is missing, name stays empty and the reward caption is
                        // formatted with an empty name.
                        DSuperItemInfo itemInfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(itemConfigId);
                        if (itemInfo != null)
                        {
                            name = API.Text.GetNameString(itemInfo.Name);
                        }
                        List<PropItemCellClass2.ItemData> awards = new List<PropItemCellClass2.ItemData>();
                        while (i < args.GetCount())
                        {
                            awards.Add(new PropItemCellClass2.ItemData(args.GetString(i++), args.GetInt(i++)));
                        }
                        FullRewardClass rewards = new FullRewardClass(awards, null, null);
                        rewards.useItemId = itemConfigId;
                        rewards.strItemRewardContent = API.Text.GetUIString("UI_CommonReward_01", name);
                        // When showUI is 1, the rewards open in the full reward panel. Any other
                        // value shows only the failure text for the used item, and the collected
                        // awards are discarded.
                        if (showUI == 1)
                        {
                            VarStore vParam = VarStore.CreateVarStore();
                            vParam.AddObject(rewards);
                            API.UIService.Open<FullRewardPanelService>(vParam);
                        }
                        else
                        {
                            DSuperItemInfo item = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(itemConfigId);
                            if (item != null)
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_UseMatItem_Failure", API.Text.GetNameString(item.Name)), Civilization.Lanuch.SystemText.SystemType.Text, false);
                            }
                        }
                    }
                    break;
                case ITEM_CONTAINER_S2C_MSG.ITEM_CONTAINER_SUB_MSG_USE_ITEM_S2C:
                    {
                        // All five fields are read before the early return below, though nothing
                        // after that return uses the read position.
                        int resultType = args.GetInt(i++);
                        string itemId = args.GetString(i++);
                        string rewardId = args.GetString(i++);
                        int count = args.GetInt(i++);
                        int showUI = args.GetInt(i++);

                        HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                        CommonDrawRollsPanelService commonDraw = API.UIService.Get<CommonDrawRollsPanelService>();
                        DrawRollsPanelService eDraw = API.UIService.Get<DrawRollsPanelService>();
                        // If either draw-rolls panel is open, this message is ignored entirely,
                        // and neither a prompt nor failure text is shown.
                        if (eDraw != null || commonDraw != null)
                        {
                            return;
                        }
                        if (resultType == 1)
                        {
                            // Only resultType 1 reaches the prompts. Item ids containing "Packet"
                            // are skipped silently, with no panel and no text.
                            if (heroSerializer != null && DSerMgr.Ins.SuperItemSer != null && !itemId.Contains("Packet"))
                            {
                                HeroInfo info = heroSerializer.GetHeroInfoByHeroId(itemId);
                                HeroInfo reward = heroSerializer.GetHeroInfoByHeroId(rewardId);
                                DSuperItemInfo superiteminfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(rewardId);
                                // The reward's kind is checked before the used item's kind. A
                                // talent book or free hero card reward wins even when the used
                                // item is a move scroll.
                                if (reward != null && reward.ItemType == (int)ItemType.SUPERITEM_TYPE_EXCLUISIVE_TALENT)
                                {
                                    VarStore vParam = VarStore.CreateVarStore();
                                    vParam.AddString(rewardId);
                                    API.UIService.Open<ObtainFreeTalentPanelService>(vParam);
                                }
                                else if (reward != null && reward.ItemType == (int)ItemType.HERO_FREE_CARD)  //新手免费橙色卡
                                {
                                    VarStore vParam = VarStore.CreateVarStore();
                                    // The panel reads the leading int 5 as its mode, followed by
                                    // the General built from the reward's hero info.
                                    vParam.AddInt(5);
                                    vParam.AddObject(new General(reward));
                                    API.UIService.Open<GetHeroCradPanelService>(vParam);
                                }
                                else if (info != null && info.ItemType == (int)ItemType.SUPERITEM_TYPE_FREE_MOVE_SCROLL)
                                {
                                    // OK_CANCEL box. Only confirming runs OnItemSure, which moves
                                    // the view to the main city.
                                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_UseScrollTips01", API.Text.GetNameString(info.Name)), MessageBoxType.OK_CANCEL, OnItemSure);
                                }
                                else if (superiteminfo != null)
                                {
                                    List<Civilization.GameLogic.UI.AwardItemCellData> list = new List<UI.AwardItemCellData>();
                                    list.Add(new AwardItemCellData(rewardId, count));
                                    API.CommonUI.ShowAwardPanel(list);
                                }
                            }
                        }
                        else
                        {
                            DSuperItemInfo item = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(itemId);
                            if (item != null)
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_UseMatItem_Failure", API.Text.GetNameString(item.Name)), Civilization.Lanuch.SystemText.SystemType.Text, false);
                            }
                        }
                    }
                    break;
                case ITEM_CONTAINER_S2C_MSG.ITEM_CONTAINER_SUB_MSG_MAIL_REWARD:
                    {
                        VarStore param = VarStore.CreateVarStore();

                        // The layout from here is type int, content string, Int64 count, then
                        // id/count pairs, the shape ShowRewardHandler reads for its StringNum
                        // branch.
                        param.AddInt(0);

                        // Two wide strings follow the sub-message id: the mail content first, then
                        // the attachment data.
                        string content = API.ChatDataTool.ProcessMailContent(args.GetWideStr(i++));
                        param.AddString(content);

                        List<AwardItemCellData> list = API.ChatDataTool.ParseMailAttachInfo(args.GetWideStr(i++));
                        if (list != null)
                        {
                            param.AddInt64(list.Count);
                            for (int j = 0; j < list.Count; j++)
                            {
                                param.AddString(list[j].strID);
                                param.AddInt(list[j].ItemCount);
                            }
                        }
                        else
                        {
                           // With no parsable attachments the count is 0, so the reader takes no
                           // pairs and falls back to showing the content text.
                           param.AddInt64(0);
                        }
                        BattleReportDataService service = API.DataService.Get<BattleReportDataService>();
                        //战报结算
                        if ((service != null && service.NeedShowBattleDemoPanel) || API.UIService.StateRunning<BattleDemoPanelService>())
                        {                            
                            Civilization.Core.Helpers.Helper.Timer.CreateNormalTimer("ShowRewardHandler", 1.5f, ShowRewardHandler, param);
                        }
                        else
                        {
                            ShowRewardHandler(param);
                        }
                        break;
                    }

                case ITEM_CONTAINER_S2C_MSG.ITEM_CONTAINER_SUB_MSG_REWARD_ITEM_INFO:
                    {
                        GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                        // Without the general service, no hero ids can be resolved, so the whole
                        // message is dropped before any field is read.
                        if (service == null)
                        {
                            return;
                        }
                        // Fields in order: token count, token id, hero count, fruit id and a float
                        // sum, then heroCount hero id strings. The token values are read only to
                        // advance the position.
                        var tokenCount = args.GetInt(i++);
                        string token = args.GetString(i++);
                        int heroCount = args.GetInt(i++);
                        string fruitID = args.GetString(i++);
                        float sum = args.GetFloat(i++);

                        VarStore vrq = VarStore.CreateVarStore();
                        vrq.AddInt((int)CommonRewardPanel.ShowType.General);

                        // The fruit id is looked up as a UI string, and the sum is inserted as
                        // text using float.ToString().
                        string content_text = API.Text.GetUIString("UI_FruitReward", API.Text.GetUIString(fruitID), sum.ToString());
                        vrq.AddString(content_text);
                        // Unknown ids are skipped, so the count is written after the generals
                        // are collected and matches the objects that follow it.
                        List<General> generals = new List<General>();

                        // Stops at whichever comes first: heroCount ids or the end of args. A
                        // short message yields fewer generals.
                        for (int k = 0; k < heroCount && i < args.GetCount(); k++)
                        {
                            General general = service.GetGeneralByID(args.GetString(i++));
                            if (general != null)
                            {
                                generals.Add(general);
                            }
                        }                        
                        vrq.AddInt64(generals.Count);
                        for (int k = 0; k < generals.Count; k++)
                        {
                            vrq.AddObject(generals[k]);
                        }
                        ShowRewardHandler(vrq);
                    }
                    break;
            }
        }
        /// <summary>
        /// Called only from the scroll confirmation box. It closes the hero cards panel and
        /// requests range info around the main city before moving there.
        /// </summary>
        void OnItemSure(VarStore var)
        {
            API.UIService.Close<HeroCardsPanelService>();
            WorldMapManager.Instance.QueryRangInfo(API.Role.MainCityPos.x, API.Role.MainCityPos.y, false);
            // In the main scene, the world map is scrolled in place. From any other scene, the
            // game switches to the world scene at the main city position.
            if (API.Scene.CurSceneType == Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            }
            else
            {
                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y, null, null);
            }
        }

        /// <summary>
        /// 显示掉落物奖励，走原来流程
        /// </summary>
        void ShowRewardHandler(VarStore varStore)
        {
            // Also used as a timer callback, where the VarStore is the one captured when the timer
            // was created.
            if (varStore == null)
            {
                return;
            }
                        
            API.UIService.Close<BattleDemoPanelService>();
            int idx = 0;
            // The first int picks the layout. Types other than StringNum and General leave both
            // lists and the text empty, so only the effect below plays.
            CommonRewardPanel.ShowType type = (CommonRewardPanel.ShowType)varStore.GetInt(idx++);
            string content_text = string.Empty;
            List<PropItemCellClass2.ItemData> list = new List<PropItemCellClass2.ItemData>();
            List<General> generalLst = new List<General>();
            switch (type)
            {
                case CommonRewardPanel.ShowType.StringNum:
                    {
                        content_text = varStore.GetString(idx++);
                        long count = varStore.GetInt64(idx++);
                        // Reads count id/count pairs in order. The count must match the pairs
                        // written, or later reads shift.
                        for (int i = 0; i < count; i++)
                        {
                            string itemId = varStore.GetString(idx++);
                            int ItemCount = varStore.GetInt(idx++);
                            list.Add(new PropItemCellClass2.ItemData(itemId, ItemCount));
                        }                        
                    }
                    break;
                case CommonRewardPanel.ShowType.General:
                    {
                        content_text = varStore.GetString(idx++);
                        long count = varStore.GetInt64(idx++);
                        List<General> source = new List<General>();
                        // Each object is cast with as, so a non-General object adds a null entry
                        // to generalLst.
                        for (int i = 0; i < count; i++)
                        {
                            General general = varStore.GetObject(idx++) as General; ;
                            generalLst.Add(general);                     
                        }                        
                    }
                    break;
                    
            }
            //如果同时有物品和英雄卡，只需要传入英雄卡显示
            if (list.Count > 0 || generalLst.Count > 0)
            {
                FullRewardClass vInfo = new FullRewardClass(list, null, generalLst);
                vInfo.strItemRewardContent = content_text;
                VarStore vrq = VarStore.CreateVarStore();
                vrq.AddObject(vInfo);
                API.UIService.Open<FullRewardPanelService>(vrq);
            }
            else if (!string.IsNullOrEmpty(content_text))
            {
                //显示战报邮件时，新增tips逻辑
                API.CommonUI.ShowSystemText(API.Text.GetStringPlus(content_text), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }

            // The finish effect is popped from the city pool every time. It is placed 12 units in
            // front of the main city camera at half scale and restarted before being shown.
            UnityEngine.GameObject effobj = API.CityPool.PopItem("Effect_UI_TaskFinush_2");
            if (effobj != null)
            {
                UnityEngine.UI.Extends.EffectWatcher effectWatcher = effobj.GetComponent<UnityEngine.UI.Extends.EffectWatcher>();
                // If the effect has no EffectWatcher or there is no main city camera, the popped
                // object is left inactive.
                if (effectWatcher != null && API.Camera.MainCityCamera != null)
                {
                    effectWatcher.transform.SetParent(API.Camera.MainCityCamera.transform);
                    effectWatcher.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 12f);
                    effectWatcher.transform.localRotation = UnityEngine.Quaternion.identity;
                    effectWatcher.transform.localScale = UnityEngine.Vector3.one * 0.5f;
                    effectWatcher.ResetEffect();
                    effobj.SetActive(true);


                }
            }
        }
        /// <summary>
        /// Variant that passes a clone of the VarStore straight to the common reward panel, then
        /// plays the same effect as ShowRewardHandler.
        /// </summary>
        void ShowRewardHandler_(VarStore var)
        {
            if (var == null)
            {
                return;
            }
            API.UIService.Open<CommonRewardPanelService>(var.Clone());
            UnityEngine.GameObject effobj = API.CityPool.PopItem("Effect_UI_TaskFinush_2");
            if (effobj != null)
            {
                UnityEngine.UI.Extends.EffectWatcher effectWatcher = effobj.GetComponent<UnityEngine.UI.Extends.EffectWatcher>();
                if (effectWatcher != null && API.Camera.MainCityCamera != null)
                {
                    effectWatcher.transform.SetParent(API.Camera.MainCityCamera.transform);
                    effectWatcher.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 12f);
                    effectWatcher.transform.localRotation = UnityEngine.Quaternion.identity;
                    effectWatcher.transform.localScale = UnityEngine.Vector3.one * 0.5f;
                    effectWatcher.ResetEffect();
                    effobj.SetActive(true);


                }
            }
        }

        /// <summary>
        /// The int at index 2 is turned into a string key for the reward table. The panel and the
        /// task-commit event fire only when that key has at least one reward.
        /// </summary>
        void OnGetAwardHandler(VarStore args)
        {
            int i = 2;
            int index = args.GetInt(i++);
            List<Civilization.Lanuch.Serializer.ItemInfo> rewards = DSerMgr.Ins.GetRewardItemInfoList(index.ToString());
            if (rewards != null && rewards.Count > 0)
            {
                API.CommonUI.ShowAwardPanel(rewards);
                API.Event.Send(Civilization.Launch.Event.EventDefine.OnCommitTaskSuccess);                
            }
        }

        void OnMessageCallBack(VarStore args)
        {
            int i = 2;
            int msgId = args.GetInt(i++);
            if (msgId == (int)S2C_DROP_MSG.DROP_ITEM_SUB_MSG_PULL_INFO)
            {
                // The source is read once for the whole batch. Every entry therefore lands in the
                // same dictionary, and the other two stay empty.
                DROP_SOURCE source = (DROP_SOURCE)args.GetInt(i++);
                int count = args.GetInt(i++);
                if (count > 0)
                {
                    Dictionary<string, DropItem> dicCapitalInfo = new Dictionary<string, DropItem>();
                    Dictionary<string, DropItem> dicResourceInfo = new Dictionary<string, DropItem>();
                    Dictionary<string, DropItem> dicBigItemInfo = new Dictionary<string, DropItem>();
                    // Each entry is type int, config id string and count int. The loop also stops
                    // at the end of args, so a short message yields fewer entries.
                    for (int j = 0; j < count && i < args.GetCount(); j++)
                    {
                        DROP_ITEM type = (DROP_ITEM)args.GetInt(i++);
                        string ConfigID = args.GetString(i++);
                        int num = args.GetInt(i++);

                        DropItem item = new DropItem(type, ConfigID, num, source);
                        switch (item.DropSource)
                        {
                            case DROP_SOURCE.DROP_SRC_TYPE_NONE:
                                {
                                    // Duplicate config ids merge by adding counts, and the first
                                    // entry's type is kept. For example, ("A", 3) then ("A", 2)
                                    // become one item with count 5.
                                    if (!dicCapitalInfo.ContainsKey(item.ConfigID))
                                    {
                                        dicCapitalInfo.Add(item.ConfigID, item);
                                    }
                                    else
                                    {
                                        dicCapitalInfo[item.ConfigID].UpdateNum(num);
                                    }
                                }
                                break;
                            case DROP_SOURCE.DROP_SRC_TYPE_DYNAMIC_RES:
                                {
                                    if (!dicResourceInfo.ContainsKey(item.ConfigID))
                                    {
                                        dicResourceInfo.Add(item.ConfigID, item);
                                    }
                                    else
                                    {
                                        dicResourceInfo[item.ConfigID].UpdateNum(num);
                                    }
                                }
                                break;
                            case DROP_SOURCE.DROP_SRC_TYPE_DYNAMIC_BIG_TREASURE:
                                {
                                    if (!dicBigItemInfo.ContainsKey(item.ConfigID))
                                    {
                                        dicBigItemInfo.Add(item.ConfigID, item);
                                    }
                                    else
                                    {
                                        dicBigItemInfo[item.ConfigID].UpdateNum(num);
                                    }
                                }
                                break;
                        }
                    }

                    // Each non-empty source gets the generic award panel. The NONE source also
                    // sends the task-commit event, and the two dynamic sources also open their own
                    // world panels.
                    List<AwardItemCellData> capitallist = GetList(dicCapitalInfo);
                    if (capitallist != null && capitallist.Count > 0)
                    {
                        API.CommonUI.ShowAwardPanel(capitallist);
                        API.Event.Send(Civilization.Launch.Event.EventDefine.OnCommitTaskSuccess);
                    }

                    //显示矿点资源
                    List<AwardItemCellData> resourcelist = GetList(dicResourceInfo);
                    if (resourcelist != null && resourcelist.Count > 0)
                    {
                        API.CommonUI.ShowAwardPanel(resourcelist);
                        API.CommonUI.ShowWorldTreasureAwardPanel(resourcelist);
                    }

                    //大地图采集宝箱
                    List<AwardItemCellData> itemlist = GetList(dicBigItemInfo);
                    if (itemlist != null && itemlist.Count > 0)
                    {
                        API.CommonUI.ShowAwardPanel(itemlist);                        
                        API.CommonUI.ShowBigTreasureAwardPanel(itemlist);

                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty dictionary. Entries with an empty config id are
        /// skipped, so the list can still be empty, which is why callers check Count. The order
        /// follows dictionary enumeration.
        /// </summary>
        List<AwardItemCellData> GetList(Dictionary<string, DropItem> dic)
        {
            if (dic != null && dic.Count > 0)
            {
                List<AwardItemCellData> list = new List<AwardItemCellData>();

                foreach(var item in dic)
                {
                    if(!string.IsNullOrEmpty(item.Value.ConfigID))
                    {
                        AwardItemCellData capitalInfo = new AwardItemCellData(item.Value.ConfigID, item.Value.Count);
                        list.Add(capitalInfo);
                    }
                }
                                                
                return list;
            }

            return null;
        }

        /// <summary>
        /// Only runs after base.Reset succeeds. Stop followed by Start removes the callbacks and
        /// adds them again, so none is registered twice.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback((int)C2S_MSG.WORLD_MSG_DROP_ITEM, OnMessageCallBack);
                API.Recived.UnRegistCustomCallback((int)C2S_MSG.WORLD_MSG_S2C_ITEM_CONTAINER, OnItemContainerHandler);
                API.Recived.UnRegistCustomCallback((int)C2S_MSG.WORLD_MSG_DIP_GET_TALENTBOOK, OnGetTalentbookHandler);
                API.Recived.UnRegistCustomCallback((int)C2S_MSG.WORLD_MSG_GET_AWARD_S2C, OnGetAwardHandler);
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            return base.Destroy();
        }
    }
}
