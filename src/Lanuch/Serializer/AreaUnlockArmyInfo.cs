/*
 * Holds one area unlock army row as read-only serialized values: the row ID, the army ID, an award
 * ID, a UI description, and the army's icon, name and level.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AreaUnlockArmyInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mArmyID;
        /// <summary>
        /// AwardID is stored as a string, while ArmyID and ArmyLevel are ints.
        /// </summary>
        [SerializeField]
        private string mAwardID;
        [SerializeField]
        private string mUIdesc;
        [SerializeField]
        private string mArmyIcon;
        [SerializeField]
        private string mArmyName;
        [SerializeField]
        private int mArmyLevel;

        public int ArmyID { get { return mArmyID; } }
        public string AwardID { get { return mAwardID; } }
        public string UIdesc { get { return mUIdesc; } }
        public string ArmyIcon { get { return mArmyIcon; } }
        public string ArmyName { get { return mArmyName; } }
        public int ArmyLevel { get { return mArmyLevel; } }
        public int ID { get { return mID; } }
    }
}
