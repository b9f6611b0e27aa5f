/*
 * A serializable row type with no fields, so deserialized rows carry no data.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class IdentityConfInfo
    {
    }
}
