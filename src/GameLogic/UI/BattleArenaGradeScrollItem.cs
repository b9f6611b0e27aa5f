/*
 * Shows one arena grade in a scrollable list: its icon, its name, and either the score range it
 * covers or the era it still needs. SetData derives an icon key from the grade number and looks up
 * the era the grade requires in the stage table. It compares that era with the current world age
 * to decide whether the entry is locked. Clicking an enabled entry bubbles
 * BattleArenaGradeScrollItemOnClick carrying the data the cell holds, and Destroy removes the
 * button listener before the base teardown.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class BattleArenaGradeScrollItem : ScrollCellBase
    {
        public const int BattleArenaGradeScrollItemOnClick = 20001;

        private CButton mItemBtn;
        private CImage mStageIconImg;
        private CText mStageNameTxt;
        private CText mScoreNeedTxt;
        private CImage mSelectedImg;

        private CImage mUnableMask;

        public BattleArenaGradeScrollItem()
        {
        }

        public override void Init()
        {
            mSelectedImg = GetChild<CImage>("imgSelected");

            // An empty path asks for a CButton on the cell itself, so the whole cell acts as the
            // button.
            mItemBtn = GetChild<CButton>(string.Empty);
            if (mItemBtn != null)
            {
                mItemBtn.onClick.AddListener(ItemBtnOnClick);
            }

            mStageIconImg = GetChild<CImage>("imgStageIcon");
            mStageNameTxt = GetChild<CText>("imgStage/txtStageName");
            mScoreNeedTxt = GetChild<CText>("imgNeed/txtScoreNeed");
            mUnableMask = GetChild<CImage>("Mask");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            ArenaGrade rank = value as ArenaGrade;
            if (rank != null)
            {
                // The key is the prefix followed by the grade's number minus one, so a grade whose
                // value is 3 gets suffix 2; the same key names both the sprite and the localized
                // title.
                string iconName = API.StringHelper.StringBuilder("UI_BattleArena_Rank_", (int)rank.AGrade - 1);
                if (mStageIconImg != null)
                {
                    mStageIconImg.ChangeSprite(iconName);
                }

                if (mStageNameTxt != null)
                {
                    mStageNameTxt.text = API.Text.GetUIString(iconName);
                }

                if (mScoreNeedTxt != null)
                {
                    WorldTrendDataService worldTrendService = API.DataService.Get<WorldTrendDataService>();
                    WorldTrendHelper.EraIndex rankNeedTrend = GetEraIndexByGradeStage(rank.AGrade);
                    // Unlock the button and hide the mask first, so data set again on this cell
                    // does not keep a locked state from earlier data.
                    if (mItemBtn != null)
                    {
                        mItemBtn.interactable = true;
                    }

                    if (mUnableMask != null)
                    {
                        mUnableMask.gameObject.SetActive(false);
                    }

                    // The entry is locked when the grade needs a later era than the current one;
                    // the message names that era, and the mask covers the entry while the button
                    // is disabled.
                    if (worldTrendService != null && rankNeedTrend > worldTrendService.CurAgeId)
                    {
                        mScoreNeedTxt.text = API.Text.GetUIString("UI_BattleArenaEraLimit2", API.DataService.Get<WorldTrendDataService>().GetTrendName((int)rankNeedTrend));
                        if (mItemBtn != null)
                        {
                            mItemBtn.interactable = false;
                        }

                        if (mUnableMask != null)
                        {
                            mUnableMask.gameObject.SetActive(true);
                        }
                    }
                    else if (rank.NextGradeScore > 0)
                    {
                        // A positive next-grade score gives a message with both bounds; otherwise
                        // only the base score is shown.
                        mScoreNeedTxt.text = API.Text.GetUIString("UI_BattleArena_18", rank.BaseScore, rank.NextGradeScore);
                    }
                    else
                    {
                        mScoreNeedTxt.text = API.Text.GetUIString("BattleArenaPanel015", rank.BaseScore);
                    }
                }

                // The highlight follows the Selected state at the moment the data is set.
                if (mSelectedImg != null)
                {
                    mSelectedImg.gameObject.SetActive(Selected);
                }
            }
        }

        /// <summary>
        /// Finds the stage row whose maximum rank matches the grade and returns its era; with no
        /// serializer, no world trend service or no matching row, it returns ERA_INDEX_NONE.
        /// </summary>
        private WorldTrendHelper.EraIndex GetEraIndexByGradeStage(Grade rank)
        {
            var worldTrendService = API.DataService.Get<WorldTrendDataService>();
            var ser = API.Serial.GetXmlSerializer<DBattleArenaStageSer>(string.Empty);
            if (ser != null && worldTrendService != null)
            {
                DBattleArenaStageInfo info = ser.GetByMaxRank((int)rank);
                if (info != null)
                {
                    return (WorldTrendHelper.EraIndex)info.EraID;
                }
            }
            return WorldTrendHelper.EraIndex.ERA_INDEX_NONE;
        }

        public override void Destroy()
        {
            if (mItemBtn != null)
            {
                mItemBtn.onClick.RemoveListener(ItemBtnOnClick);
                mItemBtn = null;
            }
            base.Destroy();
        }

        private void ItemBtnOnClick()
        {
            // The payload is whatever data the cell holds, normally the ArenaGrade set in SetData.
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(GetData());

            BubbleEvent be = new BubbleEvent(BattleArenaGradeScrollItemOnClick, store);
            DispatchEvent(be);
        }
    }
}
