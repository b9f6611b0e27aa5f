/*
 * Holds what the world map needs to show one army's fight: map position and previous world
 * position, soldier types, boat and march styles and levels, the effect to play and the fight
 * result. Identity is the army id alone, so states with the same armyId compare equal and hash
 * alike whatever their other fields hold.
 */
using Civilization.Launch.Define;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class WorldFightState
    {
        public string armyId;
        public GameDefine.SoldierType[] soldierTypes;
        public ShowEffectType effectType;
        public FightResultType fightResult;
        public int x;
        public int y;
        public Vector3 prevPos;
        public int boatStyle;
        public int boatLv;
        public int marchStyle;
        public int marchLv;
        public bool bEuroStyle;

        public WorldFightState()
        {
        }

        /// <summary>
        /// Null or any other type gives false; two states whose armyId are both null compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            WorldFightState state = obj as WorldFightState;
            return state != null && state.armyId == armyId;
        }

        /// <summary>
        /// The hash comes from armyId, so two states that compare equal land in the same hash
        /// bucket of a set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return armyId != null ? armyId.GetHashCode() : 0;
        }

        /// <summary>
        /// Adds nothing to the default ToString, which gives the type name.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        public enum ShowEffectType
        {
            None = 0,
            Draw = 1,
            EndDraw = 2,
            Win = 3,
            Failure = 4,
        }
    }
}
