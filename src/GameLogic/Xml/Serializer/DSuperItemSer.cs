/*
 * Builds one dictionary of combined item entries keyed by ID. Hero rows are merged with their item
 * config and picture first, then plain item rows with their picture. Init reads three other
 * serializers from API.Serial. If any is missing, or the hero array is null, it returns with bInit
 * still false, so each later getter calls Init again and retries. Every getter runs Init first
 * when the cache is not built, then searches the dictionary by key or scans its values for an
 * ItemType plus a second field. Destroy clears the cache and the flag, and the finalizer calls it
 * too.
 */
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSuperItemSer
    {
        /// <summary>
        /// Keyed by hero or item ID; a hero and an item with the same ID share one slot.
        /// </summary>
        [SerializeField]
        private Dictionary<string, DSuperItemInfo> dictionary;

        /// <summary>
        /// Set only at the end of a full Init; it keeps the cache from being rebuilt on every call.
        /// </summary>
        bool bInit = false;

        public DSuperItemSer()
            : base()
        {
            // Always false at this point, so construction builds the cache at once when the other
            // serializers are ready.
            if (bInit == false)
            {
                Init();
            }
        }
        ~DSuperItemSer()
        {
            Destroy();
        }

        public void Init()
        {
            // Rebuilds when Init never finished or after Destroy nulled the dictionary.
            if (!bInit || dictionary == null)
            {
                DItemPropInfoSer ItemPropSerializer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);
                DItemPicSer ItemPicSerializer = API.Serial.GetXmlSerializer<DItemPicSer>(string.Empty);
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

                if (ItemPropSerializer == null || ItemPicSerializer == null || heroSerializer == null)
                {
                    return;
                }

                if (dictionary == null)
                {
                    dictionary = new Dictionary<string, DSuperItemInfo>();
                }

                // Clearing before refilling keeps a retried Init from mixing old and new entries.
                dictionary.Clear();

                HeroInfo[] heroInfos = heroSerializer.mHeros;
                // Returning here leaves bInit false, so a later call tries again.
                if (heroInfos == null)
                {
                    return;
                }

                HeroInfo heroInfo = null;

                for (int i = 0; i < heroInfos.Length; ++i)
                {
                    heroInfo = heroInfos[i];
                    if (heroInfo == null)
                    {
                        continue;
                    }

                    // Heroes go in before items, so when an item ID equals a hero ID the hero
                    // entry is kept and the item is skipped. For duplicate hero IDs, the first one
                    // is kept.
                    if (!dictionary.ContainsKey(heroInfo.ID))
                    {
                        dictionary.Add(heroInfo.ID, new DSuperItemInfo(heroInfo, ItemPropSerializer.GetItemConfigInfo(heroInfo.ID), ItemPicSerializer.GetByID(heroInfo.ID)));
                    }
                }

                DItemPropInfo[] itemInfos = ItemPropSerializer.GetItemList();
                if (itemInfos != null)
                {
                    for (int i = 0; i < itemInfos.Length; ++i)
                    {
                        if (itemInfos[i] != null && !dictionary.ContainsKey(itemInfos[i].ID))
                        {
                            dictionary.Add(itemInfos[i].ID, new DSuperItemInfo(itemInfos[i], ItemPicSerializer.GetByID(itemInfos[i].ID)));
                        }
                    }
                }
                // Reached only after both passes, even when the item list was null.
                bInit = true;
            }
        }

        /// <summary>
        /// Finds the hero's entry, gathers every entry sharing its CharacterSuitID, and returns the
        /// first with ItemType 1. Returns null if the hero is unknown or the suit has no such
        /// entry.
        /// </summary>
        public DSuperItemInfo GetHeroUpMatByHeroId(string strHeroId)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }
            DSuperItemInfo itemInfo = GetHeroInfoByHeroId(strHeroId);
            if (itemInfo != null)
            {
                List<DSuperItemInfo> superItemList = GetHeroInfoBySuitID(itemInfo.CharacterSuitID);
                for (int i = 0; i < superItemList.Count; i++)
                {
                    if (superItemList[i].ItemType == 1)
                    {
                        return superItemList[i];
                    }
                }
                return null;
            }
            return null;
        }

        public DSuperItemInfo GetSoldierUnlockMat(int soldierLvType)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }

            if (dictionary == null)
            {
                return null;
            }

            // Scans values in dictionary enumeration order and returns the first with ItemType 3
            // and the requested soldier level type.
            foreach (KeyValuePair<string, DSuperItemInfo> pair in dictionary)
            {
                if (pair.Value.ItemType == 3 && pair.Value.SoldierLvType == soldierLvType)
                {
                    return pair.Value;
                }
            }

            return null;
        }

        public DSuperItemInfo GetSkillUpMatByColor(int heroColor)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }

            if (dictionary == null)
            {
                return null;
            }

            // Same scan, looking for ItemType 2 with a matching Color.
            foreach (KeyValuePair<string, DSuperItemInfo> pair in dictionary)
            {
                if (pair.Value.ItemType == 2 && pair.Value.Color == heroColor)
                {
                    return pair.Value;
                }
            }

            return null;
        }

        public List<DSuperItemInfo> GetHeroInfoBySuitID(int suitId)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }

            List<DSuperItemInfo> infoList = new List<DSuperItemInfo>();
            if (dictionary == null)
            {
                return infoList;
            }
            foreach (KeyValuePair<string, DSuperItemInfo> pair in dictionary)
            {
                if (pair.Value.CharacterSuitID == suitId)
                {
                    infoList.Add(pair.Value);
                }
            }
            return infoList;
        }

        /// <summary>
        /// On a miss, TryGetValue sets superItemInfo to null, so the caller's ref value is
        /// overwritten whether or not the ID exists.
        /// </summary>
        public bool GetItemConfigInfo(string strConfigID, ref DSuperItemInfo superItemInfo)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }

            if (dictionary != null && dictionary.TryGetValue(strConfigID, out superItemInfo) && superItemInfo != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works for any key, hero or item, because it forwards to the plain key lookup.
        /// </summary>
        public DSuperItemInfo GetItemConfigInfo(string strHeroId)
        {
            return GetHeroInfoByHeroId(strHeroId);
        }

        public DSuperItemInfo GetHeroInfoByHeroId(string strHeroId)
        {
            if (!bInit || dictionary == null)
            {
                Init();
            }

            if (dictionary != null)
            {
                // Null or empty IDs return null without touching the dictionary.
                if (!string.IsNullOrEmpty(strHeroId))
                {
                    DSuperItemInfo info = null;
                    if (dictionary.TryGetValue(strHeroId, out info))
                    {
                        return info;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Resetting bInit together with the dictionary makes the next getter rebuild everything.
        /// </summary>
        public void Destroy()
        {
            bInit = false;
            if (dictionary != null)
            {
                dictionary.Clear();
                dictionary = null;
            }
        }
    }
}
