/*
 * Shows a confirmation panel for advancing a hero card by one stage. It compares the hero's
 * current card and stats with a preview of the next stage, shows the material hero card and the
 * money the advance costs, and raises events to confirm or to show where materials come from.
 * OnStart binds widgets and button listeners once. OnShow takes the General from the VarStore and
 * calls Update, which fills the before and after hero items and the material line, then calls
 * ShowAttr for the cost and stat gains. The confirm handler checks and sends the material id and
 * count that Update cached, so Update must run before confirming.
 */
using UnityEngine;
using UnityEngine.UI;

using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.UI
{
    public class HeroCardAdvancePanel : IPanel
    {
        //确认突破事件
        public const int SURE_ADVANCE = 1001;

        //获取途径
        public const int GET_WAY = 1002;

        // 属性改变情况
        private CText mTextBerforeAttackValue;
        /// <summary>
        /// Each stat row and the talent row has a before and an after text. ShowAttr writes both,
        /// and the after text includes the gain.
        /// </summary>
        private CText mTextAfterAttackValue;
        private CText mTextBerforeDefenseValue;
        private CText mTextAfterDefenseValue;
        private CText mTextBerforeCommandValue;
        private CText mTextAfterCommandValue;
        private CText mTextBeforeDomesticValue;
        private CText mTextAfterDomesticValue;
        private CText mTalentBeforePointsCount;
        private CText mTalentAfterPointsCount;
        private Button mBtnSure;

        //消耗
        private CText mExpendName;
        private CText mExpendNum;
        private CText mTextCost;
        private Button mBtnBack;
        private Button mBtnCannel;
        private Button mBtnGetWay;
        private CButton mBtnMask;

        /// <summary>
        /// Hero card views taken from the shared pool on the first Update and reused after that;
        /// OnDestroy pushes them back.
        /// </summary>
        private HeroItem mBeforeHeroItem;
        private HeroItem mAfterHeroItem;

        /// <summary>
        /// The hero being advanced, set in OnShow. While it is null, Update and the tips button do
        /// nothing.
        /// </summary>
        private General mGeneral;
        /// <summary>
        /// Material hero id and the player's count of it. Update refreshes them and the confirm
        /// handler reads them.
        /// </summary>
        private string mMaterialId;
        private int mMatCount;
        CRawImage mTalentTreeType;

        public HeroCardAdvancePanel() :
            base("HeroCardAdvancePanel", true)
        {
        }

        public override void OnStart()
        {
            // The talent row icon is set to the TalentTreeType1 image, with default as the
            // fallback name. This step is skipped when the prefab lacks that child.
            mTalentTreeType = GetChild<CRawImage>("HeroCompare/PropChange/Talent/imgAbility");

            if (mTalentTreeType != null)
            {
                API.UITools.SetRawImage(mTalentTreeType, ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType1"
                    , "default", false);
            }
            mTextBerforeAttackValue = GetChild<CText>("HeroCompare/PropChange/Attack/textBeforeValue");
            mTextAfterAttackValue = GetChild<CText>("HeroCompare/PropChange/Attack/textAfterValue");
            mTextBerforeDefenseValue = GetChild<CText>("HeroCompare/PropChange/Defense/textBeforeValue");
            mTextAfterDefenseValue = GetChild<CText>("HeroCompare/PropChange/Defense/textAfterValue");
            mTextBerforeCommandValue = GetChild<CText>("HeroCompare/PropChange/Command/textBeforeValue");
            mTextAfterCommandValue = GetChild<CText>("HeroCompare/PropChange/Command/textAfterValue");
            mTextBeforeDomesticValue = GetChild<CText>("HeroCompare/PropChange/Domestic/textBeforeValue");
            mTextAfterDomesticValue = GetChild<CText>("HeroCompare/PropChange/Domestic/textAfterValue");
            mTalentBeforePointsCount = GetChild<CText>("HeroCompare/PropChange/Talent/textBeforeValue");
            mTalentAfterPointsCount = GetChild<CText>("HeroCompare/PropChange/Talent/textAfterValue");

            mBtnSure = GetChild<Button>("BtnSure");
            // Sure, Back, Cannel and the tips button are dereferenced without checks, so the
            // prefab must contain them. Mask is optional; when present it closes the panel the
            // same way Back does.
            mBtnSure.onClick.AddListener(OnClickBtnSureHandler);

            mBtnBack = GetChild<Button>("BtnBack");
            mBtnBack.onClick.AddListener(OnClickBtnBackHandler);

            mBtnMask = GetChild<CButton>("Mask");
            if (mBtnMask != null)
            {
                mBtnMask.onClick.AddListener(OnClickBtnBackHandler);
            }

            mBtnCannel = GetChild<Button>("BtnCannel");
            mBtnCannel.onClick.AddListener(OnClickBtnCannelHandler);

            mBtnGetWay = GetChild<Button>("tips/Btn");
            mBtnGetWay.onClick.AddListener(OnClickBtnGetWayHandler);

            mExpendName = GetChild<CText>("ExpendName");
            mExpendNum = GetChild<CText>("ExpendNum");
            mTextCost = GetChild<CText>("CostName");
        }

        private void OnClickBtnBackHandler()
        {
            // Back, Cannel and the mask all close the panel by raising the generic close event
            // with no payload.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickBtnCannelHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // The VarStore object must be a General. Any other type becomes null through the as
            // cast, and Update then leaves every widget unchanged.
            mGeneral = varStore.GetObject() as General;

            this.Update();
        }

        public void Update()
        {
            if (mGeneral != null)
            {
                // Preview one stage higher, built by incrementing nStage on the object Clone
                // returns. It is used only for the after hero item; the before item and ShowAttr
                // read mGeneral.
                General ntestGeneral = mGeneral.Clone();
                ntestGeneral.nStage++;

                // A hero item is popped only while its field is still null, so repeated Update
                // calls reuse the same two views. A missing parent leaves the view null, and its
                // SetData is then skipped.
                if (mBeforeHeroItem == null)
                {
                    GameObject itemBeforeParent = GetChild("HeroCompare/Before/HeroItem");
                    if (itemBeforeParent != null)
                    {
                        mBeforeHeroItem = API.CommonUI.PopHeroItem(itemBeforeParent.transform);
                    }
                }
                if (mAfterHeroItem == null)
                {
                    GameObject itemAfterParent = GetChild("HeroCompare/After/HeroItem");
                    if (itemAfterParent != null)
                    {
                        mAfterHeroItem = API.CommonUI.PopHeroItem(itemAfterParent.transform);
                    }
                }
                if (mBeforeHeroItem != null)
                {
                    mBeforeHeroItem.SetData(mGeneral);
                }
                if (mAfterHeroItem != null)
                {
                    mAfterHeroItem.SetData(ntestGeneral);
                }

                // Reset before the lookup. A hero with no material entry, or a missing
                // HeroManager, then leaves confirm blocked instead of keeping values from an
                // earlier hero.
                mMaterialId = null;
                mMatCount = 0;
                if (HeroManager.Instance != null)
                {
                    Civilization.Lanuch.Serializer.HeroInfo expendHero = HeroManager.Instance.GetHeroUpMatByHeroId(mGeneral.strID);
                    if (expendHero != null)
                    {
                        int nHeroEvoStage = DSerMgr.Ins.GetHeroEvoStage(expendHero.ID);
                        string heroEvoName = API.Text.GetNameString("Upgrade3001");
                        // The material hero's evolution stage picks the name suffix: 2 uses
                        // Upgrade87025, 1 uses Upgrade7025, and 0 or any other value uses
                        // Upgrade3001.
                        switch (nHeroEvoStage)
                        {
                            case 2:
                                heroEvoName = API.Text.GetNameString("Upgrade87025");
                                break;
                            case 1:
                                heroEvoName = API.Text.GetNameString("Upgrade7025");
                                break;
                            case 0: default:
                                heroEvoName = API.Text.GetNameString("Upgrade3001");
                                break;
                        }
                        mMaterialId = expendHero.ID;
                        // The material label is the material hero's suit name followed by the
                        // stage suffix.
                        mExpendName.text = API.StringHelper.StringBuilder(API.Text.GetNameString("HeroSuit_" + expendHero.CharacterSuitID), heroEvoName);
                        // mMatCount is cached for the confirm handler, which refuses to dispatch
                        // when it is 0. If no material hero is found, it stays at the 0 set
                        // above.
                        mMatCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(expendHero.ID);

                        if (mMatCount > 0)
                        {
                            this.mExpendNum.color = Color.green;
                        }
                        else
                        {
                            this.mExpendNum.color = Color.red;
                        }
                        // The advance takes one card, so the count reads as 1/owned. For example,
                        // 3 owned shows 1/3 in green and 0 owned shows 1/0 in red.
                        mExpendNum.text = API.StringHelper.StringBuilder("1/", API.Tools.CurrencyToString(mMatCount, false));
                    }
                }

                // Runs even when no material hero was found, so cost and stats still refresh.
                ShowAttr();
            }
        }

        private void ShowAttr()
        {
            int nowStage = mGeneral.nStage;
            // nextStage is capped at nColor. With nStage 2 and nColor 5 it is 3. With nStage 5 and
            // nColor 5 it stays 5, so each stat gain below is multiplied by zero.
            int nextStage = mGeneral.nStage >= mGeneral.nColor ? mGeneral.nStage : mGeneral.nStage + 1;

            Civilization.Lanuch.Serializer.HeroSerializer heroSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroSerializer>();
            Civilization.Lanuch.Serializer.HeroPointSerializer heroPointSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroPointSerializer>();
            Civilization.Lanuch.Serializer.PropAffectSerializer propAffectSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.PropAffectSerializer>();
            Civilization.Lanuch.Serializer.HeroStageSerializer heroStageSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroStageSerializer>();
            Civilization.Lanuch.Serializer.HeroMoneySerializer heroMoneySer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroMoneySerializer>();

            if (heroStageSer != null && heroMoneySer != null)
            {
                // Cost and stat texts are filled only when the stage row for nStage + 1 and its
                // money row both exist. Otherwise all these widgets keep what they showed before.
                Civilization.Lanuch.Serializer.HeroStageInfo info = heroStageSer.GetHeroStageInfo(mGeneral.strID, mGeneral.nStage + 1);
                if (info != null)
                {
                    Civilization.Lanuch.Serializer.II_ItemInfo moneyInfo = heroMoneySer.GetHeroMoney(info.ConsumeMoney, mGeneral.nColor);
                    if (moneyInfo != null)
                    {
                        // Player money stays 0 unless CapitalService is running and the money type
                        // is 1 (copper) or 2 (silver). Any other type therefore shows as
                        // unaffordable whenever its price is above 0.
                        long playerMoney = 0;
                        if (API.DataService.StateRunning<CapitalService>())
                        {
                            CapitalService capitalservice = API.DataService.Get<CapitalService>();
                            if (capitalservice != null)
                            {
                                if (moneyInfo.ItemName == 1)
                                {
                                    playerMoney = capitalservice.Copprer;
                                }
                                else if (moneyInfo.ItemName == 2)
                                {
                                    playerMoney = capitalservice.Silver;
                                }
                            }
                        }

                        // Green when the price is at most the balance. A price of 500 against 800
                        // silver shows 500/800 in green.
                        if (moneyInfo.ItemVaule <= playerMoney)
                        {
                            mTextCost.color = Color.green;
                        }
                        else
                        {
                            mTextCost.color = Color.red;
                        }

                        mTextCost.text = API.StringHelper.StringBuilder(
                            API.Tools.CurrencyToString(moneyInfo.ItemVaule, false),
                            "/",
                            API.Tools.CurrencyToString(playerMoney, false));

                        // Before values are floored, so an Attack of 120.7 shows 120.
                        mTextBerforeAttackValue.text = Mathf.FloorToInt(mGeneral.Attack).ToString();
                        mTextBerforeDefenseValue.text = Mathf.FloorToInt(mGeneral.Defense).ToString();
                        mTextBerforeCommandValue.text = Mathf.FloorToInt(mGeneral.Develop).ToString();
                        mTextBeforeDomesticValue.text = Mathf.FloorToInt(mGeneral.Policy).ToString();

                        if (propAffectSer != null && heroPointSer != null && heroSer != null)
                        {
                            Civilization.Lanuch.Serializer.HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(mGeneral.strID);
                            // The BreakLimit effect row for nextStage names a hero-point row. That
                            // row's SuperPoint or NormalPoint, chosen by the hero's SuperCard
                            // flag, is the talent gain.
                            Civilization.Lanuch.Serializer.PropAffectInfo attrInfo = propAffectSer.GetPropAffectTypeType(DungeonEffectType.BreakLimit, nextStage);
                            if (attrInfo != null && heroInfo != null)
                            {
                                Civilization.Lanuch.Serializer.HeroPointInfo pointInfo = heroPointSer.Get(attrInfo.Output);
                                if (pointInfo != null)
                                {
                                    int point = 0;
                                    if (heroInfo.SuperCard == 1)
                                    {
                                        point = pointInfo.SuperPoint;
                                    }
                                    else
                                    {
                                        point = pointInfo.NormalPoint;
                                    }
                                    mTalentBeforePointsCount.text = mGeneral.AllTalentPoint.ToString();
                                    // The after text is the new total followed by the gain
                                    // formatted with UIHeroBoardPanel10. With 12 points and a gain
                                    // of 3, the number part is 15.
                                    mTalentAfterPointsCount.text = API.StringHelper.StringBuilder(mGeneral.AllTalentPoint + point, API.Text.GetUIString("UIHeroBoardPanel10", point));
                                }
                            }
                            else
                            {
                                // Without the effect row or the hero row, both talent texts show
                                // the unchanged total. A missing point row instead leaves both
                                // texts as they were.
                                mTalentBeforePointsCount.text = mGeneral.AllTalentPoint.ToString();
                                mTalentAfterPointsCount.text = mGeneral.AllTalentPoint.ToString();
                            }
                        }

                        Civilization.Lanuch.Serializer.HeroPropPackSerializer propSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroPropPackSerializer>();
                        if (propSer != null)
                        {
                            // AddPropsID must parse as an integer; otherwise int.Parse throws and
                            // no after stats are written.
                            Civilization.Lanuch.Serializer.HeroPropPackInfo proc = propSer.GetPackInfo(int.Parse(info.AddPropsID));
                            if (proc != null && proc.PropList != null)
                            {
                                for (int i = 0; i < proc.PropList.Count; i++)
                                {
                                    // Each known prop name sets one after stat to the current
                                    // value plus (nextStage - nowStage) times its pack value,
                                    // floored. Attack 120.7, a one-stage step and AtkAdd 15 give
                                    // 135. After stats with no entry in the pack keep their
                                    // previous text.
                                    switch (proc.PropList[i].PropName)
                                    {
                                        case "AtkAdd":
                                            mTextAfterAttackValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(mGeneral.Attack + (nextStage - nowStage) * proc.PropList[i].PropVaule).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", proc.PropList[i].PropVaule.ToString()));
                                            break;
                                        case "DefAdd":
                                            mTextAfterDefenseValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(mGeneral.Defense + (nextStage - nowStage) * proc.PropList[i].PropVaule).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", proc.PropList[i].PropVaule.ToString()));
                                            break;
                                        case "DevelopAdd":
                                            mTextAfterCommandValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(mGeneral.Develop + (nextStage - nowStage) * proc.PropList[i].PropVaule).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", proc.PropList[i].PropVaule.ToString()));
                                            break;
                                        case "PolicyAdd":
                                            mTextAfterDomesticValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(mGeneral.Policy + (nextStage - nowStage) * proc.PropList[i].PropVaule).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", proc.PropList[i].PropVaule.ToString()));
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            heroStageSer = null;
            propAffectSer = null;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Hero items go back to the pool and their fields are cleared.
            if (mBeforeHeroItem != null)
            {
                API.CommonUI.PushHeroItem(mBeforeHeroItem);
                mBeforeHeroItem = null;
            }
            if (mAfterHeroItem != null)
            {
                API.CommonUI.PushHeroItem(mAfterHeroItem);
                mAfterHeroItem = null;
            }
            // Each listener is removed with the same method it was added with; for Mask that is
            // OnClickBtnBackHandler.
            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveListener(OnClickBtnSureHandler);
                mBtnSure = null;
            }
            if (mBtnBack != null)
            {
                mBtnBack.onClick.RemoveListener(OnClickBtnBackHandler);
                mBtnBack = null;
            }
            if (mBtnMask != null)
            {
                mBtnMask.onClick.RemoveListener(OnClickBtnBackHandler);
                mBtnMask = null;
            }
            if (mBtnCannel != null)
            {
                mBtnCannel.onClick.RemoveListener(OnClickBtnCannelHandler);
                mBtnCannel = null;
            }
            if (mBtnGetWay != null)
            {
                mBtnGetWay.onClick.RemoveListener(OnClickBtnGetWayHandler);
                mBtnGetWay = null;
            }
            base.OnDestroy();
        }

        private void OnClickBtnSureHandler()
        {
            // Only the cached material count gates the request. The money comparison in ShowAttr
            // only colours the cost text.
            if (mMatCount > 0)
            {
                // The payload is the hero's strUID, then the material id, then the integer 1, in
                // that order.
                VarStore store = VarStore.CreateVarStore();
                store.AddString(mGeneral.strUID);
                store.AddString(mMaterialId);
                store.AddInt(1);
                DispatchEvent(new UIEvent(SURE_ADVANCE, store));
            }
            else
            {
                // With no material, a system text message is shown and no event is raised.
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroCardAdvancePanel_LackMat"), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }

        private void OnClickBtnGetWayHandler()
        {
            // Ignored until OnShow has supplied a General.
            if (mGeneral != null)
            {
                // The payload is AcquirType.Hero as an int, followed by the General itself.
                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)AcquirType.Hero);
                store.AddObject(mGeneral);
                DispatchEvent(new UIEvent(GET_WAY, store));
            }
        }
    }
}
