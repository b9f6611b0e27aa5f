/*
 * A scroll cell that displays one selectable nation colour. SetData paints the swatch, names the
 * GameObject after the colour id and disables the button for a colour already in use. A click
 * passes the colour to AllianceBuildNationService, but only while that service's state is running.
 * Otherwise the click does nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 颜色选择条目
    /// </summary>
    public class ColorCell : ScrollCellBase
    {
        public AllianceBuildNationService.NationColorData mClrData;
        CButton itemBtn;
        CImage image;

        public ColorCell() : base()
        {
        }

        public override void Init()
        {
            image = GetChild<CImage>("Image");
            itemBtn = GetComponent<CButton>();
            itemBtn.onClick.AddListener(OnClick);
        }

        public override void Destroy()
        {
            itemBtn.onClick.RemoveListener(OnClick);
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            mClrData = value as AllianceBuildNationService.NationColorData;
            // Naming the object after the id makes each colour cell identifiable in the hierarchy,
            // for example "3".
            gameObject.name = mClrData.id.ToString();
            image.color = mClrData.clr;
            // A used colour leaves the cell visible but not clickable.
            itemBtn.interactable = !mClrData.used;
        }

        void OnClick()
        {
            if (API.UIService.StateRunning<AllianceBuildNationService>())
            {
                var serBuildNation = API.UIService.Get<AllianceBuildNationService>();
                serBuildNation.ChoseNationClr(mClrData);
            }
        }
    }
}
