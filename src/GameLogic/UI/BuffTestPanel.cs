/*
 * Panel that lists buffs in a scroll view of BuffCell rows, switched by a toggle group where index
 * 0 means the role and 1 the main city. Each show queries all buffs of the current role and of the
 * main city through callbacks. OnRoleBuffReq and OnMainCityBuffReq keep a result only when its id
 * matches the current role or main city, filling the fields the toggle handler checks.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Buff;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BuffTestPanel: IPanel
    {
        public BuffTestPanel() : base("BuffTestPanel")
        {
        }

        private CToggleGroup mCToggleGroup;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        private CButton mClose;

        private BuffObject mRoleBuff;
        private BuffObject mCityBuff;
        public override void OnStart()
        {
            mCToggleGroup = GetChild<CToggleGroup>("CToggleGroup");
            mCToggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroupHandler);

            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            mClose = GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnCloseHandler);

            // Set once at start so every later fill of the list uses BuffCell.
            mLoopVerticalScrollRect.SetCellClass<BuffCell>();
        }

        private void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));           
        }

        /// <summary>
        /// Reacts only to a toggle turning on; the list is cleared before index 0 checks the role
        /// buffs and index 1 the city buffs.
        /// </summary>
        private void OnToggleGroupHandler(CToggle arg0)
        {
            if (arg0.isOn)
            {
                mLoopVerticalScrollRect.ClearCells();
                if (arg0.ToggleIndex == 0)
                {
                    if (mRoleBuff != null)
                    {
                    }                                      
                }
                else if (arg0.ToggleIndex == 1)
                {
                    if (mCityBuff != null)
                    {
                    }                
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // Both queries use QUERYTYPE.ALL and answer through callbacks that receive the queried
            // uid and a BuffObject.
            API.Buff.QueryRoleBuff(API.Role.UniqueId, QUERYTYPE.ALL, OnRoleAllReq);
            API.Buff.QueryCityBuff(API.Role.MainCityUID, QUERYTYPE.ALL, OnMainCityAllReq);
        }

        private void OnMainCityAllReq(string strUID, BuffObject obj)
        {
        }

        private void OnRoleAllReq(string strUID, BuffObject obj)
        {
        }

        private void OnMainCityBuffReq(string strUID, BuffObject obj)
        {
            // strUID must be non-null because Equals is called on it; results for any other city
            // are dropped.
            if (strUID.Equals(API.Role.MainCityUID))
            {
                mCityBuff = obj;
            }
        }

        private void OnRoleBuffReq(string strUID, BuffObject obj)
        {
            if (strUID.Equals(API.Role.UniqueId))
            {
                mRoleBuff = obj;
            }
            
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
