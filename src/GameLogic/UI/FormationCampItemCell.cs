/*
 * Shows one guard entry as a camp cell: a camp image chosen by defeat state, a one-based index, a
 * fight effect, the formation name, the soldier count scaled by difficulty and the main hero's
 * avatar. SetData either calls UpdateItem at once or, when showFight is not -1, first places the
 * cell with UpdateOffset and then runs UpdateItem after a timer delay. UpdateItem reads config
 * serializers and HeroManager, calls ShowArmyInfo and then starts the entrance tweens. Init puts
 * the tweened parts into their start states and hides OffsetItem until its alpha tween plays. Init
 * registers an event listener that Destroy removes.
 */
using System;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 各个格子信息
    /// </summary>
    public class FormationCampItemCell : ScrollCellBase
    {
        protected CText mIndexTxt;
        protected CText mFormationTxt;
        protected CText mSoldierAmountTxt;
        protected CRawImage mCampImg;
        protected GameObject mFireGo;
        protected CPhotoImage mHeroPhoto;
        protected GameObject mEffetFight;  //交战特效
        protected RectTransform mThisRectTrans;

        protected RectTransform mOffsetRectTrans; //偏移
        protected RectTransform mGuardItemRectTrans;//守卫
        protected TweenScale mTweenScaleCamp;
        protected TweenAlpha mTweenAlphaItem;
        protected TweenRectTransPosition mTweenRectTransFormation;
        protected TweenAlpha mTweenAlphaHeroHead;

        protected CanvasGroup mHeroHeadCanvasGroup;
        protected CanvasGroup mOffsetCanvasGroup;

        /// <summary>
        /// The guard entry last bound by SetData, read by the delayed timer callback and by every
        /// update method.
        /// </summary>
        private FormatioNGuardCellData mFormationNGuardData;

        public override void SetData(object value)
        {
            base.SetData(value);

            mFormationNGuardData = value as FormatioNGuardCellData;
            if (mFormationNGuardData != null)
            {
                // A showFight value of 0 or more delays the content by 0.15 seconds per step; for
                // example, 4 gives a 0.6 second delay under the timer name
                // "DelayShowFightStateFFF4".
                if (mFormationNGuardData.showFight > -1)
                {
                    //做错开呼吸特效的逻辑，防止只开第10格子的特效，由于间隔特写播放每格时间，按照参数游戏内间隔暂定0.15秒播放
                    UpdateOffset();
                    Helper.Timer.CreateNormalTimer("DelayShowFightStateFFF" + mFormationNGuardData.showFight
                   , mFormationNGuardData.showFight * 0.15f, delegate (VarStore b)
                   {
                       {
                           UpdateItem();
                       }
                   });
                }
                else
                {
                    UpdateItem();
                }
            }

        }

        /// <summary>
        /// Fills the cell from the bound guard and challenge data, then starts the tweens. Tween
        /// runs even when there is no guard data.
        /// </summary>
        private void UpdateItem()
        {
            if (mFormationNGuardData != null && mFormationNGuardData.guardData != null)
            {
                // An NPCIsDefeated value of 1 uses the "Camp2" image; every other value uses
                // "Camp1".
                if (mFormationNGuardData.guardData.NPCIsDefeated == 1)
                {
                    API.UITools.SetRawImage(mCampImg, ResourceDefine.BackgroundPath, "Camp2");
                }
                else
                {
                    API.UITools.SetRawImage(mCampImg, ResourceDefine.BackgroundPath, "Camp1");
                }
                if (mFireGo != null)
                {
                    mFireGo.SetActive(false);
                }
                if (mEffetFight != null)
                {
                    // Moves the effect's meshes to the effect sorting layer before it is turned
                    // on, so they draw in that layer and not in the default one.
                    SetLayer(mEffetFight);
                    mEffetFight.SetActive(mFormationNGuardData.bIsFighting == true);
                }
                if (mIndexTxt != null)
                {
                    // The index is zero-based, so entry 0 is shown as "1".
                    mIndexTxt.text = API.StringHelper.StringBuilder((mFormationNGuardData.index + 1).ToString());
                }
                if (mFormationNGuardData.guardData != null && mFormationNGuardData.challengeData != null)//有队伍数据
                {
                    DFormationChallengeNewSer dFormationNewChallengeSerializer = API.Serial.GetXmlSerializer<DFormationChallengeNewSer>();
                    DFormationChallengeRewardSer dFormationChallengeRewardSerialized = API.Serial.GetXmlSerializer<DFormationChallengeRewardSer>();
                    DFormationChallengeConfSer dFormationChallengeConfSer = API.Serial.GetXmlSerializer<DFormationChallengeConfSer>();
                    if (dFormationChallengeRewardSerialized == null || dFormationNewChallengeSerializer == null
                        || dFormationChallengeConfSer == null)
                    {
                        // This return leaves the whole method, so UpdateOffset and Tween below are
                        // also skipped when any config serializer is missing.
                        return;
                    }
                    if (mGuardItemRectTrans != null)
                    {
                        // The guard panel is shown only while the NPC is not defeated.
                        mGuardItemRectTrans.gameObject.SetActive(!(mFormationNGuardData.guardData.NPCIsDefeated == 1));
                    }
                    var campConfInfo = dFormationChallengeConfSer.GetByDifficultID(mFormationNGuardData.challengeData.Difficult);
                    var armyInfo = HeroManager.Instance.GetGeneralsByNpcArmyId(mFormationNGuardData.guardData.NPCArmyID);
                    if (armyInfo != null
                        && armyInfo.generals != null && armyInfo.generals.Count > 0)
                    {
                        // The multiplier is 1 plus the difficulty's percentage; for example, a
                        // SoldierAddPercent of 25 gives 1.25.
                        ShowArmyInfo(armyInfo, 1f + campConfInfo.SoldierAddPercent / 100f);
                    }
                }
                // Runs again after the content is filled, so the offset panel shows or hides to
                // match the data present now.
                UpdateOffset();

            }

            Tween();
        }

        /// <summary>
        /// The OffsetItem panel is shown only when both guard and challenge data exist. The cell
        /// width comes from offset.x and keeps its height, and the panel is placed at x -50 with
        /// offset.y. For example, an offset of (180, 30) gives width 180 and the panel at (-50,
        /// 30).
        /// </summary>
        private void UpdateOffset()
        {
            if (mFormationNGuardData != null)
            {
                if (mFormationNGuardData.guardData != null && mFormationNGuardData.challengeData != null)//有队伍数据
                {
                    if (mOffsetRectTrans != null)
                    {
                        mOffsetRectTrans.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (mOffsetRectTrans != null)
                    {
                        mOffsetRectTrans.gameObject.SetActive(false);
                    }
                }

                if (mThisRectTrans != null)
                {
                    mThisRectTrans.sizeDelta = new Vector2(mFormationNGuardData.offset.x, mThisRectTrans.sizeDelta.y);
                }
                if (mOffsetRectTrans != null)
                {
                    mOffsetRectTrans.anchoredPosition = new Vector2(-(50), mFormationNGuardData.offset.y);
                }
            }
        }
        /// <summary>
        /// Runs after the avatar texture load. Slots 0 and 1 hold the texture path and name, slot 2
        /// is skipped, and slot 3 holds the CPhotoImage. Only a successful load shows the photo and
        /// restarts the head fade-in from its first frame.
        /// </summary>
        void OnLoadedPhotoImageCallBack(bool isLoad, VarStore varStore)
        {
            int index = 0;
            var texturePath = varStore.GetString(index++);
            var textureName = varStore.GetString(index++);
            index++;
            CPhotoImage photo = varStore.GetObject(index++) as CPhotoImage;

            if (photo != null && isLoad == true)
            {
                photo.gameObject.SetActive(true);
                ////头像淡人动画
                if (mTweenAlphaHeroHead != null)
                {
                    mTweenAlphaHeroHead.ResetToBeginning();
                    mTweenAlphaHeroHead.enabled = true;
                    mTweenAlphaHeroHead.PlayForward();
                }
            }
        }

        /// <summary>
        /// Fills the soldier count, formation name and avatar from the NPC army. For example, 1000
        /// soldiers with a multiplier of 1.25 is shown as "1250".
        /// </summary>
        void ShowArmyInfo(HeroManager.NpcArmyGeneralInfo armyGeneralInfo, float soldierCountMulti)
        {

            var serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            var soldierSerializer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();
            if (armyGeneralInfo == null
                || armyGeneralInfo.generals == null || armyGeneralInfo.generals.Count < 1
                || soldierSerializer == null || serializer == null)
            {
                return;
            }

            if (mSoldierAmountTxt != null)
            {
                mSoldierAmountTxt.text = (armyGeneralInfo.soldierCount * soldierCountMulti).ToString();
            }
            if (armyGeneralInfo.formation != null && mFormationTxt != null)
            {
                mFormationTxt.text = API.Text.GetUIString(armyGeneralInfo.formation.Name);
            }

            // The first general in the list counts as the main general and supplies the avatar and
            // soldier type.
            General mainGeneral = armyGeneralInfo.generals[0];

            //直接给透明图片 , 会在淡入效果改变透明度
            if (mHeroHeadCanvasGroup != null)
                mHeroHeadCanvasGroup.alpha = 0f;


            #region 头像展示
            if (mHeroPhoto != null)
            {
                // A matching super item supplies the background and avatar sprite names; otherwise
                // the general's strID and "Avatar" are used.
                var superItem = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mainGeneral.strID);
                if (superItem != null)
                {
                    mHeroPhoto.SetTexture(superItem.ImgBg, superItem.ImgAvatarSprite, OnLoadedPhotoImageCallBack);
                }
                else
                {
                    mHeroPhoto.SetTexture(mainGeneral.strID, "Avatar", OnLoadedPhotoImageCallBack);
                }

                mHeroPhoto.gameObject.SetActive(true);
            }
            #endregion

            #region 资源 兵种
            string cardEvoName = string.Empty;
            //调用评定等级的接口,取得进化武将占位
            string generalName = HeroManager.Instance.GetEvoCardName(mainGeneral.strID, ref cardEvoName);
            // The general's base soldier type is replaced by the subtype from the level config
            // when a level entry exists for nSoldierLvType.
            var soldierType = (General.SoldierType)mainGeneral.nSoldier;
            var soldierLvType = serializer.GetSoldierInfoByType(mainGeneral.nSoldierLvType);
            if (soldierLvType != null)
            {
                soldierType = (General.SoldierType)soldierSerializer.GetSoldierType(soldierLvType.SubType);
            }
            var typeStr = string.Empty;
            // SoldierType2 and SoldierType0 both map to "Footman" and SoldierType1 maps to
            // "Calvary"; any other type leaves typeStr empty.
            switch (soldierType)
            {
                case General.SoldierType.SoldierType2:
                case General.SoldierType.SoldierType0:
                    typeStr = "Footman";
                    break;
                case General.SoldierType.SoldierType1:
                    typeStr = "Calvary";
                    break;
            }
            if (!string.IsNullOrEmpty(typeStr))
            {
            }
            #endregion
        }

        /// <summary>
        /// Sets every MeshRenderer that GetComponentsInChildren returns under obj to the effect
        /// render layer name from LayerSetting.
        /// </summary>
        private void SetLayer(GameObject obj)
        {
            MeshRenderer[] meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshRenderers)
            {
                meshRenderer.sortingLayerName = LayerSetting.GetEffectRenderLayerName();
            }
        }

        /// <summary>
        /// 格子填充动作
        /// </summary>
        private void Tween()
        {
            // An undefeated guard scales the camp in over 0.7 seconds and tweens the formation
            // panel. A defeated guard, or missing guard data, uses a scale duration of 0, so the
            // camp jumps to its final size. In both cases the item fades in.
            if (mFormationNGuardData != null && mFormationNGuardData.guardData != null
                && mFormationNGuardData.guardData.NPCIsDefeated == 0)
            {
                if (mTweenScaleCamp != null)
                {
                    mTweenScaleCamp.duration = 0.7f; //延长
                    mTweenScaleCamp.enabled = true;
                    mTweenScaleCamp.PlayForward();
                }
                if (mTweenRectTransFormation != null)
                {
                    mTweenRectTransFormation.enabled = true;
                    mTweenRectTransFormation.PlayForward();
                }
            }
            else if (mTweenScaleCamp != null)
            {
                mTweenScaleCamp.duration = 0;
                mTweenScaleCamp.enabled = true;
                mTweenScaleCamp.PlayForward();
            }
            if (mTweenAlphaItem != null)
            {
                mTweenAlphaItem.enabled = true;
                mTweenAlphaItem.PlayForward();
            }
        }

        /// <summary>
        /// Looks up the child parts by path and sets each tween target to its starting value, so
        /// nothing shows in its final state before Tween plays.
        /// </summary>
        public override void Init()
        {
            mIndexTxt = this.GetChild<CText>("OffsetItem/Index");
            mFormationTxt = this.GetChild<CText>("OffsetItem/GuardItem/Content/Formation");
            mSoldierAmountTxt = this.GetChild<CText>("OffsetItem/GuardItem/Content/SoldierAmount");
            mHeroPhoto = this.GetChild<CPhotoImage>("OffsetItem/GuardItem/Head/HeadBg/HeroHead");

            mFireGo = GetChild("OffsetItem/CampImg/Fire");
            mEffetFight = GetChild("OffsetItem/CampImg/Effect_Army_Attack");

            mCampImg = this.GetChild<CRawImage>("OffsetItem/CampImg");

            mThisRectTrans = transform.GetComponent<RectTransform>();
            mGuardItemRectTrans = this.GetChild<RectTransform>("OffsetItem/GuardItem");
            mOffsetRectTrans = this.GetChild<RectTransform>("OffsetItem");


            mTweenScaleCamp = this.GetChild<TweenScale>("OffsetItem/CampImg");
            if (mTweenScaleCamp != null && mCampImg != null)
            {
                // Puts the camp image at the tween's start scale so the first PlayForward grows it
                // from there.
                mCampImg.transform.localScale = mTweenScaleCamp.from;
            }
            mTweenRectTransFormation = this.GetChild<TweenRectTransPosition>("OffsetItem/GuardItem/Content");
            if (mTweenRectTransFormation != null && mOffsetRectTrans != null)
            {
                // Places OffsetItem at the formation tween's start position and size. UpdateOffset
                // later sets the anchored position again.
                mOffsetRectTrans.anchoredPosition3D = mTweenRectTransFormation.posFrom;
                mOffsetRectTrans.sizeDelta = mTweenRectTransFormation.sizeFrom;
            }
            mTweenAlphaItem = this.GetChild<TweenAlpha>("OffsetItem");
            mTweenAlphaHeroHead = this.GetChild<TweenAlpha>("OffsetItem/GuardItem/Head");
            mHeroHeadCanvasGroup = this.GetChild<CanvasGroup>("OffsetItem/GuardItem/Head");
            mOffsetCanvasGroup = this.GetChild<CanvasGroup>("OffsetItem");
            if (mOffsetCanvasGroup != null)
            {
                // Hides the whole OffsetItem until mTweenAlphaItem fades it in from Tween.
                mOffsetCanvasGroup.alpha = 0;
            }
            // Paired with the removal in Destroy, so a destroyed cell no longer receives this
            // event.
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
        }

        private void OnOtherSvrStateChange(ObjectEvent oEvent)
        {

        }

        public override void Destroy()
        {
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
            base.Destroy();
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
    }
}
