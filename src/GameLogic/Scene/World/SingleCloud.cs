/*
 * Cloud variant from the single-cloud pool with a 300 second lifetime, a 2200 spacing radius and a
 * 0.002 drift step. Its size is redrawn on every activation.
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
    public class SingleCloud:BaseCloud
    {
        private const float MAXTIMELINE = 300f;
        private const float COLUDMAXRANGE = 2200;
        private const float SPEED = 0.002f;

        public SingleCloud(string name,CloudPools pool, GameObject parent,Vector3 LocScale, Vector3 qua,string sortLayer, string tagLayer,bool anyactive) : 
            base(name,parent,pool, MAXTIMELINE, COLUDMAXRANGE, SPEED, LocScale,qua,sortLayer,tagLayer,anyactive)
        {
        }

        /// <summary>
        /// Random.Range(0,100) yields 0 to 99, so the 19 values from 81 to 99 give a large size
        /// between 4 and 6. The other 81 values give a size between 1.5 and 4, and the starting 1.5
        /// is always replaced.
        /// </summary>
        protected override float Scale
        {
            get
            {
                int index = UnityEngine.Random.Range(0,100);
                float size = 1.5f;
                if (index > 80)
                {
                    size = UnityEngine.Random.Range(4f, 6f);
                }
                else
                {
                    size = UnityEngine.Random.Range(1.5f, 4f);
                }
                return size;
            }
        }

        
    }
}
