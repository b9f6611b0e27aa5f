/*
 * Text version of the floating message. Init can rerun Start and Rest, takes its string from slot
 * 0 of the VarStore, sizes the rect to the text and then calls Beigin. Index changes tween the
 * item's position and scale to fixed slot offsets over 0.2 seconds. Both Finish and Rest blank the
 * text.
 */
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.Lanuch.SystemText
{
    public class SystemTextItem : SystemBaseItem
    {
        private CText text;
        private RectTransform rectRansform;
        public float HorizontalSpace = 60f;

        public float ItemHeight = 48f;

        public override SystemType GetSystemType()
        {
            return SystemType.Text;
        }


        /// <summary>
        /// With AutoRest on, calling Start here fetches text and rectRansform even before Unity
        /// runs Start. Rest then clears callbacks, so an OnBeigin assigned before Init will not
        /// fire.
        /// </summary>
        public override void Init(VarStore varStore)
        {
            if (AutoRest)
            {
                this.Start();
                this.Rest();
            }

            if (varStore != null)
            {
                this.Content = varStore.GetString(0);

                if (text != null)
                {
                    text.text = Content;

                    // The width is the text's preferred width plus HorizontalSpace on each side.
                    // The height starts at one ItemHeight.
                    var preferWidth = text.preferredWidth + HorizontalSpace * 2;
                    var preferHeight = ItemHeight;

                    // The reference width is 1280 at 16:9 or narrower and grows with wider
                    // screens. For example, 2560x1080 gives ca ≈ 2.370 and wd ≈ 1706.7.
                    var ca = (float)Screen.width / Screen.height;
                    var ra = 16f / 9f;
                    var wd = 1280f;

                    if (ca <= ra)
                    {
                        wd = 1280f;
                    }
                    else
                    {
                        wd = (ca / ra) * 1280f;
                    }

                    // When 1.25 times the width exceeds wd, the width is capped and the height
                    // grows in proportion. For example, width 1200 with wd 1280 gives 1500 > 1280,
                    // so the height becomes 48 + (220 / 1280) * 48 = 56.25 and the width becomes
                    // 1024.
                    if (preferWidth * 1.25f > wd)
                    {
                        preferHeight += ((preferWidth * 1.25f - wd) / wd) * ItemHeight;
                        preferWidth = wd / 1.25f;
                    }

                    this.rectRansform.sizeDelta = new Vector2(preferWidth, preferHeight);
                }
            }

            this.Beigin();
        }

        public override void Rest()
        {
            base.Rest();

            if (text != null)
            {
                text.text = string.Empty;
            }
        }

        protected override void OnIndexChange()
        {
            float scale = 1.0f;
            float movingY = 0f;

            // Base runs first. For slot 3 it calls Finish, which sets index to -1, so the switch
            // below reads -1 and tweens to scale 0 at the origin.
            base.OnIndexChange();
            // Slot targets are: -1 gives scale 0 at y 0, 0 gives 1.2 at y 0, 1 gives 1.0 at y 54,
            // 2 gives 0.9 at y 102, and 3 gives 0.8 at y 145.
            switch (Index)
            {
                case -1:
                    scale = 0f;
                    movingY = 0;
                    this.Tween(new Vector3(0, movingY, 0), scale);
                    break;
                case 0:
                    scale += 0.2f;
                    movingY = 0;
                    this.Tween(new Vector3(0, movingY, 0), scale);
                    break;
                case 1:
                    movingY += 54f;
                    this.Tween(new Vector3(0, movingY, 0), scale);
                    break;
                case 2:
                    scale -= 0.1f;
                    movingY += 102f;
                    this.Tween(new Vector3(0, movingY, 0), scale);
                    break;
                case 3:
                    scale -= 0.2f;
                    movingY += 145f;
                    this.Tween(new Vector3(0, movingY, 0), scale);
                    break;
                default:
                    scale = 0f;
                    movingY = 0f;
                    transform.localPosition = new Vector3(0, 0, 0);
                    break;
            }
        }

        /// <summary>
        /// Position and scale tweens start together and both last 0.2 seconds.
        /// </summary>
        private void Tween(Vector3 newPos, float scale)
        {
            TweenPosition.Begin(this.gameObject, 0.2f, newPos);
            TweenScale.Begin(this.gameObject, 0.2f, Vector3.one * scale);
        }

        protected override void Finish()
        {
            if (text != null)
            {
                text.text = string.Empty;
            }

            base.Finish();
        }

        protected override void Start()
        {
            base.Start();
            // Expects a child named "Text" carrying a CText.
            this.text = transform.Find("Text").GetComponent<CText>();
            this.rectRansform = transform.GetComponent<RectTransform>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.text = null;
        }
    }
}
