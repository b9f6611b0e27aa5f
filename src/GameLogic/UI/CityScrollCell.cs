/*
 * Shows one city as a scroll-list row with its name and minimap coordinates, and on click bubbles
 * a selection event carrying the city's data coordinates. Init must run before SetData and clicks,
 * because it binds the child text fields and the button listener that Destroy later removes.
 */
using System.Security.AccessControl;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class CityScrollCell : ScrollCellBase
    {
        public Button mBtnCity;
        public CText mTextCityName;
        public CText mTextPos;
        /// <summary>
        /// Event id of the bubbled selection; the attached VarStore holds X at index 0 and Y at
        /// index 1.
        /// </summary>
        public const int MainCityCell_Selected = 2001;

        public override void Init()
        {
            mTextCityName = GetChild<CText>("Button/cityName");
            mTextPos = GetChild<CText>("Button/pos");
            mBtnCity = GetChild<Button>("Button");
            mBtnCity.onClick.AddListener(OnClickShowCity);
        }

        void OnClickShowCity()
        {
            var store = VarStore.CreateVarStore();
            // Relies on SetData having stored a City in m_data through base.SetData.
            var city = m_data as City;
            store.AddInt(city.nPosX);
            store.AddInt(city.nPosY);
            DispatchEvent(new BubbleEvent(MainCityCell_Selected, store));
            // The store is destroyed right after DispatchEvent returns.
            store.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            City cityData = value as City;
            if (mTextCityName != null)
            {
                mTextCityName.text = cityData.strName;
            }

            if (mTextPos != null)
            {
                // The label shows coordinates converted to minimap space, while clicks send the
                // raw data coordinates.
                var dataPos = WorldMapManager.Instance.DataCoordToMiniMap(cityData.nPosX, cityData.nPosY);
                mTextPos.text = API.Text.GetUIString("MainPanel_Postion", dataPos.x, dataPos.y);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (mBtnCity != null)
            {
                mBtnCity.onClick.RemoveListener(OnClickShowCity);
                mBtnCity = null;
            }
        }
    }
}
