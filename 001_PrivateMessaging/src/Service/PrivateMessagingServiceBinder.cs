/*
 * Returned by the service's OnBind. A bound client gets the service object itself through it and
 * calls it directly.
 */
using Android.OS;

namespace PrivateMessaging.Service
{
    public class PrivateMessagingServiceBinder : Binder
    {
        PrivateMessagingService service;

        public PrivateMessagingServiceBinder(PrivateMessagingService service)
        {
            this.service = service;
        }

        public PrivateMessagingService getPrivateMessagingService()
        {
            return service;
        }
    }
}
