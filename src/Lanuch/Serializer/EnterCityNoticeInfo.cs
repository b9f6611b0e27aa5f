/*
 * Serializable wrapper holding one notice string, exposed read-only through ShowNotice.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class EnterCityNoticeInfo
    {
        [SerializeField]
        private string mShowNotice;
        public string ShowNotice { get { return mShowNotice; } }
    }
}
