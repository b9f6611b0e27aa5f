/*
 * Fills one row of the declare-war condition list from a DeclaCondData. Init caches the child
 * texts and image. SetData then writes the description, resizes the row to fit it, shows the
 * success image only when the condition holds, and picks the status text key by the same flag.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.GameLogic.Define;
    using UnityEngine;
    using UnityEngine.UI.Extends;

    public class DeclaCondCell : ScrollCellBase
    {
        private CText successTxt;
        private CText condDesc;
        private CImage imgSuccess;
        private DeclaCondData mData;

        public override void Destroy()
        {
            this.condDesc = null;
            this.condDesc = null;
            this.mData = null;
            this.successTxt = null;
        }

        public override void Init()
        {
            this.successTxt = base.GetChild<CText>("txtSuccess");
            this.condDesc = base.GetChild<CText>("Text");
            this.imgSuccess = base.GetChild<CImage>("imgSuccess");
        }

        public override void SetData(object value)
        {
            // A value that is not a DeclaCondData leaves the row exactly as it was.
            this.mData = value as DeclaCondData;
            if (this.mData != null)
            {
                base.gameObject.SetActive(true);
                if (this.condDesc != null)
                {
                    this.condDesc.text = this.mData.desc;
                    RectTransform component = base.GetComponent<RectTransform>();
                    if (component != null)
                    {
                        // Height is the text's preferred height plus 31, so a description 40 units
                        // tall gives a 71-unit row; the width is kept.
                        component.sizeDelta = new Vector2(component.sizeDelta.x, 31f + this.condDesc.preferredHeight);
                    }
                }
                if (this.imgSuccess != null)
                {
                    this.imgSuccess.gameObject.SetActive(this.mData.cond);
                }
                if (this.successTxt != null)
                {
                    this.successTxt.text = this.mData.cond ? API.Text.GetUIString("AllianceNation007") : API.Text.GetUIString("AllianceNation008");
                }
            }
        }
    }
}
