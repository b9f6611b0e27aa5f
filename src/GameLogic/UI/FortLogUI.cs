/*
 * Sub-panel that shows fort alliance logs as a scroll list of day rows. OnStart binds the "Scroll"
 * child and sets AllianceLogLoopScrollItem as the row type. OnLogList replaces the rows with a
 * list of AllianceLogData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;

using Object = UnityEngine.Object;
using Civilization.Core;
using Civilization.Launch;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 寨联盟记录
    /// </summary>
    public class FortLogUI : ISubUI
    {
        
        LoopScrollRect mRect = null;

        public FortLogUI(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            mRect = API.UITools.GetChild<LoopScrollRect>("Scroll", mGo);
            mRect.SetCellClass<AllianceLogLoopScrollItem>();
            mRect.SelectedIndex = 0;
        }

        public override void OnDestroy()
        {
            if (mRect != null)
            {
                mRect.ClearCells(false);
                mRect = null;
            }
        }

        /// <summary>
        /// Clears first, so a null list empties the view. It returns silently when mRect is null,
        /// which is the case before OnStart and after OnDestroy.
        /// </summary>
        public void OnLogList(List<AllianceLogData> members)
        {
            if (mRect == null)
            {
                return;
            }

            mRect.ClearCells(false);

            if (members == null)
            {
                return;
            }

            mRect.SetObjectsToFill(new System.Collections.ArrayList(members));
            mRect.RefillCells(0);
        }
    }
}
