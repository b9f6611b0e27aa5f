/*
 * Describes an NPC army row: its ID, its formation group and an array of PropertyInfo entries
 * deserialized by Unity. The owner derives two figures from that array instead of storing them.
 * Level takes the first non-null entry's level, and Soliders sums soldiers over all non-null
 * entries. Both fall back to 0 when the array is null or empty.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// npc部队配置表类
	/// </summary>
	[Serializable]
	public class npc_army_confInfo 
	{
        [SerializeField]
        private int id;//		唯一ID
        [SerializeField]
        private int formationID;//		阵型组ID
        [SerializeField]
        private int heroID;//		神将
		/// <summary>
		/// Null entries are tolerated; every derived property below skips them.
		/// </summary>
		[SerializeField]
		private PropertyInfo[] arrays;
		public npc_army_confInfo() {
		}
		public int ID
		{ 
			get { return id; }
		}
		public int FormationID
		{ 
			get { return formationID; }
		}
        public int Level
        {
            // Scans in order and stops at the first non-null entry, so entries [null, level 3,
            // level 5] give 3 and later levels are ignored.
            get {
                if (Arrays == null || Arrays.Length == 0)
                {
                    return 0;
                }

                for (int i = 0; i < Arrays.Length; i ++)
                {
                    if (Arrays[i] != null)
                    {
                        return Arrays[i].Level;
                    }
                }

                return 0;
            }
        }
        public int Soliders
        {
            get {
                if (Arrays == null || Arrays.Length == 0)
                {
                    return 0;
                }

                // Adds the soldiers of non-null entries, so [200, null, 300] gives 500.
                int count = 0;
                for (int i = 0; i < Arrays.Length; i++)
                {
                    if (Arrays[i] != null)
                    {
                        count += Arrays[i].Soliders;
                    }
                }

                return count;
            }
        }
        public PropertyInfo[] Arrays
        {
            get { return arrays; }
        }

        /// <summary>
        /// 获取士兵总数
        /// </summary>
        /// <returns></returns>
        public int SoliderCount()
        {
            // Returns Soliders, or 0 when arrays is null or empty.
            int count = 0;
            if (arrays != null && arrays.Length > 0)
            {
                count = Soliders;
            }

            return count;
        }
    }

	/// <summary>
	/// One entry of an army: a config string, reload values, a formation slot, a dynamic resource
	/// property, a level and a soldier count. npc_army_confInfo reads only Level and Soliders from
	/// it.
	/// </summary>
	[Serializable]
	public class PropertyInfo
	{
		[SerializeField]
		private string config;
		[SerializeField]
		private int reloadProp;
		[SerializeField]
		private int reloadRec;
		[SerializeField]
		private int formationPos;
        [SerializeField]
        private int dynamicResProp;
        [SerializeField]
        private int level;
        [SerializeField]
        private int soliders;
		public PropertyInfo() {
		}
		public string Config
		{ 
			get { return config; }
		}
		public int ReloadProp
		{ 
			get { return reloadProp; }
		}
		public int ReloadRec
		{ 
			get { return reloadRec; }
		}
		public int FormationPos
		{ 
			get { return formationPos; }
		}
        public int DynamicResProp
        {
            get { return dynamicResProp; }
        }
        public int Level
        {
            get
            {
                return level;
            }
        }

        public int Soliders
        {
            get
            {
                return soliders;
            }
        }
	}
}
