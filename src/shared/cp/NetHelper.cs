/*
 * Decides whether the machine counts as online by scanning its network adapters. The first adapter
 * that is up and not loopback settles both the result and the reported connection style.
 */
using System.Net.NetworkInformation;

namespace cp.shared.utils
{
    public static class NetHelper
    {
        /// <summary>
        /// 联网方式
        /// </summary>
        public enum InternetConnectionStyle
        {
            None = 0,
            Lan = 1,
            Modem = 2,
        }

        /// <summary>
        /// 有一块已启用的非回环网卡即视为已联网，style 给出该网卡的联网方式。
        /// </summary>
        public static bool IsConnectedToInternet(out InternetConnectionStyle style)
        {
            // style stays None when no adapter qualifies, and the method then returns false.
            style = InternetConnectionStyle.None;
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                // A PPP adapter counts as Modem and any other type as Lan. If several adapters
                // qualify, enumeration order decides which one is reported.
                style = adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp
                    ? InternetConnectionStyle.Modem
                    : InternetConnectionStyle.Lan;
                return true;
            }
            return false;
        }
    }
}
