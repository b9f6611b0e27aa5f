/*
 * Data holder passed to HeroCardInfoCell.SetData; it pairs a DFormationInfo with a flag that makes
 * the cell play its effect when shown.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 布阵-武将兵种阵法选择-Cell
    /// </summary>
    public class HeroFormationCellClass
    {
        /// <summary>
        /// When true, the cell plays its effect each time this data is set on it.
        /// </summary>
        public bool mShowEffect;
        public DFormationInfo mCurrentInfo;
        public HeroFormationCellClass(DFormationInfo current, bool showEffect)
        {
            mCurrentInfo = current;
            mShowEffect = showEffect;
        }
    }
}
