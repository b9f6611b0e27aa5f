/*
 * Scroll-list cell that shows one reward row from RewardsData: c1 in the Reward text, c2 in
 * txtBefore and c3 in txtAfter. Init finds the three labels by child path and SetData fills them,
 * so Init has to run first.
 */
using Civilization.Core;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceNationRewardCell : ScrollCellBase
    {
        CText mRewardText;
        CText mBefore;
        CText mAfter;
        public AllianceNationRewardCell()
        {

        }
        public override void Init()
        {
            mRewardText = GetChild<CText>("Reward");
            mBefore = GetChild<CText>("txtBefore");
            mAfter = GetChild<CText>("txtAfter");
        }
        public override void Destroy()
        {
            this.mRewardText = null;
            base.Destroy();
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // A value that is not RewardsData casts to null and, like null, only logs a warning,
            // so the labels keep the text of whatever row was shown before.
            var reward = value as Civilization.GameLogic.Service.AllianceBuildNationService.RewardsData;

            if (reward == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("SetData()  grid data is null!!!");
                return;
            }
            mRewardText.text = reward.c1;
            mBefore.text = reward.c2;
            mAfter.text = reward.c3;
        }
    }
}
