/*
 * Implements a general list cell. Init gets or adds a HeroItem wired to the click handler and
 * loads a stamina bar prefab into a static field shared by all cells, then instantiates a copy
 * under this cell. SetData stores the General, renames the GameObject to its strUID, fills the
 * hero item and stamina bar, and picks one status label and countdown by priority: in an army,
 * hurt, tired, the two rally states, else blank. A click plays a sound, bubbles event 2001 with
 * the data and also sends the global OnClickGeneral event.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    //将领排列
    public class FormationLoopScrollItem : ScrollCellBase
    {
        private Button btnGeneral;

        public const int FormationLoopScrollItem_OnClick = 2001;
        #region 体力与状态
        /// <summary>
        /// Read from the "WearyValue" config, with 0 if it fails to parse; stamina at or below it
        /// counts as tired in SetData.
        /// </summary>
        private int nWearyValue;        //列表中英雄疲累值常量
        /// <summary>
        /// Static, so all cells share it. It stays null until the first load finishes, so every
        /// cell whose Init runs before then starts its own load, and each callback instantiates a
        /// bar for its own cell.
        /// </summary>
        private static GameObject mphyObj = null;   // 体力TileItem
        #endregion

        private General mGeneral;
        private HeroItem mHeroItem;
        private PhyPowerItem mPhyPowerItem;
        public override void Init()
        {   
            // Read on every Init rather than once per class.
            nWearyValue = API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"), 0);

            mHeroItem = GetComponent<HeroItem>();
            if (mHeroItem == null)
            {
                mHeroItem = gameObject.AddComponent<HeroItem>();
            }
            // The HeroItem's click is routed to OnClickGeneral.
            mHeroItem.Init(OnClickGeneral);
            if (mphyObj == null)
            {
                LogHelper.Log("Load SliderPhyPower");
                // Asset path is ResourceDefine.HeroItemPath followed by "SliderPhyPower".
                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath,"SliderPhyPower"), OnLoadPhyPower, null);
            }
            else
            {
                OnInitPhyPower();
            }
        }        

        void OnClickGeneral()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            var store = VarStore.CreateVarStore();
            store.AddObject(GetData());
            DispatchEvent(new BubbleEvent(FormationLoopScrollItem_OnClick, store));
            // The same store goes to both the bubbled event and the global event.
            API.Event.Send(Launch.Event.EventDefine.OnClickGeneral, store);
        }
        void OnLoadPhyPower(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject obj = oAsset as GameObject;
            if(obj ==null)
            {
                LogHelper.LogError("PhyPower is NULL");
                return;
            }            
            // Each successful load overwrites the shared prefab reference.
            mphyObj = obj;
            OnInitPhyPower();

        }

        void OnInitPhyPower()
        {
            // 体力防止
            if (mphyObj != null)
            {
                // Each cell gets its own instance; the shared prefab stays as a template.
                var phyItemObj = GameObject.Instantiate(mphyObj);
                phyItemObj.name = mphyObj.name;
                RectTransform rtrans = phyItemObj.GetComponent<RectTransform>();
                if (rtrans != null)
                {
                    rtrans.SetParent(transform);
                    // Placed 137 units below the anchor and moved to sibling index 0, so it is
                    // drawn behind the cell's other children.
                    rtrans.anchoredPosition3D = new Vector3(0, -137f, 0);
                    rtrans.localScale = Vector3.one;
                    rtrans.SetSiblingIndex(0);
                }
                mPhyPowerItem = phyItemObj.GetComponent<PhyPowerItem>();
                if (mPhyPowerItem == null)
                {
                    mPhyPowerItem = phyItemObj.AddComponent<PhyPowerItem>();
                }
                if (mPhyPowerItem == null)
                {
                    LogHelper.LogError("mPhyPowerItem Script is NULL");
                }
                if (mPhyPowerItem != null)
                { // 体力赋值
                    mPhyPowerItem.Init();
                    mPhyPowerItem.gameObject.SetActive(true); 
                    // If SetData ran before the async load finished, mGeneral is already set and
                    // the new bar gets current stamina here; otherwise SetData fills it later.
                    if (mGeneral != null)
                    {
                        // Current stamina is cast to int for the bar.
                        mPhyPowerItem.SetData((int)mGeneral.nStamina, mGeneral.nMaxStamina);
                    }
                }


            }
        }

        public override void Destroy()
        {
            if (btnGeneral != null)
            {
                btnGeneral.onClick.RemoveListener(OnClickGeneral);
                btnGeneral = null;
            }
            // The hero item and stamina bar are released before base.Destroy.
            if (mHeroItem != null)
            {
                mHeroItem.Destroy();
            }
            if (mPhyPowerItem != null)
            {
                mPhyPowerItem.Destroy();
            }
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            mGeneral = value as General;
            if (mGeneral == null)
            {
                // Non-General values return early and leave the previous display.
                LogHelper.LogWarning("General is NULL");
                return;
            }
            // The cell's GameObject takes the general's strUID as its name.
            name = mGeneral.strUID;

            // 初始化头像信息
            if (mHeroItem == null)
            {
                LogHelper.LogWarning("mHeroItem is NULL");
                return;
            }
            // Without a HeroItem the method stops here, so neither stamina nor status is updated.
            mHeroItem.SetData(mGeneral, true);
             
            
            // 体力防止
            if (mPhyPowerItem != null)
            {
                mPhyPowerItem.gameObject.SetActive(true); 
                mPhyPowerItem.SetData((int)mGeneral.nStamina, mGeneral.nMaxStamina);
            }

            // Only the first matching branch applies: a general who is both in an army and hurt
            // shows only the army state with a zero timer.
            if (!string.IsNullOrEmpty(mGeneral.strArmyID))
            {  // 出征中的武将状态
                mHeroItem.SetTextGeneralState(API.Text.GetUIString("UIFormation3"));
                mHeroItem.SetTime(0);
            }
            else if (mGeneral.lHurtTime > API.GameTime.GetServerTimestamp)
            {  // 负伤中的武将状态
                // Remaining time is lHurtTime minus the server time, so lHurtTime 1000 at server
                // time 940 gives 60.
                mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus3"));
                mHeroItem.SetTime(mGeneral.lHurtTime - API.GameTime.GetServerTimestamp);//武将负伤剩余时间
            }
            else if (mGeneral.nStamina <= nWearyValue)
            {  // 武将疲惫状态
                mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus2"));
                // Reached only when the general is neither in an army nor hurt; the countdown is
                // lTiredToTime minus the server time, so 1200 at server time 1000 gives 200.
                mHeroItem.SetTime(mGeneral.lTiredToTime - API.GameTime.GetServerTimestamp);//武将疲惫剩余时间
            }
            else if (mGeneral.SumState == HeroAssistDef.SumState.SS_TAKEOFFICE)
            {  // 武将集结中
                // The rally states are checked only after army, hurt and tired.
                mHeroItem.SetTextGeneralState(API.Text.GetUIString("GeneralSumStatus2"));
                mHeroItem.SetTime(0);
            }
            else if (mGeneral.SumState == HeroAssistDef.SumState.SS_TEAM)
            {  // 武将已加入集结
                mHeroItem.SetTextGeneralState(API.Text.GetUIString("UIFormation3"));
                mHeroItem.SetTime(0);
            }
            else
            {   // 武将状态为空
                // No status applies, so the label is cleared and the timer is zeroed.
                mHeroItem.SetTextGeneralState(string.Empty);
                mHeroItem.SetTime(0);
            }
        }
    }
}
