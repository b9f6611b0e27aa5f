/*
 * Wraps a public ResItem list in a Serializable class, with append, count and indexed read over
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.UI;

[Serializable]
public class SerializableList
{
    public List<ResItem> data = new List<ResItem>();

    public void Add(ResItem item)
    {
        data.Add(item);
    }

    public int Count => data.Count;

    public ResItem Get(int index)
    {
        // An index below zero or at least Count throws ArgumentOutOfRangeException.
        return data[index];
    }
}
