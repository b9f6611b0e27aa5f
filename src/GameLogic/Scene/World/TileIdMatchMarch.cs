/*
 * Tracks which marches sit on each tile id, with no duplicate march in a tile's list and the
 * tile's entry dropped once its list empties.
 */
using System;
using System.Collections.Generic;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 部队所在tile，移动过程中部分修改为路径tile
    /// </summary>
	class TileIdMatchMarch
	{
		/// <summary>
		/// Each list is created by Add and handed out by reference from TryGetMarchs, so callers
		/// see later changes to it.
		/// </summary>
		public Dictionary<uint, List<MarchObject>> marchs;
		public TileIdMatchMarch() {
			marchs = new Dictionary<uint, List<MarchObject>>();
		}
		/// <summary>
		/// Lists are emptied before the dictionary is cleared, so lists callers already hold become
		/// empty too.
		/// </summary>
		public void Clear() {
			foreach(var marchList in marchs.Values) {
				marchList.Clear();
			}
			marchs.Clear();
		}
		public void Destroy() {
			marchs = null;
		}
		public bool Contains(uint tileId) {
			return marchs.ContainsKey(tileId);
		}
		public void Add(uint tileId, MarchObject march) {
			List<MarchObject> list;
			if(marchs.TryGetValue(tileId, out list)) {
				if(list != null && !list.Contains(march))
					list.Add(march);
			} else {
				list = new List<MarchObject>();
				list.Add(march);
				marchs.Add(tileId, list);
			}
		}
		/// <summary>
		/// Uses the march's current tileId, so remove it before that field changes or the old entry
		/// stays.
		/// </summary>
		public void Remove(MarchObject march) {
			if(march != null)
				Remove(march.tileId, march);
		}
		public void Remove(uint tileId, MarchObject march) {
			List<MarchObject> list;
			if(marchs.TryGetValue(tileId, out list)) {
				if(list != null && list.Contains(march)) {
					list.Remove(march);
					// Dropping the empty entry keeps Contains false for that tile.
					if(list.Count == 0)
						marchs.Remove(tileId);
				}
			}
		}
		public void RemoveAll(uint tileId) {
			List<MarchObject> list;
			if(marchs.TryGetValue(tileId, out list)) {
				if(list != null)
					list.Clear();
				marchs.Remove(tileId);
			}
		}
		public bool TryGetMarchs(uint tileId, out List<MarchObject> list) {
			List<MarchObject> _list = null;
			if(marchs.TryGetValue(tileId, out _list)) {
				list = _list;
				return true;
			} else {
				// On a miss the out list is null.
				list = _list;
				return false;
			}
		}
	}
}
