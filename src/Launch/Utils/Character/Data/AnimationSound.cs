using System;
using UnityEngine;

namespace Civilization.Launch.Utils.Character.Data
{
    /// <summary>
    /// Ties a sound to a frame of a named animation.
    /// </summary>
    [Serializable]
    public class AnimationSound
    {
        [SerializeField]
		/// <summary>
		/// 动画名称
		/// </summary>
        public string AnimationName;

        [SerializeField]
		/// <summary>
		/// 动画播放到此处触发的播放的声音
		/// </summary>
        public string SoundId;

        /// <summary>
        /// Frame index within the animation at which the sound fires.
        /// </summary>
        [SerializeField]
		/// <summary>
		/// 动画播放到此处
		/// </summary>
        public int Index;
    }
}
