/*
 * Base for pooled UI effects that each wrap one GameObject. Create stores the object and its
 * RectTransform, and Active and Name read and write through to it. With no object bound they read
 * false or an empty string and ignore writes. Subclasses override Init, Play, Clear and
 * Position2D, and the default finish handler dispatches the finished event with no data.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class EffectBase : EventDispatcher
    {
        protected GameObject Prefab;
        protected RectTransform rectTransform;

        public EffectBase()
        {

        }

        /// <summary>
        /// Returns false when no object is bound, and a set is then ignored.
        /// </summary>
        public bool Active
        {
            get
            {
                if (Prefab != null)
                    return Prefab.activeSelf;
                else
                    return false;
            }

            set
            {
                if (Prefab != null)
                    Prefab.SetActive(value);
            }
        }

        /// <summary>
        /// The effect manager matches pooled effects by this name, so it must equal the source
        /// prefab's name.
        /// </summary>
        public string Name
        {
            get
            { 
                if (Prefab == null)
                    return string.Empty;
                else
                    return Prefab.name;
            }
            set
            {
                if (Prefab != null)
                    Prefab.name = value;
            }
        }

        public virtual void Create(GameObject prefab)
        {
            this.Prefab = prefab;
            if (prefab != null)
            {
                rectTransform = prefab.GetComponent<RectTransform>();
            }
        }

        public virtual void Init()
        {

        }

        public virtual void Play(VarStore varStore)
        {

        }

        virtual protected void OnPlayFinished()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, null));
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// This default only stores the value and moves nothing; subclasses override it to move the
        /// RectTransform.
        /// </summary>
        public virtual Vector2 Position2D{ get; set; }
    }
}
