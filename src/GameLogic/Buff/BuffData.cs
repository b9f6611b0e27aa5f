/*
 * Holds one buff's ID and the list of effect numbers attached to it. AddEffect appends to the
 * list, and Destroy blanks the ID and empties the list but keeps the list object.
 */
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Core.Interface;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Buff
{
    public class BuffData : IDestroy
    {
        private string mBuffID;
        private List<int> mEffectList;   //保存 Effect SN列表

        public BuffData(string buffid)
        {
            mEffectList = new List<int>();
            mBuffID = buffid;
        }

        public string BuffID
        {
            get
            {
                return mBuffID;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers change this buff's data.
        /// </summary>
        public List<int> EffectList
        {
            get
            {
                return mEffectList;
            }
        }

        public void AddEffect(int effectid)
        {
            if (mEffectList != null)
            {
                mEffectList.Add(effectid);
            }
        }

        /// <summary>
        /// The list is cleared rather than set to null, so AddEffect still works after Destroy.
        /// </summary>
        public void Destroy()
        {
            mBuffID = string.Empty;
            mEffectList.Clear();
        }
    }
}
