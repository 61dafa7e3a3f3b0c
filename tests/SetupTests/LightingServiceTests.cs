/*
 * Tests the lighting socket protocol against a local Server. ServerFixture starts the server once
 * for the test class and stops it when the class is disposed. Server.Frames is shared with the
 * server and read only under its lock. One test runs SetupHelper's matrix control job and checks
 * the first three frames it sends. The other uses SocketClient directly and checks the byte layout
 * of a request frame: three header bytes, a type byte at index 3, a 4-byte length, then a UTF-16
 * body.
 */
extern alias helper;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using LightingService;
using Xunit;
using SocketClient = helper::SetupHelper.SocketClient;

namespace SetupTests
{
    public sealed class ServerFixture : IDisposable
    {
        public readonly Server Server = new Server();
        public ServerFixture() { Server.Start(); }
        public void Dispose() { Server.Stop(); }
    }

    public class LightingServiceTests : IClassFixture<ServerFixture>
    {
        readonly Server server;
        public LightingServiceTests(ServerFixture fixture) { server = fixture.Server; }

        /// <summary>
        /// Polls up to 50 times at 100 ms, about five seconds, then returns one final check of the
        /// condition.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// Returns the newest frame whose type byte matches, or null if there is none.
        /// </summary>
        byte[] Frame(byte type) { lock (server.Frames) { return server.Frames.LastOrDefault(f => f[3] == type); } }

        [Fact]
        public void MatrixControl_ConnectsAndAsksServiceState()
        {
            using (var box = new Sandbox())
            {
                int before;
                // The count taken before the run lets the checks skip frames left over from other
                // tests.
                lock (server.Frames) { before = server.Frames.Count; }
                var log = box.Run(Sandbox.SetupHelper, "job=matrixcontrol", "type=request").Log;
                // Reached only once connected: Mono cannot create the Aura COM object by CLSID, so the job ends there.
                Assert.Contains("Control Matrix Error: System.PlatformNotSupportedException", log);
                // On connecting it asks the service's version, then the matrix FW support and FW status.
                Assert.True(WaitFor(() => { lock (server.Frames) { return server.Frames.Count >= before + 3; } }));
                byte[][] sent;
                lock (server.Frames) { sent = server.Frames.Skip(before).ToArray(); }
                Assert.Equal(new byte[] { 0x01, 0xA0, 0xA1 }, sent.Take(3).Select(f => f[3]));
                // The first frame's body after the 8-byte header is the version string in UTF-16.
                Assert.Equal("1.0.4", Encoding.Unicode.GetString(sent[0], 8, sent[0].Length - 8));
                // Both follow-up requests are header only, with no body.
                Assert.Equal(new[] { 8, 8 }, sent.Skip(1).Take(2).Select(f => f.Length));
            }
        }

        [Fact]
        public void SocketClient_FramesRequestAndGetsToken()
        {
            var client = SocketClient.GetInstance();
            client.Start();
            Assert.True(WaitFor(() => client.IsConnection));
            client.SendToServer(SocketClient.ACMSG_TYPE.ACMSG_GET_LEDMATRIX, "Omni,Request");
            // The stand-in sends each reply in pieces, so the token is read only from whole frames.
            Assert.True(WaitFor(() => client.RequestToken && Frame(0x01) != null));
            var body = Encoding.Unicode.GetBytes("Omni,Request");
            // The length field comes from BitConverter, so it uses the machine's byte order, and
            // it counts body bytes rather than characters.
            Assert.Equal(new byte[] { 0xAC, 0x01, 0xA1, 0xA4 }.Concat(BitConverter.GetBytes(body.Length)).Concat(body), Frame(0xA4));
            // The reply frame has type 0x01 and a length field of 10.
            Assert.Equal(new byte[] { 0xAC, 0x01, 0xA1, 0x01, 10, 0, 0, 0 }, Frame(0x01).Take(8));
        }
    }
}
