/*
 * Holds the clips for one facing: a direction tag plus a list of CharacterAnimation looked up by
 * name. The data classes keep an array of these and pick the entry whose tag matches.
 */
using System;
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    [Serializable]
    public class DirectionAnimations
    {
        /// <summary>
        /// 方向
        /// </summary>
        [HideInInspector]
        [SerializeField]
        protected GameDefine.Direction mDirection;


        public GameDefine.Direction direction
        {
            get { return mDirection; }
        }

        /// <summary>
        /// 动画列表
        /// </summary>
        [SerializeField]
        protected CharacterAnimation[] Animations;


        /// <summary>
        /// Scans the list for an exact, case-sensitive name match; the first match wins, and null
        /// is returned when the list is missing or nothing matches.
        /// </summary>
        public CharacterAnimation GetAnimation(string animationName)
        {
            if (Animations != null)
            {
                for (int i = 0; i < Animations.Length; i++)
                {
                    if (Animations[i].Name == animationName)
                    {
                        return Animations[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Passes the call to each clip, and each one decides from its own randomIndex flag.
        /// </summary>
        public void RandomIndex()
        {
            if (Animations != null)
            {
                for (var i = 0; i < Animations.Length; i++)
                {
                    Animations[i].RandomIndex();
                }
            }
        }
    }
}
