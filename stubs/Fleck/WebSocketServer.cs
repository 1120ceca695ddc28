// Stands in for the Fleck WebSocket server package (namespace Fleck), which the package feed does not serve.
// Plain ws:// on a TCP listener: the HTTP upgrade handshake is done here, framing by System.Net.WebSockets.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Fleck
{
    public class WebSocketServer : IDisposable
    {
        readonly IPAddress address;
        readonly bool supportDualStack;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly List<WebSocketConnection> connections = new List<WebSocketConnection>();
        TcpListener listener;

        public WebSocketServer(string location, bool supportDualStack = true)
        {
            var uri = new Uri(location);
            Port = uri.Port;
            address = uri.Host == "localhost" ? IPAddress.Loopback : IPAddress.Parse(uri.HostNameType == UriHostNameType.IPv6 ? uri.Host.Trim('[', ']') : uri.Host);
            this.supportDualStack = supportDualStack;
        }

        /// <summary>
        /// The listening port; for port 0 the one the system chose, known once Start has run.
        /// </summary>
        public int Port { get; private set; }

        public void Start(Action<IWebSocketConnection> config)
        {
            listener = new TcpListener(address, Port);
            if (supportDualStack && address.AddressFamily == AddressFamily.InterNetworkV6)
                listener.Server.DualMode = true;
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptLoop(config);
        }

        async Task AcceptLoop(Action<IWebSocketConnection> config)
        {
            while (!cancel.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(cancel.Token);
                }
                catch (Exception)
                {
                    return;
                }
                var connection = new WebSocketConnection(client);
                lock (connections)
                    connections.Add(connection);
                config(connection);
                _ = connection.Run(cancel.Token).ContinueWith(_ => { lock (connections) connections.Remove(connection); });
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
            listener?.Stop();
            lock (connections)
            {
                connections.ForEach(c => c.Abort());
                connections.Clear();
            }
        }
    }
}
