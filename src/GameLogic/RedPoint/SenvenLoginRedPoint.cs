/*
 * Shows the seven-day login red point when either the server's seven-day action notice or the task
 * data service reports it. Init seeds the value from TaskDataService if that service is running.
 * It then listens to the task login red-point event, the MonthlyLoginCount role property and
 * network action notices. SevenAward caches the last server notice, so every later recompute ORs
 * it with the task-side flag. Destroy clears the cache and removes all three registrations.
 */
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class SenvenLoginRedPoint : BaseRedPoint
    {
        /// <summary>
        /// Holds the last seven-day flag received from an action notice, and stays false until one
        /// arrives.
        /// </summary>
        private bool SevenAward = false;
        public SenvenLoginRedPoint() : base(RedPointType.RED_TYPE_SENVENLOGIN)
        {
           
        }

        public override bool Init()
        {
            SevenAward = false;
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                if (taskDataService != null)
                {
                    Value = taskDataService.GetSevenLoginRedPoint();
                }
            }
            API.Event.Add(EventDefine.OnTaskLoginRedPointChange, OnTaskRecordChange);
            API.Role.BindProp("MonthlyLoginCount", OnLoginCountChange);
            API.Recived.RegistCustomCallback((int) Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE, OnRedPointChangeHanlder);
            return true;
        }

        private void OnRedPointChangeHanlder(Core.Var.VarStore args)
        {
            int index = 2; // 这里是给出具体的红点数据具体意义数据存储的起始下标
            int id = args.GetInt(index++);

            // Notices with other ids are ignored. Only the seven-day id reads the following int,
            // where 1 means on.
            switch (id)
            {
                case (int)ActionNoticeType.ACTION_NOTICE_TYPE_SEVEN_DAY:
                    
                    SevenAward = args.GetInt(index++) == 1 ? true : false;
                    // Recomputes through the login-count path so the cached notice flag is
                    // combined with the task service's flag.
                    OnLoginCountChange();
                    break;
            }
        }

        void OnLoginCountChange()
        {
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                if (taskDataService != null)
                {
                    Value = SevenAward || taskDataService.GetSevenLoginRedPoint();
                }
            }

        }

        void OnTaskRecordChange(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                if (oEvent.data != null && oEvent.data.GetCount() > 0)
                {
                    // The event's first bool replaces the task-service half of the check. Null or
                    // empty event data leaves Value unchanged.
                    Value = SevenAward || oEvent.data.GetBool(0);
                }
            }
        }

        public override void Destroy()
        {
            SevenAward = false;
            API.Event.Remove(EventDefine.OnTaskLoginRedPointChange, OnTaskRecordChange);
            API.Role.UnBindProp("MonthlyLoginCount", OnLoginCountChange);
            API.Recived.UnRegistCustomCallback((int) Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE, OnRedPointChangeHanlder);
            base.Destroy();
        }
    }
}
