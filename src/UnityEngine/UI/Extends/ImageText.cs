/*
 * Extends CText with atlas references and a click handler that reads the link markup from the
 * current text and raises onHrefClick with the link target and this component.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A text that shows emoji from an ImageAtlas among its characters and carries links written
    /// as &lt;a href=target&gt;label&lt;/a&gt;; a click on it reports the first link's target.
    /// </summary>
    [AddComponentMenu("UI/Extends/ImageText", 50)]
    public class ImageText : CText, IPointerClickHandler
    {
        [Serializable]
        public class HrefClickEvent : UnityEvent<string, ImageText> { }

        /// <summary>
        /// Group 1 is the target: everything after href= up to the first '&gt;' or whitespace,
        /// quotes included; e.g. &lt;a href=item_5&gt;sword&lt;/a&gt; gives item_5. Singleline lets
        /// the label span lines, and the one instance is shared by all components.
        /// </summary>
        private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

        [SerializeField]
        private ImageAtlas m_ImageAtlas;
        [SerializeField]
        private FontAtlas m_FontAtlas;

        /// <summary>
        /// Private without SerializeField, so it is not serialized and listeners can only be added
        /// from code.
        /// </summary>
        private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

        public ImageAtlas imageAtlas
        {
            get { return m_ImageAtlas; }
            set { m_ImageAtlas = value; }
        }

        public FontAtlas FontAtlas
        {
            get { return m_FontAtlas; }
            set
            {
                m_FontAtlas = value;
                // A null atlas or one without a font leaves the current font unchanged.
                if (value != null && value.font != null)
                {
                    font = value.font;
                }
            }
        }

        public HrefClickEvent onHrefClick
        {
            get { return m_OnHrefClick; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Where the click lands is not checked: any click on the text reports the first link,
            // and a text without links raises nothing.
            Match match = s_HrefRegex.Match(text ?? string.Empty);
            if (match.Success)
            {
                m_OnHrefClick.Invoke(match.Groups[1].Value, this);
            }
        }
    }
}
