using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MarketGoodsSerializer : Serializer
    {
        public const string FileName = "MarketGoods";
    }
}
