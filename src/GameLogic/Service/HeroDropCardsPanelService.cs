using Civilization.Launch;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.Service
{
    public class HeroDropCardsPanelService : BaseService
    {
        #region member

        private HeroDropCardsPanel mPanel = null;
        //打开界面的地方，0：已知在主城界面，1：已知不在主城界面，-1：未知
        private int nOpenInCity;

        #endregion

        #region member property

        #endregion

        #region Public API
        public HeroDropCardsPanelService()
        { }

        #endregion

        #region Private API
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
                if (varStore == null)
                {
                    nOpenInCity = 0;
                }
                else
                {
                    nOpenInCity = varStore.GetInt(0);
                }
                mPanel = Helper.GUI.ShowPanel<HeroDropCardsPanel>(varStore);
                mPanel.AddEventListener(EventDefine.HeroCardsPanel_ShowHeroCardInfo, OnOpenHeroCardInfo);
                mPanel.AddEventListener(EventDefine.HeroCardsPanel_ShowHeroSoldier, OnOpenSoldier);
                mPanel.AddEventListener(EventDefine.HeroCardsPanel_ShowMaterInfo, OnClickMaterItem);
                if (nOpenInCity >= 0)//如果打开城主界面的话，停止掉城主界面，因为这个界面是打开在城主界面上面的
                {
                    API.UIService.Stop<MainPanelService>();
                }

                return true;
            }
            return false;
        }

        private void OnOpenSoldier(BubbleEventBase bEvent)
        {
            UIEvent eSoldier = bEvent as UIEvent;
            if (eSoldier != null)
            {
                General general = eSoldier.data.GetObject(0) as General;
                if (general != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(general.nSoldierLvType);
                    API.UIService.Open<HeroSoldierInfoPanelService>(varStore);
                }
            }
        }
        private void OnClickMaterItem(BubbleEventBase bEvent)
        {
            UIEvent eMaterItem = bEvent as UIEvent;
            if (eMaterItem != null)
            {
                General general = eMaterItem.data.GetObject(0) as General;
                if (general != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(eMaterItem.data.GetObject(0));
                    API.UIService.Open<ItemUsePanelService>(varStore);
                }
            }
        }

        void OnOpenHeroCardInfo(BubbleEventBase bEvent)
        {
            UIEvent eUICommon = bEvent as UIEvent;
            if (eUICommon == null || eUICommon.data == null)
            {
                return;
            }

            if (eUICommon.data.GetObject(0) is MaterialCard)
            {
#if UNITY_EDITOR
                Logger.Log(string.Format("[Material]-->>data:{0}", eUICommon.data.ToString()));
#endif
                API.UIService.Open<HeroCardMaterialPanelService>(eUICommon.data);
            }
            else
            {
                if (eUICommon.data != null)
                {
                    if (mPanel.TabState == HeroDropCardsPanel.TabType.HANDBOOKTAB || mPanel.TabState == HeroDropCardsPanel.TabType.PREVIEW)
                    {
                        if (eUICommon.data.GetCount() == 1)//来自图鉴或卡池预览时给一个特殊的标志
                        {
                            eUICommon.data.AddInt(2);
                        }
                    }
                }
                API.UIService.Open<NewHeroCardInfoPanelSvr>(eUICommon.data);
            }
        }

        void OnSure(VarStore var)
        {
            API.UIService.Close<HeroDropCardsPanelService>();
            WorldMapManager.Instance.QueryRangInfo(API.Role.MainCityPos.x, API.Role.MainCityPos.y, false);
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y, true, false, 0, 0);
            }
            else
            {
                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.HeroCardsPanel_ShowHeroCardInfo, OnOpenHeroCardInfo);
                mPanel.RemoveEventListener(EventDefine.HeroCardsPanel_ShowHeroSoldier, OnOpenSoldier);
                mPanel.RemoveEventListener(EventDefine.HeroCardsPanel_ShowMaterInfo, OnClickMaterItem);
                mPanel = null;
                Helper.GUI.HidePanel<HeroDropCardsPanel>();
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroDropCardsPanel>();
                if (nOpenInCity == 0)
                {
                    API.UIService.Start<MainPanelService>(null);
                }
                else if (nOpenInCity == 1)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(1);
                    API.UIService.Start<MainPanelService>(varStore);
                }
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
        #endregion
    }
}
