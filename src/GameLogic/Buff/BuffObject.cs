/*
 * Holds the buff ids and effect ids last received for one object, identified by a uid string.
 * SetData empties both lists, then reads an object type and a query type from a VarStore at a
 * shared cursor. It passes the rest to the reader that matches the query type. Each reader
 * advances the same ref index, so the caller's cursor ends just past what was consumed. Destroy
 * empties both lists and sets them to null; SetData can't run after that because Clear would be
 * called on null.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using System.Collections.Generic;

namespace Civilization.GameLogic.Buff
{
    public class BuffObject : IDestroy
    {
        private string uid;
        /// <summary>
        /// Object type from the latest SetData. It keeps its previous value when the store is null
        /// or empty.
        /// </summary>
        private EFFECT_OBJECT_TYPE objtype = EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_NONE;

        public BuffObject(string struid)
        {
            uid = struid;
            mBuffList = new List<string>();
            mEffectList = new List<int>();
        }

        public string UID
        {
            get
            {
                return uid;
            }
        }

        public List<string> mBuffList
        {
            get;
            private set;
        }

        public List<int> mEffectList
        {
            get;
            private set;
        }

        public void SetData(ref int index, VarStore varStore)
        {
            // The lists are cleared before the store is checked, so a null or empty store leaves
            // the object with no buffs and no effects.
            mBuffList.Clear();
            mEffectList.Clear();
            if (varStore != null && varStore.GetCount() > 0)
            {
                objtype = (EFFECT_OBJECT_TYPE)varStore.GetInt(index++);
                QUERYTYPE type = (QUERYTYPE)varStore.GetInt(index++);

                // A query type other than BUFF, EFFECT or ALL reads nothing more, leaving index
                // just after the two header ints.
                if (type == QUERYTYPE.BUFF)
                {
                    SetBuffData(ref index, varStore);
                }
                else if (type == QUERYTYPE.EFFECT)
                {
                    SetEffectData(ref index, varStore);
                }
                else if (type == QUERYTYPE.ALL)
                {
                    SetAllData(ref index, varStore);
                }
            }
        }

        private void SetBuffData(ref int index, VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // The count is read as a 64-bit value. For example, a count of 3 consumes this
                // slot plus three string slots; empty strings still advance index but are not
                // stored.
                long cnt = varStore.GetInt64(index++);

                string strId = string.Empty;
                for (int i = 0; i < cnt; i++)
                {
                    strId = varStore.GetString(index++);
                    if (!string.IsNullOrEmpty(strId))
                    {
                        mBuffList.Add(strId);
                    }
                }
            }
        }

        private void SetEffectData(ref int index, VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                int cnt = varStore.GetInt(index++);

                int id = 0;
                for (int i = 0; i < cnt; i++)
                {
                    id = varStore.GetInt(index++);
                    // Zero ids still use up their slot but are not added.
                    if (0 != id)
                    {
                        mEffectList.Add(id);
                    }
                }
            }
        }

        private void SetAllData(ref int index, VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Entries come as (effect id, buff id) pairs of two slots each. A buff id is kept
                // only when its paired effect id is non-zero, and only once; mEffectList stays
                // empty in this mode. Example: pairs (5,"a"), (0,"b"), (7,"a") leave mBuffList =
                // ["a"] and move index forward by 1 + 6.
                int nVariableCount = varStore.GetInt(index++);

                int efctId = 0;
                string strBuffId = string.Empty;
                for (int i = 0; i < nVariableCount; ++i)
                {
                    efctId = varStore.GetInt(index++);
                    strBuffId = varStore.GetString (index++);
                    if (0 != efctId)//效果合法
                    {
                        if (!string.IsNullOrEmpty(strBuffId))//存在BuffID
                        {
                            if (!mBuffList.Contains(strBuffId))
                            {
                                mBuffList.Add(strBuffId);
                            }
                        }
                    }
                }
            }
        }

        public void Destroy()
        {
            uid = string.Empty;
            objtype = EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_NONE;

            if (mBuffList != null)
            {
                mBuffList.Clear();
                mBuffList = null;
            }

            if (mEffectList != null)
            {
                mEffectList.Clear();
                mEffectList = null;
            }
        }
    }
}
