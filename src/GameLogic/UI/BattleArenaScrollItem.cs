/*
 * A scroll-list cell that shows one row of the arena ranking. Init looks up its child widgets by
 * path once and hooks the head button. SetData fills those widgets from an ArenaPlayerData, and
 * Destroy drops the references and unhooks the button. Every widget write checks for null first,
 * so a child that is not found just leaves that part of the row untouched. Clicking the head
 * raises a bubbling event with the player's name and portrait id, but only for PLAYER entries;
 * listeners higher in the UI decide what happens next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;


namespace Civilization.GameLogic.UI
{
    public class BattleArenaScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id raised by HeadBtnClick. Its VarStore holds the player name as a string, then
        /// the photo id as an int, so listeners must read them in that order.
        /// </summary>
        public const int BattleArenaScrollItemHeadClickEvent = 2001;

        private CText mRankText;
        private CImage mStateImage;
        private CText mStateText;
        private CText mPlayerName;
        private CText mAlliance;
        private GameObject mAllianceObj;
        private CText mYesterday;
        private CText mBeforeYesterday;
        private CText mScore;
        private CImage mImgSelf;
        private CImage mImage;
        private CButton mHeadBtn;

        /// <summary>
        /// Resolves each widget by its path under the cell. Fields may be left null, and SetData
        /// and Destroy both allow for that.
        /// </summary>
        public override void Init()
        {
            mImgSelf = GetChild<CImage>("imgSelf");
            mRankText = GetChild<CText>("Rank/Text");
            mStateImage = GetChild<CImage>("State");
            mStateText = GetChild<CText>("State/Text");
            mPlayerName = GetChild<CText>("Name/Text");
            mAlliance = GetChild<CText>("Alliance/Text");
            mAllianceObj = GetChild("Alliance");
            mYesterday = GetChild<CText>("MilitaryExploits/txtYesterday");
            mBeforeYesterday = GetChild<CText>("MilitaryExploits/txtBeforeYesterday");
            mScore = GetChild<CText>("Score/txtScore");
            mImage = GetChild<CImage>("Head/HeadMask/Hero");
            mHeadBtn = GetChild<CButton>("Head");

            if (mHeadBtn != null)
            {
                // This listener is paired with the RemoveListener in Destroy, so Init and Destroy
                // must run in matching pairs to keep exactly one registration.
                mHeadBtn.onClick.AddListener(HeadBtnClick);
            }
        }

        public override void SetData(object value)
        {
            // The value goes to the base before anything else, because HeadBtnClick reads the row
            // back through GetData instead of from a field here.
            base.SetData(value);
            var data = value as ArenaPlayerData;
            // A value that is not an ArenaPlayerData changes nothing, so the widgets keep showing
            // whatever they held before.
            if (data != null)
            {
                if (mRankText != null)
                {
                    mRankText.text = data.Rank.ToString();
                }

                // The sign of DeltaRank picks the arrow. A positive delta shows the up sprite and
                // formats BattleArenaPanel001 with the delta. A negative delta shows the down
                // sprite and formats BattleArenaPanel002 with the absolute value, so -3 is shown
                // as 3.
                if (data.DeltaRank > 0)
                {
                    if (mStateImage != null)
                    {
                        mStateImage.gameObject.SetActive(true);
                        mStateImage.ChangeSprite("UI_BattleArena_Up");
                    }
                    if (mStateText != null)
                    {
                        mStateText.text = API.Text.GetUIString("BattleArenaPanel001", data.DeltaRank);
                    }
                }
                else if (data.DeltaRank < 0)
                {
                    if (mStateImage != null)
                    {
                        mStateImage.gameObject.SetActive(true);
                        mStateImage.ChangeSprite("UI_BattleArena_Down");
                    }

                    if (mStateText != null)
                    {
                        mStateText.text = API.Text.GetUIString("BattleArenaPanel002", Mathf.Abs(data.DeltaRank));
                    }
                }
                else
                {
                    if (mStateImage != null)
                    {
                        // State/Text is a child of State, so deactivating State also hides the old
                        // delta text still held in mStateText.
                        mStateImage.gameObject.SetActive(false);
                    }
                }

                if (mImage != null)
                {
                    API.UITools.SetPortrait(mImage, data.PhotoID);
                }

                if (mPlayerName != null)
                {
                    // When DType is the enum's default value, PlayerName is used as a UI string
                    // key and looked up. Any other type shows the name exactly as given.
                    if (data.DType == default(DataType))
                    {
                        mPlayerName.text = API.Text.GetUIString(data.PlayerName);
                    }
                    else
                    {
                        mPlayerName.text = data.PlayerName;
                    }
                }

                if (mAlliance != null)
                {
                    mAlliance.text = data.GuildName;
                }

                if (mAllianceObj != null)
                {
                    // The whole alliance frame is hidden when GuildName is null or empty, not just
                    // its label.
                    if (!string.IsNullOrEmpty(data.GuildName))
                    {
                        mAllianceObj.gameObject.SetActive(true);
                    }
                    else
                    {
                        mAllianceObj.gameObject.SetActive(false);
                    }
                }

                if (mYesterday != null)
                {
                    mYesterday.text = API.Text.GetUIString("UI_BattleArena_08", data.YestodayWinNum);
                }

                if (mBeforeYesterday != null)
                {
                    mBeforeYesterday.text = API.Text.GetUIString("UI_BattleArena_09", data.BeforeYestodayWinNum);
                }

                if (mScore != null)
                {
                    mScore.text = data.Score.ToString();
                }

                if (mImgSelf != null)
                {
                    // Shows the highlight only on the row flagged with BSelf.
                    mImgSelf.gameObject.SetActive(data.BSelf);
                }
            }
        }

        public override void Destroy()
        {
            mImage = null;
            mAllianceObj = null;
            mImgSelf = null;
            mRankText = null;
            mStateImage = null;
            mStateText = null;
            mPlayerName = null;
            mAlliance = null;
            mYesterday = null;
            mBeforeYesterday = null;
            mScore = null;

            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.RemoveListener(HeadBtnClick);
                mHeadBtn = null;
            }

            // Runs after the listener is detached and the fields are cleared, the reverse of Init.
            base.Destroy();
        }

        private void HeadBtnClick()
        {
            // Because the row is read from the base data, a click always acts on the object most
            // recently passed to SetData.
            var data = GetData() as ArenaPlayerData;
            if (data != null)
            {
                // Entries of any other DType ignore the click and raise no event.
                if (data.DType == DataType.PLAYER)//如果是玩家才可点击
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddString(data.PlayerName);
                    varStore.AddInt(data.PhotoID);
                    BubbleEvent evt = new BubbleEvent(BattleArenaScrollItemHeadClickEvent, varStore);
                    DispatchEvent(evt);
                }
            }
        }
    }
}
