/*
 * Holds one row of the guide battle dialog table: an ID, a style number, a display time and a list
 * of per-hero lines. GetDialogByHero is the lookup from a hero name to its line.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 新手引导战斗对话框表
    /// </summary>
    public class DGuideBattleDialogInfo : DInfoBase
    {
        private string mID;
        private int mStyle;
        private List<SS_ItemInfo> mHeroDialog;
        public DGuideBattleDialogInfo(XMLNode table)
        {
            this.mID = table.GetValue("@ID");
            this.mStyle = API.StringHelper.IntParse(table.GetValue("@Style"), 0);
            this.mHeroDialog = this.ParseListII<SS_ItemInfo>(table.GetValue("@HeroDialog"), ';');
            // ShowSeconds is a float but is filled from IntParse, so only whole seconds can come
            // from the table.
            this.ShowSeconds = API.StringHelper.IntParse(table.GetValue("@ShowSeconds"), 0);
        }
        public string ID
        {
            get
            {
                return this.mID;
            }
        }
        public int Style
        {
            get
            {
                return this.mStyle;
            }
        }

        public float ShowSeconds { get; private set; }

        public List<SS_ItemInfo> HeroDialog
        {
            get
            {
                return this.mHeroDialog;
            }
        }
        public string GetDialogByHero(string heroName)
        {
            if (this.mHeroDialog == null)
            {
                return string.Empty;
            }
            // Scans HeroDialog in order and returns the ItemVaule of the first entry whose
            // ItemName equals heroName by ordinal string comparison. With duplicates the earlier
            // entry wins, and no match yields an empty string.
            for (int i = 0; i < this.mHeroDialog.Count; i++)
            {
                if (this.mHeroDialog[i].ItemName == heroName)
                {
                    return this.mHeroDialog[i].ItemVaule;
                }
            }
            return string.Empty;
        }
    }
}
