/*
 * Builds the action buttons for one of the player's own subsidiary cities: garrison,
 * auto-garrison, set main city, set subsidiary city and abandon or cancel-abandon. Players with
 * the relationship-handling guild right also get a declare or cancel-declare button. Two handlers
 * share custom message 0xc9, and each one checks the int at index 2 to decide whether a reply
 * concerns it. Abandon state and declare state can change after Create, when replies arrive. Hide
 * unregisters both handlers and clears the abandon button's click cooldown.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Civilization.GameLogic.UI
{
    public class FuShuCityStyle : CityMineStyle
    {
        protected Button mZhuJun;
        protected Button mAutoZhuShou;
        protected Button mSetMainCity;
        protected Button mSetFuShuCity;
        private Button mAbandon;
        protected Button mDeclareBtn;

        public FuShuCityStyle(RedeployPanel parent, GameObject button, RedeployButtonSerializer Ser) : base(parent, button, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.FuShuCity_Mine;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // Both handlers receive every 0xc9 reply. OnQueryDeclareHandler acts only on sub-type
            // 25, and OnChangeAbandonButton acts only on 10 and 11.
            API.Recived.RegistCustomCallback(0xc9, new NetReciveManager.OnCustom(this.OnQueryDeclareHandler));
            API.Recived.RegistCustomCallback(0xc9, new NetReciveManager.OnCustom(this.OnChangeAbandonButton));
            this.mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickZhuJun));
            // The auto-garrison button is skipped when the world-trend service is not running,
            // when it returns null, or during a peace world.
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null && !worldTrendDataService.InPeaceWorld())
                {
                    this.mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, new UnityEngine.Events.UnityAction(this.mParent.OnClickAutoZhujun));
                }
            }
            this.mSetMainCity = CreateButton(RedeployStyle.RedeployButtonStyle.SetMainCity, new UnityEngine.Events.UnityAction(this.mParent.OnClickSetMainCity));
            this.mSetFuShuCity = CreateButton(RedeployStyle.RedeployButtonStyle.SetSubCity, new UnityEngine.Events.UnityAction(this.mParent.OnClickSetSubCity));
            // The abandon slot shows either the abandon or the cancel-abandon action, depending on
            // the parent's current abandon state. OnChangeAbandonButton later switches this same
            // button in place.
            if (this.mParent.bAbandonWithCity())
            {
                this.mAbandon = CreateButton(RedeployStyle.RedeployButtonStyle.CancelAbandon, new UnityEngine.Events.UnityAction(this.OnClickCancelAbandon));
            }
            else
            {
                this.mAbandon = CreateButton(RedeployStyle.RedeployButtonStyle.Abandon, new UnityEngine.Events.UnityAction(this.OnClickAbandon));
            }
            // The declare query is only sent when the role may handle alliance relationships.
            // Without that right no declare button can appear.
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP))
            {
                this.QueryDeclare();
            }
            // ShowButton runs before SetPostion, so layout sees the buttons created above. The
            // declare button arrives later, through the reply handler.
            ShowButton();
            base.SetPostion();
        }

        private void OnChangeAbandonButton(VarStore args)
        {
            int num = 2;
            // A value of 11 turns the existing abandon button into Abandon, and 10 turns it into
            // CancelAbandon. Any other value leaves it unchanged.
            switch (args.GetInt(num++))
            {
                case 11:
                    UpdateButton(RedeployStyle.RedeployButtonStyle.Abandon, new UnityEngine.Events.UnityAction(this.OnClickAbandon), this.mAbandon);
                    break;
                case 10:
                    UpdateButton(RedeployStyle.RedeployButtonStyle.CancelAbandon, new UnityEngine.Events.UnityAction(this.OnClickCancelAbandon), this.mAbandon);
                    break;
            }
        }

        /// <summary>
        /// Request layout: sub-type 25, then the tile's x and y. The handler matches replies on
        /// that same 25.
        /// </summary>
        private void QueryDeclare()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(25);
            varStore.AddInt(this.mnDatax);
            varStore.AddInt(this.mnDatay);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
        }

        /// <summary>
        /// Reply layout after the message's first two slots: sub-type, x, y, declare state, declare
        /// time (int64), alliance orders consumed, alliance orders held. The declare time is read
        /// only to move to the next index.
        /// </summary>
        private void OnQueryDeclareHandler(VarStore var)
        {
            int num = 2;
            int type = var.GetInt(num++);
            if (type == 25)
            {
                int x = var.GetInt(num++);
                int y = var.GetInt(num++);
                CityDeclareEnum state = (CityDeclareEnum)var.GetInt(num++);
                long declareTime = var.GetInt64(num++);
                int consumealliOrderCount = var.GetInt(num++);
                int alliOrderCount = var.GetInt(num++);
                switch (state)
                {
                    case CityDeclareEnum.OK:
                        // OK or Cancel replies for a different tile are ignored. Other states
                        // remove both declare buttons whatever the coordinates.
                        if (x == this.mnDatax && y == this.mnDatay)
                        {
                            this.mDeclareBtn = CreateButton(RedeployStyle.RedeployButtonStyle.Declare, delegate
                            {
                                this.mParent.OnDeclare(consumealliOrderCount, alliOrderCount);
                            });
                        }
                        break;
                    case CityDeclareEnum.Cancel:
                        if (x == this.mnDatax && y == this.mnDatay)
                        {
                            this.mDeclareBtn = CreateButton(RedeployStyle.RedeployButtonStyle.CancelDeclare, delegate
                            {
                                this.mParent.OnCancelDeclare(consumealliOrderCount, alliOrderCount);
                            });
                        }
                        break;
                    default:
                        DestroyButton(RedeployStyle.RedeployButtonStyle.CancelDeclare);
                        DestroyButton(RedeployStyle.RedeployButtonStyle.Declare);
                        break;
                }
            }
        }

        /// <summary>
        /// ButtonCool.Click gates the abandon request to one per second on this button object.
        /// Clicks inside the window are dropped.
        /// </summary>
        private void OnClickAbandon()
        {
            if (API.ButtonCool.Click(this.mAbandon.gameObject, 1f))
            {
                this.mParent.OnClickAbandonCity();
            }
        }

        private void OnClickCancelAbandon()
        {
            if (API.ButtonCool.Click(this.mAbandon.gameObject, 1f))
            {
                this.mParent.OnClickCancelAbandonCity();
            }
        }

        public override void Hide()
        {
            // The 0xc9 handlers are removed and the cooldown entry is cleared before base.Hide
            // runs. The cooldown entry is only cleared when an abandon button exists.
            API.Recived.UnRegistCustomCallback(0xc9, new NetReciveManager.OnCustom(this.OnQueryDeclareHandler));
            API.Recived.UnRegistCustomCallback(0xc9, new NetReciveManager.OnCustom(this.OnChangeAbandonButton));
            if (this.mAbandon != null)
            {
                API.ButtonCool.Remove(this.mAbandon.gameObject);
            }
            base.Hide();
        }
    }
}
