/*
 * Shows one ActivityInfo as a row of a looping scroll list and reports clicks on it. Init binds
 * the children under "BtnActivity" and hooks the button. SetData paints the selection marker,
 * icon, name and badge. A click wraps the cell's data in a VarStore and dispatches
 * ClickActivityItem, which BillboardPanel listens for on its scroll rect.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Define;
using static Civilization.Launch.Utils.Config;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ActivityCellItem : ScrollCellBase
    {
        public const int ClickActivityItem = 10001;

        GameObject mSelect;
        CImage mIcon;
        CText mName;
        GameObject mNew;
        CButton mButton;
        public override void Init()
        {
            mSelect = GetChild("BtnActivity/imgSelected");
            mIcon = GetChild<CImage>("BtnActivity/imgTextBg");
            mName = GetChild<CText>("BtnActivity/Text");
            mNew = GetChild("BtnActivity/New");
            mButton = GetChild<CButton>("BtnActivity");
            mButton.onClick.AddListener(OnClickItem);
        }
        void OnClickItem()
        {
            // Reads the stored data rather than a cached field; if that data is not an
            // ActivityInfo, no event is sent.
            ActivityInfo info = GetData() as ActivityInfo;
            if (info != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(info);
                DispatchEvent(new UIEvent(ClickActivityItem, store));
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            ActivityInfo info = value as ActivityInfo;
            if (info != null)
            {
                mSelect.SetActive(info.Select);
                mIcon.ChangeSprite(info.Icon);
                mName.text = info.Name;
                // The badge is cleared first so a later SetData for an entry that is read or not
                // new hides a badge shown earlier. It shows only when IsNew is true and IsRead is
                // false.
                mNew.SetActive(false);
                if (info.IsNew && !info.IsRead)
                {
                    mNew.SetActive(true);
                }
            }
        }
        public override void Destroy()
        {
            mSelect = null;
            mIcon = null;
            mName = null;
            mNew = null;
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickItem);
                mButton = null;
            }
        }

    }
}
