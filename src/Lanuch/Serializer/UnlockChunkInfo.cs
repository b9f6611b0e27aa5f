/*
 * Serializable Unity record for one unlockable chunk, holding IDs, open type, layer, placement,
 * collider size and model path, all read-only through getters. Opend is the one value callers may
 * change after loading, and because its setter writes the serialized field, a changed value goes
 * with the object when it is serialized again.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class UnlockChunkInfo
    {
        [SerializeField]
        private int mChunkID;

        [SerializeField]
        private int mOpenType;

        [SerializeField]
        private int mResourcesID;

        [SerializeField]
        private int mBuildID;

        [SerializeField]
        private int mLayer;

        /// <summary>
        /// Position and ColliderSize return Vector3 copies, since Vector3 is a struct, so changing
        /// a returned value never alters this record.
        /// </summary>
        [SerializeField]
        private Vector3 mPosition;

        [SerializeField]
        private Vector3 mColliderSize;

        [SerializeField]
        private string mModelPath;

        [SerializeField]
        private bool mOpend;

        public int ChunkID
        {
            get { return mChunkID; }
        }

        public int OpenType
        {
            get { return mOpenType; }
        }

        public int ResourcesID
        {
            get { return mResourcesID; }
        }

        public int BuildID
        {
            get { return mBuildID; }
        }

        public int Layer
        {
            get { return mLayer; }
        }

        public Vector3 Position
        {
            get { return mPosition; }
        }

        public Vector3 ColliderSize
        {
            get { return mColliderSize; }
        }

        public string ModelPath
        {
            get { return mModelPath; }
        }

        public bool Opend
        {
            get { return mOpend; }
            set { mOpend = value; }
        }
    }
}
