/*
 * Cloud variant with a 300 second lifetime, an 1800 spacing radius and a 0.002 drift step. Its
 * size is drawn between 1.5 and 3 on every activation.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class MultiCloud:BaseCloud
    {
        private const float MAXTIMELINE = 300f;
        private const float COLUDMAXRANGE = 1800;
        private const float SPEED = 0.002f;
        public MultiCloud(string name,CloudPools prefabPools, GameObject parent, Vector3 LocScale, Vector3 qua, string sortLayer, string tagLayer,bool anyactive) : 
            base(name,parent,prefabPools, MAXTIMELINE, COLUDMAXRANGE, SPEED, LocScale,qua,sortLayer,tagLayer,anyactive)
        {
        }

        /// <summary>
        /// A new value is drawn each time the property is read, so each reactivation picks a fresh
        /// size.
        /// </summary>
        protected override float Scale
        {
            get { return UnityEngine.Random.Range(1.5f, 3f); }
        }
    }
}
