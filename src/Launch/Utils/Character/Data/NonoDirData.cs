/*
 * Character data with one flat clip list and no facings, used by NoDirController and
 * FlagController.
 */
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    public class NonoDirData : CharacterData
    {
        [SerializeField]
        protected CharacterAnimation[] Animations;

        public NonoDirData()
        {
        }


        /// <summary>
        /// Returns the first clip whose Name equals name exactly, or null.
        /// </summary>
        public CharacterAnimation GetAnimation(string name)
        {
            for (var i = 0; i < Animations.Length; i++)
            {
                if (Animations[i].Name == name)
                {
                    return Animations[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Always returns null, so clips from this data load without a sound.
        /// </summary>
        public AnimationSound GetSound(string animation)
        {
            return null;
        }
    }
}
