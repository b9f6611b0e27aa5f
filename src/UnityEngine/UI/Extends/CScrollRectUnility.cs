namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Lays out the cards of a CHorizontalCardLayoutGroup left to right: a card is full size in
    /// the middle of the view and shrinks towards the edges along the curve, so each card starts
    /// where the one before it (at its size) ends. x is a card's left edge in the content.
    /// </summary>
    public static class CScrollRectUnility
    {
        private const float MIN_SCALE = 0.8f;

        private static RectTransform sViewPort;
        private static AnimationCurve sCurve;
        private static Vector2 sItemSize;

        public static void Init(RectTransform viewPort, AnimationCurve curve, Vector2 itemSize)
        {
            sViewPort = viewPort;
            sCurve = curve;
            sItemSize = itemSize;
        }

        /// <summary>
        /// Where the card after one at x starts.
        /// </summary>
        public static float GetPosition(RectTransform card, float x)
        {
            return x + sItemSize.x * GetScale(card, x);
        }

        /// <summary>
        /// Puts the element's card at x at its size there, and returns where the next card starts.
        /// </summary>
        public static float SetPostion(Element element, float x)
        {
            RectTransform card = element.transform as RectTransform;
            float middle = GetMiddleness(card, x);
            float scale = Mathf.Lerp(MIN_SCALE, 1f, middle);
            card.anchoredPosition = new Vector2(x, card.anchoredPosition.y);
            card.localScale = new Vector3(scale, scale, 1f);
            element.depth = middle;
            return x + sItemSize.x * scale;
        }

        private static float GetScale(RectTransform card, float x)
        {
            return Mathf.Lerp(MIN_SCALE, 1f, GetMiddleness(card, x));
        }

        /// <summary>
        /// 1 for a card centred in the view, down to 0 for one half a view away or more.
        /// </summary>
        private static float GetMiddleness(RectTransform card, float x)
        {
            if (sViewPort == null)
            {
                return 1f;
            }
            RectTransform content = card != null ? card.parent as RectTransform : null;
            float contentX = content != null ? content.anchoredPosition.x : 0f;
            float halfView = sViewPort.rect.width / 2f;
            if (halfView <= 0f)
            {
                return 1f;
            }
            float distance = Mathf.Abs(x + contentX + sItemSize.x / 2f - halfView);
            float t = Mathf.Clamp01(1f - distance / halfView);
            return sCurve != null ? Mathf.Clamp01(sCurve.Evaluate(t)) : t;
        }
    }
}
