/*
 * Checks player text against API.Text.FilterList, masks it, and validates role names.
 * GetFilterType runs the length checks and then the word check, returning the first failure.
 * FilterWords replaces each listed entry with a mask string. The exception is an entry that parses
 * to an integer from 1 to 8191 and lies inside a ChatData English or Chinese pattern match; that
 * entry is left, and the match can optionally be rewritten with U+0003. The name limit comes from
 * the CreateRoleNameMax config entry, with 16 passed to the parser as its default.
 */
using System;
using System.Text.RegularExpressions;
using Civilization.Launch.Language;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using Civilization.Core.Timer;

namespace Civilization.GameLogic.Manager
{
    public class FilterManager
    {
        //角色名筛选类型
        public enum NameFilterType
        {
            OK,
            LengthZero,
            LengthMax,
            Illegality,
        }

        public FilterManager()
        {
        }

        //是否包含筛选文字
        public bool IsContainFilterWords(string strWord)
        {
            // A null or empty string counts as containing a filter word, so it is never accepted
            // here. Matching uses ordinal, case-sensitive Contains.
            if (string.IsNullOrEmpty(strWord))
                return true;

            int tmpCount = API.Text.FilterList.Count;
            for (int i = 0; i < tmpCount; i++)
            {
                if (strWord.Contains(API.Text.FilterList[i]))
                    return true;
            }
            return false;
        }

        //文字过滤
        public string FilterWords(string strWord, string filter = "*", bool autoAddNoFilterFlag = false)
        {
            if (string.IsNullOrEmpty(strWord))
                return string.Empty;

            //自动加入白名单功能的相关变量
            MatchCollection eng = Regex.Matches(strWord, ChatData.Englishpattern);
            MatchCollection chn = Regex.Matches(strWord, ChatData.Chinapattern);

            // The two match sets were taken once from the original text, so later masking does not
            // change which spans count as exempt.
            int tmpCount = API.Text.FilterList.Count;
            for (int i = 0; i < tmpCount; i++)
            {
                bool can_filter = true;
                if (strWord.Contains(API.Text.FilterList[i]))
                {
                    // Only entries whose IntParse result lies between 1 and 8191 can be exempted;
                    // every other entry is masked wherever found.
                    int id = API.Tools.IntParse(API.Text.FilterList[i], 0);
                    if (id > 0 && id < 8192)
                    {
                        string word = API.Text.FilterList[i];
                        if (eng != null && eng.Count > 0)
                        {
                            foreach (Match m in eng)
                            {
                                if (m.Value.Contains(word))
                                {
                                    // The entry is left unmasked whether or not the flag is set.
                                    // The flag only controls whether the match is rewritten with
                                    // U+0003 through StringHelper.StringBuilder.
                                    can_filter = false;
                                    if (autoAddNoFilterFlag)
                                        strWord = strWord.Replace(m.Value, API.StringHelper.StringBuilder('\u0003', m.Value));
                                }
                            }
                        }
                        if (chn != null && chn.Count > 0)
                        {
                            foreach (Match m in chn)
                            {
                                if (m.Value.Contains(word))
                                {
                                    can_filter = false;
                                    if (autoAddNoFilterFlag)
                                        strWord = strWord.Replace(m.Value, API.StringHelper.StringBuilder('\u0003', m.Value));
                                }

                            }
                        }
                    }

                    // Replace swaps each whole occurrence for the mask string, so the entry "bad"
                    // in "a bad bad" gives "a * *" with the default mask, not one star per letter.
                    if (can_filter)//如果没在白名单
                        strWord = strWord.Replace(API.Text.FilterList[i], filter);
                }
            }
            return strWord;
        }

        //过滤器类型判断
        public FilterManager.NameFilterType GetFilterType(string myName)
        {
            // Checks run in this order and return the first failure. myName must be non-null,
            // because IsZeroLength reads its Length.
            if (IsZeroLength(myName))
            {
                return FilterManager.NameFilterType.LengthZero;
            }
            else if (IsOverMaxLength(myName))
            {
                return FilterManager.NameFilterType.LengthMax;
            }
            else if (IsContainFilterWords(myName))
            {
                return FilterManager.NameFilterType.Illegality;
            }
            return FilterManager.NameFilterType.OK;
        }

        //是否为空字符串
        public bool IsZeroLength(string myString)
        {
            if (myString.Length == 0)
            {
                return true;
            }
            return false;
        }

        //是否超出最大长度限制 
        public bool IsOverMaxLength(string myString)
        {
            int maxLength = GetMaxLength();

            if (maxLength != -1) //获取GameConfig 最大长度
            {
                // The test is strictly less-than, so with a limit of 16, a name measuring exactly
                // 16 is reported as over the limit.
                if (API.UITools.GetStrLength(myString) < maxLength)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // A configured limit of -1 rejects every name.
                LogHelper.LogWarning("GameConfig  CreateRoleNameMax is error!");
                return true;
            }
        }

        // 截取字符串
        public void SubStringByMax(ref string myName)
        {
            // Truncates by char count via string.Length, which can differ from the
            // API.UITools.GetStrLength measure that IsOverMaxLength uses.
            if (!string.IsNullOrEmpty(myName) && myName.Length > GetMaxLength())
            {
                myName = myName.Substring(0, GetMaxLength());
            }
        }

        // 获取配置最大长度
        private int GetMaxLength()
        {
            // Read from config on every call, so a change to the loaded config applies at once; 16
            // is the default passed to IntParse.
            int value = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.CreateRoleNameMax), 16);

            return value;
        }
    }
}
