/*
 * Each check runs one pattern anchored at both ends through IsMatch, so the whole string must fit
 * and an empty string fails every pattern. A null value returns false before Regex is called,
 * because Regex would throw on it.
 */
using System.Text.RegularExpressions;

namespace jalvivik.shared.utils
{
    /// <summary>
    /// 注册信息的格式检查，规则与注册窗口的提示一致。
    /// </summary>
    public static class ValidHelper
    {
        /// <summary>
        /// 只含 a~z、A-Z、0-9 及中文。
        /// </summary>
        public static bool IsWellLoginName(string value)
        {
            return IsMatch(value, @"^[a-zA-Z0-9\u4e00-\u9fa5]+$");
        }

        /// <summary>
        /// 字母、数字及其他可见的非字母字符，不含空白；长度由调用者检查。
        /// </summary>
        public static bool IsWellPassword(string value)
        {
            // 0x21 to 0x7e is printable ASCII without the space, so spaces, tabs and Chinese
            // characters fail.
            return IsMatch(value, @"^[\x21-\x7e]+$");
        }

        public static bool IsEmail(string value)
        {
            return IsMatch(value, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        /// <summary>
        /// 不多于11位的数字串。
        /// </summary>
        public static bool IsQQ(string value)
        {
            return IsMatch(value, @"^\d{1,11}$");
        }

        /// <summary>
        /// 区号及分机号用“-”区隔，如 010-12345678-123。
        /// </summary>
        public static bool IsPhone(string value)
        {
            // 010-12345678-123 splits into area code, 8-digit number and extension. Without dashes
            // only 7 or 8 digits pass, so 01012345678 fails.
            return IsMatch(value, @"^(\d{3,4}-)?\d{7,8}(-\d{1,6})?$");
        }

        /// <summary>
        /// 11位数字串。
        /// </summary>
        public static bool IsMobile(string value)
        {
            return IsMatch(value, @"^\d{11}$");
        }

        static bool IsMatch(string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, pattern);
        }
    }
}
