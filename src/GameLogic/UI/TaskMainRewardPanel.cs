/*
 * Builds a panel of six task buttons, a go button and a close button, and turns each click into a
 * bubble event that carries one of the panel's public ids and no data. The listener that receives
 * the event decides what each click means. OnStart finds every widget by its child path,
 * subscribes the click handlers and loads the same background image into both the mask and the
 * frame background. OnDestroy unsubscribes those handlers before calling the base. A widget that
 * is not found stays null and is skipped by the null tests in both methods, so that button gets no
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;


using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
namespace Civilization.GameLogic.UI
{
    public class TaskMainRewardPanel : IPanel
    {

        /// <summary>
        /// Click ids for the six task buttons run from 10001 to 10006, in the same order as the
        /// Task1 to Task6 child paths. Receivers compare these values, so they must stay distinct
        /// from the go and close ids below.
        /// </summary>
        public const int OntTaskClickEvent1 = 10001;
        public const int OntTaskClickEvent2 = 10002;
        public const int OntTaskClickEvent3 = 10003;
        public const int OntTaskClickEvent4 = 10004;
        public const int OntTaskClickEvent5 = 10005;
        public const int OntTaskClickEvent6 = 10006;

        /// <summary>
        /// The go and close ids continue the same run, as 10007 and 10008.
        /// </summary>
        public const int OnClickGoToBtnEvent = 10007;
        public const int OnClickCloseBtnEvent = 10008; 

        /// <summary>
        /// Each task button is the Bg child under its UI/TaskN node, so the clickable area is that
        /// background, not the entry root.
        /// </summary>
        UnityEngine.UI.Extends.CButton mTask1;
        UnityEngine.UI.Extends.CButton mTask2;
        UnityEngine.UI.Extends.CButton mTask3;
        UnityEngine.UI.Extends.CButton mTask4;
        UnityEngine.UI.Extends.CButton mTask5;
        UnityEngine.UI.Extends.CButton mTask6;

        Button mBtnGo;
        Button mCloseBtn;

        RawImage mMask;
        RawImage mBg;




        public TaskMainRewardPanel() : base("TaskMainRewardPanel", true)
        {
        }

        public override void OnStart()
        {
            // The base call comes before the child lookups. OnDestroy uses the reverse order and
            // calls its base only after the listeners are removed.
            base.OnStart();

            mTask1 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task1/Bg");
            mTask2 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task2/Bg");
            mTask3 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task3/Bg");
            mTask4 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task4/Bg");
            mTask5 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task5/Bg");
            mTask6 = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Task6/Bg");

            mBtnGo = this.GetChild<Button>("UI/BtnGo");
            mCloseBtn = this.GetChild<Button>("Frame/Close");

            mMask = this.GetChild<RawImage>("Mask");
            mBg = this.GetChild<RawImage>("Frame/Bg");


            // Each handler is attached only when its widget was found. OnDestroy repeats the same
            // null test, so the add and remove calls stay paired for every button.
            if (mTask1 != null)
            {
                mTask1.onClick.AddListener(OntTaskClick1);
            }

            if (mTask2 != null)
            {
                mTask2.onClick.AddListener(OntTaskClick2);
            }

            if (mTask3 != null)
            {
                mTask3.onClick.AddListener(OntTaskClick3);
            }

            if (mTask4 != null)
            {
                mTask4.onClick.AddListener(OntTaskClick4);
            }

            if (mTask5 != null)
            {
                mTask5.onClick.AddListener(OntTaskClick5);
            }

            if (mTask6 != null)
            {
                mTask6.onClick.AddListener(OntTaskClick6);
            }

            if (mBtnGo != null)
            {
                mBtnGo.onClick.AddListener(OnClickGoToBtn);
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickBtnClose);
            }

            if (mMask != null)
            {
                // The mask and the frame background get the same image, resolved from
                // ResourceDefine.BackgroundPath and ViewData.Background_Path with "default" as the
                // last argument.
                API.UITools.SetRawImage(mMask,
                ResourceDefine.BackgroundPath,
                ViewData.Background_Path,
                "default");
            }

            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg,
                ResourceDefine.BackgroundPath,
                ViewData.Background_Path,
                "default");
            }
        }


        /// <summary>
        /// Adds nothing to the base show behaviour. varStore is passed through unchanged, and it is
        /// null when the caller omits it.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);


        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes exactly the listeners OnStart added and nulls each button field. A second call
        /// therefore finds every button field null and skips all removals.
        /// </summary>
        public override void OnDestroy()
        {
            #region ---------------------------------------ASSETS----------------------------------

            if (mTask1 != null)
            {
                mTask1.onClick.RemoveListener(OntTaskClick1);
                mTask1 = null;
            }

            if (mTask2 != null)
            {
                mTask2.onClick.RemoveListener(OntTaskClick2);
                mTask2 = null;
            }

            if (mTask3 != null)
            {
                mTask3.onClick.RemoveListener(OntTaskClick3);
                mTask3 = null;
            }

            if (mTask4 != null)
            {
                mTask4.onClick.RemoveListener(OntTaskClick4);
                mTask4 = null;
            }

            if (mTask5 != null)
            {
                mTask5.onClick.RemoveListener(OntTaskClick5);
                mTask5 = null;
            }

            if (mTask6 != null)
            {
                mTask6.onClick.RemoveListener(OntTaskClick6);
                mTask6 = null;
            }



            if (mBtnGo != null)
            {
                mBtnGo.onClick.RemoveListener(OnClickGoToBtn);
                mBtnGo = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickBtnClose);
                mCloseBtn = null;
            }

            #endregion
            // The base teardown runs only after every click listener is detached.
            base.OnDestroy();
        }

        /// <summary>
        /// Every click handler builds a fresh BubbleEvent with a fixed id and null data, then
        /// dispatches it. The receiver can tell the six tasks apart only by id; for example, a
        /// click on Task3 arrives as 10003.
        /// </summary>
        void OntTaskClick1()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent1, null);
            DispatchEvent(clickEvent);
        }

        void OntTaskClick2()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent2, null);
            DispatchEvent(clickEvent);
        }

        void OntTaskClick3()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent3, null);
            DispatchEvent(clickEvent);
        }

        void OntTaskClick4()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent4, null);
            DispatchEvent(clickEvent);
        }

        void OntTaskClick5()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent5, null);
            DispatchEvent(clickEvent);
        }

        void OntTaskClick6()
        {
            BubbleEvent clickEvent = new BubbleEvent(OntTaskClickEvent6, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// The go button raises 10007 with no data, the same way the task buttons do.
        /// </summary>
        void OnClickGoToBtn()
        {
            BubbleEvent clickEvent = new BubbleEvent(OnClickGoToBtnEvent, null);
            DispatchEvent(clickEvent);
        }

        void OnClickBtnClose()
        {
            BubbleEvent clickEvent = new BubbleEvent(OnClickCloseBtnEvent, null);
            DispatchEvent(clickEvent);
        } 
    }
}
