// Stand-in for the phone's Android API: Android.Content, .Content.PM, .OS, .Net, .Media, .Graphics,
// .Runtime and Java.Lang, with only what the app calls.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ActivityService = "activity";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        internal int generation = Device.Generation;

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case ActivityService: return new ActivityManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case NotificationService: return new NotificationManager(this);
            }
            return null;
        }

        public string GetString(int resId)
        {
            return Device.Strings[Device.ResourceName("String", resId)];
        }

        public void StartActivity(Intent intent) { Device.StartActivity(this, intent); }

        public ComponentName StartService(Intent service)
        {
            if (generation == Device.Generation)
                Device.Post(() => Device.EnsureService(service.Component).OnStartCommand(service, 0, 1));
            return new ComponentName(Device.Package, service.Component.FullName);
        }

        /// <summary>
        /// The flags are ignored and the service is always created, which Android does only with
        /// Bind.AutoCreate.
        /// </summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            if (generation != Device.Generation) return false;
            Device.Post(() => conn.OnServiceConnected(new ComponentName(Device.Package, service.Component.FullName),
                Device.EnsureService(service.Component).OnBind(service)));
            return true;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.RunOnUi(() => Device.Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter)));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Device.RunOnUi(() => Device.Receivers.RemoveAll(r => r.Key == receiver));
        }
    }

    public class Intent
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionAirplaneModeChanged = "android.intent.action.AIRPLANE_MODE";
        public const string ActionTimeTick = "android.intent.action.TIME_TICK";

        internal Type Component;
        public string Action { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }

        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, string[] value) { return Put(name, value); }

        Intent Put(string name, object value)
        {
            if (Extras == null) Extras = new Bundle();
            Extras.values[name] = value;
            return this;
        }
    }

    public class IntentFilter
    {
        internal string[] actions;
        public IntentFilter(string action) { actions = new[] { action }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        internal string[] actions;
        public IntentFilterAttribute(string[] actions) { this.actions = actions; }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ComponentName
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; private set; }
        public string ClassName { get; private set; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum Bind { AutoCreate = 1 }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
}

namespace Android.OS
{
    public class Bundle
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public string[] GetStringArray(string key) { object v; return values.TryGetValue(key, out v) ? v as string[] : null; }
        public int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }

    public interface IBinder { }

    public class Binder : IBinder { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    public class Resource
    {
        public class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}

namespace Android.Net
{
    /// <summary>The device's network is always connected.</summary>
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
    }

    public class NetworkInfo
    {
        public bool IsConnected { get { return true; } }
    }

    public class Uri { }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) { return new Android.Net.Uri(); }
        public static Ringtone GetRingtone(Android.Content.Context context, Android.Net.Uri uri) { return new Ringtone(); }
    }

    public class Ringtone
    {
        public void Play() { Device.Print("sound: notification"); }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// This is a default Color with every channel zero, unlike Android's opaque red.
        /// </summary>
        public static Color Red { get { return new Color(); } }
    }
}

namespace Java.Lang
{
    public class Class
    {
        /// <summary>
        /// The type is dropped, so every Class here is an empty object, unlike Java, which gives
        /// the class of that type.
        /// </summary>
        public static Class FromType(Type type) { return new Class(); }
    }

    public interface ICharSequence { }
}
