/*
 * Scroll cell for the buff list: Init caches three text children by name, SetData ignores null
 * before handing data to the base, and Destroy drops the references before base cleanup.
 */
using Civilization.GameLogic.Buff;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BuffCell : ScrollCellBase
    {
        private CText BuffID;
        private CText BuffName;
        private CText EffectID;
        
        public override void Init()
        {
            BuffID = GetChild<CText>("BuffID");
            BuffName = GetChild<CText>("BuffName");
            EffectID = GetChild<CText>("EffectID");
        }

        public override void SetData(object value)
        {
            if (value == null)
            {
                return;
            }
            base.SetData(value);
        }

        public override void Destroy()
        {
            BuffID = null;
            BuffName = null;
            EffectID = null;
            base.Destroy();
        }
    }
}
