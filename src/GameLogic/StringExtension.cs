namespace Civilization.GameLogic
{
    /// <summary>
    /// The text and number helpers in the form called on the value itself; each forwards to the
    /// manager that does the work.
    /// </summary>
    public static class StringExtension
    {
        public static int IntParse(this string str, int defaultValue = 0)
        {
            return API.StringHelper.IntParse(str, defaultValue);
        }

        public static bool BoolParse(this string str, bool defaultValue = false)
        {
            return API.StringHelper.BoolParse(str, defaultValue);
        }

        public static string GetUIString(this string key)
        {
            return API.Text.GetUIString(key);
        }

        public static string GetSysString(this string key)
        {
            return API.Text.GetSysString(key);
        }

        public static string CurrencyToString(this long value)
        {
            return API.Tools.CurrencyToString(value);
        }
    }
}
