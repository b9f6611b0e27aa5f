/*
 * Character data with clips grouped by facing but no sound table; SingleDirNpcController reads it.
 */
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    public class SingleDireData : CharacterData
    {
        [SerializeField]
        DirectionAnimations[] directions;

        public SingleDireData()
        {
        }

        /// <summary>
        /// Called from SingleDirNpcController.Init; each clip with randomIndex set gets a random
        /// start frame.
        /// </summary>
        public void RandomIndex()
        {
            if (directions != null)
            {
                for (var i = 0; i < directions.Length; i++)
                {
                    directions[i].RandomIndex();
                }
            }
        }

        /// <summary>
        /// The first entry tagged with direction decides; the result is null when none matches or
        /// that entry lacks name.
        /// </summary>
        public CharacterAnimation GetAnimation(string name, GameDefine.Direction direction)
        {
            foreach (var p in directions)
            {
                if (p.direction == direction)
                {
                    return p.GetAnimation(name);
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
