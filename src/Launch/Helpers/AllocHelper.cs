/*
 * Static factories that wrap constructors and Activator, so callers get instances, arrays,
 * collections and colors through one helper; every call returns a new object.
 */
using System;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Launch.Helpers
{
    /// <summary>
    /// Creates the object, collection or value that each method names.
    /// </summary>
    public static class AllocHelper
    {
        public static T CreateVar<T>()
        {
            // Needs a parameterless constructor, else Activator throws MissingMethodException; for
            // a value type it gives the default value.
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Creates an object of the given type through its public constructor without arguments.
        /// </summary>
        public static object CreateVar(Type type)
        {
            // For a value type the result is a boxed default; a null type throws
            // ArgumentNullException.
            return Activator.CreateInstance(type);
        }

        public static T[] CreateArray<T>(int length)
        {
            // A negative length throws OverflowException.
            return new T[length];
        }

        public static List<T> CreateList<T>()
        {
            return new List<T>();
        }

        public static List<T> CreateList<T>(int capacity)
        {
            // capacity only reserves space, Count starts at 0, and a negative capacity throws
            // ArgumentOutOfRangeException.
            return new List<T>(capacity);
        }

        public static List<T> CreateList<T>(IEnumerable<T> items)
        {
            // Copies the items into a new list, so later changes to the source are not seen; null
            // throws ArgumentNullException.
            return new List<T>(items);
        }

        public static Queue<T> CreateQueue<T>()
        {
            return new Queue<T>();
        }

        public static Dictionary<TKey, TValue> CreateDictionary<TKey, TValue>()
        {
            return new Dictionary<TKey, TValue>();
        }

        public static DictionaryEx<TKey, TValue> CreateDictionaryEx<TKey, TValue>()
        {
            return new DictionaryEx<TKey, TValue>();
        }

        /// <summary>
        /// Components are stored as given, without clamping to 0..1.
        /// </summary>
        public static Color CreateColor(float r, float g, float b, float a)
        {
            return new Color(r, g, b, a);
        }
    }
}
