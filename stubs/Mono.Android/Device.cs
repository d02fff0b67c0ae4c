// Stand-in for the phone's Android API: the device itself (one UI thread, the activity stack,
// services, broadcasts, notifications) and the terminal that drives it. Not a rebuild of Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Device
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread uiThread;
        internal static int Generation;
        internal static Assembly App;
        internal static string Package = "";
        internal static Dictionary<string, string> Strings = new Dictionary<string, string>();
        internal static List<Activity> Stack = new List<Activity>();
        public static Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        internal static List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        internal static AlertDialog Dialog;
        internal static ContextMenu Menu;
        internal static bool InBackground;
        internal static Context AppContext;
        public static List<Notification> Notifications = new List<Notification>();
        internal static Dictionary<string, PendingIntent> PendingIntents = new Dictionary<string, PendingIntent>();
        public static List<string> Log = new List<string>();

        public static Activity Top { get { return Stack.LastOrDefault(); } }

        // The UI thread runs from the first use of the device, so that work posted before Start runs too.
        static Device()
        {
            uiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    // An exception thrown by posted work is printed, and the UI thread goes on to
                    // the next action; on Android, an uncaught exception on the main thread ends
                    // the app's process.
                    try { action(); }
                    catch (Exception e) { Print("exception: " + e); }
                }
            }) { IsBackground = true, Name = "ui" };
            uiThread.Start();
        }

        public static void Print(string line)
        {
            lock (Log) { Log.Add(line); }
            Console.WriteLine(line);
        }

        public static void Post(Action action)
        {
            queue.Add(action);
        }

        internal static void RunOnUi(Action action)
        {
            if (Thread.CurrentThread == uiThread) action(); else Post(action);
        }

        /// <summary>Runs func on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == uiThread) return func();
            var done = new System.Threading.Tasks.TaskCompletionSource<T>();
            Post(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Resets the device for the app in appAssembly: no activities, services, receivers or notifications.</summary>
        public static void Start(Assembly appAssembly)
        {
            Invoke(() =>
            {
                App = appAssembly;
                string dir = System.AppContext.BaseDirectory;
                Package = (string)XDocument.Load(Path.Combine(dir, "Properties", "AndroidManifest.xml")).Root.Attribute("package");
                Strings = XDocument.Load(Path.Combine(dir, "Resources", "values", "Strings.xml")).Root.Elements("string")
                    .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
                Reset();
                lock (Log) { Log.Clear(); }
                return 0;
            });
        }

        /// <summary>A restart of the phone: the app's process ends with its activities, services, receivers and notifications; its files stay.</summary>
        static void Reset()
        {
            Generation++;
            Stack.Clear(); Services.Clear(); Receivers.Clear(); Notifications.Clear(); PendingIntents.Clear();
            Dialog = null; Menu = null; InBackground = false;
            AppContext = new Application();
            // A new process starts the app's static fields at their defaults.
            foreach (var field in App.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        /// <summary>Starts the activity marked MainLauncher.</summary>
        public static void Launch()
        {
            Type main = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AppContext.StartActivity(new Intent(AppContext, main));
        }

        /// <summary>The device in a terminal: launches the app, then reads one command a line.</summary>
        public static void Run(Assembly appAssembly)
        {
            Start(appAssembly);
            Launch();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string command = line;
                try { Invoke(() => { Command(command); return 0; }); }
                catch (Exception e) { Print("error: " + e.Message); }
            }
        }

        /// <summary>Runs one terminal command; call it on the UI thread (Invoke).</summary>
        public static void Command(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            Activity top = Top;
            switch (parts[0])
            {
                case "screen": PrintScreen(top); break;
                case "type":
                    var text = (TextView)Find(top, parts[1]);
                    text.RequestFocus();
                    text.Type(parts.Length > 2 ? parts[2] : "");
                    break;
                case "key":
                    ((TextView)Find(top, parts[1])).RaiseEditorAction(parts[2] == "done" ? Views.InputMethods.ImeAction.Done : Views.InputMethods.ImeAction.Next);
                    break;
                case "click": Find(top, parts[1]).PerformClick(); break;
                case "item": ((ListView)Find(top, parts[1])).PerformItemClick(int.Parse(parts[2])); break;
                case "hold":
                    var list = (ListView)Find(top, parts[1]);
                    list.RequestFocus();
                    if (top.contextMenuViews.Contains(list))
                        OpenMenu(top, list, new AdapterView.AdapterContextMenuInfo(int.Parse(parts[2])));
                    break;
                case "menu":
                    var menu = Menu;
                    Menu = null;
                    var item = menu.Ordered.ElementAt(int.Parse(parts[1]));
                    menu.Owner.OnContextItemSelected(item);
                    break;
                case "tab": top.ActionBar.SelectTab(top.ActionBar.tabs[int.Parse(parts[1])]); break;
                case "yes":
                case "no":
                    var dialog = Dialog;
                    Dialog = null;
                    var handler = parts[0] == "yes" ? dialog.positive : dialog.negative;
                    if (handler != null) handler(dialog, new DialogClickEventArgs());
                    break;
                case "back": top.OnBackPressed(); break;
                case "home":
                    InBackground = true;
                    Pause(top);
                    Print("app in background");
                    break;
                case "open":
                    InBackground = false;
                    if (top == null) Launch();
                    else Resume(top);
                    break;
                case "notifications":
                    for (int i = 0; i < Notifications.Count; i++) Print($"  {i}: {Notifications[i]}");
                    break;
                case "notification": Notifications[int.Parse(parts[1])].Open(); break;
                case "broadcast": SendBroadcast(parts[1]); break;
                case "reboot":
                    Reset();
                    Print("phone rebooted");
                    SendBroadcast(Intent.ActionBootCompleted);
                    break;
                default: Print("unknown command: " + parts[0]); break;
            }
        }

        internal static void StartActivity(Context from, Intent intent)
        {
            if (from.generation != Generation) return;
            Post(() =>
            {
                if (from.generation != Generation) return;
                if (Top != null) Pause(Top);
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Stack.Add(activity);
                InBackground = false;
                activity.Create();
                Resume(activity);
            });
        }

        static void Pause(Activity activity)
        {
            if (activity == null || !activity.resumed) return;
            activity.resumed = false;
            activity.Pause();
        }

        static void Resume(Activity activity)
        {
            activity.resumed = true;
            activity.Resume();
            Print("screen: " + activity.Title);
            if (!activity.shown)
            {
                activity.shown = true;
                foreach (var pager in Visible(activity.content).OfType<ViewPager>().ToList()) pager.BuildPages(activity);
            }
            if (activity.CurrentFocus == null) FocusFirst(activity);
        }

        internal static void FocusFirst(Activity activity)
        {
            activity.CurrentFocus = Visible(activity.content).FirstOrDefault(v => v is EditText || v is ListView);
        }

        /// <summary>Removes finishing activities and resumes the new top one.</summary>
        internal static void Settle()
        {
            if (Top != null && Top.finishing) Pause(Top);
            bool any = Stack.Count > 0;
            foreach (var activity in Stack.Where(a => a.finishing).ToList()) activity.Destroy();
            Stack.RemoveAll(a => a.finishing);
            if (Stack.Count == 0) { if (any) Print("app closed"); return; }
            if (!Top.resumed && !InBackground) Resume(Top);
        }

        internal static Service EnsureService(Type type)
        {
            Service service;
            if (!Services.TryGetValue(type, out service))
            {
                service = (Service)Activator.CreateInstance(type);
                Services[type] = service;
                service.OnCreate();
            }
            return service;
        }

        public static void SendBroadcast(string action)
        {
            var intent = new Intent(action);
            // Registered and manifest receivers all run at once, on the calling thread, before
            // SendBroadcast returns; on Android, sendBroadcast returns first and OnReceive runs
            // later on the app's main thread.
            foreach (var entry in Receivers.Where(r => r.Value.actions.Contains(action)).ToList())
                entry.Key.OnReceive(AppContext, intent);
            foreach (var type in App.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.actions.Contains(action))))
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(AppContext, intent);
        }

        internal static void OpenMenu(Activity owner, View view, IContextMenuContextMenuInfo info)
        {
            var menu = new ContextMenu(owner, info);
            owner.OnCreateContextMenu(menu, view, info);
            if (menu.Items.Count == 0) return;
            Menu = menu;
            Print(menu.ToString());
        }

        /// <summary>The views a person sees: a view pager shows only its current page.</summary>
        internal static IEnumerable<View> Visible(View view)
        {
            if (view == null) yield break;
            yield return view;
            var pager = view as ViewPager;
            // Only the current page counts here, while Android's ViewPager keeps the pages next to
            // the current one in its hierarchy (one on each side by default).
            var children = pager != null ? pager.pages.Skip(pager.CurrentItem).Take(1) : (view as ViewGroup)?.children ?? new List<View>();
            foreach (var child in children.ToList())
                foreach (var v in Visible(child)) yield return v;
        }

        static View Find(Activity activity, string idName)
        {
            int id = ResourceId("Id", idName);
            return Visible(activity.content).First(v => v.Id == id);
        }

        static void PrintScreen(Activity top)
        {
            if (top == null) { Print("(no screen)"); return; }
            Print("== " + top.Title);
            if (top.ActionBar.tabs.Count > 0)
                Print("tabs: " + string.Join("  ", top.ActionBar.tabs.Select((t, i) => i == top.ActionBar.SelectedNavigationIndex ? $"[{i}: {t.text}]" : $"{i}: {t.text}")));
            foreach (var view in Visible(top.content))
            {
                string name = ResourceName("Id", view.Id);
                var text = view as TextView;
                if (text != null && (name != null || text.Text != ""))
                    Print($"  {name ?? "-"} ({view.GetType().Name}): {text.Text}" + (text.Error != null ? $"  [error: {text.Error}]" : ""));
                var list = view as ListView;
                if (list != null)
                {
                    Print($"  {name} (ListView):");
                    for (int i = 0; list.Adapter != null && i < list.Adapter.Count; i++)
                        Print($"    {i}: " + string.Join(" | ", Visible(list.Adapter.GetView(i, null, list)).OfType<TextView>().Select(t => t.Text)));
                }
            }
            if (Dialog != null) Print(Dialog.ToString());
            if (Menu != null) Print(Menu.ToString());
        }

        internal static int ResourceId(string kind, string name)
        {
            var field = App.GetType(App.GetName().Name + ".Resource+" + kind).GetField(name);
            return Convert.ToInt32(field.GetValue(null));
        }

        internal static string ResourceName(string kind, int id)
        {
            var type = App.GetType(App.GetName().Name + ".Resource+" + kind);
            return type?.GetFields().FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Device.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Invoke(() => { d(state); return 0; }); }
        }
    }
}
