using System;
using UnityEngine;

/// <summary>
/// Layout of the buildings of a map city: offsets from the city's centre and the building ids.
/// </summary>
public class CityConfig : ScriptableObject
{
    [Serializable]
    public struct BuildItem
    {
        public int x;
        public int y;
        public byte id;
    }

    [Serializable]
    public struct DataItem
    {
        /// <summary>
        /// No layout: builds is null.
        /// </summary>
        public static readonly DataItem NONE = new DataItem();

        public BuildItem[] builds;
    }

    public DataItem[] items;
}
