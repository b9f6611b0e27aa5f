/*
 * Keeps a name-keyed registry of object pools and one hidden root GameObject that survives scene
 * loads and that prefab and effect pools attach to. OnSystemLoad must run before Create, PopPool
 * or Destroy, because it builds the dictionary. OnSystemUnload empties the registry, and
 * OnSystemDestroy destroys the root and drops the registry. Create returns any pool already
 * registered under the name; otherwise it builds one by reflection, registers it and attaches it
 * to the root.
 */
using Civilization.Core.Pools;
using Civilization.Launch.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Core.Helpers
{
	public class PoolHelper : BaseHelper
	{
		private GameObject poolmanager { get; set; }
		/// <summary>
		/// Static, so every instance shares one registry; it is null until OnSystemLoad and again
		/// after OnSystemDestroy.
		/// </summary>
		private static Dictionary<string, Pools.Pools> mPools;

		public override int Prior
		{
			get { return 0; }
		}

		protected override void Init(Interface.ISystem handler)
		{
		}

		public Transform PoolRoot
		{
			get
			{
				if (poolmanager != null)
				{
					return poolmanager.transform;
				}

				return null;
			}
		}

		public override void OnSystemLoad()
		{
			mPools = new Dictionary<string, Pools.Pools>();
			poolmanager = new GameObject("PoolHelper");
			// The root is inactive, so objects parented under it are inactive in the hierarchy
			// too.
			poolmanager.SetActive(false);

			GameDontDestroys.Instance.DontDestroyOnLoad(poolmanager);
			Helper.GUI.uIMapPool.Init();
		}

		public override void OnSystemUnload()
		{
			mPools.Clear();
		}

		public override void OnSystemDestroy()
		{
			UnityEngine.Object.Destroy(poolmanager);
			mPools = null;
		}


		public PrefabPools Create(string poolName, GameObject prefab)
		{
			PrefabPools pp = this.Create<PrefabPools>(poolName);
			if (null != pp)
				pp.CreatePrefab(prefab);
			return pp;
		}

		public T Create<T>(string poolName) where T : Pools.Pools
		{
			try
			{
				Pools.Pools pools;
				if (mPools.TryGetValue(poolName, out pools))
				{
					// If the existing pool under this name is of another type, the caller gets
					// null and no new pool is made.
					return pools as T;
				}

				// Needs a public parameterless constructor; a failure here, or a null registry,
				// ends in the catch, which logs a warning and returns null.
				T pp = (T)Activator.CreateInstance(typeof(T));
				pp.PoolName = poolName;
				mPools.Add(poolName, pp);

				if (pp is PrefabPools)
				{
					(pp as PrefabPools).SetRoot(this.poolmanager);
				}

				if (pp is EffectObjectPool)
				{
					(pp as EffectObjectPool).SetRoot(this.poolmanager);
				}

				return pp;
			}
			catch (Exception e)
			{
				Civilization.Launch.Helpers.LogHelper.LogWarning("PoolHelper::Create Pool Failed type = ", typeof(T), e.Message);

				return null;
			}
		}


		public bool TryGetPools(string poolName, out Pools.Pools pools)
		{
			if (mPools != null && mPools.TryGetValue(poolName, out pools))
				return true;

			pools = null;
			return false;
		}


		/// <summary>
		/// Only looks the name up; unlike Create it never builds a missing pool.
		/// </summary>
		public T PopPool<T>(string poolName) where T : Pools.Pools
		{
			try
			{
				Pools.Pools pools;
				if (mPools.TryGetValue(poolName, out pools))
				{
					return pools as T;
				}
				return null;
			}
			catch (Exception e)
			{
				Civilization.Launch.Helpers.LogHelper.LogWarning("PoolHelper::Create Pool Failed type = ", typeof(T), e.Message);

				return null;
			}
		}

		public void Destroy(Pools.Pools pool)
		{
			if (pool != null)
				Destroy(pool.PoolName);
		}

		public void Destroy(string poolName)
		{
			Pools.Pools pools;
			if (mPools.TryGetValue(poolName, out pools))
			{
				pools.Destroy();
				mPools.Remove(poolName);
			}
		}
	}
}
