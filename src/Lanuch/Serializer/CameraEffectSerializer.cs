using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CameraEffectSerializer : Serializer
    {
        public const string FileName = "CameraEffect";
    }
}
