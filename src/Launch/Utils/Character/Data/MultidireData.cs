/*
 * Character data with clips grouped by facing plus a table of sounds keyed by clip name;
 * ActorController and MultiDirNpcController read both when they load a clip.
 */
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    public class MultidireData : CharacterData
    {

        [SerializeField]
        DirectionAnimations[] directions;

        [SerializeField]
        AnimationSound[] sounds;

        public MultidireData()
        {

        }

        /// <summary>
        /// Called from MultiDirNpcController.Init; each clip with randomIndex set gets a random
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
        /// Returns the first sound whose AnimationName equals animation, or null when none matches.
        /// </summary>
        public AnimationSound GetSound(string animation)
        {
            for (var i = 0; i < sounds.Length; i++)
            {
                if (sounds[i].AnimationName == animation)
                {
                    return sounds[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The first entry tagged with direction decides; the result is null when no entry matches
        /// or that entry lacks name.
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
    }
}
