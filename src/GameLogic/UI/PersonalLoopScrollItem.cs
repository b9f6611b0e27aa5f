/*
 * Scroll-list cell that shows one personal leaderboard row from a PersonalRankInfoBase and reports
 * clicks to its parents. Init looks up child widgets by name and hooks up the background button.
 * SetData fills each widget it found, turning the encoded nobility value into a nobility config
 * name and choosing the manor figure by treasure mode. A click bubbles event 2001 carrying the
 * cell's data object, and Destroy removes the click listener.
 */
using Civilization.Launch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.UI
{
    public class PersonalLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id for the bubbled click; parent listeners match on this value.
        /// </summary>
        public const int ChoosePersonalLoopScrol_ChoosePersonal = 2001;

        NobilityConfSerializer _mNobilitySer;
        /// <summary>
        /// Fetched on the first nobility lookup and then reused for the life of the cell.
        /// </summary>
        NobilityConfSerializer mNobilitySer
        {
            get
            {
                if (_mNobilitySer == null)
                {
                    _mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();
                }
                return _mNobilitySer;
            }
        }

        CText mTextRankID;
        CText mTextName;
        CText mTextNobility;
        CText mTextLevel;
        CText mTextCity;
        CText mTextExploit;
        CText mTextManor;
        CText mTextTreasure;

        CImage mDiamondYear; //年钻
        CImage mDiamondLevel;//等级钻石或蓝钻

        Button mButton;

        /// <summary>
        /// Child names must match the cell's hierarchy; SetData null-checks each text and image
        /// before use.
        /// </summary>
        public override void Init()
        {
            mTextRankID = GetChild<CText>("RankID");
            mTextName = GetChild<CText>("name");
            mTextNobility = GetChild<CText>("nobility");
            mTextLevel = GetChild<CText>("level");
            mTextCity = GetChild<CText>("city");
            mTextExploit = GetChild<CText>("exploit");
            mTextManor = GetChild<CText>("manor");
            mTextTreasure = GetChild<CText>("treasure");

            mButton = GetChild<Button>("bg");
            // Paired with RemoveListener in Destroy so a reused or destroyed cell does not keep
            // the handler.
            mButton.onClick.AddListener(OnClick);

            mDiamondYear = GetChild<CImage>("DiamondYear");
            mDiamondLevel = GetChild<CImage>("Diamond");
        }

        void OnClick()
        {
            VarStore data = VarStore.CreateVarStore();
            // Carries the cell's current data object from GetData, so the handler can tell which
            // row was chosen.
            data.AddObject(GetData());
            BubbleEvent e = new BubbleEvent(ChoosePersonalLoopScrol_ChoosePersonal, data);
            DispatchEvent(e);
        }

        public override void Destroy()
        {
            base.Destroy();
            mTextRankID = null;
            mTextName = null;
            mTextNobility = null;
            mTextLevel = null;
            mTextCity = null;
            mTextExploit = null;
            mTextManor = null;
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClick);
                mButton = null;
            }
        }

        public override void SetData(object obj)
        {
            base.SetData(obj);
            // Objects of any other type return here, leaving the previous row's text in place.
            PersonalRankInfoBase rank = obj as PersonalRankInfoBase;
            if (rank == null)
                return;
            if (mTextRankID != null)
                mTextRankID.text = rank.nRankID.ToString();
            if (mTextName != null)
                mTextName.text = rank.strName;
            if (mTextNobility != null)
            {
                int nId = 0;
                // nRankNobility packs two titles per config entry: even values show Name for id
                // value/2, odd values show HonourName for id (value+1)/2. So 4 gives Name of id 2
                // and 5 gives HonourName of id 3. If no entry is found, the old text stays.
                if (rank.nRankNobility % 2 == 0 )
                {
                    nId = rank.nRankNobility / 2;
                    NobilityConfInfo info = mNobilitySer.GetNobilityInfoById(nId);
                    if (info != null)
                    {
                        mTextNobility.text = API.Text.GetUIString(info.Name);
                    }
                }
                else
                {
                    nId = (rank.nRankNobility + 1) / 2;
                    NobilityConfInfo info = mNobilitySer.GetNobilityInfoById(nId);
                    if (info != null)
                    {
                        mTextNobility.text = API.Text.GetUIString(info.HonourName);
                    }
                }
            }

            if (mTextLevel != null)
                mTextLevel.text = rank.nLevel.ToString();
            if (mTextCity != null)
                mTextCity.text = API.Tools.CurrencyToString(rank.nConquerScore, false);
            if (mTextExploit != null)
                mTextExploit.text = API.Tools.CurrencyToString(rank.nExploitCur, false);
            if (mTextManor != null)
            {
                // In the new treasure mode the manor column shows nTre_UnitScore instead of
                // nGridAmount.
                if (API.GameFunc.IsHaveNewTreasureModeWithCivilization())
                {
                    mTextManor.text = rank.nTre_UnitScore.ToString();
                }
                else
                {
                    mTextManor.text = rank.nGridAmount.ToString();
                }
            }
            if (mTextTreasure != null)
                mTextTreasure.text = rank.strPersonWealth;
            // The year badge shows only for year members, and only when the bQQ or bGM launch flag
            // is set.
            if (mDiamondYear != null)
                mDiamondYear.gameObject.SetActive(rank.nBJ_IsYear == 1 && (LaunchInfo.bQQ || LaunchInfo.bGM));
            if (mDiamondLevel != null)
            {
                // The branch below always overrides this, so the final visibility depends only on
                // whether type and level are both positive.
                mDiamondLevel.gameObject.SetActive(LaunchInfo.bQQ || LaunchInfo.bGM);
                if ((int)rank.nBJ_Type > 0 && rank.nBJ_Level > 0)
                {
                    mDiamondLevel.gameObject.SetActive(true);
                    // The icon sprite is picked from the diamond type and level together.
                    mDiamondLevel.ChangeSprite(API.UITools.GetBlueDiamondIcon(rank.nBJ_Type, rank.nBJ_Level));
                }
                else
                {
                    mDiamondLevel.gameObject.SetActive(false);
                }
            }
            
        }
    }
}
