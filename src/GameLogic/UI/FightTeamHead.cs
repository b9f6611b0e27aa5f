/*
 * Builds and keeps current the battle head for one team: a camp-tinted hero portrait with a
 * scrolling list of text cells. The constructor finds the child widgets, reads two config values
 * and subscribes four handlers on the Team, then calls Refresh and Init. Team events and
 * PlayDialog store expiry times (game time plus a duration) in dictionaries and call Refresh.
 * Refresh rebuilds the cells from the entries still live, falls back to a soldier-count cell, or
 * at zero soldiers shows a dead cell and starts a timer. When the timer fires, the head bubbles
 * TEAM_DEAD carrying itself; Destroy undoes the subscriptions and the timer.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Native;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FightTeamHead : BaseHead, IEventDispatcher
    {
        /// <summary>
        /// Backs the IEventDispatcher members at the end of the class; whatever registers through
        /// AddEventListener receives the ON_CLICK_HERO and TEAM_DEAD bubbles sent from this head.
        /// </summary>
        private EventDispatcher mEventDispatcher = new EventDispatcher();
        //倒计时关键字
        private string DestroyTimerKey = "FightTeamHead_";
        //显示的唯一标志
        private int CurEffectId;
        //英雄死亡标志
        public const int TEAM_DEAD = 1001;
        //上次血量
        private int CurSoldierCount;
        //点击头像的处理
        public const int ON_CLICK_HERO = 2001;
        //本次掉血
        public int HurtSoldierCount
        {
            get;
            set;
        }
        /// <summary>
        /// Read once from the "Battle_Head_Show_Time" config; used both as how long a skill name
        /// stays listed and as the delay before a dead head fires its removal.
        /// </summary>
        private readonly float DEAD_SHOW_TIME;
        //英雄队伍数据
        private Team mTeam;
        private TeamData mTeamData;
        //显示和隐藏
        private bool mActive;

        private RectTransform rectTransform;
        
        /// <summary>
        /// Cleared and rebuilt on every Refresh, then copied into an ArrayList for the scroll rect.
        /// </summary>
        private List<FightTeamHeadCellData> cellDataList = new List<FightTeamHeadCellData>();
        private LoopVerticalScrollRect loopVerScrollRect;

        private CPhotoImage mHeroIcon;
        private CStateImage mCamp;
        private CButton mHeroBtn;
        public FightTeamHead(Canvas canvas, GameObject gameObject, Team team, TeamData teamData) : base(team.TeamId.ToString())
        {
          // The dictionaries and the team fields must exist before the Refresh call at the end,
          // which iterates them and reads mTeamData.heroId; team must be non-null because the base
          // call already uses TeamId.
          talentDic = new Dictionary<string, float>();
          skillDic = new Dictionary<int, float>();
          dialogDic = new Dictionary<string, float>();
          loopVerScrollRect=API.UITools.GetChild<LoopVerticalScrollRect>("ContentScroll", gameObject);
          loopVerScrollRect.SetCellClass<FightTeamHeadCell>();
          mHeroIcon = API.UITools.GetChild<CPhotoImage>("Head/Camp/Mask/Icon", gameObject);
          mCamp= API.UITools.GetChild<CStateImage>("Head/Camp", gameObject);
          mHeroBtn = API.UITools.GetChild<CButton>("Head", gameObject);
          mHeroBtn.onClick.AddListener(OnClickHeroBtn);
          DEAD_SHOW_TIME = API.StringHelper.FloatParse(API.Text.GetGameConfigString("Battle_Head_Show_Time"));
          mTeamData = teamData;
          mTeam = team;
          this.canvas = canvas;
          this.gameObject = gameObject;
          this.gameObject.name = team.TeamId.ToString();


          // Added to every value written through postion2D.
          offsetPos = API.StringHelper.Vector2Parse(API.Text.GetGameConfigString("FightHeadPosOffset"));
          rectTransform = gameObject.GetComponent<RectTransform>();
          // TEAM_DEAD on the team is routed to the handler that reads an int and passes it to
          // PlaySkill; every one of these four subscriptions is removed again in Destroy.
          team.AddEventListener(TEAM_DEAD, OnTeamUseSkillHandler);
          //给队伍注册使用免费天赋显示方法
          team.AddEventListener(Team.TEAM_EVENT_USE_FREETALENT, OnTeamUseFreeTalentHandler);
          //给队伍注册添加收集
          team.AddEventListener(Team.TEAM_EVENT_ADD_SKILL_EFFECT, OnTeamAddSkillHandler);
          //给队伍注册移除收集
          team.AddEventListener(Team.TEAM_EVENT_REMOVE_SKILL_EFFECT, OnTeamRemoveSkillHandler);
          // Refresh runs while mActive is still false, so the first pass lists only live entries
          // (none yet) or the dead cell; Init then sets the camp state and the portrait.
          Refresh();
          Init();
            
        }

      private void OnClickHeroBtn()
      {
        // The team goes in at index 0 and the team data at index 1, the order
        // FightTeamStatePanel.OnShow reads them back in.
        VarStore store = VarStore.CreateVarStore();
        store.AddObject(mTeam);
        store.AddObject(mTeamData);
        DispatchEvent(new BubbleEvent(ON_CLICK_HERO,store));
      }

      private Dictionary<int, float> skillDic;
        private Dictionary<string, float> talentDic;
        private Dictionary<string, float> dialogDic;
        /// <summary>
        /// Fetched lazily on the first GetSkillName call and reused afterwards.
        /// </summary>
        SkillInfoSerializer mskillInfoSer;

        public int showDirection
        {
            get
            {
                // Returns -1 once Destroy has cleared mTeam.
                if (mTeam != null)
                {
                  return (int)mTeam.showDirection;
                }

                return -1;
            }
        }

        private void Init()
        {
            if (mTeam != null)
            {
               // The camp image state index is the team's showDirection cast to int.
               mCamp.SetState((int)mTeam.showDirection,false);
            }

            if (mTeamData != null)
            {
              mHeroIcon.SetTexture(API.UITools.GetHeroPath(mTeamData.heroId), "Avatar");
            }
        }

        public override Canvas canvas { get;
          set; }

        public override bool active {
            get { return mActive; }
            // The setter calls Refresh, so toggling visibility at once adds or drops the soldier
            // cell and moves the portrait.
            set
            {
                mActive = value;
                Refresh();
            }
        }

        public void SetActive(bool value)
        {
            // The field is written directly, then written again through the setter, which also
            // triggers Refresh.
            mActive = value;
          active = value;
        }

        public override Vector3 postion3D
        {
            get
            {
                // Read-only world position taken from the team; it is zero after Destroy.
                if (mTeam != null)
                {
                    return mTeam.ShowPos ;
                }

                return Vector3.zero;
            }
           
        }

        public override Vector2 postion2D
        {
          get
          {
            // Returns the stored anchored position, which already includes offsetPos: with offset
            // (0,30), setting (100,100) stores (100,130), and reading gives (100,130).
            return this.rectTransform.anchoredPosition;
          }
          set { rectTransform.anchoredPosition = value + offsetPos; }
        }

        void OnDestroyHandler(VarStore varStore)
        {
          // Runs when the timer from Refresh's dead branch fires; it removes the timer by the same
          // key, then bubbles TEAM_DEAD with this head as the store's object.
          API.Timer.DestroyTimer(API.StringHelper.StringBuilder(DestroyTimerKey, mTeam.TeamId));
          VarStore store = VarStore.CreateVarStore();
          store.AddObject(this);
          DispatchEvent(new BubbleEvent(TEAM_DEAD,store));
        }
        /// <summary>
        /// 死亡删除
        /// </summary>
        public override void Destroy()
        {
            // After the object is destroyed, the timer is cancelled and the four constructor
            // subscriptions are removed. mTeam is dereferenced here before it is nulled, so a
            // second call would throw.
            Civilization.Core.Helpers.Helper.Asset.Destroy(this.gameObject);
            API.Timer.DestroyTimer(API.StringHelper.StringBuilder(DestroyTimerKey, mTeam.TeamId));
            mTeam.RemoveEventListener(TEAM_DEAD, OnTeamUseSkillHandler);
            mTeam.RemoveEventListener(Team.TEAM_EVENT_USE_FREETALENT, OnTeamUseFreeTalentHandler);
            mTeam.RemoveEventListener(Team.TEAM_EVENT_ADD_SKILL_EFFECT, OnTeamAddSkillHandler);
            mTeam.RemoveEventListener(Team.TEAM_EVENT_REMOVE_SKILL_EFFECT, OnTeamRemoveSkillHandler);
            //头像释放
            if (mHeroBtn != null)
            {
              mHeroBtn.onClick.RemoveListener(OnClickHeroBtn);
              mHeroBtn = null;
            }
            // With mTeam null, later Refresh calls return at once and showDirection returns -1.
            mTeam = null;
            mTeamData = null;
            if (skillDic != null)
            {
              skillDic.Clear();
              skillDic = null;
            }
            if (talentDic != null)
            {
              talentDic.Clear(); 
              talentDic=null;
            }
            
        }
        
        void OnTeamAddSkillHandler(BubbleEventBase bEvent)
        {
            BubbleEvent regev = bEvent as BubbleEvent;
            if (regev != null)
            {
                // The event's int payload replaces CurEffectId; events that are not BubbleEvent
                // are ignored.
                int id = regev.data.GetInt();
                CurEffectId = id;

            }
        }

        void OnTeamRemoveSkillHandler(BubbleEventBase bEvent)
        {
          BubbleEvent regev = bEvent as BubbleEvent;
          if (regev != null)
          {
            // The removed effect's id is written to CurEffectId in the same way.
            int id = regev.data.GetInt();
            CurEffectId = id;

          }
        }
        
        void OnTeamUseSkillHandler(BubbleEventBase bEvent)
        {
            BubbleEvent regev = bEvent as BubbleEvent;
            if (regev != null)
            {
                // Reached through the TEAM_DEAD subscription; the int payload is taken as a skill
                // id.
                int skillid = regev.data.GetInt();
                PlaySkill(skillid);
            }
        }

        void OnTeamUseFreeTalentHandler(BubbleEventBase bEvent)
        {

            BubbleEvent regev = bEvent as BubbleEvent;
            if (regev != null)
            {
                // The payload is read as a string id and handed to PlayTalent.
                string freeTalentID = regev.data.GetString();
                PlayTalent(freeTalentID);
            }
        }

        void PlaySkill(int skillId)
        {
            // Re-using a skill only moves its expiry, so it never gets a second row; with time 10
            // and a show time of 3, expiry is 13, and a repeat at 12 moves it to 15.
            if (skillDic.ContainsKey(skillId))
            {
                skillDic[skillId] = API.GameTime.Time + DEAD_SHOW_TIME;
            }
            else
            {
                skillDic.Add(skillId, API.GameTime.Time + DEAD_SHOW_TIME);
            }
            Refresh();
        }

        public void PlayDialog(string dialog, float seconds = 2f)
        {
            // Null or empty text is ignored. Refresh is not scheduled for the moment an entry
            // expires, so expired lines disappear only at the next Refresh.
            if (dialogDic == null || string.IsNullOrEmpty(dialog))
            {
                return;
            }
            // Expiry is now plus the caller's seconds (2 by default); a repeat of the same text
            // extends it instead of adding a row.
            if (dialogDic.ContainsKey(dialog))
            {
                dialogDic[dialog] = API.GameTime.Time + seconds;
            }
            else
            {
                dialogDic.Add(dialog, API.GameTime.Time + seconds);
            }
            Refresh();
        }

        void PlayTalent(string freeTalentID)
        {
        }

        string GetSkillName(int skillId)
        {
            // The serializer is cached after the first lookup.
            if (mskillInfoSer==null)
            {
                mskillInfoSer = API.Serial.GetSerializer<SkillInfoSerializer>();
            }
            SkillInfo info = mskillInfoSer.GetSkillInfoById(skillId.ToString());
            if (info != null)
            {
                string outString = API.Text.GetUIString(info.Name);
                // A text lookup that returns its key unchanged is treated as not found, so the
                // name lookup is tried next; if that also echoes the key, the empty string makes
                // Refresh skip the cell.
                if (outString == info.Name)
                {
                    outString = API.Text.GetNameString(info.Name);
                }
                if (outString == info.Name)
                {
                    return string.Empty;
                }
                return outString;
            }
            else
            {
                // With no SkillInfo, the key is built from the id, for example "Skill12_Name" for
                // 12, and it follows the same echo rule.
                string id = API.StringHelper.StringBuilder("Skill", skillId, "_Name");
                string outString =API.Text.GetUIString(id);
                if (outString == id)
                {
                    return string.Empty;
                }
                return outString;
            }
        }

        string GetFreeTalentName(string talentID)
        {
            return API.Text.GetNameString(talentID);
        }

        string GetDialogContent(string talentID)
        {
            return API.Text.GetUIString(talentID);
        }

        public void Refresh()
        {
            if (this.mTeam == null)
                return;
            this.cellDataList.Clear();
            // This must run before CurSoldierCount is updated, because it needs the previous
            // value.
            HurtSoldierCount = CurSoldierCount - this.mTeam.TeamSoldierCount;
            CurSoldierCount = this.mTeam.TeamSoldierCount;
            // Zero or a negative count takes the dead branch below.
            if (CurSoldierCount > 0)
            {
              #region 判断内容1

              // Dialogue wins over skills: while any dialogue entry is still live,
              // skill and talent names are not shown.
              if (!HasLiveDialog())
              {
                foreach (var dicItem in skillDic)
                {
                  // An entry counts as live while its expiry is still after the current game time.
                  if (dicItem.Value - API.GameTime.Time > 0)
                  {
                    FightTeamHeadCellData data =
                      new FightTeamHeadCellData(FightTeamHeadCellData.ShowType.ShowSkill, mTeamData.heroId);
                    data.strContent = GetSkillName(dicItem.Key);
                    // Skill cells are dropped when no name resolves, but talent cells below are
                    // added whatever their name lookup returns.
                    if (!string.IsNullOrEmpty(data.strContent))
                    {
                      cellDataList.Add(data);
                    }

                  }
                }

                foreach (var dicItem in talentDic)
                {
                  if (dicItem.Value - API.GameTime.Time > 0)
                  {
                    FightTeamHeadCellData data =
                      new FightTeamHeadCellData(FightTeamHeadCellData.ShowType.ShowSkill, mTeamData.heroId);
                    data.strContent = GetFreeTalentName(dicItem.Key);
                    cellDataList.Add(data);
                  }
                }
              }
              else
              {
                foreach (var dicItem in dialogDic)
                {
                  if (dicItem.Value - API.GameTime.Time > 0)
                  {
                    FightTeamHeadCellData data =
                      new FightTeamHeadCellData(FightTeamHeadCellData.ShowType.ShowDialog, mTeamData.heroId);
                    data.strContent = GetDialogContent(dicItem.Key);
                    cellDataList.Add(data);
                  }
                }
              }

              #endregion

              #region 判断显示兵力

              // The soldier cell is a fallback: it appears only when the head is active and no
              // skill, talent or dialogue cell was added.
              if (active && cellDataList.Count <= 0)
              {
                FightTeamHeadCellData data =
                  new FightTeamHeadCellData(FightTeamHeadCellData.ShowType.ShowSoldier, mTeamData.heroId);
                data.SoldierAmount = CurSoldierCount;
                data.SoldierType = mTeamData.subSoldierType;
                cellDataList.Add(data);
              }

              #endregion
            }
            else
            {
              FightTeamHeadCellData data =
                new FightTeamHeadCellData(FightTeamHeadCellData.ShowType.ShowDead, mTeamData.heroId);
              data.strContent = API.Text.GetUIString("FightTeamHead_GG");
              cellDataList.Add(data);
              // Every Refresh at zero soldiers calls CreateNormalTimer with the same per-team key,
              // so OnDestroyHandler fires DEAD_SHOW_TIME seconds later.
              API.Timer.CreateNormalTimer(API.StringHelper.StringBuilder(DestroyTimerKey,mTeam.TeamId), DEAD_SHOW_TIME,
                OnDestroyHandler);
            }

            // Old cells are cleared before the new list is filled.
            this.loopVerScrollRect.ClearCells(false);
            this.loopVerScrollRect.SetObjectsToFill(new ArrayList(this.cellDataList));
            // Counts the cells beyond the first, capped at 2; the portrait then sits at y = -55 +
            // 20 × that count, so 1 cell gives -55, 2 give -35, and 3 or more give -15.
            int uiFuncCount = cellDataList.Count > 0 ? cellDataList.Count - 1 : 0;
            uiFuncCount = uiFuncCount > 2 ? 2 : uiFuncCount;
            if (active)
            {
              mCamp.rectTransform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-82, -55 + uiFuncCount * 20);
            }
            else
            {
              // When inactive, the portrait stays at the base position whatever the cell count.
              mCamp.rectTransform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-82, -55);
            }
        }

        private bool HasLiveDialog()
        {
            foreach (var dicItem in dialogDic)
            {
                // Uses the same liveness test as Refresh, so the dialogue-or-skills choice matches
                // the entries that get listed.
                if (dicItem.Value - API.GameTime.Time > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
          // All five IEventDispatcher members forward straight to mEventDispatcher.
          mEventDispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
          return mEventDispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
          return mEventDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
          mEventDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
           mEventDispatcher.RemoveEventListeners();
        }
    }
}
