/*
 * Draws one row of the local-position list from a LocalItemCellData and reports taps on it.
 * SetData chooses the background and icon sprites from the data's army position, then fills in the
 * name and army count. Init wires the row button. A tap dispatches a UIEvent carrying the row's
 * data object, which the owning panel passes upward.
 */
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class LocalItemCell : ScrollCellBase
    {
        /// <summary>
        /// This is the event ID the panel listens for on its scroll rect.
        /// </summary>
        public const int JumpTo = 10001;
        private CImage Icon;
        private CText mCityName;
        private CText mNum;
        private CButton mButton;
        private CImage IconBg;
        public override void Init()
        {
            mButton = GetChild<CButton>("Button");
            mButton.onClick.AddListener(JumpToHandler);
            Icon = GetChild<CImage>("imgIconBg/imgIcon");
            mCityName = GetChild<CText>("txtCityName");
            mNum = GetChild<CText>("imgArmyIcon/txtArmyNum");
            IconBg = GetChild<CImage>("imgIconBg");
        }

        private void JumpToHandler()
        {
            // A tap on a row whose data is null, or of another type, dispatches nothing.
            LocalItemCellData data = GetData() as LocalItemCellData;
            if (data != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(data);
                DispatchEvent(new UIEvent(JumpTo, store));
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            LocalItemCellData data = value as LocalItemCellData;
            if (data != null)
            {
                // For CITY_PRESIDENT the icon also depends on bMainCity. Army positions other than
                // the three listed keep whatever sprites were set before, while the name and count
                // are always refreshed.
                if (data.armyPos == ARMY_POS.CITY_PRESIDENT)
                {
                    IconBg.ChangeSprite("UI_FuncBtn_3");
                    Icon.ChangeSprite(data.bMainCity?"UI_BuildFunc_SetMain":"UI_BuildFunc_Auxiliary");
                }
                else if (data.armyPos == ARMY_POS.GUILD_BARRACKS)
                {
                    IconBg.ChangeSprite("UI_FuncBtn_4");
                    Icon.ChangeSprite("UI_BuildFunc_AllianceBarracks");
                }
                else if (data.armyPos == ARMY_POS.GUILD_FORT)
                {
                    IconBg.ChangeSprite("UI_FuncBtn_4");
                    Icon.ChangeSprite("UI_BuildFunc_Fortess");
                }
                // Runs after the sprite change, so the adjustment applies to the new sprite.
                API.UITools.AdjustRectEnclosure(Icon, 26);
                mCityName.text = data.Name;
                mNum.text = data.ArmyNum.ToString();
            }
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(JumpToHandler);
                mButton = null;
            }
            base.Destroy();
        }
    }
}
