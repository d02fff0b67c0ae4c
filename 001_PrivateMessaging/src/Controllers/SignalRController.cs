/*
 * Keeps a SignalR connection to the messaging hub alive and passes hub events on to a consumer.
 * initialize must run before execute or any hub call, because it builds the connection, the proxy
 * and the event handlers. execute then starts a background loop that retries Start once per second
 * while the client is disconnected and the network is available, until DeInitialize sets the stop
 * flag. State changes are stored for ConnectionStatus and reported to the consumer, and outgoing
 * calls go through the hub proxy.
 */
using Android.Content;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Service;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrivateMessaging.Controllers
{
    public class SignalRController
    {
        IHubProxy hubProxy;
        HubConnection hubConnection;
        ManualResetEvent waitHandle;
        /// <summary>
        /// Stop flag for the reconnect loop, checked once after each one-second wait.
        /// </summary>
        bool poisonPill = false;
        Context context;

        PrivateMessagingServiceSharedModel controllersValue;
        ISignalRConsumer consumerValue;

        int userServerId;

        ConnectionState connectionStatusValue = ConnectionState.Disconnected;
        public ConnectionState ConnectionStatus { get { return connectionStatusValue; } }

        public void initialize(Context context, String url, PrivateMessagingServiceSharedModel controllers, ISignalRConsumer consumer)
        {
            controllersValue = controllers;
            consumerValue = consumer;
            waitHandle = new ManualResetEvent(false);
            hubConnection = new HubConnection(url);
            hubConnection.StateChanged += HubConnection_StateChanged;

            hubProxy = hubConnection.CreateHubProxy("PrivateMessagingHub");
            // Server pushes for life ticks and new messages go straight to the consumer without
            // any processing.
            hubProxy.On<int>("clientLifeTickReceived", (userId) =>
            {
                consumerValue.clientLifeTickReceived(userId);
            });
            hubProxy.On<string>("newMessageReceived", (message) =>
            {
                consumerValue.newMessageReceived(message);
            });

            this.context = context;
        }

        public void execute()
        {
            Task.Run(() => { ReconnectThread(); });
        }

        async void ReconnectThread()
        {
            do
            {
                // Start is tried only in the Disconnected state, so Connecting and Reconnecting
                // are left to the client library. A failed start is ignored and tried again on the
                // next pass, one second later.
                if (ConnectionStatus == ConnectionState.Disconnected && controllersValue.cnController.simpleCheckConnectionAvailable(context))
                {
                    try
                    {
                        await hubConnection.Start();
                    }
                    catch (Exception)
                    {

                    }
                }

                await Task.Delay(1000);
            } while (!poisonPill);
        }

        /// <summary>
        /// The cached state is what ConnectionStatus returns, and every transition, including
        /// Connecting and Reconnecting, is passed to the consumer.
        /// </summary>
        void HubConnection_StateChanged(StateChange obj)
        {
            connectionStatusValue = obj.NewState;
            consumerValue.connectionStatusChanged(connectionStatusValue);
        }

        /// <summary>
        /// Calls the server's single generic hub method with the given parameters and a typed
        /// result. When the connection is not Connected it throws at once instead of queuing the
        /// call, and hub errors are rethrown to the caller.
        /// </summary>
        public async Task<returnType> invokeAction<returnType>(object[] parameters)
        {
            if (hubConnection.State == ConnectionState.Connected)
            {
                try
                {
                    return await hubProxy.Invoke<returnType>("genericAction", parameters);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                throw new Exception("Not connected to signalr.");
            }
        }

        public void DeInitialize()
        {
            poisonPill = true;
            waitHandle.Set();
            hubConnection.Stop();
        }

        /// <summary>
        /// Unlike invokeAction, this method and the group calls below do not check the connection
        /// state before invoking.
        /// </summary>
        public async Task sendMessage(String message)
        {
            await hubProxy.Invoke("Send", "Android_Debug", message);
        }

        public async Task joinGroup(string groupName)
        {
            await hubProxy.Invoke("registerForGroup", groupName);
        }

        public async Task leaveGroup(string groupName)
        {
            await hubProxy.Invoke("unregisterForGroup", groupName);
        }

        /// <summary>
        /// Fetches the server's RSA public key as a string, with the same Connected precondition as
        /// invokeAction.
        /// </summary>
        public async Task<string> getServerRSAKey()
        {
            if (hubConnection.State == ConnectionState.Connected)
            {
                return await hubProxy.Invoke<string>("getRSAKey");
            }

            throw new Exception("Not connected to signalr.");
        }
    }
}
