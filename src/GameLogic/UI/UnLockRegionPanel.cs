/*
 * Shows the NPC army that guards a region to unlock: its description, icon, name, level and power,
 * plus a horizontal scrolling list of rewards. OnShow reads three objects in order from the
 * VarStore: the army info, the army config and the reward list. SetCreepInfo fills the header from
 * the first two and stores power and level in fields. OnAttack later sends those stored values, so
 * an attack always reports what the last valid OnShow set. UnLockAwardItem is the cell class that
 * draws each reward.
 */
using Civilization.Launch.Delegate;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;

using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using Civilization.Lanuch;
using Civilization.Core.Helpers;
using ClientNet;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.UI
{
    public class UnLockRegionPanel : IPanel
    {
        /// <summary>
        /// Event id raised by OnAttack; its payload holds power first, then level, as two ints.
        /// </summary>
        public const int CLICK_ATTACK = 1001;
        

        Button mCloseBtn;
        CText mNpcDesc;
        CImage mCreepIcon;
        CText mCreepName;
        CText mCreepLevel;
        NumText mCreepPower;
        Button mAttackBtn;

        LoopHorizontalScrollRect loopHorizontal;

        HorizontalLayoutGroup layoutGroup;

        CImage mMaskImage;

        // 战力
        int nPower = 0;
        // 等级
        int mLevel = 0;
       
        public UnLockRegionPanel() : base("UnLockRegionPanel", true)
        {
        }

        /// <summary>
        /// Child paths are relative to the panel root and must match the prefab hierarchy. The two
        /// button listeners added here are removed again in OnDestroy.
        /// </summary>
        public override void OnStart()
        {
            mCloseBtn = this.GetChild<Button>("Area/Close");
            mCloseBtn.onClick.AddListener(OnClose);

            mNpcDesc = this.GetChild<CText>("Area/HeadInfo/NpcDesc");
            mCreepIcon = this.GetChild<CImage>("Area/HeadInfo/Frame/HeadIcon");
            mCreepName = this.GetChild<CText>("Area/HeadInfo/Name");
            mCreepLevel = this.GetChild<CText>("Area/HeadInfo/Level");
            mCreepPower = this.GetChild<NumText>("Area/HeadInfo/Power/Power");

            mAttackBtn = this.GetChild<Button>("Area/Attack");
            mAttackBtn.onClick.AddListener(OnAttack);

            loopHorizontal = this.GetChild<LoopHorizontalScrollRect>("Area/AwardInfo/LoopHorizontalScrollRect");

            // Each reward cell is an UnLockAwardItem, so Init and SetData on that class build and
            // fill it.
            loopHorizontal.SetCellClass<UnLockAwardItem>();

            layoutGroup = this.GetChild<HorizontalLayoutGroup>("Area/AwardInfo/LoopHorizontalScrollRect/Content");

            // This is the same node as the scroll rect. OnShow turns its raycastTarget off when
            // every reward fits, so the image stops catching pointer input.
            mMaskImage = this.GetChild<CImage>("Area/AwardInfo/LoopHorizontalScrollRect");
        }

        void OnClose()
        {
            // Asks the owner to close the panel through a bubble event that carries no payload.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));

        }

        void OnAttack()
        {
            // The values come from the last SetCreepInfo call and stay 0 if no valid army was ever
            // shown.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(nPower);
            varStore.AddInt(mLevel);

            DispatchEvent(new UIEvent(CLICK_ATTACK, varStore));
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);

            if (varStore != null)
            {
                // Rewinds the store so the reads start at its first object, whatever was read from
                // it before.
                varStore.Position = 0;
                AreaUnlockArmyInfo creeInfo = varStore.GetObject() as AreaUnlockArmyInfo;
                npc_army_confInfo armyInfo = varStore.GetObject() as npc_army_confInfo;
                // Each object is read with `as`, so a missing or wrong-typed object becomes null.
                // In that case the header and the stored power and level keep their previous
                // values.
                if(creeInfo != null && armyInfo != null)
                {
                    SetCreepInfo(creeInfo, armyInfo);
                }
               

                RectTransform rectTransform = loopHorizontal.gameObject.GetComponent<RectTransform>();
                // 一行显示
                int val = (int)(rectTransform.sizeDelta.x / 100);
                int count = 0;
                List<AwardItemCellData> mList = varStore.GetObject() as List<AwardItemCellData>;
                // Old cells are cleared first, and RefillCells still runs when the list is null,
                // which leaves the row empty.
                loopHorizontal.ClearCells();

                if(mList!= null )
                {
                    count = mList.Count;
                    loopHorizontal.SetObjectsToFill(new ArrayList(mList));
                }
                loopHorizontal.RefillCells();

                float left = 0;
                // Centers the cells, taking each cell as 100 wide. With width 600 and 3 rewards:
                // val is 6, so left = 300 - 150 = 150 and the cells span 150 to 450. With width
                // 550 and 8 rewards: left = 275 - 250 = 25, and raycasts stay on so the row can
                // scroll.
                if(count < val)
                {
                    left = rectTransform.sizeDelta.x / 2 - count * 50;
                    mMaskImage.raycastTarget = false;
                }
                else
                {
                    left = rectTransform.sizeDelta.x / 2 - val * 50;
                    mMaskImage.raycastTarget = true;
                }
                // The cast to int truncates the fractional part of the padding.
                layoutGroup.padding.left = (int)left;
            }
        }

        /// <summary>
        /// Power and level default to 0. They take the config's Soliders and Level only when its
        /// Arrays is non-empty, and are then kept in nPower and mLevel for OnAttack.
        /// </summary>
        void SetCreepInfo(AreaUnlockArmyInfo ArmyInfo, npc_army_confInfo npc_Army_Conf)
        {
            if (ArmyInfo != null && npc_Army_Conf != null)
            {
                mNpcDesc.text = API.Text.GetUIString(ArmyInfo.UIdesc);
                mCreepIcon.ChangeSprite(ArmyInfo.ArmyIcon);
                mCreepName.text = API.Text.GetNameString(ArmyInfo.ArmyName);
                // 战力
                int power = 0;

                mLevel = 0;
                if (npc_Army_Conf.Arrays != null && npc_Army_Conf.Arrays.Length > 0)
                {
                    power = npc_Army_Conf.Soliders;
                    mLevel = npc_Army_Conf.Level;
                }
                // The level is formatted into the UI string keyed UIUnLockRegion001.
                mCreepLevel.text = API.Text.GetUIString("UIUnLockRegion001", mLevel);

                mCreepPower.Num = power;
                nPower = power;
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the listeners added in OnStart before the base teardown runs.
        /// </summary>
        public override void OnDestroy()
        {

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClose);
                mCloseBtn = null;
            }

            if (mCreepIcon != null)
            {
                mCreepIcon = null;
            }

            if (mCreepName != null)
            {
                mCreepName = null;
            }

            if (mCreepLevel != null)
            {
                mCreepLevel = null;
            }
            
            if (mAttackBtn != null)
            {
                mAttackBtn.onClick.RemoveListener(OnAttack);
                mAttackBtn = null;
            }

            if (mNpcDesc != null)
            {
                mNpcDesc = null;
            }

            if (mCreepPower != null)
            {
                mCreepPower = null;
            }
            base.OnDestroy();
        }
    }
    /// <summary>
    /// Scroll cell that shows one reward as an image, a count and a name.
    /// </summary>
    public class UnLockAwardItem : ScrollCellBase
    {

        CRawImage cRawImage;

        CText numText;

        CText nameText;

        public UnLockAwardItem() {

        }

        /// <summary>
        /// Looks up the three child widgets by name, relative to the cell.
        /// </summary>
        public override void Init()
        {
            cRawImage = this.GetChild<CRawImage>("RawImage");

            numText = this.GetChild<CText>("Count");

            nameText = this.GetChild<CText>("Name");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // Values that are not AwardItemCellData leave the widgets as they were.
            AwardItemCellData mAwardItem = value as AwardItemCellData;
            if (mAwardItem != null)
            {
                API.UITools.SetRawImage(cRawImage, mAwardItem.ItemResPath);

                numText.text = mAwardItem.ItemCount.ToString();
                // The name is resolved through GetStringPlus, while the count is shown as a plain
                // number.
                nameText.text = API.Text.GetStringPlus(mAwardItem.ItemName);
            }
        }

        public override void Destroy()
        {
            base.Destroy();

        }
    }
}
