/*
 * Renders one research-type entry from a DResourceSearchInfo in a scrolling list and reports
 * clicks on it. Init looks up the child widgets and hooks the button. SetData fills the highlight,
 * icon and name. Destroy unhooks the button before releasing the references.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ResearchScrollItem : ScrollCellBase{

        /// <summary>
        /// Bubbled with one int, the cell's index; no data object is attached.
        /// </summary>
        public const int ResearchScrollItemOnClickEvent = 20001;

        Button ObjBtn;
        GameObject mImgSelf;
        CRawImage mIcon;
        CText mName;

        public override void Init()
        {
            //Get
            ObjBtn = GetChild<Button>("BtnType");
            if (ObjBtn != null)
            {
                ObjBtn.onClick.AddListener(OnClickBtn);
            }
            mImgSelf = GetChild("BtnType/imgSelected");
            mIcon = GetChild<CRawImage>("BtnType/icon");
            mName = GetChild<CText>("BtnType/Text");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            DResourceSearchInfo data = value as DResourceSearchInfo;
            if (data != null)
            {
                if (mImgSelf != null)
                {
                    // The highlight follows the base class's Selected flag, and it is only updated
                    // when the value is a DResourceSearchInfo.
                    mImgSelf.gameObject.SetActive(Selected);
                }

                if (mIcon != null)
                {
                    API.UITools.SetRawImage(mIcon, ResourceDefine.ResourceResearchPath, data.Icon, "default", false);
                }

                if (mName != null)
                {
                    // The display name comes from the UI string table, under a key built from
                    // "Res_" followed by the entry's ResType.
                    mName.text = API.Text.GetUIString(API.StringHelper.StringBuilder("Res_", data.ResType));
                }

            }
        }

        public override void Destroy()
        {
            if (ObjBtn != null)
            {
                ObjBtn.onClick.RemoveListener(OnClickBtn);
                ObjBtn = null;
            }

            mImgSelf = null;
            mIcon = null;
            mName = null;

            base.Destroy();
        }

        void OnClickBtn()
        {
            DResourceSearchInfo data = GetData() as DResourceSearchInfo;
            // A click on a cell whose data is not a DResourceSearchInfo sends nothing.
            if (data != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(index);
                BubbleEvent bubbleEvent = new BubbleEvent(ResearchScrollItemOnClickEvent, store);
                DispatchEvent(bubbleEvent);
            }
        }
    }
}
