using System.Collections.Generic;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// A place where attacking armies line up around a tile. The table keeps the offset from the
    /// tile; Clone places a copy on a tile. The armies standing on a placed point are kept in
    /// order, and each one that leaves raises event 1001 so that the point can be handed out
    /// again.
    /// </summary>
    [System.Serializable]
    public class ArmyPoint : EventDispatcher
    {
        public const int POP_EVENT = 1001;

        [SerializeField]
        private Vector3 mPosition;

        private Stack<object> mStanders = new Stack<object>();

        /// <summary>
        /// Distance to the army asking for a point, set when the points are sorted.
        /// </summary>
        public float distance;

        public Vector3 Position { get { return mPosition; } }

        /// <summary>
        /// How many armies stand on the point.
        /// </summary>
        public int useCount { get { return mStanders.Count; } }

        /// <summary>
        /// A new point at the offset from the tile position, with nobody on it.
        /// </summary>
        public ArmyPoint Clone(Vector3 tilePos)
        {
            ArmyPoint point = new ArmyPoint();
            point.mPosition = tilePos + mPosition;
            return point;
        }

        public void Push(object stander)
        {
            mStanders.Push(stander);
        }

        /// <summary>
        /// The army that came last, or null.
        /// </summary>
        public object Peek()
        {
            if (mStanders.Count == 0)
            {
                return null;
            }
            return mStanders.Peek();
        }

        public void Pop()
        {
            if (mStanders.Count > 0)
            {
                mStanders.Pop();
            }
            DispatchEvent(new BubbleEvent(POP_EVENT));
        }
    }
}
