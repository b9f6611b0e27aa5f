/*
 * Works out the player's combat power as a breakdown by score category. GetFight walks every
 * ScoreEnum value before Max. For each one it adds the current score from GetTotalScore and the
 * per-age ceiling from GetTotalScoreLimit, and builds a FoIncData with the table's description and
 * promotion ways. Most categories score each general through GetScore, sort the results in
 * descending order and keep the best CAL_HERO_COUNT of them. SpecialRes scores the player's grids
 * instead, and FreeTalentPoints uses six counts that the server pushes to
 * OnFreeTalentTreeInfoHandler after QueryFreeTalentState asks for them. GetFight sets LevelLimit,
 * which the Color score then reads.
 */
using System.Runtime.CompilerServices;
using System.IO;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System;
using UnityEngine;
using Civilization.GameLogic;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
    public class ForceIncreaseDataService : BaseService
    {
        public enum ScoreEnum
        {
            Level = 0,
            Color,
            SoldierLv,
            TalentPoints,
            SkillLv,
            AdditionalProps,
            SpecialRes,
            FreeTalentPoints,
            Max
        }

        public enum ColorEnum
        {
            Five = 5,
            For = 4,
            Three = 3
        }

        /// <summary>
        /// Maximum player level for the current age, copied in by GetFight. It stays 0 until
        /// GetFight runs, so any Color score computed before then is 0.
        /// </summary>
        int LevelLimit;
        /// <summary>
        /// Free talent counts from the last type-6 reply, in reply order. Index 0 is weighted with
        /// table column 6 and index 5 with column 1.
        /// </summary>
        int[] mfreeTalentLearnAmount = new int[6];

        public ForceIncreaseDataService()
        {

        }

        /// <summary>
        /// Parses the "HeroScoreEra" config into key:value pairs split on ';' and ':', then returns
        /// the value whose key equals the current age id. For example, "1:30;2:40" at age 2 gives
        /// 40. If no key matches, it uses the lookup dic[dic.Count - 1]. If the map is empty or
        /// null, it returns 50.
        /// </summary>
        private int CAL_HERO_COUNT
        {
            get
            {
                var str = API.Text.GetGameConfigString("HeroScoreEra");
                var dic = API.StringHelper.SplitDict(str, ';', ':');
                var worldTrendService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendService != null)
                {
                    foreach (KeyValuePair<int, int> kv in dic)
                    {
                        if (kv.Key == (int)worldTrendService.CurAgeId)
                        {
                            return kv.Value;
                        }
                    }
                }
                if (dic != null && dic.Count > 0)
                {
                    return dic[dic.Count - 1];
                }
                return 50;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only after the base start succeeds does it hook OnFreeTalentTreeInfoHandler to the
        /// talent group reply.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Recived.RegistCustomCallback((int)eRecievedCMD.ACTION_TALENT_GROUP_ACK, OnFreeTalentTreeInfoHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// After the base reset succeeds, the service is stopped and started again, which runs the
        /// Stop and Start overrides below.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.RegistCustomCallback((int)eRecievedCMD.ACTION_TALENT_GROUP_ACK, OnFreeTalentTreeInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the talent group reply and skips any reply whose type field is not 6. A type-6
        /// reply overwrites all six counts in mfreeTalentLearnAmount. The force panel and the army
        /// panel are then refreshed if they are running, so their totals show the new counts.
        /// </summary>
        void OnFreeTalentTreeInfoHandler(VarStore args)
        {
            var fts = API.Serial.GetXmlSerializer<DFreeTalentItemSer>();

            // The type field is read from position 2 of the store.
            args.Position = 2;
            var type = args.GetInt();
            if (type != 6)
            {
                return;
            }
            mfreeTalentLearnAmount[0] = args.GetInt();
            mfreeTalentLearnAmount[1] = args.GetInt();
            mfreeTalentLearnAmount[2] = args.GetInt();
            mfreeTalentLearnAmount[3] = args.GetInt();
            mfreeTalentLearnAmount[4] = args.GetInt();
            mfreeTalentLearnAmount[5] = args.GetInt();

            if (API.UIService.StateRunning<ForceIncreasePanelService>())
            {
                API.UIService.Get<ForceIncreasePanelService>().UpdateShow();
            }
            //更新战力总值
            if (API.UIService.StateRunning<ArmyPanelService>())
            {
                API.UIService.Get<ArmyPanelService>().UpdateForce();
            }
        }

        /// <summary>
        /// Asks the server for free talent state. The 6 sent here is the same type that
        /// OnFreeTalentTreeInfoHandler accepts, so the reply fills mfreeTalentLearnAmount.
        /// </summary>
        public void QueryFreeTalentState()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(6);
            Helper.Net.SendCustom((int)eSendType.ACTION_TALENT_GROUP_INFO, varStore);
        }


        /// <summary>
        /// Returns the summed current score of all categories and writes the summed per-age
        /// ceilings into totalScoreL. If a required service, the serializer or the hero list is
        /// missing, it returns 0 and leaves both ref arguments unchanged.
        /// </summary>
        public float GetFight(ref float totalScoreL, ref List<FoIncData> foIncDataL)
        {
            var heroScoreSer = API.Serial.GetSerializer<HeroScoreSerializer>();
            var worldTrendService = API.DataService.Get<WorldTrendDataService>();

            if (worldTrendService == null ||heroScoreSer == null)
            {
                return 0;
            }
            // GetScore reads LevelLimit for the Color category, so it must be set before the
            // category loop.
            LevelLimit = worldTrendService.MaxPlayerLevelLimit;

            var heros = API.DataService.Get<GeneralInfoService>().GetGenerals;
            if (heros == null)
            {
                return 0;
            }
            var tForce = 0f;
            var tScore = 0f;
            var foIncDataList = new List<FoIncData>();

            for (var i = 0; i < (int)ScoreEnum.Max; ++i)
            {
                var score = GetTotalScore((ScoreEnum)i, heros, heroScoreSer);
                tForce += score;
                var score1 = GetTotalScoreLimit((ScoreEnum)i, heros, heroScoreSer);
                tScore += score1;
                // Both totals include every category, but a FoIncData entry is added only when the
                // score table has a row for that category.
                var info = heroScoreSer.GetInfo(i);
                if (info != null)
                {
                    foIncDataList.Add(new FoIncData((ScoreEnum)i, score, score1, info.Des, info.PromoWay));
                }
            }
            totalScoreL = tScore;
            foIncDataL = foIncDataList;
            return tForce;
        }

       /// <summary>
       /// Reads the category's Redun field as a comma-separated list indexed by the current age id.
       /// For example, "100,200,300" at age 1 gives 200. An age outside the list, or a missing
       /// table row, gives 0.
       /// </summary>
       float GetTotalScoreLimit(ScoreEnum scoreEnum,List<General> heros, HeroScoreSerializer heroScoreSer)
       {
            var worldTrendService = API.DataService.Get<WorldTrendDataService>();
            if (worldTrendService == null)
            {
                return 0;
            }
            int age = (int)worldTrendService.CurAgeId;
            var heroScoreInfo = heroScoreSer.GetInfo((int)scoreEnum);
            if (heroScoreInfo == null)
            {
                return 0;
            }

            var aa = heroScoreInfo.Redun.Split(new char[]{ ',' });
            if (age < 0 || age >= aa.Length)
            {
                return 0;
            }

            return API.Tools.IntParse(aa[age]);

        }

        /// <summary>
        /// Gives one category's score. For most categories, each general is scored and the scores
        /// are sorted in descending order, then the top min(hero count, CAL_HERO_COUNT) are summed.
        /// For example, scores 5, 9 and 2 with a limit of 2 give 9 + 5 = 14.
        /// </summary>
        float GetTotalScore(ScoreEnum scoreEnum, List<General> heros, HeroScoreSerializer heroScoreSer)
        {
            var score = 0f;
            // SpecialRes uses grids only while PlayerGridInfoService is running. Otherwise it
            // falls through to the hero path, where GetScore has no SpecialRes case, so the result
            // is 0.
            if (scoreEnum == ScoreEnum.SpecialRes && API.DataService.StateRunning<PlayerGridInfoService>())
            {
                var playerGrids = API.DataService.Get<PlayerGridInfoService>().PlayerGridList;
                for (int i = 0; i < playerGrids.Count; ++i)
                {
                    //只算特殊资源农场和伐木场
                    if (playerGrids[i].mResType >= (int)eBuildType.BT_ResFarm
                        && playerGrids[i].mResType != (int)eBuildType.BT_ResGranary)
                    {
                        // For grids, the grid level is passed as the table's second key in place
                        // of a hero color.
                        score += heroScoreSer.GetScore((int)scoreEnum, playerGrids[i].mLevel);
                    }
                }
                return score;
            }
            int calCount = heros.Count >CAL_HERO_COUNT ? CAL_HERO_COUNT : heros.Count;
            List<float> list = new List<float>();
            for (int i = 0;i< heros.Count;++i)
            {
                list.Add(GetScore(scoreEnum, heros[i], heroScoreSer));
            }

            list.Sort(SortScore);

            for (int i = 0; i < calCount; ++i)
            {
                score += list[i];
            }

            // For FreeTalentPoints, the hero sum is replaced by a weighted count. For example,
            // counts {2,0,0,0,0,1} give 2 × score(column 6) + 1 × score(column 1).
            if (scoreEnum == ScoreEnum.FreeTalentPoints)
            {
                score = mfreeTalentLearnAmount[0] * GetScore(ScoreEnum.FreeTalentPoints, 6, heroScoreSer) +
                    mfreeTalentLearnAmount[1] * GetScore(ScoreEnum.FreeTalentPoints, 5, heroScoreSer) +
                    mfreeTalentLearnAmount[2] * GetScore(ScoreEnum.FreeTalentPoints, 4, heroScoreSer) +
                    mfreeTalentLearnAmount[3] * GetScore(ScoreEnum.FreeTalentPoints, 3, heroScoreSer) +
                    mfreeTalentLearnAmount[4] * GetScore(ScoreEnum.FreeTalentPoints, 2, heroScoreSer) +
                    mfreeTalentLearnAmount[5] * GetScore(ScoreEnum.FreeTalentPoints, 1, heroScoreSer);
            }
            return score;
        }

        /// <summary>
        /// Reorders the given list in place, in descending order of the field for that category.
        /// Categories with no case leave the list as it is.
        /// </summary>
        void Sort(ScoreEnum scoreEnum, List<General> heros)
        {
            if (heros == null)
            {
                LogHelper.LogError("list is nil !!!");
                return;
            }

            switch (scoreEnum)
            {
                case ScoreEnum.Level:
                    heros.Sort(SortLevel);
                    break;
                case ScoreEnum.Color:
                    heros.Sort(SortColor);
                    break;
                case ScoreEnum.SoldierLv:
                    heros.Sort(SortSoldierLv);
                    break;
                case ScoreEnum.TalentPoints:
                    heros.Sort(SortTalentPoints);
                    break;
                case ScoreEnum.SkillLv:
                    heros.Sort(SortSkill);
                    break;
                case ScoreEnum.AdditionalProps:
                    heros.Sort(SortSkill);
                    break;
            }
        }

        /// <summary>
        /// The comparers below return general2 compared to general1, which orders the list from
        /// highest to lowest. A null entry is logged and treated as equal.
        /// </summary>
        int SortColor(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            return general2.nColor.CompareTo(general1.nColor);
        }

        int SortLevel(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            return general2.nLevel.CompareTo(general1.nLevel);
        }

        int SortSoldierLv(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            return general2.nSoldierLvType.CompareTo(general1.nSoldierLvType);
        }

        int SortTalentPoints(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            // Talent points are compared as spent points, which is the total minus the unspent
            // points.
            return (general2.AllTalentPoint - general2.TalentPoint).CompareTo(general1.AllTalentPoint - general1.TalentPoint);
        }

        int SortSkill(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            return general2.skillLevel.CompareTo(general1.skillLevel);
        }

        /// <summary>
        /// Reversed comparison, so sorting puts the highest score first, ready for the top-N sum.
        /// </summary>
        int SortScore(float l, float r)
        {
            return r.CompareTo(l);
        }

        /// <summary>
        /// Scores one general in one category as a measured amount times the table weight for the
        /// general's color. SpecialRes and FreeTalentPoints have no case here and return 0, as does
        /// a failed lookup.
        /// </summary>
        float GetScore(ScoreEnum scoreEnum, General hero, HeroScoreSerializer heroScoreSer)
        {
            if (hero == null || heroScoreSer == null)
            {
                return 0f;
            }

            //将领颜色按表
            int color = hero.nColor;
            // A general whose super item info has more than one LegalPoint entry is weighted as
            // color 6, whatever its own nColor is.
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                var tsH = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(hero.strID);
                if (tsH != null && tsH.LegalPoint != null && tsH.LegalPoint.Count > 1)
                {
                    color = 6;
                }

            }

            var valScore = GetScore(scoreEnum, color, heroScoreSer);
            switch (scoreEnum)
            {
                case ScoreEnum.Level:
                    return hero.nLevel * valScore;
                case ScoreEnum.Color:
                    // Color is weighted by the age level limit rather than by the general's own
                    // level, so every general of the same color scores the same.
                    return LevelLimit * valScore;
                case ScoreEnum.SoldierLv:
                    var soldierLvSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                    var heroSer = API.Serial.GetSerializer<HeroSerializer>();
                    if (heroSer != null && soldierLvSer != null)
                    {
                        // The soldier tier's own color and level replace the general's color and
                        // level. The lookup needs both serializers, although only soldierLvSer is
                        // read.
                        var info = soldierLvSer.GetSoldierInfoByType(hero.nSoldierLvType);
                        if (info != null)
                        {
                            valScore = GetScore(scoreEnum, info.Color, heroScoreSer);
                            return info.Level * valScore;
                        }
                    }
                    break;
                case ScoreEnum.TalentPoints:
                    return (hero.AllTalentPoint - hero.TalentPoint) * valScore;
                case ScoreEnum.SkillLv:
                    return hero.skillLevel * valScore;
                case ScoreEnum.AdditionalProps:
                    var propPackSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
                    if (propPackSer != null)
                    {
                        var propInfo = propPackSer.GetProppackInfoById(hero.nGrowthAddID);
                        if (propInfo != null)
                        {
                            //攻防发展策略初始属性
                            var addAtk = Mathf.FloorToInt(hero.AtkInit * hero.AtkMul / 10000f + hero.AtkAdd);
                            var addDef = Mathf.FloorToInt(hero.DefInit * hero.DefMul / 10000f + hero.DefAdd);
                            var addDev = Mathf.FloorToInt(hero.DevelopAdd);
                            var addPo = Mathf.FloorToInt(hero.PolicyAdd);

                            //攻防发展策略初始属性 - Lv1初始 - （Lv2到Lv当前附加）
                            addAtk = Mathf.CeilToInt(addAtk - (hero.nLevel > 1 ? propInfo.AtkAdd * (hero.nLevel - 1) : 0));
                            addDef = Mathf.CeilToInt(addDef - (hero.nLevel > 1 ? propInfo.DefAdd * (hero.nLevel - 1) : 0));
                            addDev = Mathf.CeilToInt(addDev - (hero.nLevel > 1 ? propInfo.DevelopAdd * (hero.nLevel - 1) : 0));
                            addPo = Mathf.CeilToInt(addPo - (hero.nLevel > 1 ? propInfo.PolicyAdd * (hero.nLevel - 1) : 0));

                            return (addAtk + addDef + addDev + addPo) * valScore;
                        }
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Looks up the weight in the score table by category and a second key, which is usually a
        /// color but is a grid level for SpecialRes. A null serializer gives 0.
        /// </summary>
        float GetScore(ScoreEnum scoreEnum, int heroColor, HeroScoreSerializer heroScoreSer)
        {
            if (heroScoreSer == null)
            {
                return 0f;
            }

            return heroScoreSer.GetScore((int)scoreEnum, heroColor);           
        }
    }

    public class PromoWayData
    {
        public ForceIncreasePanelService.PromoWayEnum promoWay;
        public string desc;
        public PromoWayData(ForceIncreasePanelService.PromoWayEnum e, string d)
        {
            this.promoWay = e;
            this.desc = d;
        }
    }

    public class FoIncData
    {
        public ForceIncreaseDataService.ScoreEnum enumType;
        public float currentValue;
        public float maxValue;
        public string desc;
        public List<PromoWayData> promoWay;
        /// <summary>
        /// Keeps the passed list itself. If p is null, promoWay stays null.
        /// </summary>
        public FoIncData(ForceIncreaseDataService.ScoreEnum et, float cv, float mv, string de, List<PromoWayData> p)
        {
            this.enumType = et;
            this.currentValue = cv;
            this.maxValue = mv;
            this.desc = de;
            if (p != null)
            {
                this.promoWay = p;
            }
        }

        /// <summary>
        /// Builds a new PromoWayData list from the items, casting each ItemName to the promotion
        /// way enum and using ItemVaule as its description. If p is null, promoWay stays null.
        /// </summary>
        public FoIncData(ForceIncreaseDataService.ScoreEnum et, float cv, float mv, string de, List<IS_ItemInfo> p)
        {
            this.enumType = et;
            this.currentValue = cv;
            this.maxValue = mv;
            this.desc = de;
            if (p != null)
            {
                if(promoWay == null)
                {
                    promoWay = new List<PromoWayData>();
                }
                else
                {
                    promoWay.Clear();
                }
                for(int i= 0; i < p.Count; i ++)
                {
                    promoWay.Add(new PromoWayData((ForceIncreasePanelService.PromoWayEnum)p[i].ItemName, p[i].ItemVaule));
                }
            }
        }

    }


}
