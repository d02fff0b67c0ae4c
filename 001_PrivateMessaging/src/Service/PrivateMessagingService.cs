/*
 * On creation the service builds the connectivity, security and SignalR controllers, opens the
 * local database with its User and Key tables, loads the configured user and starts the
 * connection. SignalR reports back through the ISignalRConsumer methods, and each one posts its
 * work to the main thread captured in OnCreate. The first successful connection creates or loads
 * the RSA key set. Once an account exists, a timer posts a life tick every 30 seconds. Only one
 * page at a time is bound and receives messages, ticks and connection loss.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using PrivateMessaging.Controllers;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.Models.Database;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.RSA.Controllers;
using PrivateMessaging.RSA.Models;
using System;
using System.Threading;

namespace PrivateMessaging.Service
{
    /// <summary>
    /// Owns the controllers and the SignalR connection, and passes hub calls on to the bound page.
    /// Hub callbacks arrive off the UI thread; they are posted back to it, where all other crypto
    /// work runs, because the security controllers are not thread safe.
    /// </summary>
    [Service]
    public class PrivateMessagingService : Android.App.Service, ISignalRConsumer
    {
        /// <summary>
        /// The life ticks start after this group is joined. connected() joins it again on each new
        /// connection only once the timer exists.
        /// </summary>
        const string lifeTickGroup = "LifeTick";
        // Under a minute, the time a contact is shown as "Online now." after a tick.
        const int lifeTickInterval = 30000;

        DatabaseController dbController;
        IAppMainPageBinder mainPageBinder;
        SynchronizationContext mainThread;
        /// <summary>
        /// It starts as Disconnected, so a lost connection is reported only after one has actually
        /// been Connected.
        /// </summary>
        ConnectionState lastConnectionStatus = ConnectionState.Disconnected;
        Timer lifeTickTimer;

        /// <summary>
        /// Activities clear this while they are in front. newMessageReceived shows a notification
        /// only while it is true.
        /// </summary>
        public bool runningInBackground { get; set; } = true;
        public PrivateMessagingServiceSharedModel Controllers { get; set; }
        public ConnectionState ConnectionStatus { get { return Controllers.signalR.ConnectionStatus; } }

        public override async void OnCreate()
        {
            base.OnCreate();
            // Android calls OnCreate on the main thread, so this captures the context that all
            // later Post calls use.
            mainThread = SynchronizationContext.Current;
            Controllers = new PrivateMessagingServiceSharedModel();
            Controllers.cnController = new ConnectivityController();
            Controllers.secController = new SecurityController();
            Controllers.secController.Initialize();
            Controllers.signalR = new SignalRController();
            Controllers.signalR.initialize(this, GetString(Resource.String.ServerUrl), Controllers, this);

            dbController = new DatabaseController();
            // If initialize does not finish at once, OnCreate returns to Android here and the rest
            // runs later on the main thread.
            await dbController.initialize();
            dbController.createTable<User>();
            dbController.createTable<Key>();
            // This is null when no user is configured yet. connected() then skips the user's
            // group.
            Controllers.user = dbController.getConfiguredUser();
            // The connection is started last, so the user is already loaded when connected()
            // checks it.
            Controllers.signalR.execute();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky means Android recreates the service after killing it, which keeps the
            // connection running when no activity is open.
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return new PrivateMessagingServiceBinder(this);
        }

        public void bindMainPageEvents(IAppMainPageBinder binder)
        {
            mainPageBinder = binder;
        }

        public void unBindMainPageEvents(IAppMainPageBinder binder)
        {
            // The comparison keeps a page that is going away from unbinding a newer page that has
            // already bound.
            if (mainPageBinder == binder)
            {
                mainPageBinder = null;
            }
        }

        /// <summary>
        /// Connected → Reconnecting calls connectionLost once. A following Reconnecting →
        /// Disconnected does not, because the last state is no longer Connected. connectionLost is
        /// called directly, not posted, so the page must move its work onto the UI thread itself.
        /// </summary>
        public void connectionStatusChanged(ConnectionState connectionStatus)
        {
            if (connectionStatus == ConnectionState.Connected)
            {
                mainThread.Post(_ => connected(), null);
            }
            else if (lastConnectionStatus == ConnectionState.Connected && mainPageBinder != null)
            {
                mainPageBinder.connectionLost();
            }
            // The state is recorded after the checks, so each check compares against the state
            // before this change.
            lastConnectionStatus = connectionStatus;
        }

        /// <summary>
        /// Creates and stores the key set on the first connection, loads it otherwise, and joins
        /// the groups again, as a new connection is in none.
        /// </summary>
        async void connected()
        {
            // A failure in any step ends the method quietly, and any group not yet joined stays
            // unjoined until the next connection.
            try
            {
                if (Controllers.keys == null)
                {
                    Key storedKeys = dbController.getConfiguredKeys();
                    if (storedKeys == null)
                    {
                        // On a first run the keys are generated here, because fetching the
                        // server's public key needs the connection that has just opened.
                        Controllers.secController.CreateNewRSAKeySet();
                        storedKeys = new Key
                        {
                            PrivateKey = Controllers.secController.PrivateKeyXML,
                            PublicKey = Controllers.secController.PublicKeyXML,
                            ServerPublicKey = await Controllers.signalR.getServerRSAKey()
                        };
                        // This runs only if getServerRSAKey returned. If it throws, nothing is
                        // stored, keys stays null, and the next connection generates a new pair.
                        dbController.setFirstTableValues(storedKeys);
                    }
                    else
                    {
                        Controllers.secController.LoadRSAKey(storedKeys.PrivateKey);
                    }
                    Controllers.keys = storedKeys;
                }
                if (Controllers.user != null)
                {
                    await Controllers.signalR.joinGroup(Controllers.user.ServerId.ToString());
                }
                if (lifeTickTimer != null)
                {
                    await Controllers.signalR.joinGroup(lifeTickGroup);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void clientLifeTickReceived(int userId)
        {
            // mainPageBinder is read when the post runs, so a page unbound in the meantime gets
            // nothing.
            mainThread.Post(_ => mainPageBinder?.lifeTickArrived(userId), null);
        }

        public void newMessageReceived(string message)
        {
            mainThread.Post(_ =>
            {
                // The payload is JSON of an encrypted MessageResult. Its decrypted text is itself
                // JSON of a tblMessage.
                MessageResult encrypted = JsonConvert.DeserializeObject<MessageResult>(message);
                tblMessage newMessage = JsonConvert.DeserializeObject<tblMessage>(Controllers.secController.DecryptMessage(encrypted));
                mainPageBinder?.newMessageArrived(newMessage);
                if (runningInBackground)
                {
                    NotificationController notificationController = new NotificationController();
                    notificationController.showNotification<SplashActivity>(this, "Private Messaging",
                        "You have received a new message.", newMessage.Id, Resource.Drawable.logo);
                }
            }, null);
        }

        public void userAccountCreated()
        {
            joinLifeTickGroup();
        }

        /// <summary>
        /// Joins the user's group and the life-tick group, and starts the life ticks once.
        /// </summary>
        public async void joinLifeTickGroup()
        {
            try
            {
                // If Controllers.user is null this throws and the catch swallows it, so both joins
                // are skipped but the timer still starts below.
                await Controllers.signalR.joinGroup(Controllers.user.ServerId.ToString());
                await Controllers.signalR.joinGroup(lifeTickGroup);
            }
            catch (Exception ex)
            {
            }
            // The guard means repeated calls create only one timer. A non-null timer also tells
            // connected() to rejoin the life-tick group.
            if (lifeTickTimer == null)
            {
                // With a due time of 0 the first tick goes out at once, then one every 30000 ms.
                // The callback runs on a pool thread and posts the send to the main thread. The
                // field keeps the timer from being collected.
                lifeTickTimer = new Timer(_ => mainThread.Post(__ => sendLifeTick(), null), null, 0, lifeTickInterval);
            }
        }

        async void sendLifeTick()
        {
            try
            {
                // A failed tick is dropped, and the next one follows on the next timer period.
                await Controllers.user.postObject<WebApiResponseModel>(EActionType.LifeTick, "lifetick");
            }
            catch (Exception ex)
            {
            }
        }
    }
}
