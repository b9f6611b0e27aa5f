/*
 * A scroll cell that shows one award. It loads a prop item into its own game object from
 * AwardItemCellData and keeps the loaded PropItemBase so Destroy can release it.
 */
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    public class ChallengeAwardItem:ScrollCellBase
    {
		private PropItemBase mPropItem;
        public ChallengeAwardItem() : base()
        {
        }

        public override void Init()
        {
        }
        /// <summary>
        /// A value that is not AwardItemCellData goes to the base only, and nothing is loaded for
        /// it.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            AwardItemCellData data = value as AwardItemCellData;
            if (data != null)
            {
                API.CommonUI.DynamicLoadPropItem(gameObject, data.strID, data.ItemCount, null, OnLoadedPropItem);

            }
        }

        /// <summary>
        /// Callback from DynamicLoadPropItem; a null object leaves any earlier prop item in place.
        /// </summary>
        void OnLoadedPropItem(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();

            mPropItem = go.GetComponent<PropItemBase>();
        }
      
         /// <summary>
         /// The prop item is destroyed before the base cell.
         /// </summary>
         public override void Destroy()
        {
            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            base.Destroy();
        }
    }
}
