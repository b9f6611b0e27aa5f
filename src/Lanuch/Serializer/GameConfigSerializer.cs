/*
 * Keeps game setting rows in a serialized array and returns a setting's string value by its string
 * ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class GameConfigSerializer : Serializer
    {
        public const string FileName = "GameConfig";

        [SerializeField]
        private GameConfigInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The value of the setting, or an empty string for an unknown one.
        /// </summary>
        public string GetGameConfigById(string id)
        {
            // Returns empty rather than null, so callers can't tell a null array or an unknown ID
            // from a setting whose value is itself empty.
            if (mArrays == null)
            {
                return string.Empty;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i].Value;
                }
            }
            return string.Empty;
        }
    }
}
