/*
 * Holds one named sprite clip with its per-frame data and playback settings, serialized so it can
 * be edited in the inspector; RandomIndex can pick a random starting frame.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    [Serializable]
    public class CharacterAnimation
    {
        [SerializeField]
        public string Name;

        [SerializeField]
        public Sprite[] Sprites;

        [SerializeField]
        public Vector4[] spriteBorder;

        [SerializeField]
        public Vector2[] spritePivot;


        /// <summary>
        /// every frame's rect
        /// </summary>
        [SerializeField]
        public Rect[] spriteRect;

        [SerializeField]
        public int framerate = 20;

        [SerializeField]
        public bool loop = true;

        [SerializeField]
        public bool keyEvent = false;

        [SerializeField]
        public int keyIndex = -1;

        [SerializeField]
        public string keyValue = String.Empty;

        [SerializeField]
        public bool randomIndex;

        /// <summary>
        /// Hidden from the inspector; it stays at 0 unless RandomIndex overwrites it.
        /// </summary>
        [HideInInspector]
        public int defaultFrameIndex = 0;

        /// <summary>
        /// Leaves defaultFrameIndex unchanged unless randomIndex is set;
        /// DirectionAnimations.RandomIndex calls this for each clip.
        /// </summary>
        public void RandomIndex()
        {
            if (randomIndex)
            {
                defaultFrameIndex = UnityEngine.Random.Range(0, Sprites.Length - 1);
            }
        }
    }

}
