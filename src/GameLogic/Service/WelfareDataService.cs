/*
 * Groups the inputs for the welfare panel: on/off flags for the first-charge, foundation and two
 * invest sections, plus lists of WelfareActivity and WeekMonthReward entries. WelfareIndex
 * describes one welfare entry by its name, SubPanel type and red-note state. Clear releases the
 * params' lists once they are no longer needed.
 */
using System.Collections.Generic;
using UnityEngine;
using SubPanel = Civilization.GameLogic.UI.WelfarePanel.SubPanel;


using Civilization.GameLogic.UI;
using static Civilization.GameLogic.UI.WelfarePanel;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 福利界面的参数类
    /// </summary>
    public class WelfarePanelParams
    {
        public bool FirstCharge = false;
        public bool Foundation = false;
        public bool Invest1 = false;
        public bool Invest2 = false;
        public List<WelfareActivity> FirstChargeData = new List<WelfareActivity> ();
        public List<WelfareActivity> FoundationData = new List<WelfareActivity> ();
        public List<WelfareActivity> InvestData = new List<WelfareActivity> ();
        public List<WelfareActivity> ClientInvestData68 = new List<WelfareActivity> ();
        public List<WelfareActivity> ClientInvestData168 = new List<WelfareActivity> ();
        public List<WeekMonthReward> WeekReward = new List<WeekMonthReward> ();
        public List<WeekMonthReward> MonthReward = new List<WeekMonthReward> ();
        public List<WeekMonthReward> GrouthReward = new List<WeekMonthReward> ();
        /// <summary>
        /// Empties each list it checks and then sets that field to null. After this call, those
        /// fields must be assigned new lists before Add or iteration, or they throw
        /// NullReferenceException. GrouthReward and the bool flags are left unchanged.
        /// </summary>
        public void Clear ()
        {
            // The null checks let Clear run a second time without throwing, since the first call
            // has already set these fields to null.
            if (FirstChargeData != null) {
                FirstChargeData.Clear ();
                FirstChargeData = null;
            }
            if (FoundationData != null) {
                FoundationData.Clear ();
                FoundationData = null;
            }
            if (InvestData != null) {
                InvestData.Clear ();
                InvestData = null;
            }
            if (ClientInvestData68 != null) {
                ClientInvestData68.Clear ();
                ClientInvestData68 = null;
            }
            if (ClientInvestData168 != null) {
                ClientInvestData168.Clear ();
                ClientInvestData168 = null;
            }
            if (WeekReward != null) {
                WeekReward.Clear ();
                WeekReward = null;
            }
            if (MonthReward != null) {
                MonthReward.Clear ();
                MonthReward = null;
            }
        }
    }

    public class WelfareIndex
    {
        public string WelfareName;
        public SubPanel WelfareType;
        /// <summary>
        /// Defaults to RNT_NONE, and BeRed starts false, so a new entry has no red-note type and is
        /// not flagged red until a caller sets both.
        /// </summary>
        public RedPointDataService.RedNoteType RedNoteType = RedPointDataService.RedNoteType.RNT_NONE;
        public bool BeRed = false;
    }
}
