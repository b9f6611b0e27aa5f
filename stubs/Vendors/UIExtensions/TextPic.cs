// Stand-in for TextPic of Unity UI Extensions (UnityEngine.UI.Extensions): a Text whose
// <a href=ID>label</a> tags are hyperlinks; a click on the text reports the link's ID through onHrefClick.
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class TextPic : Text, IPointerClickHandler
    {
        [Serializable]
        public class HrefClickEvent : UnityEvent<string> { }

        private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

        public string hyperlinkColor = "blue";

        public HrefClickEvent onHrefClick = new HrefClickEvent();

        /// <summary>
        /// With no text layout the click cannot be placed on a link, so it goes to the first link of
        /// the text; a text without links ignores it.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Match match = s_HrefRegex.Match(text ?? string.Empty);
            if (match.Success) onHrefClick.Invoke(match.Groups[1].Value);
        }
    }
}
