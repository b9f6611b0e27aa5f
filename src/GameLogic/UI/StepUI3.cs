/*
 * Shows the player's name, level, server name and a title built from a UI string and the account,
 * refreshed on each Open. Next bubbles StepUI3Event1 with no data and no condition attached.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class StepUI3 : ISubUI
    {
        public const int StepUI3Event1 = 20001;

        private CButton mNextBtn = null;

        private CText mName = null;

        private CText mLevel = null;

        private CText mServer = null;

        private CText mTitle = null;

        public StepUI3(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// OnStart only looks up the widgets; Open fills them, so the labels show no player data
        /// until the first Open.
        /// </summary>
        public override void OnStart()
        {
            mNextBtn = this.GetChild<CButton>("NextBtn");
            if (mNextBtn != null)
            {
                mNextBtn.onClick.AddListener(NextBtnClick);
            }

            mName = this.GetChild<CText>("NameVal");
            mLevel = this.GetChild<CText>("LevelVal");
            mServer = this.GetChild<CText>("ServerVal");
            mTitle = this.GetChild<CText>("Title");
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            if (mName != null)
            {
                mName.text = API.Role.Name;
            }

            if (mLevel != null)
            {
                mLevel.text = API.Role.Level.ToString();
            }

            if (mServer != null)
            {
                mServer.text = Config.serverName;
            }

            if (mTitle != null)
            {
                // The role's account is passed along with the string key to build the title.
                mTitle.text = API.Text.GetUIString("DeactivateAccountPanel014", API.Role.Account);
            }
        }

        public override void OnDestroy()
        {
            if (mNextBtn != null)
            {
                // Removes only the Next handler added in OnStart.
                mNextBtn.onClick.RemoveListener(NextBtnClick);
            }

            base.OnDestroy();
        }

        private void NextBtnClick()
        {
            BubbleEvent evLvlChange = new BubbleEvent(StepUI3Event1);
            DispatchEvent(evLvlChange);
        }
    }
}
