/*
 * Shows the battle state of one actor at a time from a Team as coloured label and value rows in a
 * scrolling list, with the hero's portrait and name from the TeamData. OnShow takes the Team and
 * TeamData from a VarStore and sets ShowIndex to 0. The ShowIndex setter wraps the index and
 * rebuilds every row from BattleData. The left and right buttons step the index. The N, plus and
 * minus buttons change static separator settings, then reassign ShowIndex to itself so the rows
 * are rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.Fight;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FightTeamStatePanel : IPanel
    {

        private CButton mLeftBtn;
        private CButton mRightBtn;
        private CButton mCloseBtn;

        private CButton mBtnN;
        private CButton mBtnPlus;
        private CButton mBtnReduce;
        /// <summary>
        /// Static, so these settings are shared by every instance and kept between showings. When
        /// true, property lists are joined by a newline; when false, by splitCount tabs.
        /// </summary>
        private static bool enableN = true;
        private static int splitCount = 3;

        private PropItemBase mPropItem;

        private CText mHeroName;
        private  LoopVerticalScrollRect mScrollRect;
        public FightTeamStatePanel() : base("FightTeamStatePanel",true)
        {
        }

        private Team mteamData;
        private TeamData mteamData2;
        private int mShowIndex;
        /// <summary>
        /// The first fill uses RefillCells and later fills use RefreshCells; the flag is never
        /// reset for this instance.
        /// </summary>
        private bool mIsFirstShow = true;

        int ShowIndex
        {
            get { return mShowIndex; }
            set
            {
                // The raw value is stored first; with no team or no actors, the setter returns
                // before wrapping, so the index can stay out of range.
                mShowIndex = value;
                if (mteamData == null || mteamData.Actors == null||mteamData.Actors.Count<1)
                {
                    return;
                }
                // Wrapping needs only one step: with 4 actors, Left from 0 gives -1 and becomes 3,
                // and Right from 3 gives 4 and becomes 0.
                if (mShowIndex<0)
                {
                    mShowIndex = mteamData.Actors.Count - 1;
                }

                if (mShowIndex>= mteamData.Actors.Count)
                {
                    mShowIndex = 0;
                }

                string split = string.Empty;
                if (enableN)
                {
                    split = "\n";
                }
                else
                {
                    // With splitCount 3 this builds three tab characters.
                    for (int i = 0; i < splitCount; i++)
                    {
                        split = API.StringHelper.StringBuilder(split,"\t");
                    }
                }

                // A null actor at this index leaves the previous rows on screen.
                if (mteamData.Actors[mShowIndex]!=null)
                {
                    List<string> content = new List<string>();
                    content.Add(API.StringHelper.StringBuilder("<color=#0093FF>TeamId：</color>",mteamData.Actors[mShowIndex].TeamId.ToString()));
                    content.Add(API.StringHelper.StringBuilder("<color=#0093FF>ActorId：</color>",mteamData.Actors[mShowIndex].ActorId.ToString()));
                    // Both lookups use the actor's ids; each block of rows is added only when its
                    // data is found.
                    BattleActorData actorData = BattleData.Ins.GetData(mteamData.Actors[mShowIndex].ActorId);
                    BattleTeamData teamData = BattleData.Ins.GetTeamData(mteamData.Actors[mShowIndex].TeamId);
                    if (actorData!=null)
                    {
                        // Buff lists are always joined with tabs, whatever the separator setting.
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>AddBuff：</color>",CombinedString(actorData.AddBuff,"\t")));
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>ExeBuff：</color>",CombinedString(actorData.ExeBuff,"\t")));
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>State：</color>",mteamData.Actors[mShowIndex].State.ToString()));
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>ActorCurrentProp：</color>\n",CombinedString(actorData.actorPropContentList,split)));
                    }

                    if (teamData!=null)
                    {
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>CastingSkillId：</color>\n",teamData.castingSkillId.ToString()));
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>TeamInitProp：</color>\n",CombinedString(teamData.initTeamProp,split)));
                        content.Add(API.StringHelper.StringBuilder("<color=#0093FF>TeamCurrentProp：</color>\n",CombinedString(teamData.currentTeamProp,split)));
                    }

                    // Each string becomes one FightTeamStateCell through its SetData.
                    mScrollRect.SetObjectsToFill(new ArrayList(content));
                    if (mIsFirstShow)
                    {
                        mScrollRect.RefillCells();
                        mIsFirstShow = false;
                    }else
                    {
                        mScrollRect.RefreshCells();
                    }
                
                
                }
            }
        }

        
        public override void OnStart()
        {
            // PropItem is initialised with null and gets its hero in OnShow.
            GameObject propItemObj = GetChild("PropItem");
            mPropItem= propItemObj.AddComponent<PropItemBase>();
            mPropItem.Init(null);

            mHeroName = GetChild<CText>("HeroName/Value");
            // ShowIndex uses mScrollRect, so this has to be set before any index change.
            mScrollRect=GetChild<LoopVerticalScrollRect>("ContentScroll");
            mScrollRect.SetCellClass<FightTeamStateCell>();
            mCloseBtn =GetChild<CButton>("Close");
            mCloseBtn.onClick.AddListener(OnClosePanel);
            mLeftBtn =GetChild<CButton>("Left");
            mLeftBtn.onClick.AddListener(OnClickLeft);
            mRightBtn =GetChild<CButton>("Right");
            mRightBtn.onClick.AddListener(OnClickRight);
            mBtnN =GetChild<CButton>("BtnN");
            mBtnN.onClick.AddListener(OnClickN);
            mBtnPlus =GetChild<CButton>("BtnTPlus");
            mBtnPlus.onClick.AddListener(OnClickPlus);
            mBtnReduce =GetChild<CButton>("BtnTReduce");
            mBtnReduce.onClick.AddListener(OnClickReduce);
        }

        void OnClickN()
        {
            enableN = !enableN;
            // Assigning the property to itself re-runs the setter and redraws the rows with the
            // new separator.
            ShowIndex = ShowIndex;
        }
        
        void OnClickPlus()
        {
            splitCount++;
            ShowIndex = ShowIndex;
        }

        void OnClickReduce()
        {
            // splitCount never goes below one tab; plus has no upper limit.
            splitCount--;
            if (splitCount<1)
            {
                splitCount = 1;
            }
            ShowIndex = ShowIndex;
        }


        public override void OnShow(VarStore varStore=null)
        {
            base.OnShow();
            if (varStore!=null)
            {
                // Index 0 is read as the Team and index 1 as the TeamData, the order FightTeamHead
                // adds them on a portrait click; a non-Team at index 0 leaves mteamData null and
                // no rows are rebuilt.
                mteamData = varStore.GetObject(0) as Team;
                if (mteamData!=null)
                {
                    ShowIndex = 0;
                }
                mteamData2 = varStore.GetObject(1) as TeamData;
                if (mteamData2 != null)
                {
                    mPropItem.SetData(mteamData2.heroId,1);
                    mPropItem.EnableCampus(true);
                    // The hero name is set only when the hero info is found; otherwise the
                    // previous text remains.
                    DSuperItemInfo xheroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mteamData2.heroId);
                    if (xheroInfo!=null)
                    {
                        mHeroName.text = API.Text.GetNameString(xheroInfo.Name);
                    }
                }
            }
        }

        private void OnClickLeft()
        {
            // Relies on the setter to wrap past either end.
            ShowIndex--;
        }

        private void OnClickRight()
        {
            ShowIndex++;
        }

        void OnClosePanel()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Each button drops only the listener OnStart added, and the scroll list is cleared
            // before it is released.
            if (mCloseBtn!=null)
            {
                mCloseBtn.onClick.RemoveListener(OnClosePanel);
                mCloseBtn = null;
            }

            if (mLeftBtn!=null)
            {
                mLeftBtn.onClick.RemoveListener(OnClickLeft);
                mLeftBtn = null;
            }

            if (mRightBtn!=null)
            {
                mRightBtn.onClick.RemoveListener(OnClickRight);
                mRightBtn = null;
            }

            if (mBtnN!=null)
            {
                mBtnN.onClick.RemoveListener(OnClickN);
                mBtnN = null;
            }

            if (mBtnPlus!=null)
            {
                mBtnPlus.onClick.RemoveListener(OnClickPlus);
                mBtnPlus = null;
            }

            if (mBtnReduce!=null)
            {
                mBtnReduce.onClick.RemoveListener(OnClickReduce);
                mBtnReduce = null;
            }

            if (mScrollRect!=null)
            {
                mScrollRect.ClearCells(false);
                mScrollRect.RemoveEventListeners();
                mScrollRect = null;
            }
            mteamData = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Puts split between items but not after the last; for example ["a","b","c"] with "\t"
        /// gives "a\tb\tc". A null list gives an empty string.
        /// </summary>
        private string CombinedString(List<string> content,string split="")
        {
            string outstr = string.Empty;
            if (content==null)
            {
                return outstr;
            }
            for (int i = 0; i < content.Count; i++)
            {
                if (i == content.Count-1)//最后
                {
                    outstr = API.StringHelper.StringBuilder(outstr,content[i]);
                }else
                {
                    outstr = API.StringHelper.StringBuilder(outstr,content[i],split);
                }
            }

            return outstr;
        }

        public class FightTeamStateCell : ScrollCellBase
        {
            private CText mDescText;

            public FightTeamStateCell() : base()
            {
            }
            public override void Init()
            {
                mDescText = GetChild<CText>("content");
            }

            public override void Destroy()
            {
                mDescText = null;
                base.Destroy();
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                float height = 0;
                string newValue = value as string;
                mDescText.text = newValue;
                // Height is the text's preferred height plus 2 plus 0.6 × font size; for example
                // 40 with size 20 gives 54. Both sizeDelta and LayoutElement get it so the list
                // lays out by it. A value that is not a string sets null text.
                height = mDescText.preferredHeight + 2 + (mDescText.fontSize * 0.6f);
                RectTransform rectTransform = GetComponent<RectTransform>();
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,height);
                LayoutElement ele = GetComponent<LayoutElement>();
                ele.preferredHeight = height;
            }
        }
    }
}
