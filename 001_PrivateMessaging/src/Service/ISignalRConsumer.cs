/*
 * Receiver for SignalR controller events: connection state changes, client life ticks and raw
 * message strings.
 */
using Microsoft.AspNet.SignalR.Client;

namespace PrivateMessaging.Service
{
    public interface ISignalRConsumer
    {
        void connectionStatusChanged(ConnectionState connectionStatus);
        void clientLifeTickReceived(int userId);
        void newMessageReceived(string message);
    }
}
