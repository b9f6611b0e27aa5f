/*
 * Server-selection panel: it sorts the servers held by ServerStateManager into named categories,
 * shows them as a menu, and fills a scrolling grid with the servers of whichever menu entry is
 * clicked. OnStart finds the close button, the server grid and the menu, hooks their events and
 * then calls InitMenu. InitMenu rebuilds mServerDatas (category title to servers) and mMenuData
 * (menu entries) from scratch. The menu always begins with a past-login entry and a recommended
 * entry, followed by one paged entry per category; MenuItemClickEvent reads those two shared
 * collections to decide what the grid shows. Picking a server in the grid closes the panel and
 * broadcasts that server's details as a Choose_Server event.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization;
    using Civilization.Core.Interface;
    using Civilization.Core.Net;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Launch.Language;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class ChooseServerPanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// Maps a localized category title to its servers; a server can appear under more than one
        /// title when its name matches tags of several kinds. The keys double as the Title of each
        /// Level2 menu entry, which is how MenuItemClickEvent finds the servers behind a page.
        /// </summary>
        private Dictionary<string, List<ServerInfo>> mServerDatas;
        /// <summary>
        /// Menu entries in display order: index 0 is the past-login entry, index 1 the recommended
        /// entry, and each later index one category; the menu index carried by click events indexes
        /// this list.
        /// </summary>
        private List<MenuType> mMenuData;
        /// <summary>
        /// Server numbers per page; the paging arithmetic below uses the same value as a literal
        /// 15.
        /// </summary>
        private const int PAGE_COUNT = 15;
        public LoopScrollRect mServerGrid;
        private CRawImage mBg;
        public Button mCloseBtn;
        private LoopVerticalScrollRect mMenu;
        public ChooseServerPanel() : base("ChooseServerPanel", true)
        {
        }

        /// <summary>
        /// Handles a click on a menu entry or one of its sub-items: the event data carries the menu
        /// index first and the sub-item index second, and the entry's level picks which servers are
        /// loaded into the grid. An index past the end of the list leaves the grid untouched.
        /// </summary>
        private void MenuItemClickEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if ((bubbleEvent != null) && (bubbleEvent.data != null))
            {
                int menuIndex = bubbleEvent.data.GetInt(0);
                int itemIndex = bubbleEvent.data.GetInt(1);
                if ((this.mMenuData != null) && (this.mMenuData.Count > menuIndex))
                {
                    MenuType type = this.mMenuData[menuIndex];
                    if (type != null)
                    {
                        if (type.mMenuLevel == MenuLevel.Level2)
                        {
                            // Datas returns the stored page items only while the entry's Selected
                            // flag is true; otherwise it is an empty list and the click does
                            // nothing.
                            if ((type.Datas != null) && (type.Datas.Count > itemIndex))
                            {
                                ServerItem item = type.Datas[itemIndex];
                                if (item != null)
                                {
                                    List<object> list = new List<object>();
                                    // A negative page is clamped to 0 and written back to the
                                    // item, so it stays 0 for later clicks.
                                    if (item.Page < 0)
                                    {
                                        item.Page = 0;
                                    }
                                    // Page p covers server numbers p*15+1 through p*15+15; for
                                    // example page 2 gives pageStart 30 and pageEnd 45, selecting
                                    // numbers 31 to 45.
                                    int pageStart = item.Page * 15;
                                    int pageEnd = pageStart + 15;
                                    for (int i = 0; i < this.mServerDatas[type.Title].Count; i++)
                                    {
                                        ServerInfo serverInfo = this.mServerDatas[type.Title][i];
                                        // The first page also takes servers whose number is 0,
                                        // which no page range would otherwise include.
                                        if ((((serverInfo != null) && (serverInfo.No <= pageEnd)) && (serverInfo.No > pageStart)) || ((pageStart == 0) && (serverInfo.No == 0)))
                                        {
                                            list.Add(serverInfo);
                                        }
                                    }
                                    // Reverses the collected order, so the grid lists the page's
                                    // servers in the opposite order to how the category stores
                                    // them.
                                    list.Reverse();
                                    this.mServerGrid.ClearCells(false);
                                    this.mServerGrid.SetObjectsToFill(new ArrayList(list));
                                    this.mServerGrid.RefreshCells();
                                }
                            }
                        }
                        else if (type.mMenuLevel == MenuLevel.Level1)
                        {
                            // Collects new and recommended servers across every category: new
                            // servers are inserted at the front and recommended ones appended. The
                            // Contains checks keep a server that is both, or that sits in several
                            // categories, to a single place.
                            List<object> recommendList = new List<object>();
                            using (Dictionary<string, List<ServerInfo>>.Enumerator enumerator = this.mServerDatas.GetEnumerator())
                            {
                                while (enumerator.MoveNext())
                                {
                                    KeyValuePair<string, List<ServerInfo>> current = enumerator.Current;
                                    for (int j = 0; j < this.mServerDatas[current.Key].Count; j++)
                                    {
                                        ServerInfo serverInfo = this.mServerDatas[current.Key][j];
                                        if (serverInfo != null)
                                        {
                                            if ((serverInfo.NewService == ServerStyle.NewServer) && !recommendList.Contains(serverInfo))
                                            {
                                                recommendList.Insert(0, serverInfo);
                                            }
                                            if ((serverInfo.Recommend == ServerStyle.Recommend) && !recommendList.Contains(serverInfo))
                                            {
                                                recommendList.Add(serverInfo);
                                            }
                                        }
                                    }
                                }
                            }
                            // With no new or recommended server, the grid keeps showing whatever
                            // it showed before.
                            if (recommendList.Count > 0)
                            {
                                this.mServerGrid.ClearCells(false);
                                this.mServerGrid.SetObjectsToFill(new ArrayList(recommendList));
                                this.mServerGrid.RefreshCells();
                            }
                        }
                        else if (type.mMenuLevel == MenuLevel.Level0)
                        {
                            // Builds the recent list in the order of LastSvrIDList, matching each
                            // stored ID against every category.
                            List<object> recentList = new List<object>();
                            for (int k = 0; k < LoginDataManager.Instance.LastSvrIDList.Count; k++)
                            {
                                using (Dictionary<string, List<ServerInfo>>.Enumerator enumerator2 = this.mServerDatas.GetEnumerator())
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        KeyValuePair<string, List<ServerInfo>> pair2 = enumerator2.Current;
                                        for (int m = 0; m < this.mServerDatas[pair2.Key].Count; m++)
                                        {
                                            ServerInfo serverInfo = this.mServerDatas[pair2.Key][m];
                                            if (serverInfo.ID == LoginDataManager.Instance.LastSvrIDList[k])
                                            {
                                                // With no stored name for the ID, the ID match alone
                                                // is enough; with a stored name, the server's
                                                // current Name must equal it as well.
                                                if (!LoginDataManager.Instance.LastSvrIDDic.ContainsKey(serverInfo.ID))
                                                {
                                                    if (!recentList.Contains(serverInfo))
                                                    {
                                                        recentList.Add(serverInfo);
                                                    }
                                                    // This break leaves only the scan of the current
                                                    // category; the remaining categories are still
                                                    // searched, and the Contains check stops a server
                                                    // listed in several categories from being added
                                                    // twice.
                                                    break;
                                                }
                                                if (LoginDataManager.Instance.LastSvrIDDic[serverInfo.ID] == serverInfo.Name)
                                                {
                                                    if (!recentList.Contains(serverInfo))
                                                    {
                                                        recentList.Add(serverInfo);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Unlike the recommended branch, this refreshes even when the list is
                            // empty, so having no matching recent servers shows an empty grid.
                            this.mServerGrid.ClearCells(false);
                            this.mServerGrid.SetObjectsToFill(new ArrayList(recentList));
                            this.mServerGrid.RefreshCells();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the menu's selection to the clicked row and redraws it, skipping the redraw when
        /// that row is already selected.
        /// </summary>
        private void MenuLoopScrollItemClickEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if ((bubbleEvent != null) && (bubbleEvent.data != null))
            {
                int rowIndex = bubbleEvent.data.GetInt(0);
                if ((this.mMenu != null) && (this.mMenu.SelectedIndex != rowIndex))
                {
                    this.mMenu.SelectedIndex = rowIndex;
                    this.mMenu.RefreshCells();
                }
            }
        }

        private void OnClickCloseBtn()
        {
            API.UIService.Close<ChooseServerPanelService>();
        }

        /// <summary>
        /// Receives a grid cell's selection event whose first object should be the ServerInfo; any
        /// other object in that slot is ignored.
        /// </summary>
        private void OnSelectoticServerGridItem(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            ServerInfo serverInfo = bubbleEvent.data.GetObject(0) as ServerInfo;
            if (serverInfo != null)
            {
                // Fields go in a fixed order: Name as a wide string, then IP, ID, Port, NewService
                // and State as ints; Choose_Server listeners must read them back in the same
                // order.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddWideStr(serverInfo.Name);
                varStore.AddString(serverInfo.IP);
                varStore.AddString(serverInfo.ID);
                varStore.AddInt(serverInfo.Port);
                varStore.AddInt((int) serverInfo.NewService);
                varStore.AddInt((int) serverInfo.State);
                API.UIService.Close<ChooseServerPanelService>();
                API.Event.Send(Civilization.Launch.Event.EventDefine.Choose_Server, varStore);
            }
        }

        /// <summary>
        /// Unhooks every listener added in OnStart and drops the widget references before the base
        /// teardown. Freshly built delegates still remove the originals because delegate equality
        /// compares target and method.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.RemoveListener(new UnityAction(this.OnClickCloseBtn));
                this.mCloseBtn = null;
            }
            if (this.mMenu != null)
            {
                this.mMenu.RemoveEventListener(MenuLoopScrollItem.MenuLoopMenuItemClickEvent, new OnBubbleEventHandler(this.MenuItemClickEvent));
                this.mMenu.RemoveEventListener(MenuLoopScrollItem.MenuLoopScrollItemClickEvent, new OnBubbleEventHandler(this.MenuLoopScrollItemClickEvent));
                this.mMenu = null;
            }
            this.mServerGrid = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Finds the panel's widgets by path, hooks the grid's server-select event and the menu's
        /// two click events, removes any scene object named EntryGuide, sets the main camera's
        /// background to black and finally builds the menu data. When a widget is not found, its
        /// hookup is skipped.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            this.mBg = this.GetChild<CRawImage>("UI/Bg");
            if (this.mBg != null)
            {
                API.UITools.SetRawImage(this.mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            this.mCloseBtn = GetChild(typeof(Button), "UI/CloseBtn") as Button;
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.AddListener(new UnityAction(this.OnClickCloseBtn));
            }
            this.mServerGrid = GetChild(typeof(LoopScrollRect), "UI/ServerScrollView") as LoopScrollRect;
            if (this.mServerGrid != null)
            {
                this.mServerGrid.SetCellClass<ChooseServerLoopScrollItem>();
                this.mServerGrid.AddEventListener(ChooseServerLoopScrollItem.ChooseServerPanel_ServerItem, new OnBubbleEventHandler(this.OnSelectoticServerGridItem));
            }
            this.mMenu = this.GetChild<LoopVerticalScrollRect>("UI/Menu");
            if (this.mMenu != null)
            {
                this.mMenu.SetCellClass<MenuLoopScrollItem>();
                this.mMenu.AddEventListener(MenuLoopScrollItem.MenuLoopMenuItemClickEvent, new OnBubbleEventHandler(this.MenuItemClickEvent));
                this.mMenu.AddEventListener(MenuLoopScrollItem.MenuLoopScrollItemClickEvent, new OnBubbleEventHandler(this.MenuLoopScrollItemClickEvent));
            }
            // Failures while finding or destroying EntryGuide are only logged, so panel start-up
            // continues.
            try
            {
                GameObject entryGuide = GameObject.Find("EntryGuide");
                if (entryGuide != null)
                {
                    UnityEngine.Object.Destroy(entryGuide);
                }
                else
                {
                    LogHelper.Log(new object[] { "LoginPanel::Onshow not find EntryGuide" });
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log(new object[] { exception.ToString() });
            }
            Camera main = Camera.main;
            if (main != null)
            {
                main.backgroundColor = Color.black;
            }
            // Must run after the menu widget is found, because InitMenu fills mMenu only when it
            // is not null.
            this.InitMenu(null);
        }

        /// <summary>
        /// Rebuilds the category map and the menu list from ServerStateManager's server list;
        /// calling it again discards the previous result. Each server is placed under every
        /// configured server kind that has a semicolon-separated tag occurring in the server's
        /// name, and servers matching no kind are gathered into a leftover list.
        /// </summary>
        public void InitMenu(List<MenuType> menuData)
        {
            this.mServerDatas = new Dictionary<string, List<ServerInfo>>();
            this.mMenuData = new List<MenuType>();
            MenuType type = new MenuType {
                mMenuLevel = MenuLevel.Level0,
                Title = API.Text.GetUIString("uilogin_PastLogin"),
                Datas = new List<ServerItem>()
            };
            this.mMenuData.Add(type);
            MenuType type2 = new MenuType {
                mMenuLevel = MenuLevel.Level1,
                Title = API.Text.GetUIString("uilogin_RecommendLogin"),
                Datas = new List<ServerItem>()
            };
            this.mMenuData.Add(type2);
            List<ServerInfo> list = new List<ServerInfo>();
            foreach (KeyValuePair<string, ServerInfo> pair in ServerStateManager.GetInstance().serverList)
            {
                ServerInfo info = pair.Value;
                // Outside the two Chinese language versions, the kinds come from channel 0 of the
                // server-kind configuration; the Chinese versions read the whole list further
                // down. Apart from that, the two branches match servers the same way.
                if ((Language.LanguageVersion != Language.LanguageType.ChinaZh_Hans) && (Language.LanguageVersion != Language.LanguageType.ChinaZh_Hant))
                {
                    DServerKindSer xmlSerializer = API.Serial.GetXmlSerializer<DServerKindSer>(string.Empty);
                    // If the serializer or its list is null, the server is not placed anywhere,
                    // not even in the leftover list.
                    if (xmlSerializer != null)
                    {
                        List<DServerKindInfo> listByChannel = xmlSerializer.GetListByChannel(0);
                        if (listByChannel != null)
                        {
                            bool flag = false;
                            for (int i = 0; i < listByChannel.Count; i++)
                            {
                                DServerKindInfo kindInfo = listByChannel[i];
                                if ((kindInfo != null) && !string.IsNullOrEmpty(kindInfo.Tag))
                                {
                                    // On Steam the kind named uilogin_honour is skipped, so its
                                    // servers fall through to other kinds or to the leftover list.
                                    if (LaunchInfo.bSteam && kindInfo.Name.Equals("uilogin_honour"))
                                    {
                                        continue;
                                    }
                                    // An empty segment, as from a trailing semicolon, matches
                                    // every server with a non-empty name, because String.Contains
                                    // returns true for an empty string.
                                    string[] strArray = kindInfo.Tag.Split(new char[] { ';' });
                                    if ((strArray != null) && (strArray.Length > 0))
                                    {
                                        for (int j = 0; j < strArray.Length; j++)
                                        {
                                            string str = strArray[j];
                                            // A server with a null or empty name never matches a
                                            // tag.
                                            if (!string.IsNullOrEmpty(info.Name) && info.Name.Contains(str))
                                            {
                                                // Categories are keyed by the localized kind name,
                                                // so kinds whose names localize to the same text
                                                // share one category.
                                                string uIString = API.Text.GetUIString(kindInfo.Name);
                                                if (this.mServerDatas.ContainsKey(uIString))
                                                {
                                                    this.mServerDatas[uIString].Add(info);
                                                }
                                                else
                                                {
                                                    List<ServerInfo> serverList = new List<ServerInfo>();
                                                    serverList.Add(info);
                                                    this.mServerDatas.Add(uIString, serverList);
                                                }
                                                flag = true;
                                                // This break ends only the tag loop for this kind;
                                                // the outer loop still checks the remaining kinds,
                                                // which is how one server can join several
                                                // categories.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Only servers that matched no kind reach the leftover list.
                            if (!flag)
                            {
                                list.Add(info);
                            }
                        }
                    }
                    continue;
                }
                DServerKindSer ser = API.Serial.GetXmlSerializer<DServerKindSer>(string.Empty);
                if (ser != null)
                {
                    List<DServerKindInfo> listByChannel = ser.GetList();
                    if (listByChannel != null)
                    {
                        bool flag = false;
                        for (int i = 0; i < listByChannel.Count; i++)
                        {
                            DServerKindInfo kindInfo = listByChannel[i];
                            if ((kindInfo != null) && !string.IsNullOrEmpty(kindInfo.Tag))
                            {
                                if (LaunchInfo.bSteam && kindInfo.Name.Equals("uilogin_honour"))
                                {
                                    continue;
                                }
                                string[] strArray2 = kindInfo.Tag.Split(new char[] { ';' });
                                if ((strArray2 != null) && (strArray2.Length > 0))
                                {
                                    for (int j = 0; j < strArray2.Length; j++)
                                    {
                                        string tag = strArray2[j];
                                        if (!string.IsNullOrEmpty(info.Name) && info.Name.Contains(tag))
                                        {
                                            string title = API.Text.GetUIString(kindInfo.Name);
                                            if (this.mServerDatas.ContainsKey(title))
                                            {
                                                this.mServerDatas[title].Add(info);
                                            }
                                            else
                                            {
                                                List<ServerInfo> serverList = new List<ServerInfo>();
                                                serverList.Add(info);
                                                this.mServerDatas.Add(title, serverList);
                                            }
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (!flag)
                        {
                            list.Add(info);
                        }
                    }
                }
            }
            // When at least one category was formed, the leftover servers go under the localized
            // uilogin_Other title, replacing any category that localized to the same text.
            // Otherwise the map is empty, and the leftovers, possibly none, become the single
            // uilogin_All category.
            if (this.mServerDatas.Count > 0)
            {
                string otherTitle = API.Text.GetUIString("uilogin_Other");
                if (this.mServerDatas.ContainsKey(otherTitle))
                {
                    this.mServerDatas[otherTitle] = list;
                }
                else
                {
                    this.mServerDatas.Add(otherTitle, list);
                }
            }
            else
            {
                string key = API.Text.GetUIString("uilogin_All");
                if (this.mServerDatas.ContainsKey(key))
                {
                    this.mServerDatas[key] = list;
                }
                else
                {
                    this.mServerDatas.Add(key, list);
                }
            }
            // Adds one Level2 menu entry per category, in the dictionary's enumeration order,
            // listing only the pages that contain servers.
            foreach (KeyValuePair<string, List<ServerInfo>> pair2 in this.mServerDatas)
            {
                List<ServerItem> pageItems = new List<ServerItem>();
                int maxNo = 0;
                for (int i = 0; i < pair2.Value.Count; i++)
                {
                    ServerInfo serverInfo = pair2.Value[i];
                    if ((serverInfo != null) && (maxNo < serverInfo.No))
                    {
                        maxNo = serverInfo.No;
                    }
                }
                // A category whose highest server number is 0 or less gets no menu entry, so its
                // servers cannot be reached through a page.
                if (maxNo > 0)
                {
                    // Derives the page count from the highest number and visits one page past it.
                    // For a highest number of 31, 31/15 is about 2.07 and CeilToInt gives 3, so
                    // pages 0 to 3 (1-15, 16-30, 31-45, 46-60) are checked; 46-60 holds no server
                    // and is dropped.
                    float f = ((float) maxNo) / 15f;
                    int pageCount = Mathf.CeilToInt(f);
                    int pageStart = 0;
                    for (int j = 0; j < (pageCount + 1); j++)
                    {
                        pageStart = j * 15;
                        ServerItem item = new ServerItem {
                            Page = j,
                            Text = API.Text.GetUIString("UI340003", new object[] { pageStart + 1, pageStart + 15 })
                        };
                        bool hasServer = false;
                        for (int k = 0; k < pair2.Value.Count; k++)
                        {
                            ServerInfo serverInfo = pair2.Value[k];
                            if (((serverInfo != null) && ((pageStart + 1) <= serverInfo.No)) && (serverInfo.No <= (pageStart + 15)))
                            {
                                hasServer = true;
                            }
                        }
                        // Empty pages are left out, and each kept page is inserted at the front,
                        // so the highest page is listed first. Servers numbered 0 do not make page
                        // 0 appear here, though a click on page 0 still shows them.
                        if (hasServer)
                        {
                            pageItems.Insert(0, item);
                        }
                    }
                    MenuType type3 = new MenuType {
                        mMenuLevel = MenuLevel.Level2,
                        Title = pair2.Key,
                        Datas = pageItems
                    };
                    this.mMenuData.Add(type3);
                }
                // This runs once per category inside the loop, so the menu is refilled after each
                // addition. It ends up showing the complete list with the past-login entry at
                // index 0 selected.
                if (this.mMenu != null)
                {
                    this.mMenu.SetObjectsToFill(new ArrayList(this.mMenuData));
                    this.mMenu.SelectedIndex = 0;
                    this.mMenu.RefillCells(0);
                }
            }
        }

        /// <summary>
        /// One menu entry: its level decides how MenuItemClickEvent fills the grid. For Level2,
        /// Title is also the key of its servers in mServerDatas.
        /// </summary>
        public class MenuType
        {
            public ChooseServerPanel.MenuLevel mMenuLevel;
            /// <summary>
            /// Controls whether Datas exposes the stored sub-items.
            /// </summary>
            public bool Selected;
            public string Title;
            private List<ChooseServerPanel.ServerItem> datas;

            /// <summary>
            /// Returns the stored list only while Selected is true and a new empty list otherwise,
            /// so an unselected entry never yields null. The setter stores the list whatever the
            /// flag is.
            /// </summary>
            public List<ChooseServerPanel.ServerItem> Datas
            {
                get
                {
                    if (this.Selected)
                    {
                        return this.datas;
                    }
                    return new List<ChooseServerPanel.ServerItem>();
                }
                set
                {
                    this.datas = value;
                }
            }
        }

        /// <summary>
        /// One page sub-item of a Level2 entry: Page selects the 15-number range and Text is its
        /// label.
        /// </summary>
        public class ServerItem
        {
            public int Index;
            public int No;
            public int Page;
            public string Name;
            public string Text;
        }

        /// <summary>
        /// Level0 is the past-login list, Level1 the recommended list and Level2 a category split
        /// into pages.
        /// </summary>
        public enum MenuLevel
        {
            Level0,
            Level1,
            Level2
        }
    }
}
