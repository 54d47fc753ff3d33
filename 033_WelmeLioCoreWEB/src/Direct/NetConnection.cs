/*
 * Answers network questions through independent static helpers: a local connection-state check and
 * a forced reachability check through WinInet, a ping probe of two well-known hosts, a hop-by-hop
 * route trace, and a lookup of a DNS server address. The methods share no state and need no call
 * order; each call reads the system afresh or builds its own Ping.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Core.WEB.Direct
{
    public static class NetConnection
    {
        #region HaveNetWork

        public static bool HaveNetWork()
        {
            var flags = WinInet.InetConnStateFlags.INTERNET_CONNECTION_CONFIGURED;
            // The flags are passed by ref, so the call may overwrite them; they are discarded
            // afterwards and only the boolean result is returned.
            return WinInet.InternetGetConnectedState(ref flags, 0);
        }

        public static bool HaveInternet()
        {
            // Unlike HaveNetWork, this contacts a fixed host with the force-connection flag, so it
            // can block on network I/O.
            var lpdwFlags = WinInet.InetCheckConnFlags.FLAG_ICC_FORCE_CONNECTION;
            const string lpszDestination = "www.microsoft.com";
            return WinInet.InternetCheckConnection(lpszDestination, ref lpdwFlags, 0);
        }
        #endregion

        #region CheckInternetConnection

        public static bool GetIsInternetConnectionAvailable()
        {
            var functionReturnValue = false;
            // Returns false at once when no interface is available, skipping the pings.
            if (!NetworkInterface.GetIsNetworkAvailable())
                return functionReturnValue;

            string[] hosts = { "www.google.com", "www.microsoft.com" };

            try
            {
                using (var ping = new Ping())
                {
                    // Any stops at the first success, so the second host is pinged only if the
                    // first fails, each waiting up to 300 ms; an exception from Send falls into
                    // the catch and leaves the result false.
                    if (hosts.Select(url => ping.Send(url, 300)).Any(reply => reply.Status == IPStatus.Success))
                        functionReturnValue = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return functionReturnValue;
        }
        #endregion

        #region Traceroute

        public static string Traceroute(string ipAddressOrHostName)
        {
            // Only the first resolved address is traced; an empty result makes the indexer throw.
            var ipAddress = Dns.GetHostAddresses(ipAddressOrHostName)[0];
            var builder = new StringBuilder();

            using (var pingSender = new Ping())
            {
                var options = new PingOptions();

                var stopwatch = new Stopwatch();

                var buffer = new byte[32];

                options.DontFragment = true;
                // TTL starts at 1 and rises by one each round, so each send expires one hop
                // further; at i = 3 the TTL is 3.
                options.Ttl = 1;

                const int maxTTL = 30;

                builder.AppendLine(
                    $"Tracing route to {ipAddress} over a maximum of {maxTTL} hops:");
                builder.AppendLine();

                for (var i = 1; i < maxTTL + 1; i++)
                {
                    stopwatch.Reset();
                    stopwatch.Start();

                    // The stopwatch times the whole Send, so a hop that never answers shows about
                    // 5000 ms.
                    var reply = pingSender.Send(ipAddress, 5000, buffer, options);

                    stopwatch.Stop();

                    builder.AppendLine($"{i}\t{stopwatch.ElapsedMilliseconds} ms\t{reply.Address}");

                    // The loop ends on Success or after 30 hops.
                    if (reply.Status == IPStatus.Success)
                    {
                        builder.AppendLine();
                        builder.AppendLine("Trace complete.");
                        break;
                    }

                    options.Ttl++;
                }
            }
            return builder.ToString();
        }
        #endregion

        #region GetDnsAdress

        public static IPAddress GetDnsAdress()
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus != OperationalStatus.Up) continue;
                // Returns the first DNS address of the first up interface in enumeration order; up
                // interfaces without one are skipped.
                foreach (var address in networkInterface.GetIPProperties().DnsAddresses)
                    return address;
            }
            throw new InvalidOperationException("Unable to find DNS Address");
        }
        #endregion
    }
}
