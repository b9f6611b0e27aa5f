/*
 * Scroll cell for one selectable country: it sizes itself from the screen's aspect ratio and the
 * number of countries, picks a background image variant, and tints its images by open and
 * selection state. SetData stores the CountryOpenData and runs the layout. Init also subscribes to
 * Reserved_Message_Define_9 so the same layout reruns when that event fires, and Destroy removes
 * that subscription together with the button listener. Pressing the confirm button bubbles
 * JoinCountryScrollCellConfirmEvent, carrying the cell's index and data, to the owning list.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Event;
    using Civilization.Launch.Event;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class JoinCountryScrollCell : ScrollCellBase
    {
        private Civilization.GameLogic.UI.CountryOpenData mCountryOpenData;
        private CRawImage mBgImage;
        private CRawImage mName;
        private GameObject mChoosed;
        private CButton mConfirmBtn;
        private RectTransform mthisRectTrans;
        /// <summary>
        /// Bubble event id sent by the confirm button; listeners read an int index first and then
        /// the cell's data object.
        /// </summary>
        public const int JoinCountryScrollCellConfirmEvent = 20001;

        public override void Destroy()
        {
            if (this.mConfirmBtn != null)
            {
                this.mConfirmBtn.onClick.RemoveListener(new UnityAction(this.OnClickConfirmBtn));
                this.mConfirmBtn = null;
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, new OnEventDelegate(this.OnScreenChanged));
            base.Destroy();
        }

        public override void Init()
        {
            this.mBgImage = this.GetChild<CRawImage>("BgImage");
            this.mName = this.GetChild<CRawImage>("Name");
            this.mChoosed = base.GetChild("Choosed");
            this.mConfirmBtn = this.GetChild<CButton>("CButton");
            if (this.mConfirmBtn != null)
            {
                this.mConfirmBtn.onClick.AddListener(new UnityAction(this.OnClickConfirmBtn));
            }
            this.mthisRectTrans = base.GetComponent<RectTransform>();
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, new OnEventDelegate(this.OnScreenChanged));
        }

        private void OnClickConfirmBtn()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(base.index);
            varStore.AddObject(base.GetData());
            BubbleEvent confirmEvent = new BubbleEvent(JoinCountryScrollCellConfirmEvent, varStore);
            base.DispatchEvent(confirmEvent);
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            this.RefreshItemSize();
        }

        /// <summary>
        /// Does nothing until CountryOpenData has been set.
        /// </summary>
        private void RefreshItemSize()
        {
            if (this.mCountryOpenData != null)
            {
                float screenRatio = ((float) Screen.width) / ((float) Screen.height);
                // The row width is the aspect ratio times 720, with 1280 as the minimum, since the
                // clamp's upper bound is the value itself. A 2400x1080 screen gives about 2.22 *
                // 720 = 1600, so four countries make each cell 400 wide; a 16:9 screen gives
                // exactly 1280. A CountryCount of zero makes the cell width infinite under float
                // division.
                float totalWidth = (((float) Screen.width) / ((float) Screen.height)) * 720f;
                totalWidth = Mathf.Clamp(totalWidth, 1280f, totalWidth);
                float cellWidth = totalWidth / ((float) this.mCountryOpenData.CountryCount);
                if (this.mthisRectTrans != null)
                {
                    this.mthisRectTrans.sizeDelta = new Vector2(cellWidth, this.mthisRectTrans.sizeDelta.y);
                }
                if (this.mCountryOpenData != null)
                {
                    if (this.mBgImage != null)
                    {
                        string filePath = string.Empty;
                        // Variant 2 of the background is used when more than two countries share
                        // the row and the screen is no wider than 3:1; otherwise variant 1. The
                        // digit is appended to BgImageStr to form the file name.
                        if ((this.mCountryOpenData.CountryCount > 2) && (screenRatio <= 3f))
                        {
                            filePath = API.StringHelper.StringBuilder(new object[] { this.mCountryOpenData.BgImageStr, "2" });
                        }
                        else
                        {
                            filePath = API.StringHelper.StringBuilder(new object[] { this.mCountryOpenData.BgImageStr, "1" });
                        }
                        API.UITools.SetRawImage(this.mBgImage, ResourceDefine.ChinaActivityTexPath, filePath, "default", false, null);
                        if (this.mCountryOpenData.BeOpen)
                        {
                            this.mBgImage.color = Color.white;
                        }
                        else
                        {
                            this.mBgImage.color = Color.gray;
                        }
                    }
                    if (this.mName != null)
                    {
                        API.UITools.SetRawImage(this.mName, ResourceDefine.LanguageTexPath, this.mCountryOpenData.Name, "default", true, null);
                        if (this.mCountryOpenData.BeOpen)
                        {
                            this.mName.color = Color.white;
                        }
                        else
                        {
                            this.mName.color = Color.gray;
                        }
                    }
                    // Runs after the open/closed tint above, so this decides the background's
                    // final colour: white when the cell is selected or selection tinting is off,
                    // light grey otherwise. The name image keeps its open/closed tint.
                    if (this.mBgImage != null)
                    {
                        if (base.Selected || !this.mCountryOpenData.EnableSelectChangeState)
                        {
                            this.mBgImage.color = Color.white;
                        }
                        else
                        {
                            this.mBgImage.color = new Color(0.8f, 0.8f, 0.8f, 1f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A value that is not CountryOpenData leaves the field null, and the layout then does
        /// nothing, keeping the previous visuals. The selection tint reads base.Selected at this
        /// moment, so it only changes when data is set again or the resize event fires.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            this.mCountryOpenData = value as Civilization.GameLogic.UI.CountryOpenData;
            this.RefreshItemSize();
        }
    }
}
