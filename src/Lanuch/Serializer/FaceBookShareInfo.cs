/*
 * Read-only serializable record for a Facebook share entry: ID, title, content, description and
 * three URL strings, one general and one each for Android and iOS. Choosing between the platform
 * URLs is left to callers; this class only returns the stored strings.
 */
using UnityEngine;
using System;

namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class FaceBookShareInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mTitle;
        [SerializeField]
        private string mContent;
        [SerializeField]
        private string mAndroidContentUrl;
        [SerializeField]
        private string mIOSContentUrl;
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private string mContentUrl;

        public int ID { get { return mID; } }
        public string Title { get { return mTitle; } }
        public string Content { get { return mContent; } }
        public string AndroidContentUrl { get { return mAndroidContentUrl; } }
        public string IOSContentUrl { get { return mIOSContentUrl; } }
        public string Desc { get { return mDesc; } }
        public string ContentUrl { get { return mContentUrl; } }
    }
}
