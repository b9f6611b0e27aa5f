/*
 * Holds hero card rows in the public mHeros array and answers lookups by hero ID, suit, item type,
 * soldier level type and color. GetHeroInfoByHeroId fills mHeroDic on its first call and
 * GetInfoByType fills mTypeValueDic on its first call; the other queries scan mHeros on every
 * call. GetHeroUpMatByHeroId chains the ID lookup with a suit scan to find the HeroUp card that
 * shares the hero's CharacterSuitID. Destroy clears and nulls mHeroDic but leaves InitDic and
 * mTypeValueDic as they are.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Civilization.Lanuch.Serializer
{
    public class HeroSerializer : Serializer
    {
        public const string FileName = "Hero";

        [SerializeField]
        public HeroInfo[] mHeros = null;

        /// <summary>
        /// Maps hero ID to row; null until the first GetHeroInfoByHeroId call, and null again after
        /// Destroy.
        /// </summary>
        Dictionary<string, HeroInfo> mHeroDic = null;
        /// <summary>
        /// 物品种类
        /// </summary>
        public enum Card_Type
        {
            /// <summary>
            /// 英雄卡
            /// </summary>
            HeroCard = 0,
            /// <summary>
            /// 英雄升级卡
            /// </summary>
            HeroUp = 1,
            /// <summary>
            /// 技能升级卡
            /// </summary>
            SkillUp = 2,
            /// <summary>
            /// 士兵晋升卡 
            /// </summary>
            SoldierUp = 3,
             
            /// <summary>
            /// 英雄经验道具
            /// </summary>
            HeroExpUp = 4,
            /// <summary>
            /// 资源
            /// </summary>
            Resource = 5,
            /// <summary>
            /// 雇佣券
            /// </summary>
            Lottery = 6,
            
            BuildSpeedUPCard = 7,
            /// <summary>
            /// 金卷
            /// </summary>
            PayCard = 8,

            Max = 9999,
        }
        /// <summary>
        /// Maps item type to its rows in array order; null until the first GetInfoByType call.
        /// </summary>
        Dictionary<int, List<HeroInfo>> mTypeValueDic = null;
        /// <summary>
        /// 根据HeroId获取升星材料
        /// </summary>
        public HeroInfo GetHeroUpMatByHeroId(string strHeroId)
        {
            HeroInfo heroInfo = GetHeroInfoByHeroId(strHeroId);
            if (heroInfo != null)
            {
                // Returns the first row of the hero's suit, in array order, whose ItemType is
                // HeroUp (1); null if the hero or such a row is missing.
                List<HeroInfo> heroLst = GetHeroInfoBySuitID(heroInfo.CharacterSuitID);
                for (int i = 0; i < heroLst.Count; i++)
                {
                    if (heroLst[i].ItemType == (int)(Card_Type.HeroUp))
                    {
                        return heroLst[i];
                    }
                }
                return null;
            }
            return null;
        }

       

        /// <summary>
        /// 根据兵种等级获取兵种进阶用道具卡
        /// </summary>
        public HeroInfo GetSoldierUnlockMat(int soldierLvType)
        {
            for (int i = 0; i < mHeros.Length; i++)
            {
                // First row that is a SoldierUp card (3) with the given SoldierLvType, else null.
                if (mHeros[i].ItemType == (int)Card_Type.SoldierUp && mHeros[i].SoldierLvType == soldierLvType)
                {
                    return mHeros[i];
                }
            }
            return null;
        }
         
        /// <summary>
        /// 根据heroColor获取技能进阶用道具卡
        /// </summary>
        public HeroInfo GetSkillUpMatByColor(int heroColor)
        {
            for (int i = 0; i < mHeros.Length; i++)
            {
                // First SkillUp card (2) whose Color equals heroColor, else null.
                if (mHeros[i].ItemType == (int)Card_Type.SkillUp && mHeros[i].Color == heroColor)
                {
                    return mHeros[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 根据suitId获取英雄信息List
        /// </summary>
        public List<HeroInfo> GetHeroInfoBySuitID(int suitId)
        {
            // A new list is made on each call and is empty when no row has that suit ID, so
            // callers never receive null.
            List<HeroInfo> heroLst = new List<HeroInfo>();
            for (int i = 0; i < mHeros.Length; i++)
            {
                if (mHeros[i].CharacterSuitID == suitId)
                {
                    heroLst.Add(mHeros[i]);
                }
            }
            return heroLst;
        }

        /// <summary>
        /// Marks the ID map as built; Destroy does not reset it.
        /// </summary>
        bool InitDic = false;
        /// <summary>
        /// 根据heroId获取卡牌信息
        /// </summary>
        public HeroInfo GetHeroInfoByHeroId(string strHeroId)
        {
            // Null or empty IDs return null before the map is built.
            if (string.IsNullOrEmpty(strHeroId))
            {
                return null;
            }
            if (!InitDic)
            {
                mHeroDic = new Dictionary<string, HeroInfo>();
                for (int i = 0; i < mHeros.Length; i++)
                {
                    var hero = mHeros[i];
                    if (hero != null)
                    {
                        // Null rows are skipped, and a repeated ID keeps its first row.
                        if (!mHeroDic.ContainsKey(hero.ID))
                        {
                            mHeroDic.Add(hero.ID, hero);
                        }
                    }
                }
                InitDic = true;
            }
            // mHeroDic is null here only after Destroy, because InitDic stays true; the lookup
            // then returns null.
            if (mHeroDic != null)
            {
                if (!string.IsNullOrEmpty(strHeroId))
                {
                    HeroInfo heroInfo = null;
                    if (mHeroDic.TryGetValue(strHeroId, out heroInfo))
                    {
                        return heroInfo;
                    }
                }
                return null;
            }
            return null;
        }


        /// <summary>
        /// 根据type 获取 卡牌信息
        /// </summary>
        public List<HeroInfo> GetInfoByType(int type)
        {
            if (mTypeValueDic == null)
            {
                HeroInfo info = null;
                mTypeValueDic = new Dictionary<int, List<HeroInfo>>();
                for (int i = 0; i < mHeros.Length; i++)
                {
                    info = mHeros[i];
                    if (info == null)
                    {
                        continue;
                    }
                    // Groups rows by ItemType in array order; e.g. types 0, 2, 0 give key 0 with
                    // rows 0 and 2, and key 2 with row 1.
                    if (!mTypeValueDic.ContainsKey(info.ItemType))
                    {
                        mTypeValueDic.Add(info.ItemType, new List<HeroInfo>());
                    } 
                    mTypeValueDic[info.ItemType].Add(info);
                }
            }
            // Only types that have rows are keys, so any other type gets a new empty list.
            // The list returned for a known type is the cached one, so changing it changes later results.
            List<HeroInfo> typeLst = null;
            if (!mTypeValueDic.TryGetValue(type, out typeLst))
            {
                return new List<HeroInfo>();
            }
            return typeLst;
        }

        public override void Destroy()
        {
            if (mHeros != null && mHeros.Length > 1)
            {
                mHeros = null;
            }
            if (mHeroDic != null)
            {
                mHeroDic.Clear();
                mHeroDic = null;
            }
            base.Destroy();
        }

    }
}
