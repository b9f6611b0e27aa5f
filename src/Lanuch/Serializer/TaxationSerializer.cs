/*
 * Adds only its FileName constant to the base Serializer; it keeps no data of its own.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TaxationSerializer : Serializer
    {
        public const string FileName = "Taxation";
    }
}
