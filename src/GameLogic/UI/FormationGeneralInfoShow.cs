/*
 * Drives one general slot in a formation screen: a background button, a soldier-type icon, a hero
 * card created at runtime, and troop and stamina sliders. User actions are not handled here; they
 * become BubbleEvents with numeric ids (1001 card click, 1008 slot click, 1012 drop onto the slot,
 * 1013 card dropped on the scroll list) for a parent to act on. Calls must come in order: OnStart,
 * then InitDrag to create the drag logic, then InitHeroItem to hand it to the card. SetHeroItem
 * and ClearGeneral need the card's drag handler, and a global subscription keeps the shown general
 * refreshed.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Core.Net;

namespace Civilization.GameLogic.UI
{
    public class FormationGeneralInfoShow: ISubUI
    {
        private CImage mImageSoldier;
        private CText mTextSoldierPosName;
        private Button mBtnAddGeneral;
        private Slider mSliderTroops;
        private CText mTextTroops;
        private Slider mSliderPhyPower;
        private CText mSliderPhyPowerText;
        private HeroItem mHeroItem;
        private Transform mHeroParent;
        private DragHandler generalDragHandler;
        private DragHandler mHeroDrag;

        /// <summary>
        /// One drag logic instance is shared by the background's and the hero card's drag handlers.
        /// Its bCanDrag flag and the general it carries therefore apply to both.
        /// </summary>
        private GeneralCardDragLogic logic;

        public FormationGeneralInfoShow(GameObject go) 
            : base(go,0,false,false)
        {

        }

        public override void OnStart()
        {
            mImageSoldier = this.GetChild<CImage>("Type");
            mBtnAddGeneral = this.GetChild<Button>("BG");
            mTextSoldierPosName = this.GetChild<CText>("PosName");
            mHeroParent = GetChild("heroParent").transform;
            mSliderTroops = this.GetChild<Slider>("SliderTroops");
            mTextTroops= this.GetChild<CText>("SliderTroops/SliderText");
            mSliderPhyPower = this.GetChild<Slider>("SliderPhyPower");
            mSliderPhyPowerText = this.GetChild<CText>("SliderPhyPower/SliderText");
            if (mBtnAddGeneral != null)
            {
                mBtnAddGeneral.onClick.AddListener(OnClickFormationArmy);
            }
            // Subscribes to a game-wide event. Without the matching Remove in OnDestroy, the event
            // system would keep calling this object after it is destroyed.
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
        }

        public void InitDrag(CHorizontalCardLayoutGroup grop)
        {
            // Reuses the card layout group's prefab pool. Dragging starts disabled until
            // CanDrag(true) is called.
            logic = new GeneralCardDragLogic(grop.PrefabPool, grop);
            generalDragHandler = this.GetChild<DragHandler>("BG");
            logic.bCanDrag = false;
            if (generalDragHandler != null)
            {
                generalDragHandler.Logic = logic;
                generalDragHandler.Logic.AddEventListener(GeneralCardDragLogic.DROP_GENERAL, OnCreatDropCallBack);
            }
        }

        private void OnCreatDropCallBack(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null)
            {
                // Drops are forwarded only once a hero card exists, that is after InitHeroItem.
                // The drop payload is passed on unchanged as event 1012.
                if (mHeroItem != null)
                {
                    DispatchEvent(new BubbleEvent(1012, ev.data));
                }
            }
        }

        public void InitHeroItem(GameObject obj)
        {
            // Copies the given template under heroParent and resets its local transform, so it
            // sits at the parent's origin at unit scale whatever the template's own values.
            GameObject hero = GameObject.Instantiate(obj);
            hero.transform.SetParent(mHeroParent);
            hero.transform.localScale = Vector3.one;
            hero.transform.localPosition = Vector3.zero;
            hero.transform.localRotation = Quaternion.identity;
            mHeroItem = hero.GetComponent<HeroItem>();
            if (mHeroItem == null)
            {
                mHeroItem = hero.AddComponent<HeroItem>();
            }
            if (mHeroItem != null)
            {
                mHeroItem.Init(OnClickGeneralInfo);
            }
            mHeroDrag= hero.GetComponent<DragHandler>();
            // Only a card without its own DragHandler is wired to the shared logic, both drop
            // listeners and a GeneralDropHandler. The logic must already exist, so InitDrag has to
            // run first.
            if (mHeroDrag == null)
            {
                mHeroDrag = hero.AddComponent<DragHandler>();
                mHeroDrag.Logic = logic;
                mHeroDrag.Logic.AddEventListener(GeneralCardDragLogic.DROP_SCROLLL, ChangeGeneral);
                mHeroDrag.Logic.AddEventListener(GeneralCardDragLogic.DROP_GENERAL, OnCreatDropCallBack);
                logic.bCanDrag = false;
                hero.AddComponent<GeneralDropHandler>();
            }
        }

        private void OnClickGeneralInfo()
        {
            // A card without a general has nothing to inspect, so the click only logs a warning.
            if (mHeroItem == null || mHeroItem.mGeneral == null)
            {
                LogHelper.LogWarning("mHeroItem is NULL at OnClickGeneralInfo()");
                return;
            }
            VarStore data = VarStore.CreateVarStore();
            // Event 1001 carries the General object itself as the first object in the store.
            data.AddObject(mHeroItem.mGeneral);
            DispatchEvent(new BubbleEvent(1001,data));
        }

        public void CanDrag(bool bFlag)
        {
            if(logic!=null)
            {
                logic.bCanDrag=bFlag;
            }
        }

        private void ChangeGeneral(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null)
            {
                // Runs when the card is dropped on the scroll list and re-dispatches that payload
                // as 1013.
                DispatchEvent(new BubbleEvent(1013, be.data));
            }
        }

        public void SetHeroItemShow(bool bFlag)
        {
            if (mHeroItem != null)
            {
                mHeroItem.gameObject.SetActive(bFlag);
            }
            if(mSliderTroops!=null)
            {
                mSliderTroops.gameObject.SetActive(bFlag);
            }
            if(mSliderPhyPower!=null)
            {
                mSliderPhyPower.gameObject.SetActive(bFlag);
            }
            if (!bFlag)
            {
                SetTextGeneralState(string.Empty);
            }
        }

        public void SetHeroItem(General gen)
        {
            if (mHeroItem != null)
            {
                // Keeps the drag logic's general in step with the card, so a drag carries the
                // general being shown. mHeroDrag is assigned only in InitHeroItem, so that must
                // have run.
                GeneralCardDragLogic logic = mHeroDrag.Logic as GeneralCardDragLogic;
                if (logic != null)
                {
                    logic.general = gen;
                }
                mHeroItem.SetData(gen,true);
            }
            // gen must not be null: SetStamina tolerates null, but the troop fields are read
            // directly.
            SetStamina(gen);
            SetTroops(gen.nCurSoldiers,gen.nMaxSoldiers);
            UpdateGeneralState();
        }

        public void SetTroops(int nCurSoldiers,int nMaxSoldiers)
        {
            // A zero maximum leaves the slider where it was rather than dividing by zero. For 30
            // of 120 the value is 0.25. The label is updated either way.
            if(mSliderTroops!=null&&nMaxSoldiers!=0)
            {
                mSliderTroops.value = (nCurSoldiers * 1.0f) / nMaxSoldiers;
            }
            if(mTextTroops!=null)
            {
                mTextTroops.text = Civilization.GameLogic.API.Text.GetUIString("UIFacility3", nCurSoldiers, nMaxSoldiers);
            }
        }

        public void SetStamina(General general)
        {
            if(general==null)
            {
                return;
            }
            if (mSliderPhyPower != null)
            {
                // With no positive maximum the bar is shown empty. For 7 of 100 stamina, the value
                // is 0.07 and the text "7/100" is wrapped by the red format because it is below
                // 10.
                if (general.nMaxStamina > 0)
                {
                    mSliderPhyPower.value = (general.nStamina * 1.0f) / general.nMaxStamina;
                }
                else
                {
                    mSliderPhyPower.value = 0;
                }
            }
            // Current stamina is cast to int for display, while the maximum is used as is.
            string textState = API.StringHelper.StringBuilder((int)general.nStamina,"/",general.nMaxStamina);
            if (general.nStamina < 10)
            {
                textState = API.Text.GetUIString("StaticsFontColorRed2", textState);
            }
            mSliderPhyPowerText.text = textState;
        }

        public void ClearGeneral()
        {
            // Like SetHeroItem, this needs mHeroDrag from InitHeroItem. It detaches the general
            // from the drag logic before clearing the card.
            GeneralCardDragLogic logic = mHeroDrag.Logic as GeneralCardDragLogic;
            if (logic != null)
            {
                logic.general = null;
            }
            if (mHeroItem != null)
            {
                mHeroItem.ClearData();
            }
        }

        public void SetmTextSoldierPosName(string strName)
        {
            if (mTextSoldierPosName != null)
            {
                mTextSoldierPosName.text = strName;
            }
        }

        public void SetTextGeneralState(string strState)
        {
            if (mHeroItem != null)
            {
                mHeroItem.SetTextGeneralState(strState);
            }
        }
        public void UpdateGeneralState()
        {
            if (mHeroItem == null || mHeroItem.mGeneral==null)
            {
                SetTextGeneralState(string.Empty);
                return;
            }
            General gen = mHeroItem.mGeneral;
            // The weary threshold is read from game config on each call. Stamina below it gets the
            // tired status key.
            int minDrowsy = API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"));
            if (gen.nStamina < minDrowsy)
            {
                SetTextGeneralState("ArmyStaticStatus2");
            }
            else
            {
                SetTextGeneralState(string.Empty);
            }
            // End times are compared with the server clock. When either the hurt or the tired end
            // time is still ahead, the later one is shown as a countdown with its label: hurt
            // ending at 1000, tired at 1200 and server time 900 gives SetTime(300, tired label).
            // Otherwise the countdown is set to zero.
            if(gen.lHurtTime> API.GameTime.GetServerTimestamp||
                gen.lTiredToTime> API.GameTime.GetServerTimestamp)
            {
                if(gen.lHurtTime> gen.lTiredToTime)
                {
                    SetTime(gen.lHurtTime - API.GameTime.GetServerTimestamp, API.Text.GetUIString("ArmyStaticStatus3"));
                }
                else
                {
                    SetTime(gen.lTiredToTime - API.GameTime.GetServerTimestamp, API.Text.GetUIString("ArmyStaticStatus2"));
                }
            }
            else
            {
                SetTime(0,string.Empty);
            }
        }

        public void SetImageSoldier(string sprName)
        {
            if (mImageSoldier != null)
            {
                // An empty sprite name hides the icon. Otherwise the sprite is swapped and resized
                // to its native size.
                if (string.IsNullOrEmpty(sprName))
                {
                    mImageSoldier.gameObject.SetActive(false);
                }
                else
                {
                    mImageSoldier.gameObject.SetActive(true);
                    mImageSoldier.ChangeSprite(sprName);
                    mImageSoldier.SetNativeSize();
                }
            }
        }

        public void SetTime(long time,string state)
        {
            // Sets the card's state label and countdown together. With no card, nothing is shown.
            if (mHeroItem != null)
            {
                mHeroItem.SetTextGeneralState(state);
                mHeroItem.SetTime(time);
            }
        }

        private void AddSubordinate(GameObject drag,GameObject drop)
        {
            VarStore data = VarStore.CreateVarStore();
            data.AddObject(drag);
            data.AddObject(drop);
            DispatchEvent(new BubbleEvent(1011, data));
        }

        private void OnClickFormationArmy()
        {
            // The slot number is parsed from the parent object's name, so those parents must be
            // named with integers. The number is sent as event 1008.
            int nIndex = API.StringHelper.IntParse(mBtnAddGeneral.transform.parent.name);
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(nIndex);
            DispatchEvent(new BubbleEvent(1008,data));
        }

        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null)
            {
                VarStore data = oEvent.data;
                // The store is read as an int view mode at position 0 and a General at position 1.
                ViewMode viewMode = (ViewMode)data.GetInt(0);
                General general = data.GetObject(1) as General;
                if (viewMode == ViewMode.UPDATEVIEWOBJ && general != null && mHeroItem != null && mHeroItem.mGeneral != null)
                {
                    // Only an update for the same general, matched by UID, refreshes this slot.
                    // The new object then replaces the shown one through SetHeroItem.
                    if (general.strUID == mHeroItem.mGeneral.strUID)
                    {
                        SetHeroItem(general);
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
            mImageSoldier = null;
            if (mBtnAddGeneral != null)
            {
                mBtnAddGeneral.onClick.RemoveListener(OnClickFormationArmy);
                mBtnAddGeneral = null;
            }
            if (mHeroItem != null)
            {
                // The hero card created in InitHeroItem is torn down here along with its
                // reference.
                mHeroItem.Destroy();
                mHeroItem = null;
            }
            base.OnDestroy();
        }
    }
}
