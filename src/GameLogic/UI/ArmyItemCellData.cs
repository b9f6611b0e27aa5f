/*
 * Holds what one army list cell shows: an optional server ArmyInfo, a General, the city UID and
 * name, an area name, a list index and formation settings. Three constructors fill it from
 * different sources. The first takes an army and a supplied general. The second takes a general
 * and an explicit city UID with no army. The third takes an army alone and looks up the area name
 * and general itself. The properties have private setters and are assigned only in the
 * constructors, while the two formation fields stay public and writable.
 */
using UnityEngine;
using Civilization.Core.Event;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    public class ArmyItemCellData
    {
        #region variable
        public bool bIsLoadFormationData = false; // 是否读取创建时编排的信息
        public string mFormationName = string.Empty; // 编排的名称
        #endregion
        #region Property
        public string mCityName
        {
            get;
            private set;
        }
        public General mGeneral
        {
            get;
            private set;
        }
        public string AreaName
        {
            get;
            private set;
        }

        public string CityUID
        {
            get;
            private set;
        }

        /// <summary>
        /// Position of the cell in its list; the first two constructors default it to -1 when no
        /// index is passed.
        /// </summary>
        public int index
        {
            get;
            private set;
        }

        public ArmyInfo army
        {
            get;
            private set;
        }
        #endregion

        #region constracter
        /// <summary>
        /// 正式构造函数，全部赋值
        /// </summary>
        /// <param name="_army"></param>
        /// <param name="general"></param>
        /// <param name="areaName"></param>
        /// <param name="index"></param>
        public ArmyItemCellData(ArmyInfo _army, General general, string areaName, int index = -1, string formationName = "", bool isLoadFormationData = false)
        {
            army = _army;

            //如果该数据是从 army info 获得的，就保存这个城市的 UID
            if (army != null)
            {
                CityUID = army.strCityUID;
                mCityName = army.strPosCityName;
            }
            else
            {
                //空建造队列可能没有army data
                mCityName = areaName;
            }

            mGeneral = general;
            AreaName = areaName;
            this.index = index;

            //编排
            this.mFormationName = formationName;
            this.bIsLoadFormationData = isLoadFormationData;
        }

        /// <summary>
        /// 正式构造函数，全部赋值（从army创建接口进来，没有army，通过名将配置生成名将信息）
        /// </summary>
        /// <param name="general"></param>
        /// <param name="areaName"></param>
        /// <param name="cityUID"></param>
        /// <param name="index"></param>
        public ArmyItemCellData(General general, string areaName, string cityUID, int index = -1, string formationName = "", bool isLoadFormationData = false)
        {
            army = null;
            CityUID = cityUID;
            mCityName = areaName;
            mGeneral = general;
            AreaName = areaName;
            this.index = index;

            //编排
            this.mFormationName = formationName;
            this.bIsLoadFormationData = isLoadFormationData;
        }

        /// <summary>
        /// Builds the cell purely from a server army; the general and area name are derived from
        /// the army rather than passed in.
        /// </summary>
        public ArmyItemCellData(ArmyInfo _army, int index=-1)
        {
            // 将服务器消息进行转换
            if (_army == null)
            {
                // A null army leaves every property at its default: null strings, a null general
                // and index 0 rather than -1.
                return;
            }
            this.army = _army;

            // 将 army 里主要信息抽取出来
            CityUID = army.strCityUID;
            mCityName = army.strPosCityName;
            

            this.index = index;

            // The area name comes from the army's return coordinates (nReturnX, nReturnY),
            // resolved to a region city name and then to localized region text.
            this.AreaName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName(army.nReturnX, army.nReturnY));
            // 如果有 general Service,那么获取General 信息
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                mGeneral = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(army.generalUID).Clone();
            }
        }

        #endregion
    }
}
