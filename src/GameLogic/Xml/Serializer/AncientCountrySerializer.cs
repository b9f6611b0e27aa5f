/*
 * Keeps region records keyed by region ID and classifies a region into land types. Rows are merged
 * by @RegionID as they load, and lookups by ancient ID scan every record. GetLandType reads global
 * feature switches and the role's novice region list to decide which LandType values apply. The
 * switches are tested in a fixed order: new-player protection first, then ancient, then
 * civilization, then a fallback. Only the first switch that is on shapes the result.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using static Civilization.GameLogic.API;
    using Civilization.GameLogic;
    using Civilization.GameLogic.Scene.World;
    using Civilization.Lanuch.XML;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AncientCountrySerializer : XmlSerializer
    {
        [SerializeField]
        private Dictionary<int, AncientCountryInfo> mDic;
        public const string FileName = "AncientCountry";

        public AncientCountrySerializer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mDic == null)
            {
                this.mDic = new Dictionary<int, AncientCountryInfo>();
            }
            // The region ID is parsed with 0 as the fallback, so rows whose @RegionID is missing
            // or unparsable all share key 0.
            int key = API.StringHelper.IntParse(table.GetValue("@RegionID"), 0);
            // A repeated region ID does not add a second record; the existing record reloads from
            // the new row.
            if (this.mDic.ContainsKey(key))
            {
                this.mDic[key].Load(table);
            }
            else
            {
                this.mDic.Add(key, new AncientCountryInfo(table));
            }
        }

        public override void Destroy()
        {
            if (this.mDic != null)
            {
                this.mDic.Clear();
                this.mDic = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// Counts as empty when the table never loaded, when it was destroyed, or when the
        /// dictionary holds no records.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return ((this.mDic == null) || (this.mDic.Count <= 0));
        }

        /// <summary>
        /// Returns the first record whose AncientID list holds the given ID, in dictionary
        /// enumeration order, which Dictionary does not promise to match load order. Returns null
        /// when no record matches.
        /// </summary>
        public AncientCountryInfo GetAncientCountryInfo(int AncientID)
        {
            if (this.mDic != null)
            {
                foreach (KeyValuePair<int, AncientCountryInfo> pair in this.mDic)
                {
                    if (((pair.Value != null) && (pair.Value.AncientID != null)) && pair.Value.AncientID.Contains(AncientID))
                    {
                        return pair.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same test as GetAncientCountryInfo but collects every matching record. The list
        /// is empty, never null, when nothing matches.
        /// </summary>
        public List<AncientCountryInfo> GetAncientCountryInfoList(int AncientID)
        {
            List<AncientCountryInfo> list = new List<AncientCountryInfo>();
            if (this.mDic != null)
            {
                foreach (KeyValuePair<int, AncientCountryInfo> pair in this.mDic)
                {
                    if (((pair.Value != null) && (pair.Value.AncientID != null)) && pair.Value.AncientID.Contains(AncientID))
                    {
                        list.Add(pair.Value);
                    }
                }
            }
            return list;
        }

        public AncientCountryInfo GetInfoByRegion(int region)
        {
            if ((this.mDic != null) && this.mDic.ContainsKey(region))
            {
                return this.mDic[region];
            }
            return null;
        }

        /// <summary>
        /// landType is replaced with a new list on every call, so whatever the caller passed in is
        /// discarded. The return value is the region record, or null together with an empty list
        /// when the region is unknown.
        /// </summary>
        public AncientCountryInfo GetLandType(int supRegionId, ref List<Civilization.GameLogic.Scene.World.LandType> landType)
        {
            landType = new List<Civilization.GameLogic.Scene.World.LandType>();
            AncientCountryInfo infoByRegion = this.GetInfoByRegion(supRegionId);
            List<int> list = API.Role.NoviceRegion;
            // New-player protection branch. A region flagged NewLand 1 gives NewLand if that
            // switch is on, otherwise GuildFight. A region whose ancient IDs include any novice
            // region gives NewPlayer, and every other case gives GuildFight. For example,
            // AncientID [4] with novice list [4, 9] yields [NewPlayer].
            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT))
            {
                if (infoByRegion != null)
                {
                    if (infoByRegion.NewLand.Contains(1))
                    {
                        if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND))
                        {
                            landType.Add(Civilization.GameLogic.Scene.World.LandType.NewLand);
                            return infoByRegion;
                        }
                        landType.Add(Civilization.GameLogic.Scene.World.LandType.GuildFight);
                        return infoByRegion;
                    }
                    if (list != null)
                    {
                        bool isNovice = false;
                        for (int i = 0; i < infoByRegion.AncientID.Count; i++)
                        {
                            if (list.Contains(infoByRegion.AncientID[i]))
                            {
                                landType.Add(Civilization.GameLogic.Scene.World.LandType.NewPlayer);
                                isNovice = true;
                                break;
                            }
                        }
                        if (!isNovice)
                        {
                            landType.Add(Civilization.GameLogic.Scene.World.LandType.GuildFight);
                        }
                    }
                    else
                    {
                        landType.Add(Civilization.GameLogic.Scene.World.LandType.GuildFight);
                    }
                }
                return infoByRegion;
            }
            // Ancient module branch. An ancient ID of 0 yields a single entry, NewLand or Neutral.
            // Otherwise each ancient ID is cast directly to LandType, so AncientID [2, 3] yields
            // [(LandType)2, (LandType)3].
            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
            {
                if (infoByRegion != null)
                {
                    if (infoByRegion.AncientID.Contains(0))
                    {
                        if (infoByRegion.NewLand.Contains(1))
                        {
                            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND))
                            {
                                landType.Add(Civilization.GameLogic.Scene.World.LandType.NewLand);
                                return infoByRegion;
                            }
                            landType.Add(Civilization.GameLogic.Scene.World.LandType.Neutral);
                            return infoByRegion;
                        }
                        landType.Add(Civilization.GameLogic.Scene.World.LandType.Neutral);
                        return infoByRegion;
                    }
                    if (infoByRegion.AncientID.Count > 0)
                    {
                        for (int i = 0; i < infoByRegion.AncientID.Count; i++)
                        {
                            landType.Add((Civilization.GameLogic.Scene.World.LandType) infoByRegion.AncientID[i]);
                        }
                    }
                }
                return infoByRegion;
            }
            // Civilization module branch, which needs both the record and the novice list, or else
            // leaves the list empty. Each ancient ID found in the novice list is cast to LandType.
            // Each other ID adds Neutral, but only when 0 is absent. With AncientID [3, 7] and
            // novice list [3] the result is [(LandType)3, Neutral].
            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CIVILIZATION))
            {
                if ((infoByRegion != null) && (list != null))
                {
                    bool landAdded = false;
                    if (infoByRegion.AncientID.Count > 0)
                    {
                        for (int i = 0; i < infoByRegion.AncientID.Count; i++)
                        {
                            if (list.Contains(infoByRegion.AncientID[i]))
                            {
                                landType.Add((Civilization.GameLogic.Scene.World.LandType) infoByRegion.AncientID[i]);
                                landAdded = true;
                            }
                            else if (!infoByRegion.AncientID.Contains(0))
                            {
                                landType.Add(Civilization.GameLogic.Scene.World.LandType.Neutral);
                                landAdded = true;
                            }
                        }
                    }
                    // Reached when the loop added nothing and 0 is present, as with AncientID [0]
                    // and a novice list without 0. The NewLand flag then picks NewLand or Neutral.
                    if (!landAdded && infoByRegion.AncientID.Contains(0))
                    {
                        if (infoByRegion.NewLand.Contains(1))
                        {
                            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND))
                            {
                                landType.Add(Civilization.GameLogic.Scene.World.LandType.NewLand);
                            }
                            else
                            {
                                landType.Add(Civilization.GameLogic.Scene.World.LandType.Neutral);
                            }
                        }
                        else
                        {
                            landType.Add(Civilization.GameLogic.Scene.World.LandType.Neutral);
                        }
                    }
                }
                return infoByRegion;
            }
            // Fallback when no module switch is on. The NewLand flag can add one entry, and one
            // more entry then follows in every case: NotOldNation_Wild when ancient ID 5 is
            // present, else GuildFight. NewLand [1] with the switch off and AncientID [2] yields
            // [GuildFight, GuildFight].
            if (infoByRegion != null)
            {
                if (infoByRegion.NewLand.Contains(1))
                {
                    if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND))
                    {
                        landType.Add(Civilization.GameLogic.Scene.World.LandType.NewLand);
                    }
                    else
                    {
                        landType.Add(Civilization.GameLogic.Scene.World.LandType.GuildFight);
                    }
                }
                if (infoByRegion.AncientID.Contains(5))
                {
                    landType.Add(Civilization.GameLogic.Scene.World.LandType.NotOldNation_Wild);
                }
                else
                {
                    landType.Add(Civilization.GameLogic.Scene.World.LandType.GuildFight);
                }
            }
            return infoByRegion;
        }
    }
}
