using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One channel toggle of the chat panel. Its toggle carries the channel's index, so the
    /// channel list's toggle group reports which channel was switched on.
    /// </summary>
    public class ChatTypeCellItem : ScrollCellBase
    {
        private CToggle mToggle;
        private CText mName;
        private CText mAreaName;

        public override void Init()
        {
            mToggle = GetComponent<CToggle>();
            if (mToggle != null && mToggle.group == null)
            {
                mToggle.group = GetComponentInParent<CToggleGroup>();
            }
            mName = GetChild<CText>("Label");
            mAreaName = GetChild<CText>("AreaName");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            ChatTypeCellData data = value as ChatTypeCellData;
            if (data == null)
            {
                return;
            }
            if (mToggle != null)
            {
                mToggle.SetToogleIndex(data.index);
            }
            if (mName != null)
            {
                mName.text = data.strTypeName;
            }
            if (mAreaName != null)
            {
                mAreaName.gameObject.SetActive(!string.IsNullOrEmpty(data.strAreaName));
                mAreaName.text = data.strAreaName;
            }
        }
    }
}
