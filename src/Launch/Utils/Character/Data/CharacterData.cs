/*
 * Holds the inspector settings shared by every character data type: how many facings the
 * controllers resolve, the minimum time between turns, whether left facings are mirrored, and
 * whether playback starts automatically. RequireComponent makes Unity add a SpriteAnimation next
 * to it.
 */
using UnityEngine;
using Civilization.Launch.Define;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Event;

namespace Civilization.Launch.Utils.Character.Data
{
    [RequireComponent(typeof(SpriteAnimation))]
    public class CharacterData : MonoBehaviour
    {

        /// <summary>
        /// Values for supportDirection; the controllers map 1 and 2 to two facings and 3 and 4 to
        /// four, while the meaning of 5 depends on the controller.
        /// </summary>
        public const int DIRECTION_1 = 1;

        public const int DIRECTION_2 = 2;

        public const int DIRECTION_3 = 3;

        public const int DIRECTION_4 = 4;

        public const int DIRECTION_5 = 5;

        public const int DIRECTION_8 = 8;

        public const int DIRECTION_16 = 16;

        /// <summary>
        /// The seconds of real time that must pass between facing changes in the controllers'
        /// Play(Direction).
        /// </summary>
        [SerializeField]
        public float DireRate = 0.1f;

        [SerializeField]
        protected bool mMirror = true;

        [SerializeField]
        public int supportDirection = DIRECTION_2;

        [SerializeField]
        public bool autoPlay = true;

        [SerializeField]
        public bool ignoreTimeScale;

        protected float DireChangeLastTime;

        public EventDispatcher controller;


        public bool Mirror
        {
            get { return mMirror; }
        }


    }
}
