namespace UnityEngine
{
    /// <summary>
    /// Takes the alpha that a UTweenAlpha on the same object sets, for objects whose alpha is not
    /// a CanvasGroup's or a graphic's; subclasses pass it on to what they draw.
    /// </summary>
    public class UITweenAlphaHandler : MonoBehaviour
    {
        private float mAlpha = 1f;

        public virtual float alpha
        {
            get { return mAlpha; }
            set { mAlpha = value; }
        }

        /// <summary>
        /// Finds again what the alpha is passed on to.
        /// </summary>
        public virtual bool Cache()
        {
            return true;
        }
    }
}
