using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RandomNameSerializer : Serializer
    {
        public const string FileName = "RandomName";

        [SerializeField]
        private RandomNameInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        private System.Random mRandom = new System.Random();

        /// <summary>
        /// A name built from a random first, second and third part of the rows of the language and
        /// area, joined by their ConnectChar; a name different from the last one when the rows
        /// allow it. Parts are split on ','.
        /// </summary>
        public string GetRandomName(string language, string area, string lastName)
        {
            List<RandomNameInfo> rows = new List<RandomNameInfo>();
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (mArrays[i] != null && mArrays[i].Languages == language && mArrays[i].Area == area)
                    {
                        rows.Add(mArrays[i]);
                    }
                }
            }
            if (rows.Count == 0)
            {
                return string.Empty;
            }
            string name = string.Empty;
            for (int tries = 0; tries < 10; tries++)
            {
                RandomNameInfo row = rows[mRandom.Next(rows.Count)];
                name = string.Concat(Pick(row.FirstName), row.ConnectChar, Pick(row.SecondName), Pick(row.ThirdName));
                if (name != lastName)
                {
                    break;
                }
            }
            return name;
        }

        private string Pick(string parts)
        {
            if (string.IsNullOrEmpty(parts))
            {
                return string.Empty;
            }
            string[] list = parts.Split(',');
            return list[mRandom.Next(list.Length)];
        }
    }
}
