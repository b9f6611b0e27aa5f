/*
 * Pool of smoke prefabs whose InstantiateItem clones the template and places each clone under the
 * pool object, keeping its local transform. It logs an error and returns null when no template has
 * been set.
 */
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;

namespace Civilization.Core.Pools
{
	public class SmokePools : PrefabPools 
	{
		public SmokePools()
		{
        }

		public override GameObject InstantiateItem()
		{
			if(mPrefab != null)
			{
				GameObject instX = GameObject.Instantiate(mPrefab);
				if(instX != null && mPool != null) 
				{
					Transform trans = instX.transform;
					trans.SetParent(mPool.transform,false);
				}
				return instX;
			}
			else 
			{
				LogHelper.LogError("PrefabPools::InstantiateItem prefab template is null, please invoke CreatePrefab() before use");
				return null;
			}
		}


    }
}
