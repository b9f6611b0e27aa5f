/**
 * @file     WorldTreasureRewardPanel.cs
 * @brief    世界秘宝
 * @date     2017.8.7
 * @version  v1.0
 */

using Civilization.Launch.Helpers;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Event;
using Civilization.Core.UI;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Utils;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Pop-up panel that shows the outcome of a world treasure reward. OnShow hands it a VarStore
    /// whose first int picks one of three layouts: item rewards, big treasure rewards or hero
    /// rewards. Each layout either fills the loop scroll with reward cells or shows the army text
    /// block, and switches the other one off. The confirm button and the shade both dispatch the
    /// same UIEVENT_CLOSE event.
    /// </summary>
    public class WorldTreasureRewardPanel : IPanel
    {
        /// <summary>
        /// Loop scroll holding TreasureRewardCell rows. Every layout that shows items clears it and
        /// refills it, so rows from an earlier show do not carry over.
        /// </summary>
        private LoopScrollRect rewardScroll;
        private Button mSureBtn;
        private UnityEngine.UI.Extends.CText mInfoText;
        private UnityEngine.UI.Extends.CText mArmyText;
        /// <summary>
        /// Looked up on the same child path as mInfoText, so the info text node also acts as the
        /// button whose clicks reach OnClickInfo.
        /// </summary>
        private Button mInfoBtn;

        /// <summary>
        /// Map coordinates read from the hero reward payload. They are overwritten on each hero
        /// reward show and are read only at the end of ShowHeroReward.
        /// </summary>
        private int mPosX;
        private int mPosY;

        /// <summary>
        /// Unlike the fields above, mWin and mbgBtn are looked up again on every UpdateControls
        /// call rather than behind a null check.
        /// </summary>
        private CRawImage mWin;
        private CButton mbgBtn;
        public WorldTreasureRewardPanel() : base("WorldTreasureRewardPanel", true)
        {
        }

        public override void OnStart()
        {
            // Controls are resolved here, before OnShow, because every Show* method writes to them
            // without null checks.
            UpdateControls();
        }

        private void UpdateControls()
        {
            // Controls behind a null check are looked up and wired once per instance. On later
            // calls the existing reference is kept and no second listener is added.
            if (mSureBtn == null)
            {
                mSureBtn = GetChild<Button>("UI/BtnSure");
                mSureBtn.onClick.AddListener(OnClickBtnCloseHandler);
            }

            if (rewardScroll == null)
            {
                rewardScroll = GetChild<LoopScrollRect>("UI/RewardArea/ItemRewardScroll");
                // The cell class must be set before SetObjectsToFill, so the scroll builds
                // TreasureRewardCell rows for the TreasureRewardCellData objects it is given.
                rewardScroll.SetCellClass<TreasureRewardCell>();
            }

            if(mInfoText == null)
            {
                mInfoText = GetChild<UnityEngine.UI.Extends.CText>("UI/RewardArea/Text");
            }

            if(mInfoBtn == null)
            {
                mInfoBtn = GetChild<Button>("UI/RewardArea/Text");
                mInfoBtn.onClick.AddListener(OnClickInfo);
            }

            if(mArmyText == null)
            {
                mArmyText = GetChild<UnityEngine.UI.Extends.CText>("UI/RewardArea/ArmyReward/Property/Text");
            }
            mWin = GetChild<CRawImage>("UI/imgBg/imgWin");
            // The win banner texture is loaded from the language texture path, so the art follows
            // the active language.
            API.UITools.SetRawImage(mWin, ResourceDefine.LanguageTexPath, "UI_CommonBg_BattleWin_2");
            mbgBtn = GetChild<CButton>("shade");
            // Tapping the shade behind the panel closes it, the same as the confirm button.
            mbgBtn.onClick.AddListener(OnClickBtnCloseHandler);
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Only the base panel's default show runs here. The store is passed to UpdateUI and
            // not to the base.
            base.OnShow();
  
            UpdateUI(varStore);
        }

        private void UpdateUI(VarStore varStore = null)
        {
            // A null or empty store returns at once and leaves the controls showing whatever the
            // last show put there.
            if(varStore == null || varStore.GetCount() == 0)
            {
                return;
            }

            int pos = 0;
            // The layout type is read from index 0. pos is then 1, which is where each Show*
            // method starts reading its own payload. A type value not matched by any case leaves
            // the panel unchanged.
            int t = varStore.GetInt(pos++);

            switch (t)
            {
                case (int)WorldTreasureRewardPanelService.RewardType.RewardData:
                    ShowBigTreasureReward(varStore, pos);
                    break;
                case (int)WorldTreasureRewardPanelService.RewardType.HeroReward:
                    ShowHeroReward(varStore, pos);
                    break;
                case (int)WorldTreasureRewardPanelService.RewardType.ItemStr:
                    ShowItemReward(varStore, pos);
                    break;
            }           
        }

        /// <summary>
        /// 显示报酬
        /// </summary>
        /// <param name="var"></param>
        /// <param name="p"></param>
        private void ShowItemReward(VarStore var, int p)
        {
            // Item payload layout: at p a UI string key for the info line, at p+1 a
            // Dictionary<string,int> mapping item id to count. For example, two entries give two
            // cells, each with its count and false as the third argument.
            string info = var.GetString(p++);
            // The as cast yields null when the object at p+1 is not a Dictionary<string,int>.
            Dictionary<string, int> rewardDict = var.GetObject(p++) as Dictionary<string, int>;
           
            mInfoText.text = API.Text.GetUIString(info);

            List<TreasureRewardCellData> datas = new List<TreasureRewardCellData>();
            foreach (var kv in rewardDict)
            {
                TreasureRewardCellData data = new TreasureRewardCellData(kv.Key, kv.Value,false);
                datas.Add(data);
            }

            // This hides the army text's grandparent node, as the other two layouts toggle it.
            mArmyText.transform.parent.parent.gameObject.SetActive(false);
            rewardScroll.gameObject.SetActive(true);
            // Cells are cleared before the refill. An empty dictionary therefore shows an empty,
            // visible scroll rather than old rows.
            rewardScroll.ClearCells();
            if (datas.Count > 0)
            {
                rewardScroll.SetObjectsToFill(new System.Collections.ArrayList(datas));
            }
        }

        /// <summary>
        /// Big treasure payload, read in order from p: a BigTreasureRewardData object, an award
        /// count N, then N AwardItemCellData objects. If any of the four checked serializers is
        /// missing, the method returns before touching any control.
        /// </summary>
        private void ShowBigTreasureReward(VarStore varStore, int p)
        {
            // Setting Position makes the parameterless Get calls below read on from p, not from
            // the start of the store.
            varStore.Position = p;
            BigTreasureRewardData data = varStore.GetObject() as BigTreasureRewardData;
            DBigTreasureSerializer bigTreasureSerializer = API.Serial.GetXmlSerializer<DBigTreasureSerializer>();
            DBigTreasureTypeSer bigTreasureTypeSer = API.Serial.GetXmlSerializer<DBigTreasureTypeSer>();
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            DynamicResHeroSerializer dynamicResHeroSerializer = API.Serial.GetSerializer<DynamicResHeroSerializer>();
            ResourcesBlockSerializer resouceBlockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            if (resouceBlockSerializer == null || dynamicResHeroSerializer == null || bigTreasureSerializer == null || bigTreasureTypeSer == null)
            {
                return;
            }

            List<string> armyText = new List<string>();
            List<TreasureRewardCellData> items = new List<TreasureRewardCellData>();
            List<AwardItemCellData> awards = new List<AwardItemCellData>();

            // If no type info matches data.bigTreasureType, mInfoText keeps its previous text, but
            // the award list below is still read and shown.
            DBigTreasureTypeInfo bigTreasureTypeInfoInfo = bigTreasureTypeSer.GetInfoByTreasureType(data.bigTreasureType);
            if(bigTreasureTypeInfoInfo != null)
            {
                StringBuilder nameStr = new StringBuilder(256);
                nameStr.Remove(0, nameStr.Length);
                // Joins the first showPeopleCount names with "、" and no trailing separator. A
                // count of 3 gives "A、B、C". userNameList must hold at least that many entries.
                for (int i = 0; i < data.showPeopleCount; i++)
                {

                    nameStr.Append(data.userNameList[i]);
                    if (i < data.showPeopleCount - 1)
                    {
                        nameStr.Append("、");
                    }
                }

                // UI_BigTreasure_01 is filled with the joined names, the people count and the
                // localized name of the treasure type.
                mInfoText.text = API.Text.GetUIString("UI_BigTreasure_01", nameStr.ToString(), data.showPeopleCount, API.Text.GetUIString(bigTreasureTypeInfoInfo.Name));
            }
          

            // The award count comes right after the data object in the store. Changing the order
            // on either side shifts every later read.
            int awardCount = varStore.GetInt();
            for (int i = 0; i < awardCount; i++)
            {
                awards.Add(varStore.GetObject() as AwardItemCellData);
            }
            // Sorts the awards. Hero exp and both stamina kinds become lines of army text, and
            // every other item type becomes a reward cell. For example, [HeroExpAdd 100, an item
            // ×5] yields one text line and one cell.
            if (awards != null && awards.Count > 0)
            {
                for (int k = 0; k < awards.Count; k++)
                {
                    switch (awards[k].itemType)
                    {
                        case AwardItemCellData.ItemType.HeroExpAdd:
                            {
                                armyText.Add(API.Text.GetUIString("UI_WorldTreasure_08", awards[k].ItemCount.ToString()));
                            }
                            break;
                        case AwardItemCellData.ItemType.StaminaLimitAdd:
                        case AwardItemCellData.ItemType.StaminaUnLimitAdd:
                            {
                                armyText.Add(API.Text.GetUIString("UI_WorldTreasure_05", awards[k].ItemCount.ToString()));
                            }
                            break;
                        default:
                            {
                                TreasureRewardCellData item = new TreasureRewardCellData(awards[k].strID, awards[k].ItemCount,false);
                                items.Add(item);
                            }
                            break;
                    }
                }
            }

            // Army text takes priority. When at least one line exists, the scroll is hidden and
            // the collected item cells are not shown at all, so the example above displays only
            // the text line.
            if (armyText != null && armyText.Count > 0)
            {
                StringBuilder resultstr = new StringBuilder(256);
                resultstr.Remove(0, resultstr.Length);
                for (int k = 0; k < armyText.Count; k++)
                {
                    resultstr.Append(armyText[k]);
                    // Every line, including the last, ends with \r\n.
                    resultstr.Append("\r\n");
                }
                string str = resultstr.ToString();
                mArmyText.text = str;

                mArmyText.transform.parent.parent.gameObject.SetActive(true);
                rewardScroll.gameObject.SetActive(false);
            }
            else
            {
                mArmyText.transform.parent.parent.gameObject.SetActive(false);

                rewardScroll.gameObject.SetActive(true);
                rewardScroll.ClearCells();
                if (items.Count > 0)
                {
                    rewardScroll.SetObjectsToFill(new System.Collections.ArrayList(items));
                }
            }
        }

        /// <summary>
        /// Hero reward payload, read in order from p: award count N, N AwardItemCellData objects,
        /// then posX, posY, resource type, resource level, a city name string and a hero id string.
        /// Only the resource and dynamic hero serializers are null-checked before the reads.
        /// </summary>
        private void ShowHeroReward(VarStore varStore,int p)
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            DynamicResHeroSerializer dynamicResHeroSerializer = API.Serial.GetSerializer<DynamicResHeroSerializer>();
            ResourcesBlockSerializer resouceBlockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            if (resouceBlockSerializer == null || dynamicResHeroSerializer == null)
            {
                return;
            }

            List<string> armyText = new List<string>();
            List<TreasureRewardCellData> items = new List<TreasureRewardCellData>();
            List<AwardItemCellData> awards = new List<AwardItemCellData>();

            varStore.Position = p;
            int awardCount = varStore.GetInt();
            for (int i = 0; i < awardCount; i++)
            {
                awards.Add(varStore.GetObject() as AwardItemCellData);
            }

            mPosX = varStore.GetInt();
            mPosY = varStore.GetInt();
            int resType = varStore.GetInt();
            int resLevel = varStore.GetInt();
            string cityName = varStore.GetString();
            string heroId = varStore.GetString();
            HeroInfo heroInfo = null;
            // An empty hero id skips the lookup. heroInfo then stays null, and the hero bonus line
            // below is left out.
            if(!string.IsNullOrEmpty(heroId))
            {
                heroInfo = heroSerializer.GetHeroInfoByHeroId(heroId);
            }           
                
            DynamicResHeroInfo dynamicResHeroInfo = dynamicResHeroSerializer.GetResourceInfoByType(resType);
            // The hero bonus line is added before any award line, so it comes first in the army
            // text. It needs both the hero and the dynamic resource config for resType.
            if(dynamicResHeroInfo != null && heroInfo != null)
            {
                armyText.Add(API.Text.GetUIString("UI_WorldTreasure_10", API.Text.GetNameString(heroInfo.Name), API.Text.GetUIString(dynamicResHeroInfo.ResProp), dynamicResHeroInfo.AddValue.ToString()));
            }

            // Resource block config for this type and level. It is used only for the location line
            // at the end and may be null.
            ResourcesblockInfo info = resouceBlockSerializer.GetRessourceInfo(resType, resLevel); 

            if (awards != null && awards.Count > 0)
            {
                for (int k = 0; k < awards.Count; k++)
                {
                    switch (awards[k].itemType)
                    {
                        case AwardItemCellData.ItemType.HeroExpAdd:
                            {
                                armyText.Add(API.Text.GetUIString("UI_WorldTreasure_08", awards[k].ItemCount.ToString()));
                            }
                            break;
                        case AwardItemCellData.ItemType.StaminaLimitAdd:
                        case AwardItemCellData.ItemType.StaminaUnLimitAdd:
                            {
                                armyText.Add(API.Text.GetUIString("UI_WorldTreasure_05", awards[k].ItemCount.ToString()));
                            }
                            break;
                        default:
                            {
                                TreasureRewardCellData item = new TreasureRewardCellData(awards[k].strID, awards[k].ItemCount,false);
                                items.Add(item);
                            }
                            break;
                    }
                }
            }

            // The same text-over-cells choice as ShowBigTreasureReward: any army line hides the
            // item scroll.
            if (armyText != null && armyText.Count > 0)
            {
                StringBuilder resultstr = new StringBuilder(256);
                resultstr.Remove(0, resultstr.Length);
                for (int k = 0; k < armyText.Count; k++)
                {
                    resultstr.Append(armyText[k]);
                    resultstr.Append("\r\n");
                }
                string str = resultstr.ToString();
                mArmyText.text = str;

                mArmyText.transform.parent.parent.gameObject.SetActive(true);
                rewardScroll.gameObject.SetActive(false);
            }
            else
            {
                mArmyText.transform.parent.parent.gameObject.SetActive(false);

                rewardScroll.gameObject.SetActive(true);
                rewardScroll.ClearCells();
                if (items.Count > 0)
                {
                    rewardScroll.SetObjectsToFill(new System.Collections.ArrayList(items));
                }
            }

            // The location line needs both coordinates non-zero and the block info found. For
            // example, (0, 120) skips it and leaves mInfoText as it was. It overwrites mInfoText
            // after the layout switch above.
            if (mPosX != 0 && mPosY != 0 && info != null)
            {
                mInfoText.text = API.Text.GetUIString("UI_WorldTreasure_03", mPosX, mPosY, API.Text.GetUIString(info.Remark));
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Clears the scroll and removes the listeners that UpdateControls added, then nulls
            // each field so a later UpdateControls would resolve and wire them again.
            if (rewardScroll != null)
            {
                rewardScroll.ClearCells();
                rewardScroll = null;
            }
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mSureBtn = null;
            }
            if (mbgBtn != null)
            {
                mbgBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbgBtn = null;
            }

            if(mInfoBtn != null)
            {
                mInfoBtn.onClick.RemoveListener(OnClickInfo);
                mInfoBtn = null;
            }

            base.OnDestroy();
        }

        private void OnClickInfo()
        {
        }

        private void OnClickBtnCloseHandler()
        {
            // The close request is sent as a UI event rather than hiding the panel directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
    }
}
