using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;

/// <summary>
/// Remembers texts that were just shown, each for its own number of seconds, so a repeat within
/// that time can be dropped. Contains is true from InsertStatement until the time has passed.
/// </summary>
public class RepeatStatement : BaseHelper, IUpdate
{
    private Dictionary<string, float> mStatements = new Dictionary<string, float>();
    private List<string> mExpired = new List<string>();

    public bool Contains(string statement)
    {
        float endTime;
        if (statement == null || !mStatements.TryGetValue(statement, out endTime))
        {
            return false;
        }
        return Time.realtimeSinceStartup < endTime;
    }

    public void InsertStatement(string statement, float duration)
    {
        if (statement == null)
        {
            return;
        }
        mStatements[statement] = Time.realtimeSinceStartup + duration;
    }

    public void Update()
    {
        if (mStatements.Count == 0)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        mExpired.Clear();
        foreach (KeyValuePair<string, float> item in mStatements)
        {
            if (now >= item.Value)
            {
                mExpired.Add(item.Key);
            }
        }
        for (int i = 0; i < mExpired.Count; i++)
        {
            mStatements.Remove(mExpired[i]);
        }
    }

}
