
/*
 * Sub-UI that lists applicants in a loop scroll list of ApplyCell rows, with select-all and
 * clear-all toggles and agree-all and refuse-all buttons. OnStart finds the controls under mGo,
 * wires their handlers, and registers the cell class and cell-event listeners. OnApplierList then
 * fills both the scroll list and the local list, and the toggles flip the local list before
 * refreshing the cells. Each cell sends agree or refuse requests straight to the network, while
 * name and main-position clicks are passed from the scroll rect on to this sub-UI's own listeners.
 */
using System.Collections;

using System.Collections.Generic;

using Civilization.Core;

using Civilization.GameLogic.Service;


using UnityEngine;

using UnityEngine.UI;



using UnityEngine.UI.Extends;

using Civilization.Core.Var;

using Civilization.Core.Interface;

using Civilization.Core.Helpers;

using Civilization.Core.Event;

using Civilization.Launch.Event;




namespace Civilization.GameLogic.UI

{
    public class ApplyUI:ISubUI

    {

        //申请人列表

        private LoopScrollRect mRect;

        //全部按钮

        private Toggle mAllToggle;

        //取消按钮

        private Toggle mCancelToggle;

        //全部同意

        private CButton mAgreeAll;

        //全部拒绝

        private CButton mRefuseAll;

        /// <summary>
        /// Backing list for select-all and clear-all. OnApplierList refills it with the ApplierInfo
        /// objects it hands to the scroll list, so ToggleAll acts on the rows the cells show.
        /// </summary>
        private List<ApplierInfo> list = new List<ApplierInfo>();

        public ApplyUI(GameObject go)

            : base(go)

        {

        }





        public override void OnStart()

        {

            // Clearing first means a restarted sub-UI holds no applicants from before;
            // BindCallback runs last and does nothing if the Scroll child was not found.
            list.Clear();

            mRect = API.UITools.GetChild<LoopScrollRect>("Scroll",mGo);



            mAllToggle = API.UITools.GetChild<Toggle>("ToggleGroup/PickAll", mGo);

            mAllToggle.onValueChanged.AddListener(OnToggleAllHandler);





            mCancelToggle = API.UITools.GetChild<Toggle>("ToggleGroup/CancelPick", mGo);

            mCancelToggle.onValueChanged.AddListener(OnCancleHandler);



            mAgreeAll = API.UITools.GetChild<CButton>("BtnAllAgree", mGo);

            mAgreeAll.onClick.AddListener(OnAgreeAllHandler);



            mRefuseAll = API.UITools.GetChild<CButton>("BtnAllRefuse", mGo);

            mRefuseAll.onClick.AddListener(RefuseAllHandler);



            BindCallback();   

        }

        //拒绝所有申请人申请 

        void RefuseAllHandler()

        {

        }



        //同意所有申请人申请 

        void OnAgreeAllHandler()

        {
        }





        /// <summary>

        /// 取消全选 

        /// </summary>

        void OnCancleHandler(bool value)

        {

            if (mRect == null)

                return;

            // Only switching the toggle on clears the rows; switching it off leaves every
            // ApplierInfo.Toggle as it is.
            if(value)

            {

                ToggleAll(false);

                // The cells are refreshed after the flags change because a row's checkbox is set
                // from ApplierInfo.Toggle only in SetData.
                mRect.RefreshCells();

            }

        }



        /// <summary>

        /// 全选 

        /// </summary>

        void OnToggleAllHandler(bool value)

        {

            if (mRect == null)

                return;

            // Mirrors the clear-all handler: only the switch-on transition sets every flag to
            // true, followed by a refresh so the rows show it.
            if(value == true)

            {

                ToggleAll(true);

                mRect.RefreshCells();

            }

        }



        private void BindCallback()

        {

            if (mRect!=null)

            {

                // Makes the scroll rect build ApplyCell rows; the three listeners catch the events
                // those cells dispatch.
                mRect.SetCellClass<ApplyCell>();

                mRect.AddEventListener(EventTypeUI.EventTypeClickOnNameApply,OnClickName);

                mRect.AddEventListener(EventTypeUI.EventTypeClickOnMainPos,OnClickMainPos);

                mRect.AddEventListener(EventTypeUI.EventTypeSendMsgApply,OnSendCustMsg);

            }

        }



        private void UnBindCallback()

        {

            if (mRect != null)

            {

                // Removes exactly the three event and handler pairs that BindCallback added, so
                // the scroll rect keeps no handlers from this sub-UI.
                mRect.RemoveEventListener(EventTypeUI.EventTypeClickOnNameApply,OnClickName);

                mRect.RemoveEventListener(EventTypeUI.EventTypeClickOnMainPos,OnClickMainPos);

                mRect.RemoveEventListener(EventTypeUI.EventTypeSendMsgApply,OnSendCustMsg);

            }

        }



        private void OnClickName(BubbleEventBase bEvent)

        {

            // Re-dispatches the cell's event unchanged from this sub-UI, so whoever listens on
            // ApplyUI gets the name click with the cell's VarStore payload.
            this.DispatchEvent(bEvent);

        }



        private void OnClickMainPos(BubbleEventBase bEvent)

        {

            this.DispatchEvent(bEvent);

        }



        private void OnSendCustMsg(BubbleEventBase bEvent)

        {
            DispatchEvent(bEvent);

        }



        public override void OnDestroy()

        {

            if (mAllToggle != null)

            {

                //全选

                mAllToggle.onValueChanged.RemoveListener(OnToggleAllHandler);

                mAllToggle = null;

            }

            if (mCancelToggle != null)

            {

                mCancelToggle.onValueChanged.RemoveListener(OnCancleHandler);

                mCancelToggle = null;

            }

            // The listeners come off before ClearCells and before mRect is set to null, because
            // UnBindCallback works only while mRect is still set.
            UnBindCallback();

            if (mRect != null)

            {

                mRect.ClearCells();

                mRect = null;

            }

        }


        //申请者列表
        public void OnApplierList(ArrayList appliers)
        {
            if (mRect == null)
                return;
            // The list is rebuilt on every call: entries that are not ApplierInfo are skipped, and
            // null appliers leave it empty.
            list.Clear();
            if (appliers != null)
            {
                foreach (object item in appliers)
                {
                    ApplierInfo info = item as ApplierInfo;
                    if (info != null)
                        list.Add(info);
                }
            }
            // The unfiltered ArrayList goes to the scroll rect, so the cells get every entry,
            // including any that the local list skipped.
            mRect.SetObjectsToFill(appliers);
            mRect.RefreshCells();
        }



        /// <summary>

        /// 全部切换状态 

        /// </summary>

        void ToggleAll(bool toggle)

        {

            if (list == null )

                return;



            if (list.Count == 0)

                return;



            // With three applicants, ToggleAll(true) sets all three Toggle flags to true; the
            // cells show this only after a RefreshCells.
            for (int i = 0; i < list.Count; ++i)

            {

                list[i].Toggle = toggle;

            }

        }



        /// <summary>
        /// One applicant row: it shows name, level and main coordinates, and turns clicks into
        /// either dispatched UI events or direct network requests.
        /// </summary>
        public class ApplyCell : ScrollCellBase

        {

            private CButton mBtnName;



            private CText mName;



            private CText mLevel;



            private Button mBtnMainPos;



            private CText mMainPos;



            private Toggle mToggle;



            private Button mBtnAgree;



            private Button mBtnRefuse;



            private ApplierInfo mApplier;



            public ApplyCell()

                : base()

            {

            }







            public override void Init()

            {

                mBtnName = GetChild<CButton>("Name");

                if (mBtnName != null)

                {

                    mBtnName.onClick.AddListener(OnClickName);

                }



                mName = GetChild<CText>("Name/Text");

                mLevel = GetChild<CText>("Level");



                // The same MainCoord/Text child is read both as this Button and, below, as the
                // CText that shows the coordinates.
                mBtnMainPos = GetChild<Button>("MainCoord/Text");

                if (mBtnMainPos != null)

                {

                    mBtnMainPos.onClick.AddListener(OnClickMainPos);

                }



                mMainPos = GetChild<CText>("MainCoord/Text");



                mToggle = GetChild<Toggle>("Toggle");

                mToggle.onValueChanged.AddListener(OnToggleHandler);



                mBtnAgree = GetChild<Button>("BtnAgree");

                mBtnRefuse = GetChild<Button>("BtnRefuse");



                if (mBtnAgree != null)

                {

                    mBtnAgree.onClick.AddListener(OnClickAgree);

                }



                if (mBtnRefuse != null)

                {

                    mBtnRefuse.onClick.AddListener(OnClickRefuse);

                }



            }



            public override void SetData(object value)

            {

                base.SetData(value);

                mApplier = value as ApplierInfo;

                // Null, or a value that is not an ApplierInfo, returns here and leaves the labels
                // and checkbox as they were.
                if (mApplier == null)

                    return;

                if (mName!=null)

                {

                    mName.text = mApplier.Name;

                }

                if (mLevel!=null)

                {

                    mLevel.text = mApplier.Level.ToString();

                }

                if (mMainPos!=null)

                {

                    // Builds "(x,y)"; for example, MainPosX 120 and MainPosY 45 show as (120,45).
                    mMainPos.text = API.StringHelper.StringBuilder("(",mApplier.MainPosX,",",mApplier.MainPosY,")");

                }

                if (mToggle!=null)

                {

                    // Shows the flag that select-all or clear-all last set on this applicant.
                    mToggle.isOn = mApplier.Toggle;

                }

            }



            /// <summary>
            /// Removes each listener that Init added before dropping the references, then lets the
            /// base cell clean up.
            /// </summary>
            public override void Destroy()

            {

                mName = null;

                mLevel = null;

                mMainPos = null;



                if (mBtnAgree != null)

                {

                    mBtnAgree.onClick.RemoveListener(OnClickAgree);

                    mBtnAgree = null;

                }



                if (mBtnRefuse != null)

                {

                    mBtnRefuse.onClick.RemoveListener(OnClickRefuse);

                    mBtnRefuse = null;

                }



                if (mToggle != null)

                {

                    mToggle.onValueChanged.RemoveListener(OnToggleHandler);

                    mToggle = null;

                }



                if (mBtnMainPos != null)

                {

                    mBtnMainPos.onClick.RemoveListener(OnClickMainPos);

                    mBtnMainPos = null;

                }



                if (mBtnName != null)

                {

                    mBtnName.onClick.RemoveListener(OnClickName);

                    mBtnName = null;

                }



                base.Destroy();

            }

             

            void OnToggleHandler(bool value)

            {

           

            }



            void OnClickName()

            {

                // Values are appended in this order: source type FromAlliance, name, an empty
                // second string, main X, main Y, level. mApplier is read directly, so SetData must
                // already have received an ApplierInfo.
                VarStore var = VarStore.CreateVarStore();

                var.AddInt((int)RoleInfoPanelService.SourceType.FromAlliance);

                var.AddWideStr(mApplier.Name);

                var.AddWideStr(string.Empty);

                var.AddInt(mApplier.MainPosX);

                var.AddInt(mApplier.MainPosY);

                var.AddInt(mApplier.Level);



                // Dispatched from the cell and caught on the scroll rect by ApplyUI's OnClickName,
                // which passes it on.
                DispatchEvent(new UIEvent(EventTypeUI.EventTypeClickOnNameApply, var));

            }



            void OnClickMainPos()

            {

                // The payload holds only the applicant's main X and then Y.
                VarStore var = VarStore.CreateVarStore();

                var.AddInt(mApplier.MainPosX);

                var.AddInt(mApplier.MainPosY);

                DispatchEvent(new UIEvent(EventTypeUI.EventTypeClickOnMainPos, var));

            }

            /// <summary>

            /// 由客户端自己发送消息 

            /// </summary>



            void OnClickAgree()

            {

                // Reads m_data, the value stored by base.SetData, instead of mApplier; a row whose
                // data is not an ApplierInfo sends nothing.
                var data = this.m_data as ApplierInfo;

                if (data == null)

                    return;

                VarStore var = VarStore.CreateVarStore();

                var.AddInt((int)Constant.NATION_APPLY_MSG_TYPE.NATION_APPLY_MSG_TYPE_AGREE);

                var.AddWideStr(data.Name);



                // Agree and refuse use the same request type and differ only in the leading
                // message-type int; the applicant is identified by name.
                Helper.Net.SendCustom((int)Constant.CUST_SYNC_TYPE.USER_REQ_MSG_OPERATE_INVITE_APPLY, var);

            }



            void OnClickRefuse()

            {

                var data = this.m_data as ApplierInfo;

                if (data == null)

                    return;

                VarStore var = VarStore.CreateVarStore();

                // Same payload layout as OnClickAgree, with the refuse message type in front of
                // the applicant's name.
                var.AddInt((int)Constant.NATION_APPLY_MSG_TYPE.NATION_APPLY_MSG_TYPE_REFUSE);

                var.AddWideStr(data.Name);

                Helper.Net.SendCustom((int)Constant.CUST_SYNC_TYPE.USER_REQ_MSG_OPERATE_INVITE_APPLY, var);

            }

        }

    }

}
