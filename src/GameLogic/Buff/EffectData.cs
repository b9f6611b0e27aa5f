/*
 * Holds one effect id and its buff id, read from a VarStore at a shared cursor.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Buff
{
    public class EffectData : IDestroy
    {
        private int mEffectID;
        private string mBuffID;

        public EffectData()
        {
        }

        public int EffectID 
        {
            get
            {
                return mEffectID;
            }
        }

        public string BuffID
        {
            get
            {
                return mBuffID;
            }
        }

        public void SetData(ref int index, VarStore varStore)
        {
            // Uses two slots, an int then a string, so index advances by 2. A null or empty store
            // leaves both fields and index unchanged.
            if (varStore != null && varStore.GetCount() > 0)
            {
                mEffectID = varStore.GetInt(index++);
                mBuffID = varStore.GetString(index++);
            }
        }

        public void Destroy()
        {
            mEffectID = 0;
        }
    }
}
