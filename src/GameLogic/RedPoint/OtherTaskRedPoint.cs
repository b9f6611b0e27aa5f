/*
 * Shows the other-task red point when the task data service reports a pending grow or conquer
 * task. Every trigger (the conquer shop record, task record events, two role properties and, after
 * a three-second delay, the red point service dispatcher) simply calls FreshRedPoint, which
 * recomputes the value from scratch. Destroy undoes each of these subscriptions and releases the
 * shop record.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class OtherTaskRedPoint : BaseRedPoint
    {
        ConquerShopRecord mConquerShopRecord = null;

        public OtherTaskRedPoint()
            : base(RedPointType.RED_TYPE_OTHER_TASK)
        {
        }

        public override bool Init()
        {
            // The record is created, hooked and queried here so its changes reach FreshRedPoint;
            // Destroy later releases it and clears the field.
            this.mConquerShopRecord = new ConquerShopRecord();
            this.mConquerShopRecord.RegistCallback(OnRecordChange);
            this.mConquerShopRecord.QueryData();

            FreshRedPoint();

            API.Event.Add(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
            API.Role.BindProp(RolePropName.CS_CurBuyCount, TimesChange);
            API.Role.BindProp(RolePropName.CurAtkCityValue, OnCurAtkCityValueChange);

            // One-shot timer: the red point service listener is attached three seconds after Init
            // rather than immediately, and the value is recomputed at that moment.
            Helper.Timer.CreateNormalTimer("DelayBindRedPointSvr", 3f, DelayBindRedPointSvr, null);
            return true;
        }

        void DelayBindRedPointSvr(VarStore var)
        {
            RedPointDataService redPointService = API.DataService.Get<RedPointDataService>();
            // If the service is still absent when the timer fires, no listener is added and the
            // point depends only on the other triggers.
            if (redPointService != null) {
                // 总红点分发注册
                redPointService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
                FreshRedPoint();
            }
        }

        void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            FreshRedPoint();
        }

        void OnTaskRecordChange(ObjectEvent oEvent)
        {
            FreshRedPoint();
        }

        public override void Destroy()
        {
            if (null != this.mConquerShopRecord)
            {
                this.mConquerShopRecord.Destory();
                this.mConquerShopRecord = null;
            }

            API.Event.Remove(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
            API.Role.UnBindProp(RolePropName.CS_CurBuyCount, TimesChange);
            API.Role.UnBindProp(RolePropName.CurAtkCityValue, OnCurAtkCityValueChange);
            RedPointDataService redPointService = API.DataService.Get<RedPointDataService>();
            if (redPointService != null) {
                // 总红点分发注销
                redPointService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }
            base.Destroy();
        }

        void TimesChange()
        {
            FreshRedPoint();
        }

        void OnCurAtkCityValueChange()
        {
            FreshRedPoint();
        }

        void OnRecordChange(RecordMode mode, Record<ConquerShopRecordData> record, ConquerShopRecordData item, int row)
        {
            FreshRedPoint();
        }

        void FreshRedPoint()
        {
            bool bRedPoint = false;

            // The value falls back to false when the task service is not running or cannot be
            // obtained, so the point is hidden rather than left at its previous state.
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService service = API.DataService.Get<TaskDataService>();
                if (null != service)
                {
                    // Short-circuit OR: the conquer query runs only when the grow query returns
                    // false.
                    bRedPoint = service.GetOtherTaskRedPoint(TaskTypes.TASK_TYPE_GROW) ||
                                service.GetOtherTaskRedPoint(TaskTypes.TASK_TYPE_CONQUER);
                }
            }

            this.Value = bRedPoint;
        }
    }
}
