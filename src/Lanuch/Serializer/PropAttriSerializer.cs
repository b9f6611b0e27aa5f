/*
 * Only names the PropAttri table through FileName; it keeps no rows and has no lookups.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropAttriSerializer : Serializer
    {
        public const string FileName = "PropAttri";
    }
}
