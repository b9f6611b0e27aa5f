using System;
using System.Collections.Generic;

namespace ClientNet.VirtualObejct
{
    /// <summary>
    /// Makes virtual objects by the kind the server names (VirtualObject.GetObjectType).
    /// </summary>
    public class VirtualObjectFactory
    {
        private readonly Dictionary<string, Func<VirtualObject>> mMakers = new Dictionary<string, Func<VirtualObject>>();

        public void Init()
        {
            Register(() => new VirtualCityObject());
        }

        private void Register(Func<VirtualObject> maker)
        {
            mMakers[maker().GetObjectType()] = maker;
        }

        /// <summary>
        /// null for a kind not known here.
        /// </summary>
        public VirtualObject Create(string objectType, string uid)
        {
            Func<VirtualObject> maker;
            if (objectType == null || !mMakers.TryGetValue(objectType, out maker))
                return null;
            VirtualObject obj = maker();
            obj.SetUID(uid);
            return obj;
        }

        public void Destroy()
        {
            mMakers.Clear();
        }
    }
}
