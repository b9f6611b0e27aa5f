/*
 * Builds per-city data for a selectable city list and renders one row of it. CityArmyInfo works
 * out everything in its constructor from the current and maximum army counts: a localized name,
 * the number of remaining slots and a row caption. CityArmyInfoCell copies those values into its
 * labels and checkmark in SetData. A click on the row bubbles an OnSelect UIEvent carrying the
 * info's Index, so the list's owner must keep Index matching the row's position, which SetIndex
 * allows after reordering.
 */
using System.Text;
using Civilization.Core.Var;
using Civilization.Core.Event;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
    public class CityArmyInfo
    {
        public int Index { get; private set; }
        public string CityUID { get; private set; }
        public string CityName { get; private set; }
        public int LeftArmyCount { get; private set; }    //城市允许剩余出征队数
        public bool IsMainCity { get; private set; }
        public int CityArmyCount { get; private set;}
        public int CityArmyMaxCount { get; private set; }
        public int Level { get; private set; }
        public string DropDownInfo { get; private set; }    // 下拉显示

        /// <summary>
        /// Public and mutable, unlike the other members. The cell reads it only in SetData, so a
        /// change shows on screen only after the cell is given its data again.
        /// </summary>
        public bool bSelect;    // 选中状态

        public CityArmyInfo(int index, string cityuid, string cityname, int CurCnt, int MaxCnt, bool ismainCity, int level)
        {
            Index = index;
            CityUID = cityuid;
            // The capital gets a fixed localized label instead of its own name. Both cases go
            // through the same format key, and the result is then trimmed.
            if (ismainCity)
            {
                CityName = Civilization.GameLogic.API.Text.GetUIString("UIFomationPanel0112", Civilization.GameLogic.API.Text.GetUIString("UIRedeploy4"));    // 首都
            }
            else
            {
                CityName = Civilization.GameLogic.API.Text.GetUIString("UIFomationPanel0112", cityname);
            }
            CityName = CityName.Trim();
            // Remaining slots are clamped at zero. For example, CurCnt 3 and MaxCnt 5 gives 2,
            // while CurCnt 6 and MaxCnt 5 gives 0 rather than -1.
            if (CurCnt < MaxCnt)
            {
                LeftArmyCount = MaxCnt - CurCnt;
            }
            else
            {
                LeftArmyCount = 0;
            }

            IsMainCity = ismainCity;
            CityArmyCount = CurCnt;
            CityArmyMaxCount = MaxCnt;
            Level = level;
            // The caption key depends on whether any slot is left, so full cities are captioned
            // differently.
            if (LeftArmyCount > 0)
            {
                DropDownInfo = Civilization.GameLogic.API.Text.GetUIString("UICityArmy001", CurCnt, MaxCnt);
            }
            else
            {
                DropDownInfo = Civilization.GameLogic.API.Text.GetUIString("UICityArmy002", CurCnt, MaxCnt);
            }
        }

        public void SetIndex(int index)
        {
            Index = index;
        }

        /// <summary>
        /// 取得全名
        /// </summary>
        private string GetFullName()
        {
            // Pads the name toward a width of 15 as measured by NameLength. Each missing pair adds
            // one ideographic space, and an odd remainder adds two non-breaking spaces. A length
            // of 10 gives addLength 5, which yields two ideographic spaces plus the pair. Names 15
            // or longer come back unpadded.
            if (!string.IsNullOrEmpty(CityName))
            {
                int length = NameLength();
                if (length < 15)
                {
                    int addLength = 15 - length;
                    string strTemp = CityName;
                    for (int nIndex = addLength / 2; nIndex > 0; nIndex--)
                    {
                        strTemp = Civilization.GameLogic.API.StringHelper.StringBuilder(strTemp, "\u3000");
                    }

                    if (addLength % 2 != 0)
                    {
                        strTemp = Civilization.GameLogic.API.StringHelper.StringBuilder(strTemp, "\u00A0\u00A0");
                    }
                    return strTemp;
                }
                else
                {
                    return Civilization.GameLogic.API.StringHelper.StringBuilder(CityName);
                }
            }
            return CityName;
        }

        /// <summary>
        /// 名称显示长度
        /// </summary>
        private int NameLength()
        {
            // Width is the byte count under the platform default encoding, not the character
            // count, so a wide character can count as more than one.
            return Encoding.Default.GetByteCount(CityName);
        }
    }

    public class CityArmyInfoCell : ScrollCellBase
    {
        public const int OnSelect = 10001;

        private CButton mButton;
        private GameObject mMark;
        private CText CityName;
        private CText ArmyNum;

        public override void Init()
        {
            // Children are found by object name, so renaming them in the prefab leaves these
            // fields null.
            mButton = GetChild<CButton>("Item Background");
            mButton.onClick.AddListener(OnClickBtn);
            mMark = GetChild("Item Checkmark");
            mMark.SetActive(false);
            CityName = GetChild<CText>("Item CityName");
            ArmyNum = GetChild<CText>("Item ArmyNum");
        }

        private void OnClickBtn()
        {
            // The data is whatever was last passed to SetData. Anything that is not a CityArmyInfo
            // is ignored without dispatching.
            CityArmyInfo cInfo = GetData() as CityArmyInfo;
            if (cInfo != null)
            {
                VarStore data=VarStore.CreateVarStore();
                // Listeners read the selected row as the first int in the store.
                data.AddInt(cInfo.Index);
                DispatchEvent(new Civilization.Core.Event.UIEvent(OnSelect, data));
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            CityArmyInfo cInfo = value as CityArmyInfo;
            if (cInfo != null)
            {
                CityName.text = cInfo.CityName;
                ArmyNum.text = cInfo.DropDownInfo;
                // Set on every SetData so the mark always matches the data just given, whatever
                // this cell showed before.
                mMark.SetActive(cInfo.bSelect);
            }
        }

        public override void Destroy()
        {
            mMark = null;
            CityName = null;
            ArmyNum = null;
            if (mButton != null)
            {
                // The listener is removed before the reference is dropped, so a later click cannot
                // reach a destroyed cell.
                mButton.onClick.RemoveListener(OnClickBtn);
                mButton = null;
            }
            base.Destroy();
        }
    }
}
