/*
 * One taxation option row, keyed by ID, with an index, money and cost amounts, a description, a
 * tile string, an on/off state and a ratio. The fields are serialized and read through getters;
 * only State and Money can change later, through SyncDataByServer.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CCostTaxationConfigInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mIndex;
        [SerializeField]
        private int mMoney;
        [SerializeField]
        private int mCost;
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private string mTaxTile;
        [SerializeField]
        private bool mState;
        [SerializeField]
        private float mCPolicyRatio;

        public int Index { get { return mIndex; } }
        public int Money { get { return mMoney; } }
        public int Cost { get { return mCost; } }
        public string Desc { get { return mDesc; } }
        public string TaxTile { get { return mTaxTile; } }
        public bool State { get { return mState; } }
        public float CPolicyRatio { get { return mCPolicyRatio; } }
        public int ID { get { return mID; } }

        /// <summary>
        /// Takes the state and the money of the option from the server.
        /// </summary>
        public void SyncDataByServer(bool state, int money)
        {
            // Writes over the serialized values in place, so every holder of this object sees the
            // new values.
            mState = state;
            mMoney = money;
        }
    }
}
