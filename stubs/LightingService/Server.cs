// Stands in for the vendor's lighting service ("AURA Plugin Socket Server") on 127.0.0.1:13031.
// Frames both ways: 8-byte header (AC 01 sender type, Int32 LE body length), then the body; requests are UTF-16LE, replies ASCII.
// Each reply goes out in three TCP segments, so a client must read until a header or body is whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LightingService
{
    public class Server
    {
        public const int Port = 13031;
        public const byte ACS_VERSION = 0x01, FW_SUPPORT = 0xA0, FW_STATUS = 0xA1, MATRIX_APPLY = 0xA2, GET_LEDMATRIX = 0xA4;

        /// <summary>Every frame received (header and body), in arrival order.</summary>
        public readonly List<byte[]> Frames = new List<byte[]>();
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public static void Main()
        {
            new Server().Start();
            Console.WriteLine("Lighting service stand-in listening on 127.0.0.1:{0}", Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        lock (clients) { clients.Add(client); }
                        Task.Run(() => Serve(client));
                    }
                }
                catch (Exception) { } // listener stopped
            });
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) { clients.ForEach(c => c.Close()); }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                Task replies = Task.FromResult(0);
                while (true)
                {
                    byte[] header = ReadFull(stream, 8);
                    byte[] body = ReadFull(stream, BitConverter.ToInt32(header, 4));
                    byte[] frame = new byte[header.Length + body.Length];
                    header.CopyTo(frame, 0);
                    body.CopyTo(frame, header.Length);
                    lock (Frames) { Frames.Add(frame); }
                    string request = Encoding.Unicode.GetString(body);
                    Console.WriteLine("Received type 0x{0:X2}: \"{1}\"", header[3], request);
                    string reply = Reply(header[3], request, out byte replyType);
                    if (reply != null)
                    {
                        byte[] replyBody = Encoding.ASCII.GetBytes(reply);
                        byte[] replyFrame = new byte[] { 0xAC, 0x01, 0xA1, replyType, 0, 0, 0, 0 };
                        BitConverter.GetBytes(replyBody.Length).CopyTo(replyFrame, 4);
                        // Sent after the earlier replies, in three pieces, the way TCP may deliver
                        // a frame: part of the header, then the rest of it with half the body,
                        // then the other half. Requests are read on meanwhile.
                        replies = replies.ContinueWith(_ =>
                        {
                            int half = replyBody.Length / 2;
                            stream.Write(replyFrame, 0, 4);
                            Thread.Sleep(20);
                            stream.Write(replyFrame, 4, 4);
                            stream.Write(replyBody, 0, half);
                            Thread.Sleep(20);
                            stream.Write(replyBody, half, replyBody.Length - half);
                        });
                    }
                }
            }
            catch (Exception) { } // connection closed
            finally { client.Close(); }
        }

        /// <summary>The answer to one request, or null for none.</summary>
        private static string Reply(byte type, string request, out byte replyType)
        {
            replyType = type;
            switch (type)
            {
                case ACS_VERSION: return "1.0.0";
                case FW_SUPPORT: return "1";
                case FW_STATUS: return "1";
                case GET_LEDMATRIX:
                    replyType = MATRIX_APPLY;
                    return request == "Omni,Request" ? "Request token success" : request == "Omni,Release" ? "Release token success" : null;
                default: return null;
            }
        }

        private static byte[] ReadFull(Stream stream, int size)
        {
            byte[] buffer = new byte[size];
            for (int read = 0, n; read < size; read += n)
            {
                if ((n = stream.Read(buffer, read, size - read)) == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return buffer;
        }
    }
}
