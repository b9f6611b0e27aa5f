/*
 * Holds one shared, lazily created map from a string key to a list of General objects. The manager
 * and its dictionary are each built on first read. Clear empties and drops the dictionary, so the
 * next read of armyGeneralInfo starts with a new empty one.
 */
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 阵型武将数据管理
    /// </summary>
    internal class ArmyDataManager
    {
        /// <summary>
        /// 可以编辑修改的阵型武将信息列表
        /// coreID-listGeneral
        /// </summary>
        private Dictionary<string, List<General>> _armyGeneralInfo;

        /// <summary>
        /// 阵型武将数据管理实例
        /// </summary>
        private static ArmyDataManager _instance;

        /// <summary>
        /// 可以编辑修改的阵型武将信息列表
        /// </summary>
        public Dictionary<string, List<General>> armyGeneralInfo
        {
            get
            {
                // Creating the dictionary here means callers never get null, even after Clear.
                if (null == _armyGeneralInfo)
                    _armyGeneralInfo = new Dictionary<string, List<General>>();
                return _armyGeneralInfo;
            }
        }

        /// <summary>
        /// 阵型武将数据管理实例
        /// </summary>
        public static ArmyDataManager Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new ArmyDataManager();
                }
                return _instance;
            }
        }

        ~ArmyDataManager()
        {
            Clear();
        }


        public void Clear()
        {
            if (_armyGeneralInfo != null)
            {
                // Emptying before dropping also empties the dictionary for any caller still
                // holding the old reference.
                _armyGeneralInfo.Clear();
                _armyGeneralInfo = null;
            }
        }
    }
}
