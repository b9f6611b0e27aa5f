/*
 * Cloud variant with a 300 second lifetime, a 2000 spacing radius and a 0.002 drift step. Its size
 * is drawn between 0.8 and 1.5 each time it is read, so each activation may show a different size.
 */
using Civilization.Core.Pools;
using Civilization.Launch.Utils;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class SingleCloudInner : BaseCloud
    {
        private const float MAXTIMELINE = 300f;
        private const float COLUDMAXRANGE = 2000;
        private const float SPEED = 0.002f;
        public SingleCloudInner(string name,CloudPools pool, GameObject parent,Vector3 LocScale, Vector3 qua,string sortLayer, string tagLayer,bool anyactive) : 
            base(name ,parent, pool, MAXTIMELINE, COLUDMAXRANGE, SPEED,LocScale,qua,sortLayer,tagLayer,anyactive)
        {
        }

        protected override float Scale
        {
            get
            {
                return UnityEngine.Random.Range(0.8f, 1.5f);
            }
        }
    }
}
