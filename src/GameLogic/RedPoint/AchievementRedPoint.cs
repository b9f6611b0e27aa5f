/*
 * Lights the achievement badge in response to OnAchievementUpdate events, subscribed in Init and
 * removed in Destroy.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class AchievementRedPoint : BaseRedPoint
    {
        public AchievementRedPoint()
            : base(RedPointType.RED_TYPE_ACHIEVEMENT)
        {

        }

        public override bool Init()
        {
            API.Event.Add(EventDefine.OnAchievementUpdate, OnRedPointChangeHanlder);

            return true;
        }

        private void OnRedPointChangeHanlder(ObjectEvent oEvent)
        {

            // An event carrying an achievement that has reached the done state lights the badge at
            // once. Otherwise, and for events without data, the value comes from
            // AchievementRecordService. That lookup happens only while the service is running, so
            // the badge keeps its old value when it is not.
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                AchievementData achievementData = oEvent.data.GetObject(0) as AchievementData;

                if (achievementData.eState == AchievementState.ACHIEVEMENT_STATE_DONE)
                {
                    Value = true;
                }
                else if (API.DataService.StateRunning<AchievementRecordService>())
                {
                    Value = API.DataService.Get<AchievementRecordService>().GetAchievementAward();
                }
            }
            else if (API.DataService.StateRunning<AchievementRecordService>())
            {
                Value = API.DataService.Get<AchievementRecordService>().GetAchievementAward();
            }
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.OnAchievementUpdate, OnRedPointChangeHanlder);
        }
    }
}
