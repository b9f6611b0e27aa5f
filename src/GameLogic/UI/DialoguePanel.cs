/*
 * Plays a scripted dialogue one node at a time. OnShow takes the dialogue data and an optional
 * guide step from a VarStore, resets the index and shows the first node. Each tap on the
 * full-screen mask shows the next node: background, name, text, and either the NPC portrait or a
 * black screen with text, plus an optional effect. ScreenAdaption then sizes everything for the
 * current aspect ratio. Past the last node, a close event carrying the dialogue ID is dispatched.
 * The skip button dispatches a separate event, and screen-change events and portrait-load
 * callbacks re-run the layout.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Delegate;

using System;
using Civilization.Launch.Language;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI{
    public class DialoguePanel : FFBasePanel{
        /// <summary>
        /// Reference aspect ratio (about 1.778) used both to enlarge the portrait on narrower
        /// screens and to pick the effect-scaling branch.
        /// </summary>
        private const float MATCH_HEIGHT_RATIO = 16.0f / 9f;
        /// <summary>
        /// Lower and upper width-to-height bounds of the layout bands; above MAX the layout stops
        /// widening, at 720 * 2.3 = 1656 units.
        /// </summary>
        private const float MIN_MATCH_WIDTH_RATIO = 1.33f;
        private const float MAX_MATCH_WIDTH_RATIO = 2.3f;

        /// <summary>
        /// Raised by the skip button; UIEventID.OverDialogue exposes the same value.
        /// </summary>
        public const int ONCLICK_OVER = 1001;
        /// <summary>
        /// Events of the panel as its service names them.
        /// </summary>
        public enum UIEventID
        {
            OverDialogue = ONCLICK_OVER,
        }
        // 对话文本
        private CText mDialogContent;
        // NPC名字
        private CText mNPCName;
        // 屏蔽层
        private Button mMask;
        // 当前在播放的剧情数据
        private DOldDialogueInfo mDOldDialogueInfo;
        // 背景图
        private CRawImage mBGImage;
        // NPC全身模型图
        private RawImage mNPCRawImage;
        // NPC全身模型图的父级Pivot
        private Vector2 mNPCImgPivot = new Vector2(0f, 0.5f);
        // NPC全身模型图的缩放保存
        private Vector2 mNPCImageScaleRatio = Vector2.one;
        //跳过按钮
        private Button mBtnOver;
        /// <summary>
        /// Skip button label; its text is chosen in OnShow from the guide data service flag.
        /// </summary>
        private CText mTextOver;
        // 背景图的RectTransform
        private RectTransform mBGRectTrans;
        // NPC模型图的挂载节点
        private RectTransform mNPCImgTrans;
        // NPC名字的挂载节点
        private RectTransform mNPCNameTrans;
        // 对话框的挂载节点
        private RectTransform mDialogTrans;
        // 剧情演出的主要挂载节点对象
        private GameObject mMainObj;
        // 黑幕对象
        private GameObject mObjMaskBlack;
        // 黑幕Image组件
        private CImage mImgMaskBlack;
        // 黑幕文字
        private CText mTextBlackContent;
        // 外部资源
        private GameObject mHeroEffectAsset;
        // 演出特效物体
        private GameObject mHeroEffectGo;
        // 当前演出进度
        private int mnDialogIndex;
        // 当前点击的剧情节点对象（即对话节点的数据）
        private DOldDialogueInfo.DiaNodeInfo mDiaNodeInfo;
        // 引导协议段
        private GuidestepInfo mGuidestepInfo;
        // 当前是否镜像NPC的模型图片
        private bool mbNPCMirror;

        /// <summary>
        /// Registers the panel under the name "DialoguePanel" with the base class.
        /// </summary>
        public DialoguePanel() : base("DialoguePanel", false){
        }

        /// <summary>
        /// Must run before OnShow because every child reference used by OnNextSentence and
        /// ScreenAdaption is cached here by hierarchy path; OnDestroy removes the listeners and the
        /// event subscription added here.
        /// </summary>
        public override void OnStart(){
            base.OnStart();
            mDialogContent = GetChild<CText>("FF/Main/DialogArea/Dialog/content");
            mNPCName = GetChild<CText>("FF/Main/PersonArea/Name/Content");

            mNPCNameTrans = GetChild<RectTransform>("FF/Main/PersonArea/Name");

            mMask = GetChild<Button>("Mask");
            mMask.onClick.AddListener(OnNextSentence);

            mBtnOver = GetChild<Button>("FF/btn");
            mBtnOver.onClick.AddListener(OnClickOver);

            mBGRectTrans = GetChild<RectTransform>("BgParent");
            mBGImage = GetChild<CRawImage>("BgParent/Background");

            mNPCRawImage = GetChild<RawImage>("FF/Main/PersonArea/RawImage");
            // The same node is fetched twice: as RawImage for texture and native size, and as
            // RectTransform for size, position and mirroring.
            mNPCImgTrans = GetChild<RectTransform>("FF/Main/PersonArea/RawImage");

            mDialogTrans = GetChild<RectTransform>("FF/Main/DialogArea/Dialog");

            mMainObj = GetChild("FF/Main");
            mObjMaskBlack = GetChild("FF/Black");
            mImgMaskBlack = GetChild<CImage>("FF/Black/BG");
            mTextBlackContent = GetChild<CText>("FF/Black/content");

            mTextOver = GetChild<CText>("FF/btn/Text");

            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }

        /// <summary>
        /// Does not close or advance anything itself; handling is left to whoever listens to the
        /// panel's ONCLICK_OVER event.
        /// </summary>
        private void OnClickOver() { 
            DispatchEvent(new UIEvent(ONCLICK_OVER, null));
        }
        // 播放下一句剧情
        private void OnNextSentence(){
            // Shows the node at mnDialogIndex, then increments it at the end, so the index always
            // names the next node. With 3 nodes: OnShow shows node 0, two taps show nodes 1 and 2,
            // and the fourth call finds 3 >= Length and ends the dialogue.
            if (mDOldDialogueInfo == null){
                LogHelper.LogError("DOldDialogueInfo is NULL at DialoguePanel.OnNextSentence()");
                return;
            }
            if (mnDialogIndex >= mDOldDialogueInfo.DiaNodeInfoArr.Length){
                EndDialogue();
                return;
            }
            mDiaNodeInfo = mDOldDialogueInfo.DiaNodeInfoArr[mnDialogIndex];
            // Returns before the increment, so the index stays on this slot.
            if (mDiaNodeInfo == null){
                LogHelper.LogError("diaNodeInfo is NULL at DialoguePanel.OnNextSentence() by Index = " + mnDialogIndex);
                return;
            }
            // Per-node layout settings are copied into fields because ScreenAdaption, which also
            // runs on screen changes, reads them from there.
            mNPCImgPivot = mDiaNodeInfo.NPCPivot;
            mNPCImageScaleRatio = mDiaNodeInfo.NPCImageScaleRatio;
            mbNPCMirror = mDiaNodeInfo.NpcMirror;
            if (mBGImage != null && mBGRectTrans != null){
                // An empty background name hides the whole background parent instead of leaving
                // the previous node's image visible.
                if (string.IsNullOrEmpty(mDiaNodeInfo.BG)){
                    mBGRectTrans.gameObject.SetActive(false);
                }else{
                    mBGRectTrans.gameObject.SetActive(true);
                    API.UITools.SetRawImage(mBGImage, string.Empty, mDiaNodeInfo.BG, "default", false);//设置背景图
                }
            }
            // 设置NPC名称
            if (mNPCName != null)
            {
                mNPCName.text = API.Text.GetTaskString(mDiaNodeInfo.NPCName);
            }
            // 设置NPC名称的挂载节点
            if (mNPCNameTrans != null)
            {
                // The text is always assigned, but the name plate is shown only when the node has
                // a name key.
                mNPCNameTrans.gameObject.SetActive(!string.IsNullOrEmpty(mDiaNodeInfo.NPCName));
            }
            // 是否需要呈现黑幕
            if (mDiaNodeInfo.BlackMaskAlpha > 0f){
                if (mImgMaskBlack != null){
                    mImgMaskBlack.color = new Color(1, 1, 1, mDiaNodeInfo.BlackMaskAlpha);
                }
                if (mObjMaskBlack != null){
                    mObjMaskBlack.SetActive(true);
                }
                if (mMainObj != null){
                    mMainObj.SetActive(false);
                }
                if (mTextBlackContent != null){
                    mTextBlackContent.text = API.Text.GetTaskString(mDiaNodeInfo.Content);
                }
            }else{
                if (mObjMaskBlack != null){
                    mObjMaskBlack.SetActive(false);
                }
                if (mMainObj != null){
                    mMainObj.SetActive(true);
                }
                if (mDialogContent != null){
                    mDialogContent.text = API.Text.GetTaskString(mDiaNodeInfo.Content);
                    //阿拉伯语对齐方式特殊处理
                    if (Language.LanguageVersion == Language.LanguageType.Arab || Language.LanguageVersion == Language.LanguageType.Persian){
                        mDialogContent.alignment = TextAnchor.MiddleRight;
                    }else{
                        mDialogContent.alignment = (TextAnchor)mDiaNodeInfo.ContentAli;
                    }
                }
                if (mNPCRawImage != null){
                    if (string.IsNullOrEmpty(mDiaNodeInfo.NPCModel)){
                        mNPCRawImage.gameObject.SetActive(false);
                    }else{
                        mNPCRawImage.gameObject.SetActive(true);
                        // The load callback re-runs the layout once the texture has arrived; the
                        // ScreenAdaption call below may run before it does.
                        API.UITools.SetRawImage(mNPCRawImage, string.Empty, mDiaNodeInfo.NPCModel, "default", true, OnLoadNPCImageReturn);
                    }
                }
            }
            // The effect is swapped before layout because ScreenAdaption ends by scaling the
            // current effect.
            UpdatePanelEffect();
            ScreenAdaption();
            // With a guide step, the main panel is shown or hidden from HideMainPanel, but only
            // while MainPanelService is running.
            if(mGuidestepInfo != null && API.UIService.StateRunning<MainPanelService>() ){
                API.UIService.Get<MainPanelService>().SetShowState(!mGuidestepInfo.HideMainPanel);
            }
            if (mBtnOver != null){
                // The index is not yet incremented here, so for dialogue 1009 "> 5" keeps the
                // button hidden for nodes 0 to 5 and shows it from the seventh node on, still only
                // when GuideID > 0 and GuideStep >= 7.
                if (mDOldDialogueInfo.ID == 1009) {
                    // 如果当前播放的是开场剧情并且是引导流程就显示返回按钮
                    mBtnOver.gameObject.SetActive(API.Role.GuideID > 0 && API.Role.GuideStep >= 7
                        && mnDialogIndex > 5);// 有几段黑屏特效，所以这里大于5时显示
                }else{                    
                    mBtnOver.gameObject.SetActive(API.Role.GuideID > 0 && API.Role.GuideStep >= 7);
                }
            }
            mnDialogIndex++;
        }

        /// <summary>
        /// Rewinds the store and reads back the url, path and image it carries; none are used, and
        /// the only effect is re-running layout with the loaded texture's native size.
        /// </summary>
        private void OnLoadNPCImageReturn(bool isLoad, VarStore varStore){
            varStore.Position = 0;
            string url = varStore.GetString();
            string path = varStore.GetString();
            RawImage rawImg = varStore.GetObject() as RawImage;
            ScreenAdaption();
        }
        /// <summary>
        /// 全局屏幕大小发生变化
        /// </summary>
        /// <param name="oEvent">O event.</param>
        private void OnScreenChanged(ObjectEvent oEvent){
            ScreenAdaption();
        }
        
        /// <summary>
        /// Lays out the panel in 720-high design units over four width-to-height bands: above 2.3,
        /// 2 to 2.3, 1.33 to 2, and below 1.33. Nothing but the effect scaling runs when the
        /// portrait transform is missing.
        /// </summary>
        private void ScreenAdaption()
        {
            if (mNPCImgTrans != null){
                float screenWHRatio = (float)Screen.width / (float)Screen.height;//当前屏幕的宽高比
                //设置背景图
                if (mBGRectTrans != null) {
                    // Background examples: ratio 2.5 gives 1656x720, 2.1 gives 1512x720, and 16:9
                    // gives height 1280 / 1.778 = 720 and width 1440.
                    if (screenWHRatio > MAX_MATCH_WIDTH_RATIO) {
                        mBGRectTrans.sizeDelta = new Vector2(720 * MAX_MATCH_WIDTH_RATIO, 720);
                    } else if (screenWHRatio >= 2f) {
                        mBGRectTrans.sizeDelta = new Vector2(720 * screenWHRatio, 720);
                    } else if (screenWHRatio >= MIN_MATCH_WIDTH_RATIO) {
                        // Height keeps the screen ratio against a 1280 design width, floored at
                        // 720, and the width is twice the height, so the background is always 2:1
                        // in this band; 4:3 gives 1920x960.
                        float designHeight = (float)Screen.height / Screen.width * 1280;
                        designHeight = designHeight < 720 ? 720 : designHeight;
                        float designWidth = 2 * designHeight; //宽度生成时会做为长度的偶数倍
                        mBGRectTrans.sizeDelta = new Vector2(designWidth, designHeight);
                    } else {
                        // Below 1.33 the size is fixed: height 1280 / 1.33 ≈ 962.4 and width ≈
                        // 1924.8.
                        float bgHeight = 1280 / MIN_MATCH_WIDTH_RATIO;
                        float bgWidth = 2 * bgHeight; //宽度生成时会做为长度的偶数倍
                        mBGRectTrans.sizeDelta = new Vector2(bgWidth, bgHeight);
                    }
                }
                //设置FF根节点,用于限制UI用于状态机的范围
                if (FFRectTrans != null) {
                    // The FF root uses the same bands, but in the middle band both sides are
                    // floored at 1280x720. 16:9 gives 1280x720, and 4:3 gives width 960 floored to
                    // 1280 with height 960.
                    if (screenWHRatio > MAX_MATCH_WIDTH_RATIO) {
                        FFRectTrans.sizeDelta = new Vector2(720 * MAX_MATCH_WIDTH_RATIO, 720);
                    } else if (screenWHRatio >= 2f) {
                        FFRectTrans.sizeDelta = new Vector2(screenWHRatio * 720, 720);
                    } else if (screenWHRatio >= MIN_MATCH_WIDTH_RATIO) {
                        float bgScaleHeight = (float)Screen.height / (float)Screen.width * 1280;
                        bgScaleHeight = bgScaleHeight < 720 ? 720 : bgScaleHeight;//如果预先设定的锚点UI高都比屏幕分辨率大，按照iPAD 1~3的分辨率进行缩放
                        float bgScaleWidth = ((float)Screen.width) / ((float)Screen.height) * 720;
                        bgScaleWidth = bgScaleWidth < 1280 ? 1280 : bgScaleWidth;//如果预先设定的锚点UI宽度都比屏幕分辨率大，按照iPAD 1~3的分辨率进行缩放
                        FFRectTrans.sizeDelta = new Vector2(bgScaleWidth, bgScaleHeight);
                    } else {
                        float bgHeight = 1280 / MIN_MATCH_WIDTH_RATIO;
                        bgHeight = bgHeight < 720 ? 720 : bgHeight;
                        float bgWidth = 1280;
                        FFRectTrans.sizeDelta = new Vector2(bgWidth, bgHeight); ;
                    }
                }
                if (mNPCImgTrans != null){
                    // This is the size left by the previous layout. SetNativeSize then replaces
                    // sizeDelta, and because the final size multiplies back by this value, it
                    // cancels out; it matters only in the non-positive check.
                    Vector2 draggableSize = mNPCImgTrans.sizeDelta;//NPC模型图的图片原始大小(适应720*1280)
                    if (draggableSize.x <= 0 || draggableSize.y <= 0){
                        return;
                    }
                    mNPCRawImage.SetNativeSize();//重置为原始大小
                    Vector2  draggableScale = Vector2.one;
                    //适应720P的屏幕大小计算，其中某一维尽可能占满屏幕宽度，另外一维随着等比变化
                    if (mNPCImgTrans.sizeDelta.y > mNPCImgTrans.sizeDelta.x)
                    {
                        // The box fits the native aspect with its longer side at 720; a 512x1024
                        // texture gives 360x720.
                        draggableScale = new Vector2(720 * (mNPCImgTrans.sizeDelta.x / mNPCImgTrans.sizeDelta.y), 720);
                    }
                    else
                    {
                        draggableScale = new Vector2(720, 720 * (mNPCImgTrans.sizeDelta.y / mNPCImgTrans.sizeDelta.x));
                    }
                    //首先适应屏幕高以后缩放后的大小
                    Vector2 finalDraggableScale = new Vector2(draggableScale.x / draggableSize.x, draggableScale.y / draggableSize.y);
                    //设备屏幕宽高比作为修正系数
                    if (screenWHRatio < MATCH_HEIGHT_RATIO){
                        // Narrower screens enlarge the portrait by 1.778 / ratio, with the ratio
                        // clamped at 1.33 so the factor stops near 1.337; on 4:3, 360x720 becomes
                        // 480x960.
                        finalDraggableScale *= MATCH_HEIGHT_RATIO / Mathf.Clamp(screenWHRatio, MIN_MATCH_WIDTH_RATIO, 5f);
                    }
                    //植入策划需要的每个半身像单独的微调系数
                    Vector2 scaleRatio = mNPCImageScaleRatio;
                    draggableSize = new Vector2(finalDraggableScale.x * scaleRatio.x * draggableSize.x,
                        finalDraggableScale.y * scaleRatio.y * draggableSize.y);//模型图的最终显示大小
                    // A zero or negative per-node scale ratio stops here, leaving size and
                    // position unchanged.
                    if (draggableSize.x <= 0 || draggableSize.y <= 0){
                        return;
                    }
                    //设置坐标为整个UI的左下角
                    Vector2 startSpot = Vector2.zero;
                    //预计显示的可视图的原点坐标（图片的左下角）
                    Vector2 visibleUILeftDown = new Vector2(Mathf.Max(draggableSize.x / 2, draggableSize.y / 2), 0);
                    Vector2 visibleUIRightUp = new Vector2(FFRectTrans.sizeDelta.x - visibleUILeftDown.x, draggableSize.y);
                    //显示位置是依据锚点来决定的
                    Vector2 visibleDraggableSpot = new Vector2(Mathf.Lerp(visibleUILeftDown.x, visibleUIRightUp.x, mNPCImgPivot.x),
                        Mathf.Lerp(visibleUILeftDown.y, visibleUIRightUp.y, mNPCImgPivot.y + 0.5f));//默认锚点是底边中间
                    // Mirroring is a 180-degree turn around Y, and it is reset explicitly because
                    // the flag changes per node.
                    if (mbNPCMirror)
                    {
                        mNPCImgTrans.localEulerAngles = new Vector3(0f, 180f, 0f);
                    }
                    else
                    {
                        mNPCImgTrans.localEulerAngles = Vector3.zero;
                    }
                    mNPCImgTrans.sizeDelta = draggableSize;//设置最终的大小
                    mNPCImgTrans.anchoredPosition = visibleDraggableSpot;//设置最终的位置
                }
                //设置对话框正位于NGUI的全局节点
                if (mNPCImgTrans != null && mDialogTrans != null){
                    // The dialog height is the portrait height / 2.5, capped at 284.44446 / ratio
                    // and clamped to 160..320. On 16:9 a 720-high portrait gives 288, capped to
                    // 160; on 4:3 a 960-high portrait gives 384, capped to about 213.3.
                    float dialogHeight = mNPCImgTrans.sizeDelta.y / 2.5f;
                    if (dialogHeight > 284.44446f / screenWHRatio)
                    {
                        dialogHeight = 284.44446f / screenWHRatio;
                    }
                    dialogHeight = Mathf.Clamp(dialogHeight, 160, 320);
                    mDialogTrans.sizeDelta = new Vector2(mDialogTrans.sizeDelta.x, dialogHeight);//只需要调整高度，让文字能显示完整
                    // Only the height and vertical position change; the box is raised by half its
                    // height, and its x and width come from the prefab.
                    mDialogTrans.anchoredPosition = new Vector2(mDialogTrans.anchoredPosition.x, mDialogTrans.sizeDelta.y / 2);
                    if (mNPCNameTrans != null){
                        // The name plate follows the portrait's x and sits on the dialog box's top
                        // edge, lowered by 5 units so the two overlap.
                        mNPCNameTrans.anchoredPosition = new Vector2(mNPCImgTrans.anchoredPosition.x, mDialogTrans.anchoredPosition.y +
                           mDialogTrans.sizeDelta.y / 2 + mNPCNameTrans.sizeDelta.y / 2 - 5);
                    }
                }
            }
            // Runs even when the portrait transform is missing, so a loaded effect is still
            // scaled.
            AdjustEffectScale();
        }

        /// <summary>
        /// 卸载剧情演出特效
        /// </summary>
        private void UnloadPanelEffect(){
            // Destroys only the spawned instance; the loaded asset reference stays in
            // mHeroEffectAsset.
            if (mHeroEffectGo != null){
                Helper.Asset.Destroy(mHeroEffectGo);
            }
        }
        /// <summary>
        /// 刷新剧情演出特效
        /// </summary>
        private void UpdatePanelEffect(){
            if (mDiaNodeInfo == null || string.IsNullOrEmpty(mDiaNodeInfo.Effect)){
                UnloadPanelEffect();
                return;
            }
            // Instantiated objects carry the asset name, so if the same effect is already running
            // it is kept across nodes instead of restarted.
            if (mHeroEffectGo != null && mHeroEffectGo.name.Contains(mDiaNodeInfo.Effect)){
                return;
            }
            UnloadPanelEffect();
            // If loading fails the method returns with no effect, since the previous one was
            // already unloaded above.
            mHeroEffectAsset = Helper.Asset.LoadAsset(mDiaNodeInfo.Effect, null) as GameObject;
            if (mHeroEffectAsset == null){
                return;
            }
            mHeroEffectGo = Helper.Asset.Instantiate(mHeroEffectAsset, Vector3.zero, Quaternion.identity) as GameObject;
            // Parented under the panel root, then reset and scaled to the current screen.
            mHeroEffectGo.transform.SetParent(mFFRectTrans);
            AdjustEffectScale();
        }
        /// <summary>
        /// 调整剧情演出特效
        /// </summary>
        private void AdjustEffectScale_(){
            // Clamps the ratio to 16:9..2 and keeps half of the extra width as horizontal scale; a
            // 2.0 screen gives 1 + (1.125 - 1) / 2 = 1.0625.
            if (mHeroEffectGo == null){
                return;
            }
            float matchWHRatio = MATCH_HEIGHT_RATIO;//特效制作的长宽比
            //当前屏幕的长宽比
            float currWHRatio = (float)Screen.width / (float)Screen.height;
            currWHRatio = Mathf.Clamp(currWHRatio, matchWHRatio, 2f); //夹具
            float scale = currWHRatio / matchWHRatio;//当前长宽比与适应长宽比的差值：越大代表屏幕越长
            scale = 1f + (scale - 1f) / 2;//减半 代表变换范围系数
            mHeroEffectGo.transform.localPosition = Vector2.zero;
            mHeroEffectGo.transform.localScale = new Vector2(scale, 1);
            mHeroEffectGo.transform.localEulerAngles = Vector3.zero;
        }
        /// <summary>
        /// 调整剧情演出特效
        /// </summary>
        private void AdjustEffectScale(){
            // Up to 16:9 the scale is uniform, taken from a constant divided by UIPrefab's x scale
            // and clamped to 1..1.3. Wider screens stretch only x by 1 + ratio / 45, capped at
            // 1.1; ratio 2 gives about 1.044.
            if (mHeroEffectGo == null){
                return;
            }
            float matchWHRatio = MATCH_HEIGHT_RATIO;//特效制作的长宽比
            //当前屏幕的长宽比
            float currWHRatio = (float)Screen.width / (float)Screen.height;
            float scaleX = 1f;
            float scaleY = 1f;
            if (currWHRatio <= matchWHRatio)
            {
                scaleX = 0.1603751f/UIPrefab.transform.localScale.x;
                scaleY = scaleX = Mathf.Clamp(scaleX, 1f, 1.3f);
            }
            else
            {
                scaleX = 1f+currWHRatio/45;
                scaleX = Mathf.Clamp(scaleX, 1f, 1.1f);
                scaleY = 1f;
            }
            mHeroEffectGo.transform.localPosition = Vector2.zero;
            mHeroEffectGo.transform.localScale = new Vector2(scaleX, scaleY);
            mHeroEffectGo.transform.localEulerAngles = Vector3.zero;
        }
        /// <summary>
        /// 结束对话
        /// </summary>
        private void EndDialogue(){
            // The close event carries the dialogue ID as its only value.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(mDOldDialogueInfo.ID);
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, varStore));
        }

        /// <summary>
        /// Adds or reuses a Canvas on the root with override sorting on layer "Higher", so the
        /// dialogue draws above other panels.
        /// </summary>
        public override void OnShow(VarStore varStore = null){
            //为了能盖住上层
            if(mFFRectTrans != null){
                Canvas panelCanvas = mFFRectTrans.gameObject.GetComponent<Canvas>();
                if(panelCanvas == null){
                    panelCanvas = mFFRectTrans.gameObject.AddComponent<Canvas>();
                }
                panelCanvas.pixelPerfect = false;
                panelCanvas.overrideSorting = true;
                panelCanvas.sortingLayerName = "Higher";
                panelCanvas.sortingOrder = 1;
            }
            // Only a non-empty store replaces the dialogue and guide step and resets the index.
            // Otherwise the stored dialogue continues from its current index, and the call below
            // shows the next node. Slot 0 holds the dialogue and slot 1 the guide step, which may
            // be null.
            if (varStore != null && varStore.GetCount() > 0){
                mDOldDialogueInfo = varStore.GetObject(0) as DOldDialogueInfo;
                mnDialogIndex = 0;
                mGuidestepInfo = varStore.GetObject(1) as GuidestepInfo;
                GuideDataService gservice = API.DataService.Get<GuideDataService>();
                if (gservice != null && mTextOver != null)
                {
                    if (gservice.bNewDrama)
                    {
                        mTextOver.text = API.Text.GetUIString("CreateRole_JumpMovie");
                    }
                    else
                    {
                        mTextOver.text = API.Text.GetUIString("CreateRole_movieclick");
                    }
                }
            }
            // The first node is shown right after the base show, so the panel never appears blank.
            base.OnShow(null);
            OnNextSentence();
        }

        public override void OnHide(){
            base.OnHide();
        }

        public override void OnDestroy(){
            // Undoes OnStart's subscription and listeners and destroys any running effect before
            // the base teardown.
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            if (mMask != null) {
                mMask.onClick.RemoveListener(OnNextSentence);
                mMask = null;
            }
            if(null != mBtnOver){
                mBtnOver.onClick.RemoveListener(OnClickOver);
                mBtnOver = null;
            }
            UnloadPanelEffect();
            base.OnDestroy();
        }
    }
}
