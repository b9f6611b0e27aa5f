/*
 * One buff row: OnStart caches the icon, name and description widgets, and Open fills them from a
 * VarStore.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class CityBuffItem : ISubUI
    {
        CImage mBuffIcon;
        CText mBuffName;
        CText mBuffDes;

        public CityBuffItem(GameObject go) : base(go)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mBuffIcon = GetChild<CImage>("BuffIcon");
            mBuffName = GetChild<CText>("BuffName");
            mBuffDes = GetChild<CText>("BuffDes");
        }

        /// <summary>
        /// Rewinds the store to position 0 and reads three strings in order: icon path, name text
        /// key, description text key. The store must be non-null and written in that order, as
        /// CityBuffPart's CreatCityBuffItem writes it.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);

            store.Position = 0;

            string iconPath = store.GetString();
            string name = store.GetString();
            string describe = store.GetString();

            mBuffIcon.ChangeSprite(iconPath);
            mBuffName.text = API.Text.GetUIString(name);
            mBuffDes.text = API.Text.GetUIString(describe);
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            mBuffIcon = null;
            mBuffName = null;
            mBuffDes = null;
            base.OnDestroy();
        }
    }
}
