/*
 * Flock variant of smaller birds. Random.Range(1,5) gives 1 to 4 birds, all sharing one size
 * between 0.3 and 0.6. The flock lives 250 seconds, keeps a 2000 spacing radius and drifts by
 * (0.004, 0.002) per update.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class WhiteBirds : BaseBirds
    {
        private const float MaxTimeline = 250f;
        private const float BirdsMaxRange = 2000;
        private Vector2 speed = new Vector2(0.004f, 0.002f);
        /// <summary>
        /// Count and size are drawn once here, so reactivations rebuild the same number of birds at
        /// the same size, in newly chosen slots.
        /// </summary>
        public WhiteBirds(string name, PrefabPools prefabPools, GameObject parent,Vector3 LocScale, Vector3 LocQua,string sortLayer, string tagLayer, bool anyactive) : 
            base(name, prefabPools, parent, MaxTimeline, BirdsMaxRange, UnityEngine.Random.Range(1,5),UnityEngine.Random.Range(0.3f,0.6f), LocScale, LocQua, sortLayer,tagLayer,anyactive)
        {
        }

        protected override Vector2 Speed
        {
            get { return speed; }
        }
    }
}
