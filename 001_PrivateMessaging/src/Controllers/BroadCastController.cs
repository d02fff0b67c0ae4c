/*
 * Starts the background messaging service after boot, on airplane mode changes and on each minute
 * tick, but only when no service from the app's package is running and the local database holds a
 * configured user. The database is opened and closed within each broadcast, and any exception is
 * swallowed.
 */
using System;
using Android.Content;
using Android.App;
using PrivateMessaging.Service;

namespace PrivateMessaging.Controllers
{
    [BroadcastReceiver]
    [IntentFilter(new[] {
        Intent.ActionBootCompleted,
        Intent.ActionAirplaneModeChanged,
        Intent.ActionTimeTick
    })]
    public class BroadCastController : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            try
            {
                ServiceController serviceCtrl = new ServiceController();
                if (serviceCtrl.serviceRunning(
                            context, "com.privatemessaging.privatemessaging") == false)
                {
                    DatabaseController databaseController = new DatabaseController();
                    await databaseController.initialize();
                    // Null means the Users table is empty or could not be read.
                    if (databaseController.getConfiguredUser() != null)
                    {
                        serviceCtrl.startService<PrivateMessagingService>(context,
                            "com.privatemessaging.privatemessaging");
                    }
                    databaseController.close();
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
