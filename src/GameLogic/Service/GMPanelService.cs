/*
 * Loads GM menu definitions as XML from a configured URL each time it starts, and shows the GM
 * panel once loading completes. Start creates a new WWWLoader, attaches progress, completion and
 * error listeners, and subscribes to the GM_Command event. Stop detaches these, unloads and hides
 * the panel. OnCompleteEvent turns the XML into a list of GMMenuItem, each holding GMItem commands
 * with one level of sub-commands, and passes that list to the panel. Results of GM commands are
 * appended to the open panel in red.
 */
using System;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.UI;
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Lanuch.XML;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
    public class GMPanelService : BaseService
    {
        /// <summary>
        /// A new loader is created in every Start. Stop unloads it, and Destroy destroys the last
        /// one.
        /// </summary>
        WWWLoader mLoader;
        /// <summary>
        /// Menu tree handed to GMPanel. It is rebuilt on each completed load.
        /// </summary>
        List<GMMenuItem> Menus;

        public GMPanelService()
            : base()
        { }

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
                mLoader = new WWWLoader();
                mLoader.Load(Civilization.Launch.Utils.Config.GMConfigUrl);
                mLoader.AddEventListener(DispatchEventDefine.PROGRESSEVENT_PROGRESS, OnProgressEvent);
                mLoader.AddEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnCompleteEvent);
                mLoader.AddEventListener(DispatchEventDefine.PROGRESSEVENT_ERROR, OnErrorEvent);
                mLoader.Start();
                // Command results are received as events only while the service is started.
                API.Event.Add(EventDefine.GM_Command, OnReciveGMCommand);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                Helper.GUI.HidePanel<GMPanel>();
                mLoader.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_PROGRESS, OnProgressEvent);
                mLoader.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnCompleteEvent);
                mLoader.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_ERROR, OnErrorEvent);
                mLoader.UnLoad();
                API.Event.Remove(EventDefine.GM_Command, OnReciveGMCommand);
                return true;
            }
            return false;
        }

        void OnReciveGMCommand(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            // If the panel isn't open, the result text is dropped.
            GMPanel panel = null;
            if (Helper.GUI.TryGetPanel<GMPanel>(out panel))
            {
                panel.AddGMResult(oEvent.data.GetString(), Color.red);
            }
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<GMPanel>();
                mLoader.Destroy();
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
        /// Errors are only logged. The panel is shown only from OnCompleteEvent, so a failed load
        /// shows nothing.
        /// </summary>
        void OnErrorEvent(Launch.Event.BubbleEventBase bEvent)
        {
            ProgressEvent Event = bEvent as ProgressEvent;
            LogHelper.LogWarning("GM  OnErrorEvent");
        }

        void OnCompleteEvent(Launch.Event.BubbleEventBase bEvent)
        {
            ProgressEvent Event = bEvent as ProgressEvent;
            // If the loaded data is not a WWW, parsing is skipped, and the panel is still shown
            // with Menus as it stands.
            WWW www = Event.target.Data as WWW;
            if (www != null)
            {
                Menus = new List<GMMenuItem>();
                // An exception stops parsing, but Menus keeps every item added before it, and the
                // panel is still shown after the catch.
                try
                {
                    XMLParser parser = new XMLParser();
                    XMLNode objNode = parser.Parse(www.text);
                    // The path Objects>0>Property selects the Property nodes under the first
                    // Objects node. Each one becomes a menu with its Type and Name attributes.
                    XMLNodeList properties = objNode.GetNodeList("Objects>0>Property");
                    if (properties != null)
                    {
                        foreach (XMLNode prop in properties)
                        {
                            GMMenuItem menu = new GMMenuItem();
                            menu.Type = API.StringHelper.IntParse(prop.GetValue("@Type"), 0);
                            menu.Name = prop.GetValue("@Name");
                            // Each GM child becomes a command, with Desc as its name. Its
                            // SubCommand children become nested items, only one level deep.
                            var array = prop.GetNodeList("GM");
                            foreach (XMLNode item in array)
                            {
                                GMItem menuItem = new GMItem();
                                menuItem.Name = item.GetValue("@Desc");
                                menuItem.Command = item.GetValue("@Command");
                                menuItem.Items.Clear();
                                var subComms = item.GetNodeList("SubCommand");
                                if (subComms != null && subComms.Count > 0)
                                {
                                    foreach (XMLNode subComm in subComms)
                                    {
                                        var subItem = new GMItem();
                                        subItem.Name = subComm.GetValue("@Desc");
                                        subItem.Command = subComm.GetValue("@Command");
                                        menuItem.Items.Add(subItem);
                                    }
                                }
                                menu.Items.Add(menuItem);
                            }
                            Menus.Add(menu);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError("GMPanelService::OnCompleteEvent --> ", ex.ToString());
                }
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(Menus);
            Helper.GUI.ShowPanel<GMPanel>(var);
        }

        void OnProgressEvent(Launch.Event.BubbleEventBase bEvent)
        {
            ProgressEvent Event = bEvent as ProgressEvent;
            LogHelper.LogWarning("GM  OnProgressEvent : ", Event.progress);
        }

        /// <summary>
        /// Top-level menu group: a display name, a numeric type taken from the XML, and its
        /// commands.
        /// </summary>
        public class GMMenuItem
        {
            public string Name;
            public int Type;
            public List<GMItem> Items = new List<GMItem>();
        }

        /// <summary>
        /// A single command or sub-command. The parser sets only Name, Command and Items, and fills
        /// Items only for top-level commands.
        /// </summary>
        public class GMItem
        {
            public string Name;
            public int Type;
            public string Command;
            public List<GMItem> Items = new List<GMItem>();
        }
    }
}
