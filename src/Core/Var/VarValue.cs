/*
 * Wraps one typed value behind the IVar getters. Each getter checks the type tag and converts the
 * value, or returns a neutral default when the tag does not fit.
 */
using System;
using SysUtils;

namespace Civilization.Core.Var
{
    /// <summary>
    /// The value behind IVar: a type tag and the value it tags.
    /// </summary>
    public sealed class VarValue : IVar
    {
        private readonly VAR_TYPE mType;
        /// <summary>
        /// Both fields are set once in the constructor, which is why Clone can share the value
        /// object.
        /// </summary>
        private readonly object mValue;

        public VarValue(VAR_TYPE type, object value)
        {
            mType = type;
            mValue = value;
        }

        public VAR_TYPE GetVarType()
        {
            return mType;
        }

        /// <summary>
        /// Bool counts as a number, so the numeric getters give 1 or 0 for it, and GetBool works on
        /// any numeric tag.
        /// </summary>
        private bool IsNumber
        {
            get
            {
                switch (mType)
                {
                    case VAR_TYPE.VAR_TYPE_BOOL:
                    case VAR_TYPE.VAR_TYPE_INT:
                    case VAR_TYPE.VAR_TYPE_INT64:
                    case VAR_TYPE.VAR_TYPE_FLOAT:
                    case VAR_TYPE.VAR_TYPE_DOUBLE:
                    case VAR_TYPE.VAR_TYPE_BYTE:
                    case VAR_TYPE.VAR_TYPE_SHORT:
                        return true;
                }
                return false;
            }
        }

        public bool GetBool()
        {
            // Non-numeric tags give false; a numeric value is true when it is not zero, so 0.5
            // gives true.
            return IsNumber && Convert.ToDouble(mValue) != 0;
        }

        public int GetInt()
        {
            // The 64-bit value is truncated without overflow checks; for example 4294967297 gives
            // 1.
            return unchecked((int)GetInt64());
        }

        /// <summary>
        /// A float or double is cut toward zero.
        /// </summary>
        public long GetInt64()
        {
            if (!IsNumber)
                return 0;
            // The cast cuts toward zero, so -2.7 gives -2 and 2.7 gives 2; other numeric kinds,
            // bool included, go through Convert.ToInt64.
            if (mValue is float || mValue is double)
                return (long)Convert.ToDouble(mValue);
            return Convert.ToInt64(mValue);
        }

        public float GetFloat()
        {
            return IsNumber ? Convert.ToSingle(mValue) : 0f;
        }

        public double GetDouble()
        {
            return IsNumber ? Convert.ToDouble(mValue) : 0d;
        }

        public string GetString()
        {
            if (mType == VAR_TYPE.VAR_TYPE_STRING || mType == VAR_TYPE.VAR_TYPE_WIDESTR)
            {
                // A null string value under a string tag reads as an empty string, never null.
                return (string)mValue ?? string.Empty;
            }
            return string.Empty;
        }

        public string GetWideStr()
        {
            return GetString();
        }

        public UniqueID GetUniqueID()
        {
            // Any other tag reads as UniqueID.Zero.
            return mType == VAR_TYPE.VAR_TYPE_UNITYID ? (UniqueID)mValue : UniqueID.Zero;
        }

        public object GetObject()
        {
            return mValue;
        }

        public byte[] GetBytes()
        {
            // Any other tag gives null, not an empty array.
            return mType == VAR_TYPE.VAR_TYPE_BYTES ? (byte[])mValue : null;
        }

        public byte GetByte()
        {
            // Keeps only the low 8 bits; for example 300 gives 44.
            return unchecked((byte)GetInt64());
        }

        public short GetShort()
        {
            // Keeps only the low 16 bits; for example 70000 gives 4464.
            return unchecked((short)GetInt64());
        }

        public UnityEngine.Object GetUObject()
        {
            // No tag check is made; the stored value is returned whenever it is a Unity object.
            return mValue as UnityEngine.Object;
        }

        public UnityEngine.Vector3 GetVector3()
        {
            // Any other tag gives the zero vector.
            return mType == VAR_TYPE.VAR_TYPE_VECTOR3 ? (UnityEngine.Vector3)mValue : default(UnityEngine.Vector3);
        }

        public Delegate GetDelegate()
        {
            // No tag check is made; the stored value is returned whenever it is a delegate.
            return mValue as Delegate;
        }

        /// <summary>
        /// Values are never changed in place (a VarStore replaces an entry to set it), so a copy
        /// may share them; a byte array is copied.
        /// </summary>
        public IVar Clone()
        {
            if (mType == VAR_TYPE.VAR_TYPE_BYTES && mValue != null)
            {
                return new VarValue(mType, ((byte[])mValue).Clone());
            }
            return new VarValue(mType, mValue);
        }

        public override string ToString()
        {
            // A null value prints as an empty string; otherwise the value's own ToString is used,
            // whatever the tag.
            return mValue == null ? string.Empty : mValue.ToString();
        }
    }
}
