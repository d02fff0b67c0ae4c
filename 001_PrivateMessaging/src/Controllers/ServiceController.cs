/*
 * Checks for and starts Android services by asking the ActivityManager for the running services
 * and matching each one's package name against the given name. startService repeats that lookup
 * and starts the service of the given type only when nothing matched. Both methods return false on
 * any exception.
 */
using Android.Content;
using Android.App;
using System;
using System.Linq;

namespace PrivateMessaging.Controllers
{
    public class ServiceController
    {
        public bool serviceRunning(Context context,
                                    string serviceName)
        {
            try
            {
                ActivityManager man = (ActivityManager)context.
                                            GetSystemService(Context.ActivityService);
                if (man != null)
                {
                    // Int32.MaxValue requests every running service. The filter compares package
                    // names, not class names, so any running service from that package counts as a
                    // match.
                    ActivityManager.RunningServiceInfo ServiceInfo = 
                        man.GetRunningServices(Int32.MaxValue)
                        .Where(row => row.Service.PackageName == serviceName)
                        .FirstOrDefault();

                    if (ServiceInfo != null)
                    {
                        return true;

                    }
                    else
                    {
                        return false;
                    }

                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool startService<serviceType>(Context context, string serviceName)
        {
            try
            {
                ActivityManager man = (ActivityManager)context.GetSystemService(Context.ActivityService);
                if (man != null)
                {
                    ActivityManager.RunningServiceInfo ServiceInfo = man.GetRunningServices(Int32.MaxValue).
                        Where(row => row.Service.PackageName == serviceName).
                        FirstOrDefault();

                    if (ServiceInfo == null)
                    {
                        context.StartService(new Intent(context, typeof(serviceType)));
                        return true;
                    }

                }
                // Reached when a matching service already runs or the manager is null, so false
                // does not tell these cases apart.
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
