/*
 * Builds the action buttons shown on the redeploy panel for a selected map tile, with one style
 * class per tile kind: own subordinate city, ally tile, enemy tile, own resource tile, unowned
 * tile and wonder. Each constructor sets showType. Each Create first runs the base Create with the
 * VarStore, then reads inherited tile fields such as mnDatax, mnDatay, mnResType and mnResLv.
 * CreateButton wires each button to a handler, mostly on the parent panel, and SetPostion lays the
 * buttons out. Two styles register a callback for server map messages in Create and remove it in
 * Hide, so those calls must stay paired. Several buttons depend on whether WorldTrendDataService
 * reports a peace world.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Network.Protos;
using Civilization.GameLogic.Define;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 驻扎按钮
    /// </summary>
    public class SubCityStyle : CityMineStyle
    {
        //调动
        protected Button mDiaoDong;
        //驻军
        protected Button mZhuJun;
        //自动驻守
        protected Button mAutoZhuShou;
        //主城
        protected Button mZhuCheng;
        //设为主城
        protected Button mSetMainCity;
        //设为附属城
        protected Button mSetFuShuCity;
        //军队转移        
        protected Button mYunShu;
        //联盟盟军        
        protected Button m_AllianceArmy;
        //更名
        protected Button mChangeName;
        // 宣告城市
        protected Button mDeclareBtn;

        /// <summary>
        /// Passes the panel, button template and serializer to the base, then marks this style as
        /// SubCity_Mine.
        /// </summary>
        public SubCityStyle(RedeployPanel parent, GameObject button, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, button, Ser)
        {
            showType = RedeployPanel.ShowButtonType.SubCity_Mine;
        }

        override public void Create(VarStore varStore)
        {
            // The base Create runs first so that the inherited coordinate and tile fields are
            // ready before any button or request uses them.
            base.Create(varStore);

            // The callback is registered before ShowButton can send the declare query, so the
            // server reply is not missed. Hide removes it again.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnQueryDeclareHandler); //宣告城市消息回调

            // Auto-garrison defaults to shown. It is hidden only when WorldTrendDataService is
            // running, returns an instance and reports a peace world.
            bool bauto = true;
            if (API.DataService.StateRunning<Civilization.GameLogic.Service.WorldTrendDataService>())
            {
                var dataservice = API.DataService.Get<Civilization.GameLogic.Service.WorldTrendDataService>();
                if (dataservice != null && dataservice.InPeaceWorld())
                {
                    bauto = false;
                }
            }
            ShowButton(bauto);

            // The inherited parameterless overload adds the base class's own buttons after these.
            // SetPostion then lays out every button created so far.
            ShowButton();
            SetPostion();
        }

        /// <summary>
        /// The garrison button is always created. Auto-garrison depends on flag, and the other six
        /// buttons follow unconditionally.
        /// </summary>
        private void ShowButton(bool flag)
        {
            mZhuJun = CreateButton(RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);

            //和平时期自动驻收按钮隐藏
            if (flag)
            {
                mAutoZhuShou = CreateButton(RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
            }

            mDiaoDong = CreateButton(RedeployButtonStyle.DiaoDong, mParent.OnClickDiaoDong);
            mYunShu = CreateButton(RedeployButtonStyle.YunShu, mParent.OnClickAllianceTransport);
            mZhuCheng = CreateButton(RedeployButtonStyle.MainCity, mParent.OnClickZhuCheng);
            mSetMainCity = CreateButton(RedeployButtonStyle.SetMainCity, mParent.OnClickSetMainCity);
            mSetFuShuCity = CreateButton(RedeployButtonStyle.SetAffiliatedCity, mParent.OnClickSetFuShuCity);
            mChangeName = CreateButton(RedeployButtonStyle.ChangeName, mParent.OnClickChangeName);

            // No declare button is made here. It appears only when the server answers the query in
            // OnQueryDeclareHandler.
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP))
            {
                QueryDeclare();
            }
        }

        //发送宣告查询（条件是有权限）
        void QueryDeclare()
        {
            // The request payload is the inner request enum followed by the tile x and y. The
            // reply handler checks the same coordinates.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int) PlayerRequestsInnerEnum.CHECK_CAN_DECLARE);
            var.AddInt(mnDatax);
            var.AddInt(mnDatay);
            Helper.Net.SendCustom((int) PointPackage.SINGLE_OPT_INNER_REQ, var);
        }

        //宣告回复
        void OnQueryDeclareHandler(VarStore var)
        {
            // Reading starts at slot 2. The fields after it are read in a fixed order: request
            // enum, x, y, declare state, server time, alliance-order cost and current alliance
            // orders.
            int index = 2;

            int PlayerReqEnum = var.GetInt(index++); //请求内部操作枚举

            // Other inner replies that arrive on the same SERVER_CUSTOMMSG_MAP channel fall
            // through without any effect.
            if (PlayerReqEnum == (int) PlayerRequestsInnerEnum.CHECK_CAN_DECLARE)
            {
                int datax = var.GetInt(index++);
                int datay = var.GetInt(index++);

                var declareState = (CityDeclareEnum) var.GetInt(index++); //宣告城池、取消宣告的条件枚举
                // The server time has to be read in sequence so that the two counts after it land
                // on the right slots.
                long currServerTime = var.GetInt64(index++); //当前服务器时间

                // The cost is a positive count when the condition is met, and 0 otherwise.
                int consumealliOrderCount = var.GetInt(index++); //条件：消耗联盟令正整数（条件数量满足时，否则为0）
                int alliOrderCount = var.GetInt(index++); //条件：当前联盟令数量

                switch (declareState)
                {
                    case CityDeclareEnum.OK:
                        // A reply for another tile is dropped. For example, an answer for (10,20)
                        // adds nothing while the panel shows (11,20).
                        if (datax == mnDatax && datay == mnDatay)
                        {
                            // The lambda captures the cost and the current balance from this
                            // reply, so the panel's OnDeclare receives those exact values when
                            // clicked.
                            mDeclareBtn = CreateButton(RedeployButtonStyle.Declare, () => mParent.OnDeclare(consumealliOrderCount, alliOrderCount));
                        }
                        break;
                    case CityDeclareEnum.Cancel:
                        if (datax == mnDatax && datay == mnDatay)
                        {
                            // Cancel gets its own button style but the same mDeclareBtn field, and
                            // it passes the same two counts to OnCancelDeclare.
                            mDeclareBtn = CreateButton(RedeployButtonStyle.CancelDeclare, () => mParent.OnCancelDeclare(consumealliOrderCount, alliOrderCount));
                        }

                        break;
                    // Any other state removes both the declare and cancel buttons, without
                    // checking the coordinates.
                    default:
                        DestroyButton(RedeployButtonStyle.Declare);
                        DestroyButton(RedeployButtonStyle.CancelDeclare);
                        break;
                }
            }
        }


        public override void Hide()
        {
            // Unregistering happens before the base Hide, so replies stop reaching this style once
            // the panel closes.
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnQueryDeclareHandler);

            base.Hide();
        }
    }

    public class TileAllyStyle : RedeployStyle
    {
        private Button mZhuJun;
        protected Button mAutoZhuShou;

        /// <summary>
        /// Marks this style as Tile_Ally for the panel.
        /// </summary>
        public TileAllyStyle(RedeployPanel parent, GameObject template, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Tile_Ally;
        }

        override public void Create(VarStore varStore)
        {
            base.Create(varStore); //父创建

            // The garrison button is always offered on an ally tile.
            mZhuJun = CreateButton(RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);

            //和平时期自动驻收按钮隐藏
            if (API.DataService.StateRunning<Civilization.GameLogic.Service.WorldTrendDataService>())
            {
                var dataservice = API.DataService.Get<Civilization.GameLogic.Service.WorldTrendDataService>();
                // Unlike SubCityStyle, auto-garrison here requires the service to be running and
                // not in a peace world. If the service is not running, no auto-garrison button is
                // created.
                if (dataservice != null && !dataservice.InPeaceWorld())
                {
                    mAutoZhuShou = CreateButton(RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
                }
            }

            // The training button requires a resource type in the enum range ResourceField through
            // ResourceMountain, at level 2 or higher. For example, a level-1 field gets none,
            // while a level-2 mountain gets one.
            if (mnResType >= (int) WorldTileExIdx.ResourceField && mnResType <= (int) WorldTileExIdx.ResourceMountain && mnResLv >= 2)
            {
                // The returned button is not stored, so later code has no field to reach it
                // through.
                CreateButton(RedeployButtonStyle.YanLian, mParent.OnClickTrain);
            }

            SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }

    public class TileEnemyStyle : TileNoneStyle
    {
        /// <summary>
        /// Marks this style as Tile_Enemy. It offers exactly the unowned-tile buttons that
        /// TileNoneStyle creates.
        /// </summary>
        public TileEnemyStyle(RedeployPanel parent, GameObject template, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Tile_Enemy;
        }
    }

    /// <summary>
    /// 铜矿 银矿 铁矿 石矿
    /// </summary>
    public class TileMineStyle : RedeployStyle
    {
        private Button mZhuJun;
        private Button mSaoDang;
        private Button mAutoSaoDang;
        private Button mAbandon;
        private Button mNewPersonal;
        protected Button mAutoZhuShou;
        protected Button mCaiJiBtn;
        protected Button mYanLianBtn;

        public TileMineStyle(RedeployPanel parent, GameObject template, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            // Marks this style as Tile_Mine for the panel.
            showType = RedeployPanel.ShowButtonType.Tile_Mine;
        }

        override public void Create(VarStore varStore)
        {
            base.Create(varStore);

            // Abandon and unabandon messages on the map channel switch the abandon button. Hide
            // unregisters this callback.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnChangeAbandonButton);

            if (API.DataService.StateRunning<Civilization.GameLogic.Service.WorldTrendDataService>())
            {
                var dataService = API.DataService.Get<Civilization.GameLogic.Service.WorldTrendDataService>();

                // In a peace world, ShowButton(false) runs and the early return skips the second
                // call. Each path therefore builds the buttons exactly once.
                if (dataService != null && dataService.InPeaceWorld())
                {
                    ShowButton(false);
                    return;
                }
            }

            ShowButton(true);
        }

        /// <summary>
        /// //是否显示部分按钮
        /// </summary>
        /// <param name="flag"></param>
        private void ShowButton(bool flag)
        {

            // Auto-sweep is shown when the game config entry parses to 1 (unparseable text counts
            // as 0) or the local setting is on. If the config serializer is null, the local
            // setting is not consulted either.
            bool bOpenAutoSaoDang = false;
            var Xml = API.Serial.GetXmlSerializer<Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfoSer>();
            Civilization.Lanuch.Serializer.GameConfigSerializer serializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.GameConfigSerializer>();
            if (serializer != null)
            {
                if (API.Tools.IntParse(serializer.GetGameConfigById("OpenAutoSaoDang"), 0) == 1 || API.Setting.OpenAutoSaoDang)
                {
                    bOpenAutoSaoDang = true;
                }
            }
            if (bOpenAutoSaoDang)
            {
                mAutoSaoDang = CreateButton(RedeployButtonStyle.AutoSaoDang, mParent.OnClickAutoSaoDang);
            }

            mSaoDang = CreateButton(RedeployButtonStyle.SaoDang, mParent.OnClickSaoDang);
            mZhuJun = CreateButton(RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);

            // In a peace world, both auto-garrison and the new-personalization button are left
            // out.
            if (flag)
            {
                mAutoZhuShou = CreateButton(RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);

                //如果在配置表里则能新个人化
                if (null != Xml && Xml.ContainsResType(mnResType, mnResLv))
                {
                    mNewPersonal = CreateButton(RedeployButtonStyle.NewPersonal, OnClickNewPersonal);
                }
            }

            // A role with GM flag 1 gets the new-personalization button whatever the peace state
            // or table contents.
            if (API.Role.PbGMFlag == 1)
            {
                mNewPersonal = CreateButton(RedeployButtonStyle.NewPersonal, OnClickNewPersonal);
            }

            // The abandon button starts in the state the parent reports. Later server messages
            // swap it through OnChangeAbandonButton.
            if (mParent.bAbandonWityTile())
            {
                mAbandon = CreateButton(RedeployButtonStyle.CancelAbandon, OnClickCancelAbandon);
            }
            else
            {
                mAbandon = CreateButton(RedeployButtonStyle.Abandon, OnClickAbandon);
            }

            // This is the same type and level gate as in TileAllyStyle, but an own tile gets both
            // the gather and the training buttons.
            if (mnResType >= (int) WorldTileExIdx.ResourceField && mnResType <= (int) WorldTileExIdx.ResourceMountain && mnResLv >= 2)
            {
                mCaiJiBtn = CreateButton(RedeployButtonStyle.CaiJi, mParent.OnClickCaiJi);
                mYanLianBtn = CreateButton(RedeployButtonStyle.YanLian, mParent.OnClickTrain);
            }

            SetPostion();
        }

        //放弃地块回调
        private void OnChangeAbandonButton(VarStore args)
        {
            // The operation type sits at slot 2. AT_ABANDON restores the Abandon style,
            // AT_UNABANDON shows CancelAbandon, and other types are ignored.
            var index = 2;
            var operateType = args.GetInt(index++);

            switch (operateType)
            {
                case (int) GUILD_TILE_ADDRESS.AT_ABANDON:
                    // Both cases reuse mAbandon, so the single button object is updated in place
                    // rather than duplicated.
                    UpdateButton(RedeployButtonStyle.Abandon, OnClickAbandon, mAbandon);
                    break;
                case (int) GUILD_TILE_ADDRESS.AT_UNABANDON:
                    UpdateButton(RedeployButtonStyle.CancelAbandon, OnClickCancelAbandon, mAbandon);
                    break;
            }
        }

        private void OnClickAbandon()
        {
            // The parent action runs only when API.ButtonCool.Click accepts this click for the
            // button's gameObject. That entry is keyed on mAbandon, which is why Hide removes it.
            if (API.ButtonCool.Click(mAbandon.gameObject, 1))
                mParent.OnClickAbandonTile();
        }

        private void OnClickNewPersonal()
        {
            // New-personalization uses the same ButtonCool gate, keyed on its own button object.
            if (API.ButtonCool.Click(mNewPersonal.gameObject, 1))
                mParent.OnClickNewPersonal();
        }

        private void OnClickCancelAbandon()
        {
            // Cancel-abandon shares mAbandon's ButtonCool entry with the abandon action, because
            // both use the same button.
            if (API.ButtonCool.Click(mAbandon.gameObject, 1))
                mParent.OnClickCancelAbandonTile();
        }

        public override void Hide()
        {
            // The ButtonCool entry is removed only if the abandon button was created.
            if (mAbandon != null)
            {
                API.ButtonCool.Remove(mAbandon.gameObject);
            }

            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnChangeAbandonButton);

            base.Hide();
        }
    }

    public class TileNoneStyle : RedeployStyle
    {
        protected Button mSearchTreasureBtn;
        protected Button mSecretsBtn;
        protected Button mAddressBtn;
        protected Button mProbeBtn;
        protected Button mSouXunBtn;
        protected Button mDaLaoBtn;

        public TileNoneStyle(RedeployPanel parent, GameObject template, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            // Marks this style as Tile_None. The subclasses TileEnemyStyle and WonderStyle
            // overwrite this value in their own constructors.
            showType = RedeployPanel.ShowButtonType.Tile_None;
        }

        override public void Create(VarStore varStore)
        {
            base.Create(varStore);

            // buildInfo stays null when varStore is null. The unowned-tile block below then
            // depends only on mTileInfo.
            WorldBuildInfo buildInfo = null;
            if (varStore != null)
            {
                // The world build lookup takes the coordinates cast to ushort.
                buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDatax, (ushort)mnDatay);
                if (buildInfo != null)
                {
                    // City types from CT_YANJUN up to, but not including, CT_ALLIANCE_PROTOSCENIUM
                    // always get the battle and group-attack buttons.
                    if(buildInfo.CityType >= World.CITY_TYPE.CT_YANJUN && buildInfo.CityType < World.CITY_TYPE.CT_ALLIANCE_PROTOSCENIUM)
                    {
                        mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
                        adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
                    }else
                    {
                        // The empty statement means special or protected cities get no attack
                        // buttons. Every other building gets them.
                        if(buildInfo.bSpecialSCity || buildInfo.bProtectSCity)
                            ;
                        else
                        {
                            mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
                            adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
                        }                        
                    }
                }
                else
                {
                    //浅海 海
                    if (mLayerType == LayerSetting.TypeEnum.Water || mLayerType == LayerSetting.TypeEnum.ShallowSea)
                    {
                        // Sea tiles get attack buttons only above level 1. A level-1 sea tile may
                        // instead get salvage below.
                        if (mnResLv > 1)
                        {
                            mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
                            adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
                        }                            
                    }
                    else
                    {
                        mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
                        adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
                    }
                }
            }
            else
            {
                // Without a VarStore, the battle and group-attack buttons are always offered.
                mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
                adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
            }

            
            // The following buttons apply only to tiles with no building, known tile info and no
            // owner.
            if (buildInfo == null && mTileInfo!= null && mTileInfo.Adscription == TileAds.GRID_BELONG_NULL)
            {
                int nProvinceId = WorldMapManager.Instance.GetRegionProvinceId(mnRegionId);
                // Integer division keeps the thousands part. For example, 31005/1000 is 31, which
                // makes npro_none false, while 12005 gives 12, which makes it true.
                bool npro_none = (nProvinceId / 1000 != 31);

                //海
                if (mLayerType == LayerSetting.TypeEnum.Water || mLayerType == LayerSetting.TypeEnum.ShallowSea)
                {
                    // Salvage needs a level-1 sea tile whose province is outside the 31 group.
                    if (npro_none && mnResLv == 1)
                    {
                        mDaLaoBtn = CreateButton(RedeployButtonStyle.DaLao, mParent.OnClickSalvage);
                    }
                }

                // Search is offered only on land layers. Shallow sea, water, lake, river and None
                // are all excluded.
                if (mLayerType != LayerSetting.TypeEnum.ShallowSea && mLayerType != LayerSetting.TypeEnum.Water && mLayerType != LayerSetting.TypeEnum.Lake && mLayerType != LayerSetting.TypeEnum.None && mLayerType != LayerSetting.TypeEnum.River)
                {
                    mSouXunBtn = CreateButton(RedeployButtonStyle.SouXun, mParent.OnClickSearch);

                    // Level-1 land tiles also get secrets, treasure search and addressing, but
                    // only while the WorldSingularity activity is open.
                    if (mnResLv == 1 && Service.OperationActivityService.OpenDynamicFun(ACT_DYNAMIC_TYPE.WorldSingularity))
                    {
                        mSecretsBtn = CreateButton(RedeployButtonStyle.Secrets, mParent.OnClickSecrets);
                        mSearchTreasureBtn = CreateButton(RedeployButtonStyle.SearchTreasure, mParent.OnClickSearchTreasure);
                        mAddressBtn = CreateButton(RedeployButtonStyle.Address, mParent.OnClickAddressing);
                    }
                }

                //探索撬矿按钮
                if (WorldMapManager.Instance.FogNeedExplore(mnDatax, mnDatay) && Service.OperationActivityService.OpenDynamicFun(ACT_DYNAMIC_TYPE.WorldSingularity))
                {
                    // Probe depends on fog exploration at these coordinates and on the same
                    // activity, whatever the layer type.
                    mProbeBtn = CreateButton(RedeployButtonStyle.Probe, mParent.OnClickProbe);
                }
            }

            if (API.Role.PbGMFlag == 1)
            {
                // GM roles get the new-personalization button on unowned tiles too. Its return
                // value is not stored.
                CreateButton(RedeployButtonStyle.NewPersonal, mParent.OnClickNewPersonal);
            }

            // Layout runs last, after all conditional buttons exist.
            SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }

    /// <summary>
    /// 奇迹按钮
    /// </summary>
    public class WonderStyle : TileNoneStyle
    {
        protected Button mZhuJun;
        protected Button mYunShu;
        protected Button mBtnAutoExpedition;

        public WonderStyle(RedeployPanel parent, GameObject button, Civilization.Lanuch.Serializer.RedeployButtonSerializer Ser) : base(parent, button, Ser)
        {
            // Marks this style as Wonder, replacing the Tile_None set by the base constructor.
            showType = RedeployPanel.ShowButtonType.Wonder;
        }

        override public void Create(VarStore varStore)
        {
            // The base Create adds the unowned-tile buttons, such as the attack buttons, and lays
            // them out before this class adds anything.
            base.Create(varStore);

            SetPostion();
            // Auto-expedition is offered only when mBuildInfo exists and has no alliance name.
            if (mBuildInfo != null && string.IsNullOrEmpty(mBuildInfo.AllianceName))
            {
                mBtnAutoExpedition = CreateButton(RedeployButtonStyle.AutoExpedition, mParent.OnClickAutoExpedition);
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
