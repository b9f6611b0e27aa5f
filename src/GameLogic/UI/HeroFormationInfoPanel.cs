/*
 * Shows one formation's name, descriptions, picture and up to five station slots for a general,
 * and lets the player open FormationUpgradeSubPanel to pick another formation. OnShow fills the
 * view. The upgrade button hides the FormationShow area and opens the sub panel with the formation
 * ID and the general. A selection in the sub panel redraws the text and slots here. Switch and
 * reset events are passed on to this panel's listeners, and they and the sub panel's close all end
 * by dispatching UIEVENT_CLOSE.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HeroFormationInfoPanel : IPanel
    {
        /// <summary>
        /// Five fixed station slots; ShowFormationInfo shows as many of them as the formation has
        /// nodes.
        /// </summary>
        private GameObject[] mPairs;
        private CText mTitle;
        private CRawImage mPhoto;
        private CText mDesc;
        private CText mEffectDesc;
        private CText mRequireDesc;
        private Button mBtnClose;
        private CButton mUpgradeBtn;  //升级阵法

        private FormationShow mFormationShow;
        private GameObject mFormationUpgradeObj;
        private FormationUpgradeSubPanel mFormationUpgradeSubPanel;  //升级阵法
        private DFormationInfo mFormationInfo;
        private General mGeneral;
        public HeroFormationInfoPanel() : base("HeroFormationInfoPanel", true)
        { }

        public override void OnStart()
        {
            mPairs = new GameObject[5];
            mPairs[0] = GetChild("bottom/pair0");
            mPairs[1] = GetChild("bottom/pair1");
            mPairs[2] = GetChild("bottom/pair2");
            mPairs[3] = GetChild("bottom/pair3");
            mPairs[4] = GetChild("bottom/pair4");

            mTitle = GetChild<CText>("Title");
            mPhoto = GetChild<CRawImage>("Photo");
            mDesc = GetChild<CText>("Desc");
            mEffectDesc = GetChild<CText>("EffectDesc");
            mRequireDesc = GetChild<CText>("RequireDesc");
            mBtnClose = GetChild<Button>("BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mUpgradeBtn = GetChild<CButton>("FormationShow/UpgradeBtn");
            mUpgradeBtn.onClick.AddListener(OnClickUpgrade);

            // An existing FormationShow component is reused, otherwise one is added, and Init runs
            // in both cases.
            GameObject formationObj = GetChild("FormationShow");
            if (formationObj != null)
            {
                mFormationShow = formationObj.GetComponent<FormationShow>();
                if (mFormationShow == null)
                {
                    mFormationShow = formationObj.AddComponent<FormationShow>();
                }
                mFormationShow.Init();
            }


            mFormationUpgradeObj = GetChild("FormationList");
            mFormationUpgradeSubPanel = new FormationUpgradeSubPanel(mFormationUpgradeObj);
            if (mFormationUpgradeObj != null)
            {
                mFormationUpgradeObj.SetActive(false);
            }
            // Subscribes to the sub panel's selection, close, switch and reset events, each
            // handled below.
            mFormationUpgradeSubPanel.AddEventListener(FormationUpgradeSubPanel.FormationCellClass.SEL_FORMATION, OnSelUpgradeFormation);
            mFormationUpgradeSubPanel.AddEventListener(FormationUpgradeSubPanel.OnCloseFormationUp, OnClickCloseFormationUpgrade);
            mFormationUpgradeSubPanel.AddEventListener(FormationUpgradeSubPanel.OnSwitchFormation, OnSwitchFormation);
            mFormationUpgradeSubPanel.AddEventListener(FormationUpgradeSubPanel.OnResetFormation, OnResetFormationHandler);
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(null);
            // The formation and the general are read by two parameterless GetObject calls, in that
            // order. Only a DFormationInfo result fills the view.
            mFormationInfo = varStore.GetObject() as DFormationInfo;
            mGeneral = varStore.GetObject() as General;
            if (mFormationInfo != null)
            {
                if (mFormationShow != null)
                {
                    mFormationShow.gameObject.SetActive(true);
                    mFormationShow.ShowFormationInfo(mFormationInfo);
                }
                ShowFormationInfo(mFormationInfo);
            }
        }

        private void ShowFormationInfo(DFormationInfo formationInfo)
        {
            mTitle.text = API.Text.GetUIString(formationInfo.Name);
            mDesc.text = API.Text.GetUIString(formationInfo.Desc);
            mEffectDesc.text = API.Text.GetUIString(formationInfo.Effect);
            mRequireDesc.text = API.Text.GetUIString(formationInfo.Require);
            API.UITools.SetRawImage(mPhoto, ResourceDefine.FormationPath, formationInfo.TextureName, "default", false, null);

            // The upgrade button appears only for formations with CanSwitchFormation equal to 1
            // and a general of level 61 or more, so level 60 hides it. mGeneral must be set before
            // this runs.
            mUpgradeBtn.gameObject.SetActive(formationInfo.CanSwitchFormation == 1 && mGeneral.nLevel >= 61);
            //pair
            if (formationInfo.Arrays != null)
            {
                DFormationInfo.NodeInfo[] NodeInfos = formationInfo.Arrays;
                // Example: three nodes show slots 0 to 2 and hide slots 3 and 4, and nodes beyond
                // the fifth are not shown. With no Arrays, the slots keep their previous state.
                for (int i = 0; i < mPairs.Length; i++)
                {
                    if (i < NodeInfos.Length)
                    {
                        DFormationInfo.NodeInfo pointInfo = NodeInfos[i];
                        mPairs[i].SetActive(true);
                        SetPairInfo(mPairs[i], pointInfo, pointInfo.SoldierType);
                    }
                    else
                    {
                        mPairs[i].SetActive(false);
                    }
                }
            }
        }

        void SetPairInfo(GameObject parent, DFormationInfo.NodeInfo point, string soldierType)
        {
            CText text = API.UITools.GetChild<CText>("Text", parent);
            text.text = API.Text.GetUIString(point.StationName);

            CImage icon = API.UITools.GetChild<CImage>("Icon", parent);
            // An empty soldier type leaves the icon's previous sprite. Otherwise the sprite name
            // is SoldierType_ followed by the type, and the icon is resized to that sprite.
            if (soldierType != string.Empty)
            {
                icon.ChangeSprite(API.StringHelper.StringBuilder("SoldierType_", soldierType));
                icon.SetNativeSize();
            }

        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The sub panel is destroyed first, then the close listener is removed and
            // FormationShow is destroyed, before the base cleanup.
            if (mFormationUpgradeSubPanel != null)
            {
                mFormationUpgradeSubPanel.OnDestroy();
                mFormationUpgradeSubPanel = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if(mFormationShow != null)
            {
                mFormationShow.OnDestroy();
            }
            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnClickUpgrade()
        {
            mFormationShow.gameObject.SetActive(false);
            mFormationUpgradeObj.SetActive(true);
            VarStore store = VarStore.CreateVarStore();
            // The store holds the ID as int slot 0 and the general as object slot 1, which is the
            // order FormationUpgradeSubPanel.Open reads.
            store.AddInt(mFormationInfo.ID);
            store.AddObject(mGeneral);
            mFormationUpgradeSubPanel.Open(store);
        }

        void OnSelUpgradeFormation(BubbleEventBase bEvent)
        {
            // Passes the selection on to this panel's listeners first, then redraws the text and
            // slots for it. mFormationInfo is not replaced, so it still holds the formation given
            // to OnShow.
            DispatchEvent(bEvent);
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null) return;

            DFormationInfo formationInfo = uiEvent.data.GetObject(0) as DFormationInfo;
            if(formationInfo != null)
            {
                ShowFormationInfo(formationInfo);
            }
        }

        void OnClickCloseFormationUpgrade(BubbleEventBase bEvent)
        {
            // Closing the formation list closes this whole panel.
            OnClickBtnCloseHandler();
        }

        void OnSwitchFormation(BubbleEventBase bEvent)
        {
            // Forwards the event, which carries the formation ID as int slot 0, and then closes.
            // The sub panel dispatches OnCloseFormationUp right after this, so
            // OnClickCloseFormationUpgrade also runs.
            DispatchEvent(bEvent);
            OnClickBtnCloseHandler();
        }

        void OnResetFormationHandler(BubbleEventBase bEvent)
        {
            // Same handling as OnSwitchFormation, here for a reset.
            DispatchEvent(bEvent);
            OnClickBtnCloseHandler();
        }
    }
}
