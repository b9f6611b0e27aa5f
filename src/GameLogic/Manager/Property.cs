/*
 * Caches one string property of a scene object, read by key. The base constructor stores the
 * object and key, adds the instance to the optional dictionary, and then calls the subclass Update
 * to read the current value into the cached field. The two subclasses differ only in which query
 * method they call.
 */
using System.Collections.Generic;
using UnityEngine;
using ClientNet;

namespace Civilization.GameLogic.Manager  
{
    abstract class Property
    {
        protected string key = string.Empty;
        public Property(IGameSceneObj role, string key, Dictionary<string, Property> handler)
        {
            mRoleObj = role;
            this.key = key;
            if (handler != null)
            {
                // Dictionary.Add throws on a key already present, so a dictionary can hold only
                // one property per key.
                handler.Add(key, this);
            }
            // The override runs before the subclass constructor body, which works because neither
            // subclass sets anything in its constructor.
            Update();
        }
        public string Key { get { return key; } }

        protected IGameSceneObj mRoleObj;

        public abstract void Update();
    }

    class PropertyStringW : Property
    {
        public PropertyStringW(IGameSceneObj role, string key, Dictionary<string, Property> handler) : base(role, key, handler) { }
        string mValue;

        public string value
        {
            get { return this.mValue; }
        }

        public override void Update()
        {
            // A null scene object leaves the cached value unchanged, and it stays null if nothing
            // was ever read.
            if (this.mRoleObj != null)
            {
                this.mRoleObj.QueryPropStringW(key, ref this.mValue);
            }
        }
    }

    class PropertyString : Property
    {
        public PropertyString(IGameSceneObj role, string key, Dictionary<string, Property> handler) : base(role, key, handler) { }
        string mValue;

        public string value
        {
            get { return this.mValue; }
        }

        public override void Update()
        {
            if (this.mRoleObj != null)
            {
                this.mRoleObj.QueryPropString(key, ref this.mValue);
            }
        }
    }
}
