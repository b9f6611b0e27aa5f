/*
 * Base panel that finds its "FF" RectTransform child, keeps a block of extra dialog text, and
 * edits the title text and background image under "FF". OnStart looks up "FF", subscribes to a
 * screen-change event and runs screen adaptation once; OnHide removes that subscription.
 * InsertDialogContent builds up the extra text, and every change is broadcast as an event so
 * listeners can show it.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Object = UnityEngine.Object;
using System;
using UnityEngine.Events;


namespace Civilization.GameLogic.UI
{
    // 底座面板封装
    public class FFBasePanel : Core.Interface.IPanel
    {
        protected UnityEngine.UI.Extends.CText acp;
        protected UnityEngine.RectTransform mFFRectTrans;
        public FFBasePanel(string strPrefabId,bool fadeOut = true) : base(strPrefabId, fadeOut)
        {
        }
        /// <summary>
        /// Looks up "FF" on first read while the field is still null, so callers can use it before
        /// OnStart; OnStart looks it up again anyway.
        /// </summary>
        public UnityEngine.RectTransform FFRectTrans
        {
            get
            {
                if (mFFRectTrans == null)
                    mFFRectTrans = GetChild<UnityEngine.RectTransform>("FF");
                return mFFRectTrans;
            }
            protected set {
                mFFRectTrans = value;
            }
        }
        //附加信息
        public virtual string mAdditionalDialogContent { get; protected set; }
       
        //最小匹配宽度系数 20200113
        private const float MIN_MATCH_WIDTH_RATIO = 1f; 
        
        public override void OnStart()
        {
            base.OnStart();
            mFFRectTrans = GetChild<UnityEngine.RectTransform>("FF");
            // The same method reference must be passed to Remove in OnHide, or the subscription
            // stays registered.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChangedd);
            ScreenAdaptionn();
        }


        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
        }

        public override void OnHide()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChangedd);
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Wraps the current text in a new VarStore and sends it as an event, then returns that
        /// text; the event is sent even when the text is null or empty.
        /// </summary>
        public virtual string OnRefreshAdditionalDialogContent()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mAdditionalDialogContent);
            API.Event.Send(EventDefine.Reserved_Message_Define_12, varStore);
            return mAdditionalDialogContent;
        }

        private void OnScreenChangedd(ObjectEvent oEvent)
        {
            ScreenAdaptionn();
        }


        private void ScreenAdaptionn()
        {
            // 安全区更新
            UpdateUIPos();
        }

        /// <summary>
        /// 插入对话框内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="cleanPrevContent"></param>
        protected void InsertDialogContent(string content,bool cleanPrevContent = false)
        {
            // Replaces the text when a reset is asked for or nothing is stored yet; otherwise it
            // appends on a new line, so stored "A" plus "B" gives "A\nB". Empty content leaves
            // existing text as it is but still triggers the broadcast.
            if (cleanPrevContent || string.IsNullOrEmpty(mAdditionalDialogContent))
                mAdditionalDialogContent = content;
            else if (!string.IsNullOrEmpty(content)){
                mAdditionalDialogContent = API.StringHelper.StringBuilder(mAdditionalDialogContent,"\n",content);
            }
            OnRefreshAdditionalDialogContent();
        }
        
        // 初始布局
        private void InitUIPos()
        {
        }
        // 安全区适配计算
        private void UpdateUIPos()
        {
        }

        public void SetTitle(string titleContent)
        {
            // If the child at this path is missing, nothing happens and no error is raised.
            var titleText = GetChild<UnityEngine.UI.Extends.CText>("FF/Title/Text");
            if (titleText != null)
            {
                titleText.text = titleContent;
            }
        }

        public void SetBgColor(UnityEngine.Color color)
        {
            var imgBg = GetChild<UnityEngine.UI.Extends.CImage>("FF/ImageBg");
            if (imgBg != null)
            {
                imgBg.color = color;
            }
        }
        
    }
}
