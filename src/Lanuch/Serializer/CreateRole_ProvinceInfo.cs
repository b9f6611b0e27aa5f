/*
 * Carries a ProvinceID and mShowState through public auto-properties that callers may set.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CreateRole_ProvinceInfo
    {

        public int ProvinceID { get; set; }
        public int mShowState { get; set; }
    }
}
