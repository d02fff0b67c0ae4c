/*
 * Takes the binder Android hands back after binding and, if it is the app's own binder type,
 * stores it both in SharedContentModel and on the waiting splash activity; a disconnect only
 * clears the bound flag.
 */
using Android.Content;
using Android.OS;
using PrivateMessaging.Models;

namespace PrivateMessaging.Service
{
    /// <summary>
    /// Hands the bound service to SplashActivity; isBound is set last, as the splash screen polls
    /// it.
    /// </summary>
    public class PrivateMessagingServiceConnection : IServiceConnection
    {
        SplashActivity activity;

        public PrivateMessagingServiceConnection(SplashActivity activity)
        {
            this.activity = activity;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // The "as" cast yields null for any other binder type, so such a connection leaves the
            // activity unbound.
            var serviceBinder = service as PrivateMessagingServiceBinder;
            if (serviceBinder != null)
            {
                SharedContentModel.serviceBinder = serviceBinder;
                activity.binder = serviceBinder;
                activity.isBound = true;
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            activity.isBound = false;
        }
    }
}
