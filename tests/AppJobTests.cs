/*
 * Exercises the app end to end. Each test points Phone at a home folder, launches the app on the
 * Device, drives it with text commands, and then checks screens, printed log lines, field errors
 * and stored database rows. Other users are Peer objects that talk to the same server over the
 * hub, so messages, contacts and life ticks reach the app as they would from real accounts. The
 * ServerFixture is shared by every test in the class, so server accounts pile up across tests;
 * names therefore carry random suffixes. Expect consumes log lines in order, so each test expects
 * printed lines in the order the app prints them.
 */
using System;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using PrivateMessaging.Controllers;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Service;
using Xunit;
using static PrivateMessaging.Tests.Phone;

namespace PrivateMessaging.Tests
{
    /// <summary>The app's jobs, run on the phone stand-in against the server stand-in.</summary>
    public class AppJobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Kept so that a test can restart the server process while the app is connected.
        /// </summary>
        readonly ServerFixture server;
        public AppJobTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Builds a new controller on every call instead of holding one, so each read after a Start
        /// goes through a fresh initialize. The initialize task is waited on and asserted, so a
        /// failed open stops the test here.
        /// </summary>
        static DatabaseController Database()
        {
            var database = new DatabaseController();
            Assert.True(database.initialize().Result);
            return database;
        }

        [Fact]
        public void StartMakesAndStoresKeysThenOpensRegistrationOrPinScreen()
        {
            string home = NewHome();
            Start(home);
            Screen<IdentifyRegisterActivity>();
            // Read once the registration screen is up, because by then the first start has stored
            // its key set.
            var keys = Database().getConfiguredKeys();
            Assert.Contains("<RSAKeyValue>", keys.ServerPublicKey);
            Assert.Contains("<D>", keys.PrivateKey);
            // The service starts with the first launch, before any account exists.
            Assert.True(new ServiceController().serviceRunning(Application.Context, "com.privatemessaging.privatemessaging"));

            var user = new Peer("ann");
            // SignIn works on its own new home, so the Start below reopens that signed-in device
            // rather than the first one.
            home = SignIn(user);
            Start(home);
            Screen<IdentifyPinActivity>();
            // The stored key set's id on the signed-in device equals the one on the first device,
            // and a later start finds it on the PIN screen path.
            Assert.Equal(keys.Id, Database().getConfiguredKeys().Id);
        }

        [Fact]
        public void RegisterChecksTheFieldsAndTheToken()
        {
            Start(NewHome());
            Screen<IdentifyRegisterActivity>();
            Do("click btnRegisterOnRegisterPage");
            // Both empty fields are flagged by a single click.
            Assert.Equal("Pin can not be empty.", Error(Resource.Id.txtPinOnRegisterPage));
            Assert.Equal("txtUsername can not be empty.", Error(Resource.Id.txtUsernameOnRegisterPage));
            Do("type txtUsernameOnRegisterPage a");
            Do("type txtPinOnRegisterPage 1234567");
            Do("click btnRegisterOnRegisterPage");
            // Seven digits fall short of the eight the PIN needs, and the single letter "a" is
            // under the two-letter minimum.
            Assert.Equal("Pin needs to be 8 characters long.", Error(Resource.Id.txtPinOnRegisterPage));
            Assert.Equal("txtUsername needs to be minmum 2 characters long.", Error(Resource.Id.txtUsernameOnRegisterPage));

            Do("type txtUsernameOnRegisterPage newcomer");
            Do("type txtPinOnRegisterPage 12345678");
            // Errors clear as soon as valid text is typed, before any click, so validation runs on
            // text changes too.
            Assert.Null(Error(Resource.Id.txtUsernameOnRegisterPage));
            Assert.Null(Error(Resource.Id.txtPinOnRegisterPage));
            Do("type txtRegistrationTokenOnRegisterPage wrong");
            Do("click btnRegisterOnRegisterPage");
            Expect("toast: Invalid Registration Token.");
            Assert.Equal("Invalid Registration Token.", Error(Resource.Id.txtRegistrationTokenOnRegisterPage));
            // A rejected token leaves no user row behind.
            Assert.Null(Database().getConfiguredUser());
        }

        [Fact]
        public void RegisterBehindTheTokenCreatesTheAccountOnce()
        {
            Start(NewHome());
            var activity = Screen<IdentifyRegisterActivity>();
            // What registerNewUser does once the token is accepted.
            var registration = new WebApiAuthRegisterModel { Username = "reg" + Guid.NewGuid().ToString("N").Substring(0, 6), Pin = 12345678 };
            // The post runs on the device's thread; .Result blocks the test until the server
            // answers.
            var response = Device.Invoke(() => registration.postObject<WebApiAuthRegisterResponseModel>(EActionType.Registration, "register")).Result;
            // A nonzero UserId shows the server accepted the registration.
            Assert.NotEqual(0, response.UserId);
            var database = Database();
            // The account row, the service's user and the shared server content are all set on the
            // device's thread before MainActivity is started, so the main screen opens with them
            // already in place.
            Device.Invoke(() =>
            {
                database.createUserAccount(registration, response.UserId);
                SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user = database.getConfiguredUser();
                SharedContentModel.serverContent = response;
                activity.StartActivity(new Android.Content.Intent(activity, typeof(MainActivity)));
                // Invoke takes a function with a result, so the block returns 0, which is thrown
                // away.
                return 0;
            });
            Screen<MainActivity>();
            Assert.Equal(response.UserId, Database().getConfiguredUser().ServerId);
            Assert.Contains(response.Users, u => u.Id == response.UserId && u.Username == registration.Username);

            // Posting the same username a second time yields UserId 0: the server creates the
            // account only once.
            var again = Device.Invoke(() => registration.postObject<WebApiAuthRegisterResponseModel>(EActionType.Registration, "register")).Result;
            Assert.Equal(0, again.UserId);
        }

        [Fact]
        public void AuthenticateSignsAKnownUserInAndRefusesAnUnknownOne()
        {
            var user = new Peer("carl");
            string home = SignIn(user);
            // SignIn stores the user under the name and server id the Peer registered with.
            Assert.Equal(user.Name, Database().getConfiguredUser().Username);
            Assert.Equal(user.Id, Database().getConfiguredUser().ServerId);

            Start(NewHome());
            Screen<IdentifyRegisterActivity>();
            // The Guid suffix makes sure no such account exists on the server.
            Do("type txtUsernameOnRegisterPage nobody" + Guid.NewGuid().ToString("N"));
            Do("type txtPinOnRegisterPage 12345678");
            Do("click btnAuthenticateOnRegisterPage");
            // The toast comes before the progress indicator hides; Expect checks them in that
            // order.
            Expect("toast: Failed to find existing account.");
            Expect("progress hidden");
            // A PIN past the range of a number is refused without ending the app.
            Do("type txtPinOnRegisterPage 99999999999");
            Do("click btnAuthenticateOnRegisterPage");
            Expect("progress hidden");
            // Neither failed attempt stores a user.
            Assert.Null(Database().getConfiguredUser());
        }

        [Fact]
        public void PinScreenAcceptsOnlyTheRightPin()
        {
            var user = new Peer("pia");
            string home = SignIn(user);
            Start(home);
            Screen<IdentifyPinActivity>();
            // 87654321 differs from every Peer's PIN, which is 12345678.
            Do("type txtPinOnPinPage 87654321");
            Do("key txtPinOnPinPage done");
            Expect("toast: Invalid PIN.");
            Expect("progress hidden");
            Assert.Equal("Invalid PIN.", Error(Resource.Id.txtPinOnPinPage));
            // Done with no PIN typed is refused without ending the app.
            Do("type txtPinOnPinPage");
            Do("key txtPinOnPinPage done");
            Expect("progress hidden");
            Do("type txtPinOnPinPage " + user.Pin);
            Do("key txtPinOnPinPage done");
            Screen<MainActivity>();
            // The toast is checked after the screen change; Expect searches from its mark, so a
            // line printed before the switch is still found.
            Expect("toast: PIN Validated.");
        }

        [Fact]
        public void MainScreenShowsMessagesNewestFirstAndContactsOnTheirTab()
        {
            var user = new Peer("mia");
            var older = new Peer("ola");
            var newer = new Peer("ned");
            older.Send(user, "first");
            // The 50 ms gap gives the two messages distinct times, so the newest-first order is
            // defined.
            Thread.Sleep(50);
            newer.Send(user, "second");
            user.AddContact(older);
            SignIn(user);
            var rows = Rows();
            Assert.Equal(2, rows.Count);
            // Rows read "name | small text"; the newer message is on top and is under a second
            // old.
            Assert.Equal(newer.Name + " | Message received less than a second ago.", rows[0]);
            Assert.StartsWith(older.Name + " | ", rows[1]);

            Do("tab 1");
            // Switching tabs refills the same focused list, so the test waits until its first row
            // is a contact.
            WaitFor(() => Rows()[0].StartsWith(older.Name), "the contacts list");
            // A contact that has not been online since it registered, moments ago.
            Assert.Equal(older.Name + " | Online now.", Rows().Single());
            Do("tab 0");
            // Returning to tab 0 brings back both message rows.
            WaitFor(() => Rows().Count == 2, "the messages list again");
        }

        [Fact]
        public void AddContactOffersOtherUsersFiltersThemAndAddsTheChosenOne()
        {
            var user = new Peer("ali");
            var contact = new Peer("con");
            var bob = new Peer("bob");
            var dave = new Peer("dave");
            user.AddContact(contact);
            SignIn(user);
            Do("tab 1");
            Do("click btnAddNewMessageOrContact");
            Screen<AddContactActivity>();
            var candidates = Rows(Resource.Id.AddContactListView);
            Assert.Contains(bob.Name, candidates);
            Assert.Contains(dave.Name, candidates);
            // Candidates leave out the signed-in user and anyone who is already a contact.
            Assert.DoesNotContain(user.Name, candidates);
            Assert.DoesNotContain(contact.Name, candidates);

            // The name is typed in upper case, yet the lower-case row still matches, so the filter
            // ignores case.
            Do("type AddContactSearchText " + dave.Name.ToUpper());
            Assert.Equal(new[] { dave.Name }, Rows(Resource.Id.AddContactListView));
            Do("item AddContactListView 0");
            Expect("dialog: Do you want to add " + dave.Name + " to your contacts ? (yes/no)");
            Do("yes");
            Screen<MainActivity>();
            Expect("toast: Contact added successfully.");
            // After adding, the main screen stays on the Contacts tab, index 1.
            Assert.Equal(1, Device.Invoke(() => Device.Top.ActionBar.SelectedNavigationIndex));
            WaitFor(() => Rows().Count == 2, "two contacts");
            // A fresh authentication returns the server's contact list, which now holds dave.
            Assert.Contains(dave.Id, user.SignIn().Contacts);
        }

        [Fact]
        public void LongPressRemovesAContact()
        {
            var user = new Peer("rita");
            var contact = new Peer("rob");
            user.AddContact(contact);
            SignIn(user);
            Do("tab 1");
            WaitFor(() => Rows()[0].StartsWith(contact.Name), "the contact");
            Do("hold lstViewData 0");
            // A long press on a contact offers sending a message (item 0) and removing the contact
            // (item 1).
            Expect("menu: Contact Actions: 0: Send Message, 1: Remove Contact");
            Do("menu 1");
            // With the last contact gone, the list shows a single placeholder row.
            WaitFor(() => Rows()[0].StartsWith("You have no contacts."), "the contact to go");
            // The removal reaches the server, not only the list on screen.
            Assert.Empty(user.SignIn().Contacts);
        }

        [Fact]
        public void WriteAMessageFromTheButtonAndFromAContact()
        {
            var user = new Peer("wes");
            var receiver = new Peer("rex");
            user.AddContact(receiver);
            SignIn(user);
            // On the messages tab, the button opens a contact picker menu instead of the
            // add-contact screen.
            Do("click btnAddNewMessageOrContact");
            Expect("menu: Select Contact: 0: " + receiver.Name);
            Do("menu 0");
            Screen<WriteMessageActivity>();
            Assert.Equal(receiver.Name, Text(Resource.Id.lblReceiverName));
            Do("click btnSendMessage");
            // An empty message is refused with a field error, and the screen does not change.
            Assert.Equal("Message can not be empty.", Error(Resource.Id.txtSendMessageTxt));
            Do("type txtSendMessageTxt hello from the button");
            Do("click btnSendMessage");
            Screen<MainActivity>();
            Expect("toast: Message sent.");
            // Received fills from the hub's push to the receiver, so the test waits for delivery,
            // not for the toast.
            WaitFor(() => receiver.Received.Any(m => m.Message == "hello from the button" && m.From == user.Id), "the message");

            Do("tab 1");
            WaitFor(() => Rows()[0].StartsWith(receiver.Name), "the contact");
            // "Send Message" from the contact's long-press menu opens the same writer screen.
            Do("hold lstViewData 0");
            Do("menu 0");
            Screen<WriteMessageActivity>();
            Do("type txtSendMessageTxt hello from the contact");
            Do("click btnSendMessage");
            WaitFor(() => receiver.Received.Any(m => m.Message == "hello from the contact"), "the second message");
        }

        [Fact]
        public void TapOnAMessageOpensIt()
        {
            var user = new Peer("rea");
            var sender = new Peer("sam");
            sender.Send(user, "read me");
            SignIn(user);
            Do("item lstViewData 0");
            Screen<WriteMessageActivity>();
            Assert.Equal("read me", Text(Resource.Id.txtViewReplyMessageContent));
            // The opened message shows its sender in the receiver label, ready for a reply.
            Assert.Equal(sender.Name, Text(Resource.Id.lblReceiverName));
        }

        [Fact]
        public void LongPressDeletesAMessage()
        {
            var user = new Peer("del");
            var sender = new Peer("sid");
            sender.Send(user, "delete me");
            SignIn(user);
            Do("hold lstViewData 0");
            Expect("menu: Message Actions: 0: Delete Message");
            Do("menu 0");
            // The last message deleted, its row is replaced by the placeholder.
            WaitFor(() => Rows()[0].StartsWith("You have no messages."), "the message to go");
            Assert.Empty(user.SignIn().Messages);
            // A tap on the placeholder row opens nothing.
            Do("item lstViewData 0");
            Screen<MainActivity>();
        }

        [Fact]
        public void NewMessageArrivesLiveAtTheTop()
        {
            var user = new Peer("liv");
            var sender = new Peer("sue");
            var late = new Peer("lee");
            sender.Send(user, "old");
            SignIn(user);
            late.Send(user, "new");
            // A message sent after sign-in is added live, without any refresh command.
            WaitFor(() => Rows().Count == 2, "the new message");
            Assert.StartsWith(late.Name + " | ", Rows()[0]);
            Expect("sound: notification");

            // One that arrives while the Contacts tab is shown is at the top on return.
            Do("tab 1");
            sender.Send(user, "while on contacts");
            Expect("sound: notification");
            Do("tab 0");
            Assert.Equal(3, Rows().Count);
            // Three rows now, with the message that came in on the other tab first.
            Assert.StartsWith(sender.Name + " | ", Rows()[0]);
            Do("item lstViewData 0");
            Screen<WriteMessageActivity>();
            Assert.Equal("while on contacts", Text(Resource.Id.txtViewReplyMessageContent));
        }

        [Fact]
        public void LifeTickShowsAContactOnlineNow()
        {
            var user = new Peer("tia");
            var contact = new Peer("tom");
            user.AddContact(contact);
            SignIn(user);
            // The contact's last life tick is set 150 minutes back in the shared server content,
            // on the device's thread.
            Device.Invoke(() => SharedContentModel.serverContent.Users.Single(u => u.Id == contact.Id).LastLifeTick = DateTimeOffset.Now.AddMinutes(-150));
            Do("tab 1");
            // 150 minutes is shown as 2 hours and 30 minutes.
            WaitFor(() => Rows()[0] == contact.Name + " | Last seen 2 hours and 30 minutes ago.", "the contact");
            contact.LifeTick();
            // The Peer's life tick reaches the app and turns the row to online.
            WaitFor(() => Rows()[0] == contact.Name + " | Online now.", "Online now.");
        }

        [Fact]
        public void InTheBackgroundAMessageNotifiesAndReturningAsksForThePin()
        {
            var user = new Peer("bea");
            var sender = new Peer("ben");
            SignIn(user);
            // "home" puts the app in the background, so a new message raises a notification
            // instead of a list row.
            Do("home");
            sender.Send(user, "first while away");
            Expect("notification: Private Messaging: You have received a new message.");
            // Each notification opens its own message.
            sender.Send(user, "while away");
            // Index 1 is the second notification, which holds "while away", not the first message.
            OpenTheNotificationBehindThePin(user, "while away", 1);

            // Back from the opened message lands on the main screen, which is still signed in.
            Do("back");
            Screen<MainActivity>();
            Do("home");
            Do("open");
            // Coming back from the background asks for the PIN again.
            Screen<IdentifyPinActivity>();
        }

        [Fact]
        public void LostConnectionGoesBackToTheSplashScreenWhichConnectsAgain()
        {
            var user = new Peer("cid");
            var sender = new Peer("cal");
            sender.Send(user, "before the restart");
            SignIn(user);
            // The server process is killed and started again in the same folder while the app is
            // connected.
            server.Restart();
            Expect("toast: Connection was lost, reconnecting...");
            // The app drops back to the splash screen, which connects again and then moves on to
            // the PIN screen.
            Screen<SplashActivity>();
            Screen<IdentifyPinActivity>();
            // The server keeps its key pair and accounts: the PIN opens the messages of before.
            Do("type txtPinOnPinPage " + user.Pin);
            Do("key txtPinOnPinPage done");
            Screen<MainActivity>();
            WaitFor(() => Rows()[0].StartsWith(sender.Name + " | "), "the message of before");
        }

        [Fact]
        public void BootOrAirplaneModeStartsTheServiceOnlyWithAStoredAccount()
        {
            // The app is started without being launched, so only broadcasts can start the service.
            Start(NewHome(), false);
            Device.Invoke(() => { Device.SendBroadcast(Android.Content.Intent.ActionBootCompleted); return 0; });
            Thread.Sleep(1000);
            // A boot broadcast with no stored account leaves the service stopped after a
            // one-second wait.
            Assert.False(new ServiceController().serviceRunning(Application.Context, "com.privatemessaging.privatemessaging"));

            var user = new Peer("boo");
            string home = SignIn(user);
            Start(home, false);
            Device.Invoke(() => { Device.SendBroadcast(Android.Content.Intent.ActionAirplaneModeChanged); return 0; });
            // With an account stored, the airplane-mode broadcast starts the service.
            WaitFor(() => new ServiceController().serviceRunning(Application.Context, "com.privatemessaging.privatemessaging"), "the service");

            // After a boot the service alone runs, in the background: a message notifies and opens behind the PIN.
            Do("reboot");
            Expect("phone rebooted");
            // After the reboot, the test waits until a running PrivateMessagingService has loaded
            // its keys, so it is ready before a message is sent.
            WaitFor(() => Device.Invoke(() => Device.Services.Values.OfType<PrivateMessagingService>().Any(s => s.Controllers.keys != null)), "the service's keys");
            Thread.Sleep(1000);
            new Peer("bot").Send(user, "after boot");
            OpenTheNotificationBehindThePin(user, "after boot");
        }

        [Fact]
        public void BackClosesTheAppFromEachScreen()
        {
            Start(NewHome());
            // The splash screen is caught before it moves on, and back closes the app from there.
            Screen<SplashActivity>();
            Do("back");
            Expect("app closed");

            Start(NewHome());
            Screen<IdentifyRegisterActivity>();
            Do("back");
            Expect("app closed");

            string home = SignIn(new Peer("bac"));
            // SignIn leaves the main screen on top, so this back closes the app from the main
            // screen.
            Do("back");
            Expect("app closed");

            Start(home);
            Screen<IdentifyPinActivity>();
            Do("back");
            Expect("app closed");
        }
    }
}
