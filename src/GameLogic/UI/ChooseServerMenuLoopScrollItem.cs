/*
 * A scroll cell whose Init binds no children and hooks no events, so only the base cell behaviour
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ChooseServerMenuLoopScrollItem : ScrollCellBase
    {
        CImage mCheckMark;
        CText mServerRangeTitle;
        GameObject mMenuRangeItems;
        GameObject mServerRangeItem;
        public override void Init()
        {
        }
    }
}
