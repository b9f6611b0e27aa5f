using System;
using System.Collections.Generic;

namespace Civilization.Core.Var
{
    /// <summary>
    /// A pool of objects of one type: CreateVar hands out a collected object or makes a new one
    /// through the type's constructor without arguments, and CollectVar takes one back. The pool
    /// starts with the given number of objects made in advance.
    /// </summary>
    public class VarHelper
    {
        private readonly Type mType;
        private readonly Stack<object> mFree = new Stack<object>();

        public VarHelper(Type type, int count)
        {
            mType = type;
            for (int i = 0; i < count; i++)
            {
                mFree.Push(Activator.CreateInstance(mType));
            }
        }

        public object CreateVar()
        {
            if (mFree.Count > 0)
            {
                return mFree.Pop();
            }
            return Activator.CreateInstance(mType);
        }

        /// <summary>
        /// Objects of another type, null and objects already collected are not taken.
        /// </summary>
        public void CollectVar(object var)
        {
            if (var != null && var.GetType() == mType && !mFree.Contains(var))
            {
                mFree.Push(var);
            }
        }
    }
}
