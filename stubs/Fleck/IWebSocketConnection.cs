// Stands in for the Fleck WebSocket server package (Fleck.IWebSocketConnection), which the package feed does not serve.
using System;
using System.Threading.Tasks;

namespace Fleck
{
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        Action<byte[]> OnBinary { get; set; }
        Action<byte[]> OnPing { get; set; }
        Action<byte[]> OnPong { get; set; }
        Action<Exception> OnError { get; set; }
        IWebSocketConnectionInfo ConnectionInfo { get; }
        Task Send(string message);
        Task Send(byte[] message);
    }

    public interface IWebSocketConnectionInfo
    {
        Guid Id { get; }
    }
}
