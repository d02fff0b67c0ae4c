/*
 * Provides the harness for the app tests. ServerFixture runs the server from its build output as a
 * separate dotnet process and waits until it answers. Phone sets the home folder, starts the
 * Device with the app's assembly, sends it text commands, and waits for screens and log lines.
 * Peer is a second user with its own RSA key pair, hub connection and account. Device access goes
 * through Device.Invoke so it runs on the device's thread. Expect keeps one mark into the device
 * log, reset by each Start, so expected lines match in order and each only once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Widget;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using PrivateMessaging.Models.Database;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.RSA.Controllers;
using PrivateMessaging.RSA.Models;
using Xunit;

namespace PrivateMessaging.Tests
{
    /// <summary>Runs the server stand-in from its build output for the tests of one class.</summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Read from the app's own Strings.xml entry ServerUrl, so tests and app use the same
        /// address; First throws if no such entry exists.
        /// </summary>
        public static readonly string Url = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "Strings.xml"))
            .Root.Elements("string").First(e => (string)e.Attribute("name") == "ServerUrl").Value;
        // The folder of the server's state file: new for each fixture, kept across a restart.
        readonly string folder = Path.Combine(Path.GetTempPath(), "pm-tests", "server-" + Guid.NewGuid().ToString("N"));
        Process process;

        public ServerFixture() { Directory.CreateDirectory(folder); Start(); }

        void Start()
        {
            // Taking the parent's name gives the configuration folder: for .../bin/Debug/net10.0
            // it is Debug, and the server is looked up under its own bin/Debug/net10.0, four
            // levels up.
            string bin = AppContext.BaseDirectory.TrimEnd('/');
            string dll = Path.Combine(bin, "..", "..", "..", "..", "stubs", "PrivateMessagingServer", "bin",
                new DirectoryInfo(bin).Parent.Name, "net10.0", "PrivateMessagingServer.dll");
            // The server runs in the fixture's folder, where it keeps its state. Its output is
            // redirected and read asynchronously, so a full pipe never blocks it.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardOutput = true, WorkingDirectory = folder });
            process.BeginOutputReadLine();
            var http = new HttpClient();
            // Polls the SignalR negotiate endpoint until it succeeds; errors while the server is
            // still starting count as not ready.
            Phone.WaitFor(() => { try { return http.GetAsync(Url + "signalr/negotiate").Result.IsSuccessStatusCode; } catch { return false; } }, "the server");
        }

        public void Restart()
        {
            // The process is waited on before Start, so the old server is gone before a new one
            // runs in the same folder.
            process.Kill();
            process.WaitForExit();
            Start();
        }

        public void Dispose() { process.Kill(); }
    }

    /// <summary>Drives the app on the phone stand-in, each run in its own home folder.</summary>
    public static class Phone
    {
        /// <summary>
        /// Log index just past the line the last Expect matched.
        /// </summary>
        static int mark;

        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "pm-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            return home;
        }

        public static void Start(string home, bool launch = true)
        {
            // HOME is set before the device starts, so this run's app data goes under that folder.
            Environment.SetEnvironmentVariable("HOME", home);
            Device.Start(typeof(SplashActivity).Assembly);
            // The mark goes back to 0, so Expect searches this device's log from its start.
            mark = 0;
            if (launch) Device.Launch();
        }

        public static void Do(string command) { Device.Invoke(() => { Device.Command(command); return 0; }); }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            // Polls every 100 ms; on timeout, the message carries the whole device log for
            // diagnosis.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                    throw new TimeoutException("Waited for " + what + "; the device printed:\n" + string.Join("\n", Lines()));
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Copies the log under its lock, so a check never reads it while the device appends.
        /// </summary>
        static List<string> Lines() { lock (Device.Log) { return Device.Log.ToList(); } }

        /// <summary>Waits until the device prints line, after what was expected before.</summary>
        public static void Expect(string line, int seconds = 30)
        {
            // Example: with log [a, b, a] and mark 0, Expect(a) sets mark to 1; a second Expect(a)
            // finds a at index 2 and sets mark to 3, so a third would wait.
            WaitFor(() => Lines().Skip(mark).Contains(line), line, seconds);
            mark = Lines().IndexOf(line, mark) + 1;
        }

        public static bool Printed(string line) { return Lines().Skip(mark).Contains(line); }

        public static T Screen<T>() where T : Android.App.Activity
        {
            // Waits until the top activity is of type T, then returns it.
            WaitFor(() => Device.Invoke(() => Device.Top is T), typeof(T).Name);
            return (T)Device.Invoke(() => Device.Top);
        }

        public static string Text(int id) { return Device.Invoke(() => Device.Top.FindViewById<TextView>(id).Text); }
        public static string Error(int id) { return Device.Invoke(() => Device.Top.FindViewById<TextView>(id).Error); }

        /// <summary>The rows of the list on screen: the focused one, or the one with that id.</summary>
        public static List<string> Rows(int id = 0)
        {
            return Device.Invoke(() =>
            {
                // With id 0, the focused view is taken as the list, which is why SignIn waits for
                // focus.
                var list = id == 0 ? (ListView)Device.Top.CurrentFocus : Device.Top.FindViewById<ListView>(id);
                // Each row is rendered through the adapter. A plain TextView, such as a
                // placeholder, gives its text; other rows give "name | small text".
                return Enumerable.Range(0, list.Adapter.Count).Select(i => list.Adapter.GetView(i, null, list)).Select(row => row is TextView
                    ? ((TextView)row).Text
                    : row.FindViewById<TextView>(Resource.Id.listRowItemText).Text + " | " + row.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text).ToList();
            });
        }

        /// <summary>Waits for the new message's notification and opens the one at index: the PIN screen, then the message with text.</summary>
        public static void OpenTheNotificationBehindThePin(Peer user, string text, int index = 0)
        {
            // Consumes the notification line first, so the index picks from notifications already
            // raised.
            Expect("notification: Private Messaging: You have received a new message.");
            Do("notification " + index);
            Screen<IdentifyPinActivity>();
            Do("type txtPinOnPinPage " + user.Pin);
            Do("key txtPinOnPinPage done");
            Screen<WriteMessageActivity>();
            Assert.Equal(text, Text(Resource.Id.txtViewReplyMessageContent));
        }

        /// <summary>Signs user in from the registration screen of a new device; the main screen and its list are shown after.</summary>
        public static string SignIn(Peer user)
        {
            // A new home means a new device with nothing stored, so it always starts on the
            // registration screen; the home is returned so a test can start it again.
            string home = NewHome();
            Start(home);
            Screen<IdentifyRegisterActivity>();
            Do("type txtUsernameOnRegisterPage " + user.Name);
            Do("type txtPinOnRegisterPage " + user.Pin);
            Do("click btnAuthenticateOnRegisterPage");
            Screen<MainActivity>();
            Expect("toast: Authentication succeeded.");
            // Rows() with no id needs a focused list.
            WaitFor(() => Device.Invoke(() => Device.Top.CurrentFocus != null), "the list on screen");
            return home;
        }
    }

    /// <summary>Another user, talking to the server as the app does, from outside the device.</summary>
    public class Peer
    {
        static int count;
        readonly IHubProxy hub;
        readonly SecurityController security = new SecurityController();
        readonly string publicKey, serverKey;
        public readonly string Name;
        public readonly int Pin = 12345678;
        public readonly int Id;
        public readonly ConcurrentQueue<tblMessage> Received = new ConcurrentQueue<tblMessage>();

        public Peer(string name)
        {
            // The counter and four Guid characters make names distinct within a run and on the
            // shared server; for example, the first "ann" becomes "ann1" plus four hex characters.
            Name = name + ++count + Guid.NewGuid().ToString("N").Substring(0, 4);
            security.Initialize();
            // Each Peer has its own key pair; the public key goes with every request.
            security.CreateNewRSAKeySet();
            publicKey = security.PublicKeyXML;
            var connection = new HubConnection(ServerFixture.Url);
            hub = connection.CreateHubProxy("PrivateMessagingHub");
            // The handler is attached before the connection starts, and each pushed message is
            // decrypted into Received.
            hub.On<string>("newMessageReceived", message => Received.Enqueue(Decrypt<tblMessage>(message)));
            connection.Start().Wait();
            // The server's public key, used to encrypt every request this Peer sends.
            serverKey = hub.Invoke<string>("getRSAKey").Result;
            Id = Call<WebApiAuthRegisterResponseModel>(EActionType.Registration, new WebApiAuthRegisterModel { Username = Name, Pin = Pin }).UserId;
            // Joining the group named by the user id is what makes the server push this user's
            // messages to the handler above.
            hub.Invoke("registerForGroup", Id.ToString()).Wait();
        }

        // The crypto runs on the device's UI thread, as the app's does: the controllers are not thread safe.
        T Decrypt<T>(string result)
        {
            // Parses the MessageResult envelope, decrypts it with this Peer's private key, and
            // then parses the plain text as T.
            return Device.Invoke(() => JsonConvert.DeserializeObject<T>(security.DecryptMessage(JsonConvert.DeserializeObject<MessageResult>(result))));
        }

        public T Call<T>(EActionType action, object input)
        {
            // Only the content is encrypted, with the server's key; the reply comes back
            // decryptable by this Peer's own key set.
            var request = Device.Invoke(() => new WebApiRequestModel { ClientPublicKey = publicKey, Action = action, Content = security.EncryptMessage(JsonConvert.SerializeObject(input), serverKey) });
            string result = hub.Invoke<string>("genericAction", action, JsonConvert.SerializeObject(request)).Result;
            // A null reply becomes default(T), which is why LifeTick can ask for object.
            return result == null ? default(T) : Decrypt<T>(result);
        }

        public void Send(Peer to, string text) { Call<WebApiResponseModel>(EActionType.SendMessage, new tblMessage { From = Id, To = to.Id, Message = text }); }
        public void AddContact(Peer contact) { Call<WebApiResponseModel>(EActionType.AddContact, new WebApiAddRemoveContactModel { userId = Id, contactUserId = contact.Id }); }
        public void LifeTick() { Call<object>(EActionType.LifeTick, new User { ServerId = Id }); }
        /// <summary>
        /// Authenticates again to read the server's current contacts and messages for this user.
        /// </summary>
        public WebApiAuthRegisterResponseModel SignIn() { return Call<WebApiAuthRegisterResponseModel>(EActionType.Authentication, new WebApiAuthRegisterModel { Username = Name, Pin = Pin }); }
    }
}
