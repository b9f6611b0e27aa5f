/*
 * Drives one entry in an activity menu list from an ActivityIndex, showing its name, a selected
 * highlight taken from the base's Selected flag, and a red-dot marker. Each SetData sets the
 * marker from the entry's BeRed flag, and binds it to the red-point system when the entry names a
 * red-point type. A global red-point change event also updates it, but only the active-task entry
 * reacts. Clicking resets BeOpenRed and bubbles the entry data under AVTIVITYMENUCLICK. Init adds
 * the global listener and Destroy removes it, so each cell has to be destroyed to stop receiving
 * the event.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    public class ActivityMenuLoopScrollItem : ScrollCellBase
	{
        CText mName;
        Button mCellBtn;
        CImage mSelected;
        GameObject mRedPoint;
        
        public const int AVTIVITYMENUCLICK = 2001;

        public override void Init()
        {
            mCellBtn = GetChild<Button>("BtnActivity");
            
             if (mCellBtn != null)
            {
                mCellBtn.onClick.AddListener(OnCellClick);
            }

            mName = GetChild<CText>("BtnActivity/Text");
            mSelected = GetChild<CImage>("BtnActivity/imgSelected");
            mRedPoint = GetChild("BtnActivity/RedPoint");
            // The marker starts hidden until data or a red-point event turns it on.
            mRedPoint.SetActive(false);

            // Global subscription added once per cell instance and paired with the Remove in
            // Destroy.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
        }

		private void OnRedPointChange(ObjectEvent oEvent)
		{
            if (mRedPoint == null)
            {
                return;
            }

			var activityItem = GetData() as ActivityIndex;
            //只关注自己跳转的类型
            if (activityItem != null && activityItem.ActivityType == ACT_DYNAMIC_TYPE.ActiveTask)
            {
                // The payload holds the red-point type at index 0 and the on/off flag at index 1;
                // only the vitality-task type changes this marker.
                if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
                {
                    RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
                    bool isRed = oEvent.data.GetBool(1);

                    if (redType == RedPointType.RED_TYPE_VITALITYTASK)
                    {//跳转到活跃任务UI，设置红点信息
                        mRedPoint.SetActive(isRed);
                    }
                }
            }
        }

		public override void SetData(object value)
        {
            base.SetData(value);
            if (mSelected != null)
            {
                // The highlight is reset from Selected on every SetData, so it follows the list's
                // current selection whenever cells are refilled.
                mSelected.gameObject.SetActive(Selected);
            }

            var activityItem = value as ActivityIndex;
            if (activityItem != null)
            {
                if (activityItem.redpointType != RedPointType.NONE)
                {
                    // Binding registers this marker with the red-point service for the entry's
                    // type, and the BeRed check below sets its state right away.
                    API.RedPoint.BindRedObj(activityItem.redpointType, mRedPoint);
                }

                if (mRedPoint != null)
                {
                    mRedPoint.gameObject.SetActive(activityItem.BeRed);
                }

                if (mName != null)
                {
                    mName.text = activityItem.ActivityName;
                }
            }
        }

        public override void Destroy()
        {
            if (mCellBtn != null)
            {
                mCellBtn.onClick.RemoveListener(OnCellClick);
                mCellBtn = null;
            }

            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);

            mName = null;
            mSelected = null;

            base.Destroy();
        }

		private void OnCellClick()
        {
            var selItem = m_data as ActivityIndex;
            // BeOpenRed is cleared on the shared data object before the event is sent, so
            // listeners already see it reset.
            if (selItem != null)
                selItem.BeOpenRed = 0;

            VarStore store = VarStore.CreateVarStore();
            store.AddObject(m_data);
            BubbleEvent click_evt = new BubbleEvent(AVTIVITYMENUCLICK, store);
            DispatchEvent(click_evt);
        }
    }
}
