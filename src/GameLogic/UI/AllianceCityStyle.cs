/*
 * Builds the redeploy menu for an alliance city and keeps it in step with a server query about
 * declaring war on that city. Create registers a custom-callback handler and caches the city's
 * build info. ShowButton then adds the garrison and protection buttons and, when allowed, sends
 * the declare query. The reply reaches OnQueryDeclareHandler, which adds or removes a declare
 * button after the menu has already been laid out. Hide unregisters the handler, so each Create is
 * expected to be paired with a Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.UI
{
    public class AllianceCityStyle : RedeployStyle
    {
        protected Button mZhuJun;//驻军
        protected Button mAutoZhuShou;//自动驻守
        protected Button mAvoid;//冰河世纪
        protected Button mDeclareBtn;//宣战
        protected Button mPVPBtn;//PVP
        private WorldBuildInfo buildInfo;

        public AllianceCityStyle(RedeployPanel parent, GameObject button, Lanuch.Serializer.RedeployButtonSerializer Ser) 
            : base(parent, button, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Alliance_City;
        }

        public override void Create( VarStore varStore)
        {
            base.Create(varStore );

            // The handler is registered before ShowButton can send the declare query.
            API.Recived.RegistCustomCallback((int)ECustomCallback.CityQueryDeclare, OnQueryDeclareHandler);
            // buildInfo stays null when the world map manager or its build data is missing.
            // ShowButton then logs an error and adds no protection button.
            if (WorldMapManager.Instance != null && WorldMapManager.Instance.WorldBuild != null)
                buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDatax, (ushort)mnDatay);

            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null)
                {
                    // In a peace world the method positions the buttons and returns before the
                    // PVP check.
                    if (worldTrendDataService.InPeaceWorld())
                    {
                        ShowButton(false);
                        SetPostion();
                        return;
                    }
                }
            }

            ShowButton(true);

            int nRegionProID = WorldMapManager.Instance.GetRegionProvinceId(mnRegionId);
            // Integer division keeps the thousands part of the province id, so ids 40000 to 40999
            // get a PVP button (for example, 40123 / 1000 = 40).
            bool bPVP = nRegionProID / 1000 == 40;
            if (bPVP)
            {
                mPVPBtn = CreateButton(RedeployStyle.RedeployButtonStyle.PVP,mParent.OnClickPVP);
            }
            SetPostion();
        }

        private void ShowButton(bool flag)
        {
            mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);
            if (flag)
            {
                mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
            }
            
            WorldBuildInfo tmpWorldBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort) mnDatax, (ushort) mnDatay);
            // The query is sent only when the city has build info, the member may handle alliance
            // relationships, and the city type is not CONF_CITY_TYPE_S.
            if (tmpWorldBuildInfo != null && API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP) && tmpWorldBuildInfo.CityType != CityType.CONF_CITY_TYPE_S)
            {
                this.QueryDeclare();
            }

            if (buildInfo != null)
            {
                // Protection buttons need the guild-build management right. When
                // buildInfo.CantThroughWhenProtect() is true the city gets CancelAvoid. Otherwise
                // it gets Avoid only when CanManualOpenProtect() holds and
                // API.UITools.bRuinsBattle returns false.
                if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
                {
                    if (buildInfo.CantThroughWhenProtect())
                    {
                        mAvoid = CreateButton(RedeployStyle.RedeployButtonStyle.CancelAvoid, mParent.OnClickGuildMemberCancelAvoid);
                    }
                    else if (buildInfo.CanManualOpenProtect() && !API.UITools.bRuinsBattle(buildInfo.ServerX, buildInfo.ServerY)) //遗迹战中的城池，不能手动开启保护罩
                    {
                        mAvoid = CreateButton(RedeployStyle.RedeployButtonStyle.Avoid, mParent.OnClickGuildMemberAvoid);
                    }
                }
            }
            else
            {
                LogHelper.LogError("buildInfo is Erro!");
            }
        }

        private void QueryDeclare()
        {
            // The request carries the sub-type CityDeclare and this tile's coordinates, and is
            // sent under the generic QueryCustom id.
            var args = VarStore.CreateVarStore();
            args.AddInt((int) ECustomCallback.CityDeclare);
            args.AddInt(this.mnDatax);
            args.AddInt(this.mnDatay);
            Civilization.Core.Helpers.Helper.Net.SendCustom((int) ECustomCallback.QueryCustom, args);
        }

        private void OnQueryDeclareHandler(VarStore var)
        {
            // Reply fields start at index 2 in this order: sub-type, x, y, declare state, a 64-bit
            // time, the alliance-order cost, and the alliance-order count. The time must be read
            // so the index moves past it to the counts.
            var index = 2;
            var way = var.GetInt(index++);
            if (way == (int) ECustomCallback.CityDeclare)
            {
                var x = var.GetInt(index++);
                var y = var.GetInt(index++);
                var state = (CityDeclareEnum) var.GetInt(index++);
                long time = var.GetInt64(index++);
                int consumealliOrderCount = var.GetInt(index++);
                int alliOrderCount = var.GetInt(index++);
                switch (state)
                {
                    case CityDeclareEnum.OK:
                        // The OK and Cancel states act only when the reply's coordinates match
                        // this menu's tile, so a reply for another city changes nothing. Each
                        // delegate captures both order counts and passes them to the parent's
                        // handler.
                        if (x == this.mnDatax && y == this.mnDatay)
                        {
                            mDeclareBtn = CreateButton(RedeployStyle.RedeployButtonStyle.Declare, delegate { mParent.OnDeclare(consumealliOrderCount,alliOrderCount); });
                        }
                        break;
                    case CityDeclareEnum.Cancel:
                        if (x == this.mnDatax && y == this.mnDatay)
                        {
                            mDeclareBtn = CreateButton(RedeployStyle.RedeployButtonStyle.CancelDeclare, delegate { mParent.OnCancelDeclare(consumealliOrderCount, alliOrderCount); });
                        }
                        break;
                    default:
                        // Any other state removes both declare buttons without checking the
                        // coordinates.
                        DestroyButton(RedeployStyle.RedeployButtonStyle.Declare);
                        DestroyButton(RedeployStyle.RedeployButtonStyle.CancelDeclare);
                        break;
                }
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Unregistering after the base hide stops any further reply handling for this menu.
            API.Recived.UnRegistCustomCallback((int)ECustomCallback.CityQueryDeclare, OnQueryDeclareHandler);
        }
    }
}
