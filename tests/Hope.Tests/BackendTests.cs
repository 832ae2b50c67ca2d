/*
 * Exercises a game-server connection of BackendService against a loopback TcpListener that the
 * test owns and uses to play the server. The constructor registers and connects the service,
 * accepts its socket, sends the welcome line and steps the engine until the service reports it is
 * connected. Each test queues requests through ActionRequest, reads the client's lines with
 * ReceiveLine or TryReceiveLine, answers with Send, and steps frames with StepUntil until a
 * callback, event or disconnect shows. Messages both ways are single-line ASCII JSON ending in
 * CRLF, and pendingLine carries an unfinished read from one call to the next.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TaltaTix.Backend;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using Object = UnityEngine.Object;

namespace Hope.Tests
{
    // The game-server connection as MainLoader opens it (BackendService.AddConnection, Connect), talking to a
    // socket of the test's own that plays the server's side of the line protocol.
    [Collection("Engine")]
    public class BackendTests : IDisposable
    {
        /// <summary>
        /// A request whose action name is whatever the test passes in; it declares no model type,
        /// so the tests check replies only through Response fields such as Raw.
        /// </summary>
        private class ActionRequest : GameRequest
        {
            private readonly string action;

            public ActionRequest(string action, Action<Response> callback) : base(callback)
            {
                this.action = action;
            }

            public override string ActionName => action;
            public override Type ModelDataType => null;
        }

        private readonly TcpListener listener;
        private readonly BackendService service;
        private readonly TcpClient client;
        private readonly StreamReader reader;
        private Task<string> pendingLine;

        public BackendTests()
        {
            // Port 0 has the OS pick a free port, and the real one is read back from LocalEndpoint
            // once the listener has started.
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            service = Engine.CreatePlaceholder<BackendService>();
            service.AddConnection(new Connection
            {
                Type = ConnectionType.GameServer,
                Host = "127.0.0.1",
                Port = ((IPEndPoint)listener.LocalEndpoint).Port,
                APIVersion = "1",
                KeepAliveIntervalS = 600f
            });
            service.Connect(ConnectionType.GameServer);
            // Accepting after Connect still works, because the started listener queues the
            // incoming connection until it is accepted.
            Task<TcpClient> accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000), "the client did not connect");
            client = accept.Result;
            reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            // The welcome lists the running Application.version among supported_clients; the
            // constructor then waits for IsConnected.
            Send(new JObject { ["welcome"] = "hi", ["supported_clients"] = new JArray(Application.version) });
            StepUntil(() => service.IsConnected(ConnectionType.GameServer));
        }

        public void Dispose()
        {
            // The service is destroyed before the socket closes, and the listener is stopped last.
            Object.DestroyImmediate(service.gameObject);
            client.Dispose();
            listener.Stop();
        }

        [Fact]
        public void OneRequestIsInFlightAndRepliesGoToTheRequestsInOrder()
        {
            Response first = null;
            Response second = null;
            service.SendRequest(new ActionRequest("first", r => first = r));
            service.SendRequest(new ActionRequest("second", r => second = r));

            Assert.Equal("first", (string)JObject.Parse(ReceiveLine())["action"]);
            // No second line arrives within 300 ms, so the second request is held back until the
            // first one is answered.
            Assert.Null(TryReceiveLine(300));

            Send(new JObject { ["action"] = "first", ["server_time"] = 1000, ["result"] = new JObject { ["n"] = 1 } });
            Assert.Equal("second", (string)JObject.Parse(ReceiveLine())["action"]);
            Send(new JObject { ["action"] = "second", ["server_time"] = 2000, ["result"] = new JObject { ["n"] = 2 } });
            StepUntil(() => second != null);

            Assert.True(first.IsSuccess && first.ActionName == "first" && first.Raw.Contains("1"));
            Assert.True(second.IsSuccess && second.ActionName == "second" && second.Raw.Contains("2"));
            // The last reply's server_time was 2000, and the upper bound leaves room for the clock
            // to advance while frames were stepped.
            Assert.InRange(service.ServerTime, 2000, 3000);
        }

        [Fact]
        public void ReplyWithoutServerTimeIsFatalAndDisconnects()
        {
            Response reply = null;
            service.SendRequest(new ActionRequest("get_user", r => reply = r));
            ReceiveLine();

            // A reply that omits server_time ends the connection instead of reaching the callback.
            Send(new JObject { ["action"] = "get_user", ["result"] = new JObject() });
            StepUntil(() => !service.IsConnected(ConnectionType.GameServer));

            Assert.Null(reply);
        }

        [Fact]
        public void GameErrorCodeGoesToTheCallbackAndTheConnectionStays()
        {
            Response reply = null;
            service.SendRequest(new ActionRequest("get_user", r => reply = r));
            ReceiveLine();

            // A plain error code such as 4004 reaches the callback as a failed Response with that
            // StatusCode.
            Send(new JObject { ["action"] = "get_user", ["server_time"] = 1, ["error"] = new JObject { ["error_code"] = 4004 } });
            StepUntil(() => reply != null);

            Assert.False(reply.IsSuccess);
            Assert.Equal(4004, reply.StatusCode);
            Assert.True(service.IsConnected(ConnectionType.GameServer));
        }

        [Fact]
        public void MaintenanceErrorCodeIsFatalInsteadOfAnAnswer()
        {
            Response reply = null;
            string maintenance = null;
            service.MaintenanceOccurred += (type, raw) => maintenance = raw;
            service.SendRequest(new ActionRequest("get_user", r => reply = r));
            ReceiveLine();

            // Error code 503 raises MaintenanceOccurred with the raw line, and the request's
            // callback is not called.
            Send(new JObject { ["action"] = "get_user", ["server_time"] = 1, ["error"] = new JObject { ["error_code"] = 503 } });
            StepUntil(() => maintenance != null);

            Assert.Null(reply);
            StepUntil(() => !service.IsConnected(ConnectionType.GameServer));
        }

        private void Send(JObject message)
        {
            // Formatting.None keeps the JSON on one line, so CRLF marks where the message ends.
            byte[] bytes = Encoding.ASCII.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None) + "\r\n");
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private string ReceiveLine()
        {
            string line = TryReceiveLine(5000);
            Assert.NotNull(line);
            return line;
        }

        // Steps frames (the client sends from its frame update and its network thread) until a line arrives.
        private string TryReceiveLine(int timeoutMs)
        {
            // A read left by a timed-out call is reused, because the reader allows only one
            // outstanding read and the line it brings must not be lost.
            pendingLine = pendingLine ?? reader.ReadLineAsync();
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!pendingLine.IsCompleted && DateTime.UtcNow < end)
            {
                Step();
            }
            if (!pendingLine.IsCompleted)
            {
                return null;
            }
            string line = pendingLine.Result;
            // Cleared so that the next call starts a new read.
            pendingLine = null;
            return line;
        }

        private static void StepUntil(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (!condition() && DateTime.UtcNow < end)
            {
                Step();
            }
            // The condition is checked again after the loop, so a timeout fails with this message.
            Assert.True(condition(), "condition not reached within 5 s");
        }

        private static void Step()
        {
            Engine.Step(0.01f);
            // The sleep gives the client's network thread real time as well as the engine's 0.01 s
            // step.
            Thread.Sleep(10);
        }
    }
}
