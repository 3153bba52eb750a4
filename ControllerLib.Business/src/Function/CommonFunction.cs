/*
 * Network reachability check based on an ICMP ping.
 */
using System.Net.NetworkInformation;

namespace ControllerLib.Business.Function
{
    public static class CommonFunction
    {
        /// <summary>
        /// 地址能否 ping 通(1 秒)
        /// </summary>
        public static bool GetIPLinkState(string ip)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Any reply other than Success, such as a timeout after 1000 ms, gives false,
                    // as does a PingException.
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}
