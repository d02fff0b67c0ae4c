using PrivateMessaging.Controllers;
using PrivateMessaging.Models.Database;
using PrivateMessaging.RSA.Controllers;

namespace PrivateMessaging.Service
{
    /// <summary>
    /// The controllers and stored account that the service owns; keys stays null until the
    /// service is connected and has loaded or created them.
    /// </summary>
    public class PrivateMessagingServiceSharedModel
    {
        public User user { get; set; }
        public Key keys { get; set; }
        public SecurityController secController { get; set; }
        public SignalRController signalR { get; set; }
        public ConnectivityController cnController { get; set; }
    }
}
