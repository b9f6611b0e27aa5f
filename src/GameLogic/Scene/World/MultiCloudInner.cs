/*
 * Cloud variant with a 300 second lifetime, a 1500 spacing radius and a 0.002 drift step. Its size
 * is redrawn between 0.8 and 1.5 whenever it is read.
 */
using Civilization.Core.Pools;
using Civilization.Launch.Utils;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class MultiCloudInner : BaseCloud
    {
        private const float MAXTIMELINE = 300f;
        private const float COLUDMAXRANGE = 1500;
        private const float SPEED = 0.002f;
        public MultiCloudInner(string name, CloudPools prefabPools, GameObject parent,Vector3 LocScale, Vector3 qua,string sortLayer, string tagLayer,bool anyactive) : 
            base(name, parent, prefabPools, MAXTIMELINE, COLUDMAXRANGE, SPEED, LocScale,qua,sortLayer,tagLayer,anyactive)
        {
        }

        /// <summary>
        /// Read on each Actived, so the size can differ between appearances.
        /// </summary>
        protected override float Scale
        {
            get
            {
                return UnityEngine.Random.Range(0.8f, 1.5f);
            }
        }
    }
}
