/*
 * Static fields that hand objects between activities and the background service. They start null
 * or false until assigned, and WriteMessageActivity assumes serviceBinder and
 * createMessageReceiver are already set.
 */
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Service;
using System;

namespace PrivateMessaging.Models
{
    /// <summary>
    /// State shared by the activities of the one running app.
    /// </summary>
    public static class SharedContentModel
    {
        public static PrivateMessagingServiceBinder serviceBinder;
        public static PrivateMessagingServiceConnection serviceBinderConnection;
        public static WebApiAuthRegisterResponseModel serverContent;
        public static bool navigatedFromAddContact;
        public static Action<ESelectedTab> selectedTabCallback;
        public static tblMessage viewMessageModel;
        public static tblUser createMessageReceiver;
    }
}
