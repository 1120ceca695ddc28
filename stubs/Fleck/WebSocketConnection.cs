// Stands in for the Fleck WebSocket server package (one client connection), which the package feed does not serve.
// Events of one connection are raised one at a time, in order; sends are queued so frames never interleave.
// Pings are answered by System.Net.WebSockets itself and are not reported through OnPing/OnPong.
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Fleck
{
    internal class WebSocketConnection : IWebSocketConnection, IWebSocketConnectionInfo
    {
        const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        const int MaxHeaderBytes = 16 * 1024;

        readonly TcpClient client;
        readonly object sendGate = new object();
        Task lastSend = Task.CompletedTask;
        WebSocket socket;

        public WebSocketConnection(TcpClient client)
        {
            this.client = client;
        }

        public Action OnOpen { get; set; } = () => { };
        public Action OnClose { get; set; } = () => { };
        public Action<string> OnMessage { get; set; } = _ => { };
        public Action<byte[]> OnBinary { get; set; } = _ => { };
        public Action<byte[]> OnPing { get; set; } = _ => { };
        public Action<byte[]> OnPong { get; set; } = _ => { };
        public Action<Exception> OnError { get; set; } = _ => { };
        public IWebSocketConnectionInfo ConnectionInfo => this;
        public Guid Id { get; } = Guid.NewGuid();

        public Task Send(string message) => Send(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);

        public Task Send(byte[] message) => Send(message, WebSocketMessageType.Binary);

        Task Send(byte[] data, WebSocketMessageType type)
        {
            lock (sendGate)
            {
                var ws = socket;
                // A send on a socket that is not yet open or is already closing is dropped and
                // reported as completed, where Fleck returns a faulted task.
                if (ws == null || ws.State != WebSocketState.Open)
                    return Task.CompletedTask;
                lastSend = lastSend.ContinueWith(_ => ws.SendAsync(data, type, true, CancellationToken.None)).Unwrap();
                return lastSend;
            }
        }

        public void Abort()
        {
            socket?.Abort();
            client.Close();
        }

        public async Task Run(CancellationToken token)
        {
            var opened = false;
            try
            {
                var stream = client.GetStream();
                if (!await Handshake(stream, token))
                    return;
                lock (sendGate)
                    socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true, KeepAliveInterval = TimeSpan.Zero });
                opened = true;
                OnOpen();
                await ReceiveLoop(token);
            }
            catch (Exception e)
            {
                if (opened && !token.IsCancellationRequested)
                    OnError(e);
            }
            finally
            {
                if (opened)
                    OnClose();
                socket?.Dispose();
                client.Close();
            }
        }

        async Task ReceiveLoop(CancellationToken token)
        {
            var buffer = new byte[64 * 1024];
            using var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    if (socket.State == WebSocketState.CloseReceived)
                        await Task.WhenAny(lastSend).ContinueWith(_ => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None)).Unwrap();
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                var data = message.ToArray();
                message.SetLength(0);
                if (result.MessageType == WebSocketMessageType.Text)
                    OnMessage(Encoding.UTF8.GetString(data));
                else
                    OnBinary(data);
            }
        }

        /// <summary>
        /// Reads the HTTP upgrade request and answers 101 with the accept key (RFC 6455, 4.2).
        /// </summary>
        async Task<bool> Handshake(NetworkStream stream, CancellationToken token)
        {
            var header = new MemoryStream();
            var one = new byte[1];
            while (!EndsWithBlankLine(header))
            {
                if (header.Length > MaxHeaderBytes || await stream.ReadAsync(one, 0, 1, token) == 0)
                    return false;
                header.WriteByte(one[0]);
            }
            string key = null;
            var lines = Encoding.ASCII.GetString(header.ToArray()).Split("\r\n");
            var isUpgrade = lines[0].StartsWith("GET ", StringComparison.Ordinal);
            foreach (var line in lines)
            {
                var colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase))
                    key = line.Substring(colon + 1).Trim();
            }
            // Only RFC 6455 requests that carry Sec-WebSocket-Key get through, while Fleck also
            // accepts older draft handshakes; no subprotocol or other header is checked or echoed
            // here.
            if (!isUpgrade || string.IsNullOrEmpty(key))
            {
                var bad = Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                await stream.WriteAsync(bad, 0, bad.Length, token);
                return false;
            }
            var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + HandshakeGuid)));
            var reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                + $"Sec-WebSocket-Accept: {accept}\r\n\r\n");
            await stream.WriteAsync(reply, 0, reply.Length, token);
            return true;
        }

        static bool EndsWithBlankLine(MemoryStream header)
        {
            var b = header.GetBuffer();
            var n = header.Length;
            return n >= 4 && b[n - 4] == '\r' && b[n - 3] == '\n' && b[n - 2] == '\r' && b[n - 1] == '\n';
        }
    }
}
