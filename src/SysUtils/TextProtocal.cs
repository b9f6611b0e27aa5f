using System;
using System.Globalization;
using System.Text;
using Civilization.Core.Var;

namespace SysUtils
{
    /// <summary>
    /// The text form of a VarStore used by the web services: one token per value, separated by
    /// spaces, each token its type letter followed by the value with reserved characters escaped
    /// (i int, l int64, f float, d double, b bool, s string, w wide string).
    /// </summary>
    public static class TextProtocal
    {
        /// <summary>
        /// False, with msg unchanged, when the store holds a value that has no text form.
        /// </summary>
        public static bool EncodeMessage(VarStore store, ref string msg)
        {
            if (store == null)
            {
                return false;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < store.GetCount(); i++)
            {
                string token;
                IVar var = store.GetVar(i);
                switch (var.GetVarType())
                {
                    case VAR_TYPE.VAR_TYPE_BOOL: token = var.GetBool() ? "b1" : "b0"; break;
                    case VAR_TYPE.VAR_TYPE_BYTE:
                    case VAR_TYPE.VAR_TYPE_SHORT:
                    case VAR_TYPE.VAR_TYPE_INT: token = "i" + var.GetInt().ToString(CultureInfo.InvariantCulture); break;
                    case VAR_TYPE.VAR_TYPE_INT64: token = "l" + var.GetInt64().ToString(CultureInfo.InvariantCulture); break;
                    case VAR_TYPE.VAR_TYPE_FLOAT: token = "f" + var.GetFloat().ToString("R", CultureInfo.InvariantCulture); break;
                    case VAR_TYPE.VAR_TYPE_DOUBLE: token = "d" + var.GetDouble().ToString("R", CultureInfo.InvariantCulture); break;
                    case VAR_TYPE.VAR_TYPE_STRING: token = "s" + Uri.EscapeDataString(var.GetString()); break;
                    case VAR_TYPE.VAR_TYPE_WIDESTR: token = "w" + Uri.EscapeDataString(var.GetWideStr()); break;
                    default: return false;
                }
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(token);
            }
            msg = sb.ToString();
            return true;
        }

        /// <summary>
        /// Appends the values of the text to store; false at the first token it cannot read, with
        /// the values before it kept.
        /// </summary>
        public static bool DeocdeMessage(string info, ref VarStore store)
        {
            if (info == null || store == null)
            {
                return false;
            }
            string[] tokens = info.Trim('\r', '\n', '\0', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tokens.Length; i++)
            {
                string value = tokens[i].Substring(1);
                switch (tokens[i][0])
                {
                    case 'b':
                        store.AddBool(value == "1");
                        break;
                    case 'i':
                        int iv;
                        if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out iv)) return false;
                        store.AddInt(iv);
                        break;
                    case 'l':
                        long lv;
                        if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lv)) return false;
                        store.AddInt64(lv);
                        break;
                    case 'f':
                        float fv;
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fv)) return false;
                        store.AddFloat(fv);
                        break;
                    case 'd':
                        double dv;
                        if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dv)) return false;
                        store.AddDouble(dv);
                        break;
                    case 's':
                        store.AddString(Uri.UnescapeDataString(value));
                        break;
                    case 'w':
                        store.AddWideStr(Uri.UnescapeDataString(value));
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }
    }
}
