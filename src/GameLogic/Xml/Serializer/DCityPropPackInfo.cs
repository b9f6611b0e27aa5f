/*
 * Builds a list of property modifiers for a city prop pack from two XML attributes, PropsList and
 * RecordList, appending both to the same PropList in that order. Each modifier holds a name, a
 * calculation type (0 for Add, 1 for Ratio) and a float value. CopyFromLaunch instead takes the ID
 * and the list from launch data and shares that list.
 */
using System;
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCityPropPackInfo
    {   

        #region init

        public DCityPropPackInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);

            // PropList is always null in a new instance, so this branch creates the list that
            // Parse appends to, and it has to run before Parse.
            if (PropList != null)
            {
                PropList.Clear();
            }
            else
            {
                PropList = new List<PropInfo>();
            }

            string propsList = table.GetValue("@PropsList");
            string recordList = table.GetValue("@RecordList");
            Parse(propsList);
            Parse(recordList);
        }

        public DCityPropPackInfo(CityPropPackInfo launchData)
        {
            CopyFromLaunch(launchData);
        }
        #endregion
        #region define

        public int ID { get; private set; }

        public List<PropInfo> PropList { get; private set; }

        #endregion

        public void CopyFromLaunch(CityPropPackInfo launchData)
        {
            if (launchData == null)
            {
                return;
            }

            ID = launchData.ID;
            PropList = launchData.PropList;
        }


        /// <summary>
        /// Splits the string on commas, then splits each entry on a colon into a name and a value.
        /// Example: "AddAttack:5,RatioDefense:0.1" yields Attack with type 0 and value 5, and
        /// Defense with type 1 and value 0.1.
        /// </summary>
        private void Parse(string strprops)
        {
            if (!string.IsNullOrEmpty(strprops))
            {
                string[] arr = LaunchUtils.Split(strprops, ',');
                if (arr != null && arr.Length > 0)
                {
                    string value = string.Empty;
                    // calType is declared outside the loop, so an entry that contains neither
                    // keyword reuses the type of the previous entry, or 0 if it is the first.
                    int calType = 0;

                    for (int i = 0; i < arr.Length; ++i)
                    {
                        value = arr[i];
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Add is checked before Ratio, and the matched keyword is removed from
                            // the text before the colon split.
                            if (value.Contains("Add"))
                            {
                                calType = 0;
                                value = value.Replace("Add", string.Empty);
                            }
                            else if (value.Contains("Ratio"))
                            {
                                calType = 1;
                                value = value.Replace("Ratio", string.Empty);
                            }
                        }

                        string[] arr2 = LaunchUtils.Split(value, ':');
                        // Entries that do not split into exactly two parts are skipped, and a
                        // value that does not parse becomes 0.
                        if (arr2.Length == 2)
                        {
                            string propName = arr2[0];
                            float propValue = LaunchUtils.FloatParse(arr2[1], 0.0f);

                            PropList.Add(new PropInfo(propName, calType, propValue));
                        }
                    }
                }
            }
        }
    }
}
