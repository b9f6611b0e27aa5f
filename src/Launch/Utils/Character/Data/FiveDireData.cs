/*
 * Character data holding one DirectionAnimations per facing, with clips looked up first by facing
 * and then by name.
 */
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    public class FiveDireData : CharacterData
    {
        [SerializeField]
        DirectionAnimations[] directions;

        public FiveDireData()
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
        /// The first entry tagged with direction decides: if it lacks name, the result is null even
        /// when a later entry has that name. The result is also null when no entry matches.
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
