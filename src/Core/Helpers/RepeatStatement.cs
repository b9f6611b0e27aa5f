using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Core.Helpers
{
    /// <summary>
    /// Texts held for a while so that the same broadcast is not shown twice: a text inserted with
    /// a duration counts as contained until that many seconds have passed.
    /// </summary>
    public class RepeatStatement : BaseHelper
    {
        private readonly Dictionary<string, float> mStatements = new Dictionary<string, float>();

        public bool Contains(string statement)
        {
            float endTime;
            if (statement == null || !mStatements.TryGetValue(statement, out endTime))
            {
                return false;
            }
            if (Time.realtimeSinceStartup >= endTime)
            {
                mStatements.Remove(statement);
                return false;
            }
            return true;
        }

        public void InsertStatement(string statement, float duration)
        {
            if (statement != null)
            {
                mStatements[statement] = Time.realtimeSinceStartup + duration;
            }
        }

        public override void OnSystemUnload()
        {
            mStatements.Clear();
            base.OnSystemUnload();
        }
    }
}
