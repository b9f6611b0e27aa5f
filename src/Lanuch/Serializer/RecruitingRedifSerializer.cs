using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RecruitingRedifSerializer : Serializer
    {
        public const string FileName = "RecruitingRedif";
    }
}
