/*
 * Three static checks each take a target address from the application settings, falling back to a
 * built-in one when the key is absent, send a single ICMP echo with a fixed timeout and turn the
 * reply status into a bool. They share no state, so they can be called in any order, and each
 * blocks the caller until a reply arrives or the timeout passes.
 */
using System;
using System.Configuration;

namespace Tool
{
    /// <summary>
    /// Ping-based reachability checks; every failure, including an exception, is reported as false.
    /// </summary>
    public class NetConnectionsHelper
    {
        /// <summary>
        ///  检测内网服务器是否可达
        /// </summary>
        /// <returns></returns>
        public static bool PingCheckInternet()
        {
            // The fallback applies only when the PingCheckInternet key is missing; a configured
            // value always wins, even if it cannot be reached.
            string netAddress = ConfigurationManager.AppSettings["PingCheckInternet"] ?? "10.168.1.8";

            try
            {
                // The using block disposes the Ping on every exit, including the returns inside
                // it.
                using (System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping())
                {
                    // 2000 ms timeout; a host that is up but blocks ICMP is reported as unreachable.
                    System.Net.NetworkInformation.PingReply pingReply = pinger.Send(netAddress, 2000);//IP
                    // Any status other than Success, TimedOut for example, gives false.
                    if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // A misconfigured address that makes Send throw is therefore indistinguishable
                // from a host that does not answer.
                return false;
            }
        }

        /// <summary>
        ///  自动扫描项目用
        /// </summary>
        /// <returns></returns>
        public static bool PingCheckInternet_PCBA()
        {
            // Read from its own key, so this target can be configured apart from the two servers
            // checked by the other methods.
            string netAddress = ConfigurationManager.AppSettings["PingCheckInternet_PCBA"] ?? "203.0.113.10";

            try
            {
                using (System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping())
                {
                    // 5000 ms timeout.
                    System.Net.NetworkInformation.PingReply pingReply = pinger.Send(netAddress, 5000);//IP
                    if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///  检测第二个内网服务器是否可达
        /// </summary>
        /// <returns></returns>
        public static bool PingCheckInternet2()
        {
            string netAddress = ConfigurationManager.AppSettings["PingCheckInternet2"] ?? "10.168.2.19";

            try
            {
                using (System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping())
                {
                    // Same 2000 ms ping as the first server, made against the second address.
                    System.Net.NetworkInformation.PingReply pingReply = pinger.Send(netAddress, 2000);//IP
                    if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
