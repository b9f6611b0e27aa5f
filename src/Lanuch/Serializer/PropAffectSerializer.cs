using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropAffectSerializer : Serializer
    {
        public const string FileName = "PropAffect";
    }
}
