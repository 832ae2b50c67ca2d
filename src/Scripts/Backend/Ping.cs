/*
 * Measures the average ICMP round-trip time to an address over four pings, either synchronously or
 * on a thread-pool thread.
 */
using System.Net.NetworkInformation;
using System.Threading;

namespace TaltaTix.Backend
{
    public class Ping
    {
        private const int pingAttempts = 4;

        public static long RunPing(string address)
        {
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();

            // Create a buffer of 32 bytes of data to be transmitted.
            int timeout = 1000;
            // TTL of 64 with the don't-fragment flag set; the 32-byte payload is all zeros.
            PingOptions options = new PingOptions(64, true);
            byte[] buffer = new byte[32];

            long totalTime = 0;
            int successfulPings = 0;

            for (int i = 0; i < pingAttempts; ++i)
            {
                try
                {
                    PingReply reply = pingSender.Send(address, timeout, buffer, options);
                    if (reply.Status == IPStatus.Success)
                    {
                        ++successfulPings;
                        totalTime += reply.RoundtripTime;
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError(e); // Log Error
                }
            }

            // Integer average over successful replies only: round trips of 20 and 31 ms with two
            // failures give 25. long.MaxValue means no reply succeeded.
            return successfulPings > 0 ? totalTime / successfulPings : long.MaxValue;
        }

        public static void RunPingAsync(string address, System.Action<long> result)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                // The callback runs on the thread-pool thread, not on the caller's thread.
                result(RunPing(address));
            });
        }
    }
}
