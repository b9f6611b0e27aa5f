using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropTopLimitSerializer : Serializer
    {
        public const string FileName = "PropTopLimit";
    }
}
