/*
 * Callbacks a main page implements to receive messages, life ticks and connection loss.
 */
using PrivateMessaging.Models.WebApi;

namespace PrivateMessaging.Service
{
    public interface IAppMainPageBinder
    {
        void newMessageArrived(tblMessage message);
        void lifeTickArrived(int userId);
        void connectionLost();
    }
}
