using Android.App;
using Android.Content;
using System.Linq;

namespace PrivateMessaging.Controllers
{
    public class NotificationController
    {
        /// <summary>
        /// intentType must be an Android component class; the notification opens it with the id in
        /// the "id" extra.
        /// </summary>
        public void showNotification<intentType>(Context context, string title, string content, 
            int id, int icon)
        {
            var intent = new Intent(context, typeof(intentType));
            intent.PutExtra("id", id);

            var stackBuilder = TaskStackBuilder.Create(context);
            // Adds the target's declared parent activities so Back navigates up instead of leaving
            // the app.
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(intentType)));
            stackBuilder.AddNextIntent(intent);

            // The id is the request code, so each notification gets a pending intent of its own with
            // its own extra, and OneShot means the intent can be used only once.
            var pendingIntent = stackBuilder.GetPendingIntent(id, PendingIntentFlags.OneShot);

            Notification notification = new Notification.Builder(context)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(content)
                .SetDefaults(NotificationDefaults.All)
                .SetSmallIcon(icon)
                .SetAutoCancel(true)
                .Build();

            // Public visibility shows the full content on the lock screen.
            notification.Visibility = NotificationVisibility.Public;

            var notificationManager = context.GetSystemService
                (Context.NotificationService) as NotificationManager;
            // Reusing an id replaces the earlier notification with that id.
            notificationManager.Notify(id, notification);
        }
    }
}
