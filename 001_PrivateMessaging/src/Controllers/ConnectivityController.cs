/*
 * Reports whether the device has a network connection. The simple check uses only the system's
 * active network info. The stronger check also fetches a test URL through WebController and treats
 * any non-empty reply as proof of internet access. Any exception in the stronger check yields
 * false.
 */
using Android.Content;
using Android.Net;
using System;
using System.Threading.Tasks;

namespace PrivateMessaging.Controllers
{
    public class ConnectivityController
    {
        public async Task<bool> internetConnectionAvailable(Context context, string testUrl)
        {
            return await checkInternetConnectionAvailable(context, testUrl);
        }

        /// <summary>
        /// Only the system is asked here, so a connected network with no route to the internet
        /// still returns true.
        /// </summary>
        public bool simpleCheckConnectionAvailable(Context context)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)
                    context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

            return activeConnection != null && activeConnection.IsConnected;
        }

        private async Task<bool> checkInternetConnectionAvailable(Context context, string testUrl)
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)
                    context.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    WebController web = new WebController();

                    // An empty string from GetData counts as no connection, and any other content
                    // counts as connected.
                    if (await web.GetData(testUrl)!="")
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
