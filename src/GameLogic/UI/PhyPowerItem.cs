/*
 * Shows stamina as a fraction on a slider and as "stamina/max" text on a child label. Init caches
 * the Slider on this object and the CText child named SliderText; SetData calls Init itself when
 * either is missing, logging an error, and Destroy drops both references.
 */
using Civilization.Launch.Helpers;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class PhyPowerItem : MonoBehaviour
    {
        Slider SliderPhyPower;
        CText SliderPhyPowerText;

        public PhyPowerItem()
        { }

        public void Init()
        {
            SliderPhyPower = gameObject.GetComponent<Slider>();
            SliderPhyPowerText = API.UITools.GetChild<CText>("SliderText", gameObject);
        }

        public void SetData(int stamina, int maxStamina)
        {
            if (SliderPhyPowerText == null || SliderPhyPower == null )
            {
                Init();
                LogHelper.LogError("SliderPhyPowerText == null || SliderPhyPower == null");
            }

            SliderPhyPowerText.text = API.StringHelper.StringBuilder(stamina, "/", maxStamina);

            // Zero or negative stamina pins the bar at 0; e.g. 30 of 120 gives 0.25.
            if (stamina > 0)
            {
                SliderPhyPower.value = stamina * 1.0f / maxStamina;
            }
            else
            {
                SliderPhyPower.value = 0f;
            }
        }
        public void Destroy()
        {
            SliderPhyPower = null;
            SliderPhyPowerText = null;
            return;
        }
    }
}
