/*
 * Serializable Unity record for an unlock condition, holding an ID, a Prop string, an icon string
 * and an integer Value; the class offers only getters and no constructor, so the values come from
 * serialized data.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class UnlockConditionInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private string mProp;

        [SerializeField]
        private string mIcon;

        [SerializeField]
        private int mValue;

        public int ID
        {
            get { return mID; }
        }

        public string Prop
        {
            get { return mProp; }
        }

        public string Icon
        {
            get { return mIcon; }
        }

        public int Value
        {
            get { return mValue; }
        }
    }
}
