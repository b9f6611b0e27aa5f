/*
 * Holds login verification status codes as strings, "2", "1" and "0", so matching them is a string
 * comparison.
 */
namespace Civilization.GameLogic.Define
{
    public class LoginDefine
    {
        public const string STATUS_SUCCESS  = "2"; // 验证成功
        public const string STATUS_FAIL     = "1"; // 验证失败
        public const string STATUS_CANCEL   = "0"; // 取消验证

        public LoginDefine()
        {
        }
    }
}
