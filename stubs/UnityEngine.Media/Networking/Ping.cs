// Stand-in for Unity's Ping: a real ICMP echo (System.Net.NetworkInformation) sent in the background. isDone turns
// true when the reply or the timeout came; time is the round trip in ms, or -1 when there was no reply.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private const int TimeoutMs = 5000;
        private readonly Task<int> echo;

        public Ping(string address)
        {
            echo = Task.Run(() => Send(address));
        }

        public bool isDone
        {
            get { return echo.IsCompleted; }
        }

        public int time
        {
            get { return echo.IsCompleted ? echo.Result : -1; }
        }

        private static async Task<int> Send(string address)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping sender = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = await sender.SendPingAsync(address, TimeoutMs);
                    return reply.Status == IPStatus.Success ? (int)reply.RoundtripTime : -1;
                }
            }
            catch (System.Exception)
            {
                return -1;
            }
        }
    }
}
