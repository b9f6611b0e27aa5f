/*
 * Shows which troop type a hero was given, using the store handed to OnShow, and closes through a
 * bubbled CLOSE event. OnStart finds the children and hooks both buttons to the same close
 * handler. OnShow reads store positions 0, 1 and 3; nothing reads position 2.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Tells the player a hero's troop type was replaced: the hero, the new troop type and its
    /// level (store: General, new troop type, the old type or slot, level). The buttons close it
    /// with InnerUIEvent.CLOSE.
    /// </summary>
    public class ConfirmChangeSoldierPanel : IPanel
    {
        private CText mHeroName;
        private CImage mSoldierIcon;
        private CText mLevel;
        private Button mSureBtn;
        private Button mCloseBtn;

        public ConfirmChangeSoldierPanel() : base("ConfirmChangeSoldierPanel", true)
        {
        }

        public override void OnStart()
        {
            mHeroName = GetChild<CText>("UIFrame/HeroName");
            mSoldierIcon = GetChild<CImage>("UIFrame/SoldierIcon");
            mLevel = GetChild<CText>("UIFrame/Level");
            mSureBtn = GetChild<Button>("UIFrame/SureBtn");
            mCloseBtn = GetChild<Button>("UIFrame/CloseBtn");
            if (mSureBtn != null)
            {
                mSureBtn.onClick.AddListener(OnClickClose);
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // With fewer than four entries no label is changed, so the labels keep what they
            // showed before.
            if (varStore == null || varStore.GetCount() < 4)
            {
                return;
            }
            General general = varStore.GetObject(0) as General;
            int soldierType = varStore.GetInt(1);
            int level = varStore.GetInt(3);
            if (mHeroName != null && general != null)
            {
                // The key is built from the suit id: suit 12 gives "HeroSuit_12", which
                // API.Text.GetNameString then looks up.
                mHeroName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
            }
            if (mSoldierIcon != null)
            {
                // The sprite name is built from the troop type: type 3 gives "SoldierType_3".
                mSoldierIcon.ChangeSprite(API.StringHelper.StringBuilder("SoldierType_", soldierType));
            }
            if (mLevel != null)
            {
                mLevel.text = level.ToString();
            }
        }

        private void OnClickClose()
        {
            // Both buttons come here. The panel does not hide itself; whoever listens for CLOSE
            // does that.
            DispatchEvent(new BubbleEvent((int)InnerUIEvent.CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(OnClickClose);
                mSureBtn = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            base.OnDestroy();
        }
    }
}
