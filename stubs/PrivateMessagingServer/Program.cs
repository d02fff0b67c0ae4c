// Stand-in for the messaging server (see README): the hub PrivateMessagingHub over the classic
// SignalR long-polling wire, on the URL of the app's ServerUrl string resource. Its key pair, users,
// contacts and messages are kept in PrivateMessagingServer.json in the folder it runs in;
// requests and replies go through the project's crypto library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrivateMessaging.Models.Database;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.RSA.Controllers;
using PrivateMessaging.RSA.Models;

namespace PrivateMessagingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "Strings.xml"))
                .Root.Elements("string").First(e => (string)e.Attribute("name") == "ServerUrl").Value;
            var app = WebApplication.Create(args);
            app.Urls.Add(url.TrimEnd('/'));
            var hub = new Hub();
            app.MapGet("/signalr/negotiate", (HttpContext c) => hub.Negotiate(c));
            app.MapGet("/signalr/connect", () => Results.BadRequest());
            app.MapPost("/signalr/connect", (HttpContext c) => hub.Json(new JObject { ["C"] = "0", ["S"] = 1, ["M"] = new JArray() }));
            app.MapGet("/signalr/start", () => hub.Json(new JObject { ["Response"] = "started" }));
            app.MapPost("/signalr/poll", (Delegate)((HttpContext c) => hub.Poll(c)));
            app.MapPost("/signalr/send", (Delegate)((HttpContext c) => hub.Send(c)));
            app.MapPost("/signalr/abort", (HttpContext c) => hub.Abort(c));
            app.Run();
        }
    }

    class Connection
    {
        public string Id = Guid.NewGuid().ToString();
        public HashSet<string> Groups = new HashSet<string>();
        public Queue<JObject> Queue = new Queue<JObject>();
        public SemaphoreSlim Signal = new SemaphoreSlim(0);
        public int MessageId;
    }

    /// <summary>What the server keeps across restarts.</summary>
    class State
    {
        public string PrivateKeyXML;
        public List<tblUser> Users;
        public Dictionary<int, List<int>> Contacts;
        public List<tblMessage> Messages;
        public int LastMessageId;
    }

    class Hub
    {
        const string stateFile = "PrivateMessagingServer.json";
        readonly object sync = new object();
        readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();
        readonly SecurityController security = new SecurityController();
        readonly string publicKey;
        readonly List<tblUser> users = new List<tblUser>();
        readonly Dictionary<int, List<int>> contacts = new Dictionary<int, List<int>>();
        readonly List<tblMessage> messages = new List<tblMessage>();
        int lastMessageId;

        public Hub()
        {
            security.Initialize();
            if (File.Exists(stateFile))
            {
                var state = JsonConvert.DeserializeObject<State>(File.ReadAllText(stateFile));
                security.LoadRSAKey(state.PrivateKeyXML);
                users = state.Users;
                contacts = state.Contacts;
                messages = state.Messages;
                lastMessageId = state.LastMessageId;
            }
            else
            {
                security.CreateNewRSAKeySet();
            }
            publicKey = security.PublicKeyXML;
        }

        public IResult Json(JObject o) { return Results.Text(o.ToString(Formatting.None), "application/json"); }

        Connection Find(HttpContext c)
        {
            lock (sync) { connections.TryGetValue(c.Request.Query["connectionToken"].ToString(), out var connection); return connection; }
        }

        public IResult Negotiate(HttpContext c)
        {
            var connection = new Connection();
            lock (sync) { connections[connection.Id] = connection; }
            return Json(new JObject
            {
                ["Url"] = "/signalr", ["ConnectionToken"] = connection.Id, ["ConnectionId"] = connection.Id,
                ["KeepAliveTimeout"] = null, ["DisconnectTimeout"] = 6.0, ["ConnectionTimeout"] = 110.0,
                ["TryWebSockets"] = false, ["ProtocolVersion"] = c.Request.Query["clientProtocol"].ToString(),
                ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
            });
        }

        public async Task<IResult> Poll(HttpContext c)
        {
            var connection = Find(c);
            if (connection == null) return Results.NotFound();
            // A poll waits at most 5 s before answering, with an empty batch if nothing came,
            // while the classic SignalR server holds a long poll for up to the ConnectionTimeout
            // it advertises (110 s in Negotiate).
            await connection.Signal.WaitAsync(5000);
            var batch = new JArray();
            lock (sync) { while (connection.Queue.Count > 0) batch.Add(connection.Queue.Dequeue()); }
            return Json(new JObject { ["C"] = (++connection.MessageId).ToString(), ["M"] = batch });
        }

        public IResult Abort(HttpContext c)
        {
            lock (sync) { connections.Remove(c.Request.Query["connectionToken"].ToString()); }
            return Results.Ok();
        }

        public async Task<IResult> Send(HttpContext c)
        {
            var connection = Find(c);
            if (connection == null) return Results.NotFound();
            string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            var call = JObject.Parse(WebUtility.UrlDecode(body.Substring(body.IndexOf('=') + 1)));
            try
            {
                object result;
                lock (sync) { result = Invoke(connection, (string)call["M"], (JArray)call["A"]); }
                return Json(new JObject { ["I"] = call["I"], ["R"] = result == null ? null : JToken.FromObject(result) });
            }
            catch (Exception e)
            {
                // The exception's own message goes back to the client; classic SignalR sends a
                // generic error text instead unless detailed errors are enabled.
                return Json(new JObject { ["I"] = call["I"], ["E"] = e.Message });
            }
        }

        object Invoke(Connection connection, string method, JArray args)
        {
            switch (method.ToLowerInvariant())
            {
                case "getrsakey": return publicKey;
                case "registerforgroup": connection.Groups.Add((string)args[0]); return null;
                case "unregisterforgroup": connection.Groups.Remove((string)args[0]); return null;
                case "genericaction":
                    string reply = GenericAction((EActionType)(int)args[0], JsonConvert.DeserializeObject<WebApiRequestModel>((string)args[1]));
                    File.WriteAllText(stateFile, JsonConvert.SerializeObject(new State { PrivateKeyXML = security.PrivateKeyXML, Users = users,
                        Contacts = contacts, Messages = messages, LastMessageId = lastMessageId }));
                    return reply;
            }
            throw new InvalidOperationException("Unknown hub method " + method);
        }

        /// <summary>Decrypts the request, runs its action and encrypts the output for the client's key.</summary>
        string GenericAction(EActionType action, WebApiRequestModel request)
        {
            string input = security.DecryptMessage(request.Content);
            object output = new WebApiResponseModel();
            switch (action)
            {
                case EActionType.Registration:
                    var registration = JsonConvert.DeserializeObject<WebApiAuthRegisterModel>(input);
                    tblUser newUser = null;
                    if (!users.Any(u => u.Username == registration.Username))
                    {
                        newUser = new tblUser { Id = users.Count + 1, Username = registration.Username, Pin = registration.Pin, PublicKey = request.ClientPublicKey, LastLifeTick = DateTimeOffset.Now };
                        users.Add(newUser);
                        contacts[newUser.Id] = new List<int>();
                    }
                    output = Content(newUser);
                    break;
                case EActionType.Authentication:
                    var authentication = JsonConvert.DeserializeObject<WebApiAuthRegisterModel>(input);
                    var user = users.FirstOrDefault(u => u.Username == authentication.Username && u.Pin == authentication.Pin);
                    if (user != null) user.PublicKey = request.ClientPublicKey;
                    output = Content(user);
                    break;
                case EActionType.AddContact:
                    var add = JsonConvert.DeserializeObject<WebApiAddRemoveContactModel>(input);
                    if (!contacts[add.userId].Contains(add.contactUserId)) contacts[add.userId].Add(add.contactUserId);
                    break;
                case EActionType.RemoveContact:
                    var remove = JsonConvert.DeserializeObject<WebApiAddRemoveContactModel>(input);
                    contacts[remove.userId].Remove(remove.contactUserId);
                    break;
                case EActionType.SendMessage:
                    var message = JsonConvert.DeserializeObject<tblMessage>(input);
                    message.Id = ++lastMessageId;
                    message.Sent = DateTimeOffset.Now;
                    messages.Add(message);
                    var receiver = users.First(u => u.Id == message.To);
                    string pushed = JsonConvert.SerializeObject(security.EncryptMessage(JsonConvert.SerializeObject(message), receiver.PublicKey));
                    Push(message.To.ToString(), "newMessageReceived", pushed);
                    break;
                case EActionType.RemoveMessage:
                    var removeMessage = JsonConvert.DeserializeObject<WebApiAddRemoveMessageModel>(input);
                    messages.RemoveAll(m => m.Id == removeMessage.messageId);
                    break;
                case EActionType.LifeTick:
                    int userId = JsonConvert.DeserializeObject<User>(input).ServerId;
                    users.First(u => u.Id == userId).LastLifeTick = DateTimeOffset.Now;
                    // Only the users that have this one among their contacts know it.
                    foreach (var watcher in contacts.Where(c => c.Value.Contains(userId)))
                        Push(watcher.Key.ToString(), "clientLifeTickReceived", userId);
                    return null;
            }
            return JsonConvert.SerializeObject(security.EncryptMessage(JsonConvert.SerializeObject(output), request.ClientPublicKey));
        }

        /// <summary>What a signed-in user sees; UserId 0 when there is no such user.</summary>
        WebApiAuthRegisterResponseModel Content(tblUser user)
        {
            if (user == null) return new WebApiAuthRegisterResponseModel { UserId = 0 };
            return new WebApiAuthRegisterResponseModel
            {
                UserId = user.Id,
                Users = users.Select(u => new tblUser { Id = u.Id, Username = u.Username, LastLifeTick = u.LastLifeTick }).ToList(),
                Contacts = contacts[user.Id].ToList(),
                Messages = messages.Where(m => m.To == user.Id).ToList()
            };
        }

        void Push(string group, string method, object argument)
        {
            var call = new JObject { ["H"] = "PrivateMessagingHub", ["M"] = method, ["A"] = new JArray(argument) };
            foreach (var connection in connections.Values.Where(c => c.Groups.Contains(group)))
            {
                connection.Queue.Enqueue(call);
                connection.Signal.Release();
            }
        }
    }
}
