/*
 * One award cell in a horizontal strip. It hosts a PropItemBase on its PropItem child and passes
 * each AwardItemCellData to it for display. For hero-type awards it can also look up the HeroInfo
 * through HeroSerializer and dispatch ClickHeroHead, which SevenItemCell and TaskPanel listen for
 * on their strips.
 */
using System;
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Civilization.Lanuch;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.UI
{
    public class TaskAwardItem : ScrollCellBase
    {
        /// <summary>
        /// The payload is a VarStore holding an int kind (0 or 1) followed by the HeroInfo.
        /// </summary>
        public const int ClickHeroHead = 1001;
        private CButton Btton;
        private PropItemBase propItem;
        public override void Init()
        {
            GameObject child = GetChild("PropItem");
            if (child != null)
            {
                // The PropItemBase is added here, initialised with null, and torn down in Destroy.
                propItem = child.AddComponent<PropItemBase>();
                propItem.Init(null);
            }
        }
        private void OnClickHanlder()
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            AwardItemCellData awardItemData = GetData() as AwardItemCellData;
            // Only awards of ItemType.Hero are looked up, and the lookup key is the award's
            // ItemName.
            if (awardItemData != null && serializer != null && awardItemData.itemType == AwardItemCellData.ItemType.Hero)
            {
                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId(awardItemData.ItemName);
                if (heroInfo != null)
                {
                    // The ID prefix chooses the int flag: 0 for IDs starting with Hero, 1 for
                    // SoldierUpgrade. Any other prefix sends nothing.
                    if (heroInfo.ID.StartsWith("Hero"))//英雄
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddInt(0);
                        store.AddObject(heroInfo);
                        DispatchEvent(new BubbleEvent(ClickHeroHead, store));
                    }
                    else if (heroInfo.ID.StartsWith("SoldierUpgrade"))// 招兵升级
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddInt(1);
                        store.AddObject(heroInfo);
                        DispatchEvent(new BubbleEvent(ClickHeroHead, store));
                    }
                }
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            AwardItemCellData data = value as AwardItemCellData;
            // Without a PropItem child, propItem stays null, so the data is stored but not shown.
            if (data != null && propItem != null)
            {
                propItem.SetData(data);
            }
        }
        public override void Destroy()
        {
            if (propItem != null)
            {
                propItem.Destroy();
                propItem = null;
            }
            if (Btton != null)
            {
                Btton.onClick.RemoveListener(OnClickHanlder);
                Btton = null;
            }
            base.Destroy();
        }
    }
}
