/*
 * Abstract base for the loaders, which LoaderQueue runs one after another. Load only records the
 * path in AssetPath. Start, UnLoad and Data do nothing here, so subclasses replace them. Destroy
 * calls UnLoad before the dispatcher's own teardown.
 */
using Civilization.Launch.Event;

namespace Civilization.GameLogic.LoadUtils
{
    /// <summary>
    /// 加载器base
    /// </summary>
    public abstract class BaseLoader : EventDispatcher, Civilization.GameLogic.Utils.ILoader
    {
        protected BaseLoader() { }

        #region get
        public virtual object Data
        {
            get { return null; }
        }

        public virtual string AssetPath
        {
            get;
            private set;
        }
        #endregion

        #region public fun

        public virtual void Load(string url)
        {
            AssetPath = url;
        }

        public virtual void UnLoad()
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Every subclass multiplies the progress it reports by this. It stays 0 until a subclass
        /// or caller sets it, and then the reported progress is 0 as well.
        /// </summary>
        public virtual float weight
        {
            get;
            set;
        }

        public override void Destroy()
        {
            UnLoad();
            base.Destroy();
        }
        #endregion
    }
}
