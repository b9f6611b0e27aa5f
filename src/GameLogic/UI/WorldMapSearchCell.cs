/*
 * A scroll-list cell that shows one map search result, with its name and position, and reports
 * clicks on either part. Init looks up the child widgets and hooks the optional buttons. SetData
 * stores the result and fills the texts. Each click packs the stored result and this cell's index
 * into a VarStore and dispatches a UIEvent. Destroy unhooks the listeners, so Init must run before
 * SetData or any click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using MapSearchData = Civilization.GameLogic.Tools.MapTools.MapSearchData;
namespace Civilization.GameLogic.UI
{
    public class WorldMapSearchCell : ScrollCellBase
    {
        /// <summary>
        /// Event ids that tell listeners whether the position or the name was clicked.
        /// </summary>
        public const int ON_CLICK_POS = 12345;

        public const int ON_CLICK_NAME = 12346;
        RectTransform thisRectTrans;
        GameObject mSelectedGo;
        CText mNameTxt;
        CText mPosTxt;
        Button mPosBtn;
        Button mNameBtn;
        MapSearchData mSearchData;

        public override void Init()
        {
            thisRectTrans = GetComponent<RectTransform>();
            mNameTxt = GetChild<CText>("Name");
            mPosTxt = GetChild<CText>("PosTxt");
            mSelectedGo = GetChild("Selected");
            // The position button sits on the same child as the position text, so the text itself
            // is what gets clicked.
            mPosBtn = GetChild<Button>("PosTxt");
            if (mPosBtn != null)
            {
                mPosBtn.onClick.AddListener(OnClickPos);
            }
            mNameBtn = GetChild<Button>("Name");
            if (mNameBtn != null)
            {
                mNameBtn.onClick.AddListener(OnClickName);
            }

        }


        private void OnClickPos()
        {
            VarStore var = VarStore.CreateVarStore();
            // The payload order is the result object, then the int index, and receivers must read
            // it back in that order.
            var.AddObject(mSearchData);
            var.AddInt(this.index);
            DispatchEvent(new UIEvent(ON_CLICK_POS, var));
        }

        private void OnClickName()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mSearchData);
            var.AddInt(index);
            DispatchEvent(new UIEvent(ON_CLICK_NAME, var));
        }


        public override void SetData(object value)
        {
            base.SetData(value);

            // If the value is not a MapSearchData, the method returns before touching any widget,
            // so the texts keep what they showed before.
            mSearchData = value as MapSearchData;
            if (mSearchData == null)
            {
                return;
            }
            if (mSelectedGo != null)
            {
                // Shows the highlight only while the base cell reports this row as selected.
                mSelectedGo.SetActive(this.Selected);
            }
            if (mPosTxt != null)
            {
                // The raw position number, for example 37 as "37", is passed with a UI string key
                // to get the displayed text.
                mPosTxt.text = API.Text.GetUIString("StaticsFontColorGreen", mSearchData.nPos.ToString());
            }
            if (mNameTxt.text != null)
            {
                mNameTxt.text = mSearchData.strName;
            }

        }

        public override void Destroy()
        {
            if (mPosBtn != null)
            {
                mPosBtn.onClick.RemoveListener(OnClickPos);
                // Clearing the field makes a second Destroy call skip the removal.
                mPosBtn = null;
            }
            if (mNameBtn != null)
            {
                mNameBtn.onClick.RemoveListener(OnClickName);
                mNameBtn = null;
            }
            base.Destroy();
        }

    }
}
