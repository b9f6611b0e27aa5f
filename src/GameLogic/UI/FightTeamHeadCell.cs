/*
 * Draws one cell of a team head in one of four views: soldier count with a soldier-type icon,
 * death text, skill text or a dialog bubble. Init finds the child widgets by path and must run
 * before SetData. SetData reads a FightTeamHeadCellData and picks the view from showType. Each Set
 * method turns on only its own widgets and hides the rest, so the last call decides what shows.
 * FightTeamHeadCellData carries the values; its constructors set only the show type, general id
 * and optional text, so SoldierType and SoldierAmount must be assigned separately.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FightTeamHeadCell : ScrollCellBase
    {
        CImage mSoldierType;
        CText mText;
        CText mSkillText;
        CImage mLight;
        GameObject        mDialogObj;
        CText            mDialogTxt;

        public FightTeamHeadCell() 
        {
        }

        public override void Init()
        {
            mSoldierType = API.UITools.GetChild<CImage>("SoldierType", this.gameObject);
            mText = API.UITools.GetChild<CText>("Info", this.gameObject);
            mSkillText = API.UITools.GetChild<CText>("SkillText", this.gameObject);
            mLight = API.UITools.GetChild<CImage>("Light", this.gameObject);
            // Light starts hidden; none of the Set methods turns it back on.
            if (mLight != null)
            {
                mLight.gameObject.SetActive(false);
            }
            mDialogObj = API.UITools.GetChild("Dialog", this.gameObject);
            // A nested path: the text child inside the Dialog object.
            mDialogTxt = API.UITools.GetChild<CText>("Dialog/text", this.gameObject);
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            FightTeamHeadCellData cellData = value as FightTeamHeadCellData;
            // A null value or another data type leaves the widgets as they were after
            // base.SetData.
            if (cellData == null)
                return;
            switch (cellData.showType)
            {
                case FightTeamHeadCellData.ShowType.ShowDead:
                    SetDeadText(cellData.strContent);
                    break;
                case FightTeamHeadCellData.ShowType.ShowSkill:
                    SetSkillText(cellData.strContent);
                    break;
                case FightTeamHeadCellData.ShowType.ShowSoldier:
                    SetSoldierText(cellData.SoldierAmount, cellData.SoldierType);
                    break;
                case FightTeamHeadCellData.ShowType.ShowDialog:
                    SetDialogText(cellData.strContent);
                    break;
            }
            
        }

        /// <summary>
        /// Shows the count and an icon looked up by soldier type through the soldier-type
        /// serializer; the skill text, dialog and light are hidden.
        /// </summary>
        private void SetSoldierText(int count, int soldierType)
        {
            mText.text = count.ToString();
            mDialogObj.SetActive(false);
            mText.gameObject.SetActive(true);
            mSoldierType.gameObject.SetActive(true);
            var xmlSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();
            mSoldierType.ChangeSprite(xmlSer.GetSoldierTypeIcon(soldierType));
            mSkillText.gameObject.SetActive(false);
            mLight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses the same widgets as the skill view, writing the text into mSkillText.
        /// </summary>
        private void SetDeadText(string value)
        {
            mDialogObj.SetActive(false);
            mLight.gameObject.SetActive(false);
            mText.gameObject.SetActive(false);
            mSoldierType.gameObject.SetActive(false);
            mSkillText.gameObject.SetActive(true);
            mSkillText.text = value;
        }

        /// <summary>
        /// Identical layout to the death view; only the case that calls it differs.
        /// </summary>
        private void SetSkillText(string value)
        {
            mDialogObj.SetActive(false);
            mLight.gameObject.SetActive(false);
            mText.gameObject.SetActive(false);
            mSoldierType.gameObject.SetActive(false);
            mSkillText.gameObject.SetActive(true);
            mSkillText.text = value;            
        }

        /// <summary>
        /// Writes into mDialogTxt inside the dialog object, not into mSkillText, and hides every
        /// other widget.
        /// </summary>
        private void SetDialogText(string value)
        {
            mDialogObj.SetActive(true);
            mLight.gameObject.SetActive(false);
            mText.gameObject.SetActive(false);
            mSoldierType.gameObject.SetActive(false);
            mSkillText.gameObject.SetActive(false);
            mDialogTxt.text = value;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }

    public class FightTeamHeadCellData
    {
        public enum ShowType
        {
            ShowDead,   //显示死亡
            ShowSoldier,//显示血量
            ShowSkill,  //显示技能
            ShowDialog, //战斗对话
        }

        public int CampState;
        public string generalID;
        public int SoldierType;
        public int SoldierAmount;
        public string strContent;
        public ShowType showType;

        /// <summary>
        /// Leaves strContent null; for a soldier view, SoldierAmount and SoldierType are set on the
        /// object afterwards.
        /// </summary>
        public FightTeamHeadCellData(ShowType showType, string geneID)
        {
            this.showType = showType;
            this.generalID = geneID;
        }

        /// <summary>
        /// Used for the death, skill and dialog views, whose text comes from content.
        /// </summary>
        public FightTeamHeadCellData(ShowType showType, string geneID, string content)
        {
            this.showType = showType;
            this.generalID = geneID;
            this.strContent = content;
        }
    }
}
