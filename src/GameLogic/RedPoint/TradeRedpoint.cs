/*
 * Tracks a city's market timer through its MarketToTime property. The point is on while the city's
 * MarketOpenTime is still in the future, and off once server time reaches it. When on, a one-shot
 * timer is set for the remaining seconds, so the check reruns at that moment and switches the
 * point off. Without a city object nothing is bound and Value is never set.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.RedPoint
{
    public class TradeRedpoint : BaseRedPoint
    {
        /// <summary>
        /// Fixed timer key: any pending timer is destroyed before a new one is created.
        /// </summary>
        const string key_MarketOpenState = "MarketOpenState";
        VirtualCityObject virtualCity;
        public TradeRedpoint(VirtualCityObject cityObject) : base(RedPointType.RED_TYPE_TRADE)
        {
            virtualCity = cityObject;
        }

        public override bool Init()
        {
            if (virtualCity != null)
            {
                virtualCity.BindProp("MarketToTime", OnMarketOpenState);
                OnMarketOpenState();
            }
            return true;
        }

        void OnMarketOpenState()
        {
            if (virtualCity!=null)
            {
                if (virtualCity.MarketOpenTime<=API.GameTime.GetServerTimestamp)
                {
                    Value = false;
                }
                else
                {
                    Value = true;
                    if (Core.Helpers.Helper.Timer.IsHaveTimer(key_MarketOpenState))
                    {
                        Core.Helpers.Helper.Timer.DestroyTimer(key_MarketOpenState);
                    }
                    // For example, MarketOpenTime 5000 and server time 4880 schedule a recheck in
                    // 120 seconds.
                    Core.Helpers.Helper.Timer.CreateNormalTimer(key_MarketOpenState, (int) (virtualCity.MarketOpenTime - API.GameTime.GetServerTimestamp), OnMarketTimeEnd);
                }
            }
        }

        void OnMarketTimeEnd(VarStore varStore)
        {
            OnMarketOpenState();
        }

        public override void Destroy()
        {
            if (virtualCity!=null)
            {
                virtualCity.UnBindProp("MarketToTime", OnMarketOpenState);
            }
        }
    }
}
