/*
 * Flock variant with one bird, whose size is picked once between 0.5 and 0.8. It lives 200 seconds
 * on the realtime clock, keeps a 4500 spacing radius and drifts by (0.004, 0.002) per update.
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
    public class BlackBirds:BaseBirds
    {
        private const float MaxTimeline = 200f;
        private const float BirdsMaxRange = 4500;
        private Vector2 speed = new Vector2(0.004f, 0.002f);
        /// <summary>
        /// The bird count of 1 and the random scale are fixed here at construction, so every
        /// reactivation reuses the same size.
        /// </summary>
        public BlackBirds(string name, PrefabPools prefabPools, GameObject parent,Vector3 LocScale, Vector3 LocQua,string sortLayer,string tagLayer,bool anyactive) : 
            base(name, prefabPools, parent, MaxTimeline, BirdsMaxRange, 1, UnityEngine.Random.Range(0.5f, 0.8f), LocScale,LocQua, sortLayer,tagLayer,anyactive)
        {
        }
        protected override Vector2 Speed
        {
            get { return speed; }
        }
    }
}
