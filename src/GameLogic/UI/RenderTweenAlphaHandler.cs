/*
 * Extends UITweenAlphaHandler so the tweened alpha also fades every SpriteRenderer under this
 * object, caching them on enable or on the first set.
 */
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class RenderTweenAlphaHandler : UITweenAlphaHandler
    {
        protected SpriteRenderer[] mSpriteRenderArr = null;

        public override float alpha
        {
            get
            {
                return base.alpha;
            }
            set
            {
                base.alpha = value;
                // The renderers are looked up lazily in case alpha is set before OnEnable runs.
                if (null == mSpriteRenderArr)
                {
                    Cache();
                }
                if (null != mSpriteRenderArr)
                {
                    Color color = Color.white;
                    for (int i = 0; i < mSpriteRenderArr.Length; ++i)
                    {
                        // Only the alpha channel changes; each renderer keeps its own RGB, and
                        // destroyed entries are skipped.
                        if (null == mSpriteRenderArr[i]) continue;
                        color = mSpriteRenderArr[i].color;
                        color.a = value;
                        mSpriteRenderArr[i].color = color;
                    }
                }
            }
        }

        public override bool Cache()
        {
            // By default, GetComponentsInChildren covers this object and its active children, so
            // renderers added later are found at the next OnEnable.
            mSpriteRenderArr = GetComponentsInChildren<SpriteRenderer>();
            return true;
        }

        public void OnEnable()
        {
            Cache();
        }

        public void OnDisable()
        {
        }
    }
}
