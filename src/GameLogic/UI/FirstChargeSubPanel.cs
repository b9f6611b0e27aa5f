/*
 * Drives the first-charge welfare sub-panel. OnStart finds child widgets by path, attaches button
 * and list listeners and registers for the Reserved_Message_Define_9 event. Open then fills the
 * reward list, claim button state, hero portrait and hero texts from the first activity in the
 * WelfarePanelParams it receives. Clicks on the goto, claim and head buttons and on reward items
 * are not handled here but dispatched upward as bubble events. The portrait and fight buttons act
 * directly, opening a hero card panel or switching to a replay scene built from a local fight data
 * file; OnDestroy removes the listeners OnStart added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FirstChargeSubPanel : ISubUI
    {
        /// <summary>
        /// Created on the first fight-button click and reused by later clicks to load fight data
        /// files.
        /// </summary>
        private LocalSecretMsg mLocalSecretMsg;
        //前往按钮
        private CButton mGoToBtn;
        //领取按钮
        private CButton mGetBtn;
        //领取按钮图片
        private CImage mGetImage;
        //领取按钮文字
        private CText mGetText;
        //奖励列表
        private LoopHorizontalScrollRect mRewardList;
        //活动
        private WelfareActivity mWelfareActivity;
        //界面背景
        private CRawImage mBg;
        //界面背景文字
        private CRawImage mBgFonts;
        //文字描述背景
        private CRawImage mBgDesc;
        //头像按钮
        private CButton mHeadBtn;
        /// <summary>
        /// Hero portrait, scaled by ScreenAdaption and given the first award's 2048 photo in Open.
        /// </summary>
        private CRawImage mHeroRawImg;
        /// <summary>
        /// Same child as mHeroRawImg, held as a RectTransform so ScreenAdaption can set its
        /// anchored position.
        /// </summary>
        private RectTransform mHeroRawImgRectTrans;
        private CRawImage mBgRawImage;
        private CRawImage mRightImage;
        private CRawImage mDesImage;
        private CButton mHeroBtn;
        private CImage mHead;
        private CText mHeroName;
        private CText mSuitNameTxt;
        private CText mFirstChargeHeroTipText;
        //文字列表1
        private CText mDes2;
        private CText mDes3;
        private CText mDes4;
        private CButton mFightBtn;
        /// <summary>
        /// Item id of the first award, set in Open and looked up again when the portrait is
        /// clicked; it stays null until Open finds an award.
        /// </summary>
        private string mHeroID;
        public FirstChargeSubPanel(GameObject go) : base(go,0)
        {

        }
        /// <summary>
        /// Listeners are attached only when GetChild found the widget, so a missing child just
        /// leaves that control inactive.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mGoToBtn = GetChild<CButton>("BtnGoTo");
            if (mGoToBtn != null)
            {
                mGoToBtn.onClick.AddListener(OnGoToBtn);
            }
            mGetBtn = GetChild<CButton>("BtnGet");
            if (mGetBtn != null)
            {
                mGetBtn.onClick.AddListener(OnGetBtn);
            }
            // Same child as mGetBtn, taken as an image so Open can gray it when the reward cannot
            // be claimed.
            mGetImage = GetChild<CImage>("BtnGet");
            mRewardList = GetChild<LoopHorizontalScrollRect>("LoopHorizontalScrollRect");
            if (mRewardList != null)
            {
                // Cells are ActivityAwardLoopScrollItem instances; their click events come back
                // through ActivityAwardLoopScrollItemClick and are passed on to the parent.
                mRewardList.SetCellClass<ActivityAwardLoopScrollItem>();
                mRewardList.AddEventListener((int)LoopScrollItemEventName.ActivityAwardLoopScrollItemClick,
                    ActivityAwardLoopScrollItemClick);
            }
            mGetText = GetChild<CText>("BtnGet/Text");
            mBg = GetChild<CRawImage>("Bg");
            mBgFonts = GetChild<CRawImage>("BgFonts");
            mBgDesc = GetChild<CRawImage>("DescBg");
            if (mBg != null && mBgFonts != null)
            {
                API.UITools.SetRawImage(mBgDesc, ResourceDefine.ChinaActivityTexPath, "WelfareDescBg");
            }
            mHeadBtn = GetChild<CButton>("DesBg/Hero/Frame");
            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.AddListener(OnClickHeadBtn);
            }
            mHeroRawImgRectTrans = GetChild<RectTransform>("FrameBg/CPhotoImage");
            mHeroRawImg=GetChild<CRawImage>("FrameBg/CPhotoImage");
            mBgRawImage = GetChild<CRawImage>("FrameBg/CBgRawImage");
            mRightImage = GetChild<CRawImage>("FrameBg/CRightFireRawImage");
            mDesImage = GetChild<CRawImage>("FrameBg/DesImage");
            // The portrait child doubles as a button; clicking it opens the hero card for mHeroID.
            mHeroBtn = GetChild<CButton>("FrameBg/CPhotoImage");
            if (mHeroBtn != null)
            {
                mHeroBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }
            mHead = GetChild<CImage>("DesBg/Hero/BG/Head");
            if (mHead != null)
            {
                // The head icon is fixed to the Avatar sprite of the Hero5023 atlas, the same key
                // OnClickHeadBtn sends, and does not follow the hero picked in Open.
                TextureAtlas atlas = AtlasManager.Instance.GetTextureAtlas("Hero5023");
                if (atlas != null)
                    mHead.overrideSprite = atlas.GetSprite("Avatar");
            }
            mHeroName = GetChild<CText>("FrameBg/HeroName");
            mSuitNameTxt = GetChild<CText>("FrameBg/HeroSuitName");
            mFirstChargeHeroTipText = GetChild<CText>("Text1");
            mDes2 = GetChild<CText>("FrameBg/Des2");
            mDes3 = GetChild<CText>("FrameBg/Des3");
            mDes4 = GetChild<CText>("FrameBg/Des4");
            mFightBtn = GetChild<CButton>("FrameBg/Text");
            if (mFightBtn != null)
            {
                mFightBtn.onClick.AddListener(OnFightBtnClick);
            }
            // Re-runs the portrait adaption whenever Reserved_Message_Define_9 is raised, and
            // OnDestroy removes this handler; the direct call below applies it once at start with
            // no event object.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            OnScreenChanged(null);
        }

        void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Scales the portrait to the screen aspect: 1 between 16:9 and 2:1, ratio/2 above 2:1, and
        /// (height/width)/0.5625 below 16:9, so narrower screens get a larger image. Example:
        /// 2400x1080 gives ratio 2.22, scale 1.11 and x offset -130; 1024x768 gives ratio 1.33,
        /// scale 0.75/0.5625 = 1.33 and offset -110.
        /// </summary>
        void ScreenAdaption()
        {
            float _ScreenRatio = (float)Screen.width / (float)Screen.height;
            if (mHeroRawImg != null && mHeroRawImgRectTrans != null)
            {
                if (_ScreenRatio > 2)
                {
                    mHeroRawImg.transform.localScale = Vector3.one * (_ScreenRatio / 2);
                }
                else if (_ScreenRatio < 1.7777778f)
                {
                    float rateX = (float)Screen.height / (float)Screen.width / 0.5625f;
                    mHeroRawImg.transform.localScale = Vector3.one * rateX;
                }
                else
                {
                    mHeroRawImg.transform.localScale = Vector3.one;
                }

                // A ratio of exactly 2 keeps scale 1, because the first branch needs > 2, but
                // already takes the -130 offset, which needs >= 2.
                if (_ScreenRatio >= 2)
                {
                    mHeroRawImgRectTrans.anchoredPosition = new Vector2(-130, 0);
                }
                else
                {
                    mHeroRawImgRectTrans.anchoredPosition = new Vector2(-110, 0);
                }
            }
        }
        /// <summary>
        /// 获得数据
        /// </summary>
        private void GetHeroIdAndFightData(ref string id,ref string fightdata)
        {
            // Only the first ';'-separated entry of the FirstChargeHero config is used, split on
            // ':' into id and fight data name. Example: "a:b;c" yields id a and fightdata b, while
            // "a" alone yields only id a. On an empty or malformed string both ref arguments keep
            // the values the caller passed.
            string showRichStr = API.Text.GetGameConfigString("FirstChargeHero");
            if (!string.IsNullOrEmpty(showRichStr))
            {
                string[] tArry = API.StringHelper.Split(showRichStr, ';',
                           StringSplitOptions.RemoveEmptyEntries);
                if (tArry != null && tArry.Length >= 1)
                {
                    string tArry2 = tArry[0];
                    if (!string.IsNullOrEmpty(tArry2))
                    {
                        string[] tArry3 = API.StringHelper.Split(tArry2, ':',
            StringSplitOptions.RemoveEmptyEntries);
                        if (tArry3 != null && tArry3.Length >= 2)
                        {
                            id = tArry3[0];
                            fightdata = tArry3[1];
                        }
                        else if(tArry3 != null && tArry3.Length==1)
                        {
                            id = tArry3[0];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 打开
        /// </summary>
        private void OnFightBtnClick()
        {
            // Both start empty, so an absent or short config entry leaves fightdata empty and the
            // method returns before loading anything.
            string id = string.Empty;
            string fightdata = string.Empty;
            GetHeroIdAndFightData(ref id, ref fightdata);
            if (mLocalSecretMsg == null)
            {
                mLocalSecretMsg = new LocalSecretMsg();
            }
            if (string.IsNullOrEmpty(fightdata))
            {
                return;
            }
            // Loads the named fight data file into a VarStore; a null result stops the replay.
            VarStore vStore = mLocalSecretMsg.LoadFightDataFile(fightdata);
            if (vStore == null)
            {
                return;
            }
            // Rewinds before reading, because fields come out in stored order: item info string,
            // saved result string, result int, then three more strings; reading out of that order
            // would mismatch types.
            vStore.Position = 0;
            BattleReportUnit itemBRU = new BattleReportUnit();
            string tStr = vStore.GetString();
            itemBRU.SetItemInfo(tStr, false);
            string tStrSaveResult = vStore.GetString();
            int tint = vStore.GetInt();
            itemBRU.mBrrColResult = tint;
            // Each key is the side name followed by the player's OuterCityStyle and is resolved as
            // a task string to give the own and enemy display names; guild names are left empty.
            string[] playerArrays = {"youfang","difang"};
            string rEnemySaveStr = string.Empty;
            string rOwnSaveStr = string.Empty;
            if (playerArrays.Length == 2)
            {
                rOwnSaveStr = API.StringHelper.StringBuilder(playerArrays[0],API.Role.OuterCityStyle);
                rEnemySaveStr = API.StringHelper.StringBuilder(playerArrays[1],API.Role.OuterCityStyle);
            }
            itemBRU.mstrBrrColRoleName = API.Text.GetTaskString(rOwnSaveStr);
            itemBRU.mstrBrrColEnemyName = API.Text.GetTaskString(rEnemySaveStr);
            itemBRU.mstrBrrColEnemyGuildName = string.Empty;
            itemBRU.mstrBrrColRoleGuildName = string.Empty;
            // These three strings follow the result int in the file and are forwarded unchanged.
            string tGuidStr = vStore.GetString();
            string tGuidStr2 = vStore.GetString();
            string tGuidStr3 = vStore.GetString();
            // The scene switch payload is positional: FightDataReport tag, saved result, battle
            // result, the three strings, the report unit and the Ranking origin. Any receiver
            // reading it depends on this order.
            VarStore objv = VarStore.CreateVarStore();
            objv.AddInt((int)SwitchSceneParams.FightDataReport);
            objv.AddString(tStrSaveResult);
            objv.AddInt(tint);  // battle result
            objv.AddString(tGuidStr);
            objv.AddString(tGuidStr2);
            objv.AddString(tGuidStr3);
            objv.AddObject(itemBRU);
            objv.AddInt((int) SwitchScenePlayerOrigin.Ranking);
            API.Event.Send(EventDefine.Scene_Switch, objv);
        }

        /// <summary>
        /// Opens NewHeroCardInfoPanelSvr for the hero stored by Open, passing a General built from
        /// its HeroInfo and the NPCCARD photo type; nothing opens if the serializer has no entry
        /// for mHeroID.
        /// </summary>
        private void OnHeroPhotoImageBtnClick()
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo heroInfo = serializer.GetHeroInfoByHeroId(mHeroID);
            if (heroInfo != null)
            {
                General general = new General(heroInfo, true, 1);
                VarStore haveVs = VarStore.CreateVarStore();
                haveVs.AddObject(general);
                haveVs.AddInt((int)HeroCardPhoto.Type.NPCCARD);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(haveVs);
            }
        }

        /// <summary>
        /// Expects a WelfarePanelParams as object 0 of the store, and anything else leaves the
        /// panel as it was. Only FirstChargeData[0] is shown, and the reward list must exist for
        /// any activity content to be applied.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            if (store != null)
            {
                WelfarePanelParams wStore = store.GetObject(0) as WelfarePanelParams;
                if (wStore != null)
                {
                    if (mGoToBtn != null)
                    {
                        // Go-to and claim buttons are complementary: with FirstCharge false only
                        // go-to shows, and with it true only the claim button shows.
                        mGoToBtn.gameObject.SetActive(!wStore.FirstCharge);
                    }
                    if (mRewardList != null && wStore.FirstChargeData.Count > 0)
                    {
                        mWelfareActivity = wStore.FirstChargeData[0];
                        if (mWelfareActivity != null)
                        {
                            if (mGetBtn != null && mGetText != null)
                            {
                                mGetBtn.gameObject.SetActive(wStore.FirstCharge);
                                // Unknown and cannot both show the WelfarePanel001 text on a
                                // disabled, grayed button; got shows WelfarePanel002, also
                                // disabled; can shows WelfarePanel001 enabled. Any other state
                                // leaves the button as a previous Open set it.
                                switch (mWelfareActivity.State)
                                {
                                    case GetAwardState.ACT_AWARD_STATE_UNKOWN:
                                    case GetAwardState.ACT_AWARD_STATE_CANNOT:
                                    {
                                        mGetBtn.interactable = false;
                                        mGetImage.SetGray(true);
                                        mGetText.text = API.Text.GetUIString("WelfarePanel001");
                                    }
                                        break;
                                    case GetAwardState.ACT_AWARD_STATE_GOT:
                                    {
                                        mGetBtn.interactable = false;
                                        mGetImage.SetGray(true);
                                        mGetText.text = API.Text.GetUIString("WelfarePanel002");
                                    }
                                        break;
                                    case GetAwardState.ACT_AWARD_STATE_CAN:
                                    {
                                        mGetText.text = API.Text.GetUIString("WelfarePanel001");
                                        mGetBtn.interactable = true;
                                        mGetImage.SetGray(false);
                                    }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The list gets its own ArrayList copy, or an empty one when
                            // AwardContent is null, so the cells are refilled on every Open that
                            // reaches here.
                            mRewardList.SetObjectsToFill(mWelfareActivity.AwardContent != null ? new ArrayList(mWelfareActivity.AwardContent) : new ArrayList());
                            if (mWelfareActivity.AwardContent != null &&mWelfareActivity.AwardContent.Count>0)
                            {
                                // The first award's ItemID is treated as a hero id. It names the
                                // portrait texture (id + "_2048") and the Desc2 to Desc4 text
                                // keys, for example id + "Desc2".
                                string heroId = mWelfareActivity.AwardContent[0].ItemID;
                                mHeroID = heroId;
                                if (mHeroRawImg != null)
                                {
                                    string spName = API.StringHelper.StringBuilder(heroId,"_2048");
                                    API.UITools.SetRawImage(mHeroRawImg,ResourceDefine.Hero2048PhotoPath,spName);
                                }
                                // Name texts and the UI_Welfare_28 tip are set only when the
                                // serializer knows the hero, while the description texts below are
                                // set either way. The HeroSuit_ name built from the suit id goes
                                // to mHeroName and the tip, and the name for strID goes to
                                // mSuitNameTxt.
                                HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
                                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId(heroId);
                               
                                if (heroInfo != null)
                                {
                                    General general = new General(heroInfo,true,1);
                                    string heroCharName = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_",general.nCharacterSuitID));
                                    if (mHeroName != null)
                                    {
                                        mHeroName.text = heroCharName;
                                    }
                                    if (mSuitNameTxt != null)
                                    {
                                        mSuitNameTxt.text = API.Text.GetNameString(general.strID);
                                    }
                                    if (mFirstChargeHeroTipText != null)
                                    {
                                        mFirstChargeHeroTipText.text = API.Text.GetUIString("UI_Welfare_28",heroCharName);
                                    }
                                }
                                if (mDes2 != null)
                                {
                                    mDes2.text = API.Text.GetUIString(API.StringHelper.StringBuilder(heroId,"Desc2"));
                                }
                                if (mDes3 != null)
                                {
                                    mDes3.text = API.Text.GetUIString(API.StringHelper.StringBuilder(heroId, "Desc3"));
                                }
                                if (mDes4 != null)
                                {
                                    mDes4.text = API.Text.GetUIString(API.StringHelper.StringBuilder(heroId, "Desc4"));
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Undoes OnStart's registrations: the event handler and every button and list listener are
        /// removed, the list cells are cleared and several references are dropped before the base
        /// teardown.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9,OnScreenChanged);
            if (mGoToBtn != null)
            {
                mGoToBtn.onClick.RemoveListener(OnGoToBtn);
                mGoToBtn = null;
            }
            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(OnGetBtn);
                mGetBtn = null;
            }
            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.RemoveListener(OnClickHeadBtn);
                mHeadBtn = null;
            }
            mGetText = null;
            mBg = null;
            mHead = null;
            mGetImage = null;
            if (mRewardList != null)
            {
                mRewardList.RemoveEventListener((int)LoopScrollItemEventName.ActivityAwardLoopScrollItemClick, ActivityAwardLoopScrollItemClick);
                mRewardList.ClearCells(false);
                mRewardList = null;
            }
            if (mHeroBtn != null)
            {
                mHeroBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
            }
            if (mFightBtn != null)
            {
                mFightBtn.onClick.RemoveListener(OnFightBtnClick);
                mFightBtn = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Passes reward item click events up to the parent unchanged.
        /// </summary>
        private void ActivityAwardLoopScrollItemClick(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Asks the parent to show the description panel by sending the Hero5023 key in a
        /// ShowDesPanel bubble event.
        /// </summary>
        private void OnClickHeadBtn()
        {
            VarStore isStore = VarStore.CreateVarStore();
            isStore.AddString("Hero5023");
            BubbleEvent rEvent = new BubbleEvent((int)SubFirstChargeSubPanelEvent.ShowDesPanel, isStore);
            DispatchEvent(rEvent);
        }

        /// <summary>
        /// Sends a RewardRequire event carrying the activity ID; it does nothing until Open has
        /// stored an activity.
        /// </summary>
        private void OnGetBtn()
        {
            if (mWelfareActivity != null)
            {
                VarStore oneStore = VarStore.CreateVarStore();
                oneStore.AddInt(mWelfareActivity.ID);
                BubbleEvent rEvent = new BubbleEvent((int)SubFirstChargeSubPanelEvent.RewardRequire, oneStore);
                DispatchEvent(rEvent);
            }
        }

        /// <summary>
        /// Sends ClickGoto with no payload, leaving the destination to the parent.
        /// </summary>
        private void OnGoToBtn()
        {
            BubbleEvent rEvent = new BubbleEvent((int)SubFirstChargeSubPanelEvent.ClickGoto,null);
            DispatchEvent(rEvent);
        }
    }
}
