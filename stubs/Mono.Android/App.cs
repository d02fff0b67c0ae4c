// Stand-in for the phone's Android API: Android.App (activities, services, dialogs, action bar
// tabs, notifications) and the Support v4 pieces the app uses. Only what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public class Application : Context
    {
        public static Context Context { get { return Device.AppContext; } }
    }

    public class Activity : Context
    {
        internal View content;
        internal bool resumed, shown, finishing;
        internal HashSet<View> contextMenuViews = new HashSet<View>();

        public Intent Intent { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public View CurrentFocus { get; internal set; }
        public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public string Title { get { return ActionBar.Title ?? GetType().GetCustomAttribute<ActivityAttribute>()?.Label; } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        internal void Create() { OnCreate(null); }
        internal void Resume() { OnResume(); }
        internal void Pause() { OnPause(); }
        internal void Destroy() { OnDestroy(); }

        public virtual void OnBackPressed() { Finish(); }

        public void Finish()
        {
            finishing = true;
            Device.Post(Device.Settle);
        }

        public void FinishAffinity()
        {
            Device.Stack.ForEach(a => a.finishing = true);
            Device.Post(Device.Settle);
        }

        public void SetContentView(int layoutResID)
        {
            content = LayoutInflater.Inflate(layoutResID, null);
            CurrentFocus = null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return content?.FindViewById<T>(id);
        }

        public void RunOnUiThread(Action action) { Device.RunOnUi(action); }

        public void RegisterForContextMenu(View view) { contextMenuViews.Add(view); }
        public void UnregisterForContextMenu(View view) { contextMenuViews.Remove(view); }
        public void OpenContextMenu(View view) { Device.OpenMenu(this, view, null); }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { None = 0 }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) { return StartCommandResult.Sticky; }
        public abstract IBinder OnBind(Intent intent);
    }

    public enum ActionBarNavigationMode { Standard = 0, Tabs = 2 }

    public class ActionBar
    {
        internal List<Tab> tabs = new List<Tab>();
        public ActionBarNavigationMode NavigationMode { get; set; }
        public string Title { get; set; }
        public int SelectedNavigationIndex { get; private set; } = -1;

        public Tab NewTab() { return new Tab(); }

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (tabs.Count == 1) SelectTab(tab);
        }

        public void SelectTab(Tab tab) { SetSelectedNavigationItem(tabs.IndexOf(tab)); }

        public void SetSelectedNavigationItem(int position)
        {
            // Selecting the tab that is already selected does nothing here, while Android reports
            // it as a reselection.
            if (position == SelectedNavigationIndex) return;
            SelectedNavigationIndex = position;
            tabs[position].RaiseSelected();
        }

        public class Tab
        {
            internal string text;
            public event EventHandler<TabEventArgs> TabSelected;
            public Tab SetText(string text) { this.text = text; return this; }
            internal void RaiseSelected() { TabSelected?.Invoke(this, new TabEventArgs()); }
        }

        public class TabEventArgs : EventArgs { }
    }

    public enum ProgressDialogStyle { Spinner = 0 }

    public class ProgressDialog
    {
        string message = "";
        bool showing;
        public ProgressDialog(Context context) { }
        public bool Indeterminate { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetMessage(string message) { this.message = message; }
        public void SetMessage(Java.Lang.ICharSequence message) { this.message = message.ToString(); }
        /// <summary>
        /// Ignored here, where nothing can cancel the dialog. On Android, false keeps the Back key
        /// from closing it.
        /// </summary>
        public void SetCancelable(bool flag) { }
        public void Show() { showing = true; Device.Print("progress: " + message.Replace("\r\n", " ")); }
        public void Hide()
        {
            if (showing) Device.Print("progress hidden");
            showing = false;
        }
        /// <summary>
        /// Dismiss only hides here. On Android, dismiss also removes the dialog, while hide keeps
        /// it for a later Show.
        /// </summary>
        public void Dismiss() { Hide(); }
    }

    public class AlertDialog
    {
        internal string message;
        internal EventHandler<DialogClickEventArgs> positive, negative;

        public void Show()
        {
            Device.Dialog = this;
            Device.Print(ToString());
        }

        public override string ToString() { return "dialog: " + message + " (yes/no)"; }

        public class Builder
        {
            AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetMessage(Java.Lang.ICharSequence message) { dialog.message = message.ToString(); return this; }
            /// <summary>
            /// The button text is dropped, so the dialog prints as yes/no whatever the labels say.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.positive = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.negative = handler; return this; }
            public AlertDialog Create() { return dialog; }
        }
    }

    public class ActivityManager
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            // maxNum is ignored and every started service is listed, while Android returns at most
            // maxNum.
            return Device.Services.Keys.ToList().Select(t => new RunningServiceInfo { Service = new ComponentName(Device.Package, t.FullName) }).ToList();
        }

        public class RunningServiceInfo
        {
            public ComponentName Service { get; set; }
        }
    }

    [Flags]
    public enum NotificationDefaults { All = -1 }
    public enum NotificationVisibility { Public = 1 }
    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824 }

    public class PendingIntent
    {
        internal List<Intent> intents;
        internal string key;
        internal bool oneShot, canceled;

        /// <summary>Starts the intents; a one-shot pending intent is canceled then, and starts nothing again.</summary>
        internal void Send()
        {
            if (canceled) return;
            if (oneShot) { canceled = true; Device.PendingIntents.Remove(key); }
            foreach (var i in intents) Device.AppContext.StartActivity(i);
        }
    }

    public class TaskStackBuilder
    {
        List<Intent> intents = new List<Intent>();
        public static TaskStackBuilder Create(Context context) { return new TaskStackBuilder(); }
        // No activity of the app declares a parent, so there is nothing to add.
        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) { return this; }
        public TaskStackBuilder AddNextIntent(Intent nextIntent) { intents.Add(nextIntent); return this; }
        // As on Android, a pending intent is found again by its request code, flags and last intent's class, whatever
        // the extras: the one made first is given back, with its own extras.
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags)
        {
            string key = requestCode + " " + flags + " " + intents.Last().Component;
            PendingIntent pending;
            if (!Device.PendingIntents.TryGetValue(key, out pending))
                Device.PendingIntents[key] = pending = new PendingIntent { intents = intents, key = key, oneShot = flags.HasFlag(PendingIntentFlags.OneShot) };
            return pending;
        }
    }

    public class Notification
    {
        internal string title, text;
        internal PendingIntent intent;
        internal bool autoCancel;
        internal int id;
        public NotificationVisibility Visibility { get; set; }

        public override string ToString() { return title + ": " + text; }

        /// <summary>What a tap on the notification does: starts its intents.</summary>
        public void Open()
        {
            if (autoCancel) Device.Notifications.Remove(this);
            intent.Send();
        }

        public class Builder
        {
            Notification n = new Notification();
            public Builder(Context context) { }
            public Builder SetContentIntent(PendingIntent intent) { n.intent = intent; return this; }
            public Builder SetContentTitle(string title) { n.title = title; return this; }
            public Builder SetContentText(string text) { n.text = text; return this; }
            /// <summary>
            /// The defaults and the small icon are dropped here, so no sound, vibration or light
            /// comes with the notification.
            /// </summary>
            public Builder SetDefaults(NotificationDefaults defaults) { return this; }
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.autoCancel = autoCancel; return this; }
            public Notification Build() { return n; }
        }
    }

    public class NotificationManager
    {
        readonly Context context;
        internal NotificationManager(Context context) { this.context = context; }

        public void Notify(int id, Notification notification)
        {
            Device.RunOnUi(() =>
            {
                // A service of the app's process before a restart of the phone shows nothing.
                if (context.generation != Device.Generation) return;
                Device.Notifications.RemoveAll(n => n.id == id);
                notification.id = id;
                Device.Notifications.Add(notification);
                Device.Print("notification: " + notification);
            });
        }
    }
}

namespace Android.Support.V4.App
{
    public class FragmentManager { }

    public class Fragment
    {
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
    }

    public abstract class FragmentPagerAdapter
    {
        public FragmentPagerAdapter(FragmentManager fm) { }
        public abstract int Count { get; }
        public abstract Fragment GetItem(int position);
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }
}
