using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MarketGoodsSerializer : Serializer
    {
        public const string FileName = "MarketGoods";

        [SerializeField]
        private MarketGoodsInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
