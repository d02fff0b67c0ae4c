/*
 * Shows the signed-in user's messages and contacts as two swipeable tab pages, built from the
 * server content held in SharedContentModel. createMessageContent and createContactsContent turn
 * that content into row models, and the create…ListViewContent methods, the tab callback and the
 * context-menu completions put fresh adapters on the list in the focused page. The activity
 * registers itself with the messaging service as the main-page binder, and the service pushes new
 * messages, life ticks and connection loss into it. SharedContentModel also carries the message
 * and receiver that WriteMessageActivity opens with. Both pages share one button handler, one
 * item-click handler and one context menu, and each branches on selectedTab.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using PrivateMessaging.Controllers;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.Controllers.Tabs;
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.ListViews;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Content;
using Android.Media;

namespace PrivateMessaging
{
    [Activity(Label = "Private Messaging", Icon = "@drawable/logo", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Android.Support.V4.App.FragmentActivity, IAppMainPageBinder
    {
        int count = 1;
        /// <summary>
        /// Row models for the Messages page, rebuilt in place by createMessageContent. Row i
        /// matches serverContent.Messages[i] only while that list keeps the same descending Sent
        /// order.
        /// </summary>
        private List<MessagesListItem> messagesList;
        private List<ContactsListItem> contactsList;
        /// <summary>
        /// The content object taken from SharedContentModel in OnCreate. Lookups, row building and
        /// the context-menu actions all read it.
        /// </summary>
        private WebApiAuthRegisterResponseModel serverContent;
        /// <summary>
        /// Starts on Messages to match the first tab added. Afterwards the service's tab callback
        /// keeps it current, and every shared handler branches on it.
        /// </summary>
        private ESelectedTab selectedTab = ESelectedTab.Messages;
        private bool commingFromPause = false;
        /// <summary>
        /// Set just before the button opens the contact picker, so OnContextItemSelected can tell a
        /// picked user id from a message id on the Messages tab.
        /// </summary>
        private bool contextMenuFromButton = false;
        /// <summary>
        /// Marks the app as backgrounded, so the next OnResume knows a pause came first.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = true;
        }
        /// <summary>
        /// The flag is still set on any resume that follows OnPause, unless something clears it in
        /// between. That includes coming back from an activity started here, and each such resume
        /// restarts from SplashActivity after clearing the flag.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground)
            {
                SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
                Intent i = new Intent(this, typeof(SplashActivity));
                StartActivity(i); 
            }
        }
        /// <summary>
        /// The order matters here. The row lists must exist before the content builders fill them,
        /// and SetContentView must run before any FindViewById. Clearing runningInBackground first
        /// keeps the OnResume that follows creation from sending the user to SplashActivity.
        /// </summary>
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
            var _serverContent = SharedContentModel.serverContent;
            // The service calls this on every tab change. Each branch rebuilds the list of the
            // selected tab, whose page already holds focus. CurrentFocus can be null while the
            // view is being laid out, so the rebuild is skipped then.
            SharedContentModel.selectedTabCallback = new Action<ESelectedTab>((ESelectedTab tab) =>
            {
                selectedTab = tab;
                RunOnUiThread(() =>
                {
                    if (selectedTab == ESelectedTab.Contacts)
                    {
                        if (this.CurrentFocus != null)
                        {
                            createContactListViewContent();
                        }
                    }
                    else if (selectedTab == ESelectedTab.Messages)
                    {
                        if (this.CurrentFocus != null)
                        {
                            createMessageListViewContent();
                        }
                    }
                });
            });
            // The field and SharedContentModel.serverContent come from the same source, so later
            // removals can go through either name.
            this.serverContent = _serverContent;
            this.messagesList = new List<MessagesListItem>();
            this.contactsList = new List<ContactsListItem>();
            this.createMessageContent(_serverContent);
            this.createContactsContent(_serverContent);
            // Builds the tab pages and the action-bar tabs. The row data already exists at this
            // point.
            SetContentView(Resource.Layout.MainView);
            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpagerMainPageContent);
            var adaptor = new GenericFragmentPagerAdaptor(SupportFragmentManager);

            // First pager page, Messages. Its button opens the contact picker as a context menu
            // (see BtnAddContact_Click), and its rows open a message.
            adaptor.AddFragmentView((i, v, b) =>
            {
                View view = i.Inflate(Resource.Layout.SwipeListView, v, false);
                ListView lstView = view.FindViewById<ListView>(Resource.Id.lstViewData);
                Button btnAddContact = view.FindViewById<Button>(Resource.Id.btnAddNewMessageOrContact);
                btnAddContact.SetText(Resource.String.CreateMessageText);
                btnAddContact.Click += BtnAddContact_Click;
                lstView.ItemClick += LstView_ItemClick;
                this.RegisterForContextMenu(lstView);
                // The adapter gets the messagesList built above. Later refreshes swap in a new
                // adapter rather than notifying this one.
                lstView.Adapter = new GenericCustomListAdaptor<MessagesListItem>(this, messagesList, (item, controller) =>
                {
                    View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                    itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = item.From;
                    itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = item.MessageAge;
                    itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(item.Image);
                    return itemView;
                });
                return view;
            });
            // Second pager page, Contacts. It uses the same layout and handlers, but its button
            // leads to AddContactActivity.
            adaptor.AddFragmentView((i, v, b) =>
            {
                View view = i.Inflate(Resource.Layout.SwipeListView, v, false);
                ListView lstView = view.FindViewById<ListView>(Resource.Id.lstViewData);
                Button btnAddContact = view.FindViewById<Button>(Resource.Id.btnAddNewMessageOrContact);
                btnAddContact.SetText(Resource.String.CreateContactText);
                btnAddContact.Click += BtnAddContact_Click;
                lstView.ItemClick += LstView_ItemClick;
                this.RegisterForContextMenu(lstView);
                lstView.Adapter = new GenericCustomListAdaptor<ContactsListItem>(this, contactsList, (item, controller) =>
                {
                    View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                    itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = item.ContactName;
                    itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = item.LastSeen;
                    itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(item.Image);
                    return itemView;
                });
                return view;
            });
            // The page-change listener keeps the action-bar tab in step with swipes. The tabs are
            // added in pager order, Messages then Contacts.
            viewPager.Adapter = adaptor;
            viewPager.AddOnPageChangeListener(new ViewPageListenerForActionBar(ActionBar));
            var tab1 = viewPager.GetViewPageTab(ActionBar, "Messages");
            ActionBar.AddTab(tab1);
            var tab2 = viewPager.GetViewPageTab(ActionBar, "Contacts");
            ActionBar.AddTab(tab2);
            // AddContactActivity leaves this flag set, so the Contacts tab is selected once and
            // the flag is cleared. That keeps later creations from repeating the toast.
            if (SharedContentModel.navigatedFromAddContact)
            {
                ActionBar.SelectTab(tab2);
                selectedTab = ESelectedTab.Contacts;
                SharedContentModel.navigatedFromAddContact = false;
                Toast.MakeText(this, "Contact added successfully.", ToastLength.Short).Show();
            }
            // Registers this activity as the target for newMessageArrived, lifeTickArrived and
            // connectionLost. OnBackPressed undoes the registration.
            SharedContentModel.serviceBinder.getPrivateMessagingService().bindMainPageEvents(this);
            SharedContentModel.serviceBinder.getPrivateMessagingService().joinLifeTickGroup();
            SharedContentModel.serviceBinder.getPrivateMessagingService().userAccountCreated();
            IntentExtraController extraController = new IntentExtraController();
            // A notification passes the message id as the "id" extra. getInt yielding 0 is taken
            // as "not opened from a notification".
            int notificationMessageId = extraController.getInt(Intent, "id");
            this.ActionBar.Title = $"Private Messaging - {SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user.Username}";
            // Opens the notified message directly. Its sender becomes the reply receiver, just as
            // a row tap sets it.
            if (notificationMessageId != 0)
            {
                var message = serverContent.Messages.Where(row => row.Id == notificationMessageId).FirstOrDefault();
                SharedContentModel.viewMessageModel = message;
                SharedContentModel.createMessageReceiver = serverContent.Users.Where(row => row.Id == message.From).FirstOrDefault();
                var i = new Android.Content.Intent(this, typeof(WriteMessageActivity));
                StartActivity(i);
            }
        }

        /// <summary>
        /// Both pages use this handler. On Contacts it opens AddContactActivity with the users who
        /// can still be added. On Messages it shows the contact list as a context menu, so the user
        /// can pick a recipient.
        /// </summary>
        private void BtnAddContact_Click(object sender, EventArgs e)
        {
            if (selectedTab == ESelectedTab.Contacts)
            {
                var i = new Intent(this, typeof(AddContactActivity));
                List<string> userNames = new List<string>();
                this.serverContent.Users.ForEach(row =>
                {
                    // Leaves out the signed-in user. Contacts holds ints, so FirstOrDefault yields
                    // 0 when the id is absent, and 0 here means "not yet a contact".
                    if (row.Id != serverContent.UserId)
                    {
                        var isContact = serverContent.Contacts.Where(existingContactId => existingContactId == row.Id).FirstOrDefault();
                        if (isContact == 0)
                        {
                            userNames.Add(row.Username);
                        }
                    }
                });
                i.PutExtra("possibleChoicesValue", userNames.ToArray());
                StartActivity(i);
            }
            else
            {
                // The button is registered only for the time OpenContextMenu takes. That way
                // long-pressing it later opens nothing, and the flag tells OnContextItemSelected
                // how to read the chosen item id.
                contextMenuFromButton = true;
                var lstView = (View)sender;
                RegisterForContextMenu(lstView);
                this.OpenContextMenu(lstView);
                UnregisterForContextMenu(lstView);
            }
        }

        /// <summary>
        /// Fills contactsList from content. An empty Contacts list yields one placeholder row with
        /// no image. Ids with no matching user are skipped, so row positions count only resolved
        /// contacts.
        /// </summary>
        private void createContactsContent(WebApiAuthRegisterResponseModel content)
        {
            this.contactsList.Clear();
            if (content.Contacts.Count == 0)
            {
                var item = new ContactsListItem();
                item.ContactName = "You have no contacts.";
                item.LastSeen = "Click on the Add Contact button to add a contact.";
                item.Image = 0;
                this.contactsList.Add(item);
            }
            else
            {
                foreach (var contact in content.Contacts)
                {
                    var user = content.Users.Where(row => row.Id == contact).FirstOrDefault();
                    if (user != null)
                    {
                        var item = new ContactsListItem();
                        // Time since the contact's last life tick. For example, 3 minutes gives
                        // "Last seen 3 minutes ago.", and under a minute gives "Online now.".
                        var timeSpanTimeDiffer = DateTimeOffset.Now - user.LastLifeTick;
                        item.ContactName = user.Username;
                        item.LastSeen = getTimeTextMessage(timeSpanTimeDiffer, "Last seen", true);
                        item.Image = Resource.Drawable.contactsIconGrey;
                        this.contactsList.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Fills messagesList from content, newest first, or with one placeholder row when there
        /// are no messages.
        /// </summary>
        private void createMessageContent(WebApiAuthRegisterResponseModel content)
        {
            this.messagesList.Clear();
            if (content.Messages.Count == 0)
            {
                var item = new MessagesListItem();
                item.From = "You have no messages.";
                item.Image = 0;
                item.MessageAge = "Click on the Create Message button to send a message.";
                this.messagesList.Add(item);
            }
            else
            {
                // The sort is written back to content.Messages so that list positions line up with
                // rows. LstView_ItemClick and OnCreateContextMenu index Messages by row position.
                content.Messages = content.Messages.OrderByDescending(row => row.Sent).ToList();
                foreach (var message in content.Messages)
                {
                    var item = new MessagesListItem();
                    // The sender's username, or null when no user has that id.
                    item.From = content.Users.Where(row => row.Id == message.From).Select(row => row.Username).FirstOrDefault();
                    item.Image = Resource.Drawable.messageIconGrey;
                    var timeSpanTimeDiffer = DateTimeOffset.Now - message.Sent;
                    item.MessageAge = getTimeTextMessage(timeSpanTimeDiffer, "Message received", false);
                    this.messagesList.Add(item);
                }
            }
        }
        /// <summary>
        /// Builds the age text from whole hours and the minutes component of diff. A lifetick call
        /// under one minute reads "Online now.". For other callers it reads "&lt;preFix&gt; less
        /// than a second ago.", even when up to 59 seconds have passed.
        /// </summary>
        private string getTimeTextMessage(TimeSpan diff, string preFix, bool lifetick = false)
        {
            // The cast truncates. A diff of 1 day 3 h 10 min has TotalHours 27.17, which gives "27
            // hours and 10 minutes ago.".
            int totalHours = (int)diff.TotalHours;
            if (totalHours == 0)
            {
                if (diff.Minutes == 0)
                {
                    if (lifetick)
                    {
                        return "Online now.";
                    }
                    else
                    {
                        return $"{preFix} less than a second ago.";
                    }
                }
                else
                {
                    return $"{preFix} {diff.Minutes} minutes ago.";
                }
            }
            else
            {
                // diff.Minutes is only the minutes part. For example, 2 h 5 min gives "<preFix> 2
                // hours and 5 minutes ago.".
                return $"{preFix} {totalHours} hours and {diff.Minutes} minutes ago.";
            }
        }

        /// <summary>
        /// A tap on a Messages row opens that message in WriteMessageActivity, replying to its
        /// sender. Taps on Contacts rows do nothing.
        /// </summary>
        private void LstView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // With no messages the only row is the placeholder, which opens nothing.
            if (this.selectedTab == ESelectedTab.Messages && serverContent.Messages.Count != 0)
            {
                SharedContentModel.viewMessageModel = serverContent.Messages[e.Position];
                SharedContentModel.createMessageReceiver = serverContent.Users.Where(row => row.Id == SharedContentModel.viewMessageModel.From).FirstOrDefault();
                var i = new Android.Content.Intent(this, typeof(WriteMessageActivity));
                StartActivity(i);
            }
        }
        /// <summary>
        /// Builds one of three menus. On the list it builds contact actions with fixed item ids 0
        /// and 1, or message deletion whose item id is the message id. On the button it builds a
        /// picker whose item ids are user ids.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v.Id == Resource.Id.lstViewData)
            {
                if (selectedTab == ESelectedTab.Contacts)
                {
                    // The placeholder row gets no actions when there are no contacts.
                    if (this.serverContent.Contacts.Count != 0)
                    {
                        menu.SetHeaderTitle("Contact Actions");
                        menu.Add(0, 0, 0, "Send Message");
                        menu.Add(0, 1, 1, "Remove Contact");
                    }
                }
                else if (selectedTab == ESelectedTab.Messages)
                {
                    if (serverContent.Messages.Count != 0)
                    {
                        // The position indexes Messages, which is in the same sorted order as the
                        // rows.
                        AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;
                        menu.SetHeaderTitle("Message Actions");
                        menu.Add(0, serverContent.Messages[info.Position].Id, 0, "Delete Message");
                    }
                }
            }
            else if(v.Id == Resource.Id.btnAddNewMessageOrContact)
            {
                menu.SetHeaderTitle("Select Contact");
                // Keyed by user id, so the chosen item's id is the recipient id.
                Dictionary<int, string> users = new Dictionary<int, string>();
                for (int i = 0; i < this.serverContent.Contacts.Count; i++)
                {
                    var currentContact = serverContent.Users.Where(row => row.Id == this.serverContent.Contacts[i]).FirstOrDefault();
                    // Dictionary.Add throws on a duplicate key, so each contact id must appear
                    // only once in Contacts. Contacts without a matching user are skipped, as in
                    // the contacts list.
                    if (currentContact != null)
                    {
                        users.Add(currentContact.Id, currentContact.Username);
                    }
                }
                // Sorts by username and passes a running order to menu.Add. For example, {7:"zed",
                // 3:"amy"} adds (3,"amy",0) then (7,"zed",1).
                users = users.OrderBy(row => row.Value).ToDictionary(row => row.Key, row => row.Value);
                int j = 0;
                foreach (var user in users)
                {
                    menu.Add(0, user.Key, j, user.Value);
                    j++;
                }
            }
        }
        /// <summary>
        /// Acts on a chosen menu item according to the tab. On Contacts it sends a message or
        /// removes the contact. On Messages it opens the picked recipient or deletes a message.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var menuItemId = item.ItemId;
            if (selectedTab == ESelectedTab.Contacts)
            {
                // The contact id is taken by position among the contacts that rendered a row,
                // those with a matching user.
                int contactId = serverContent.Contacts.Where(id => serverContent.Users.Any(row => row.Id == id)).ElementAt(info.Position);
                // Send Message. The compose screen opens with no existing message, addressed to
                // the contact.
                if (menuItemId == 0)
                {
                    this.contextMenuFromButton = false;
                    SharedContentModel.viewMessageModel = null;
                    SharedContentModel.createMessageReceiver = serverContent.Users.Where(row => row.Id == contactId).FirstOrDefault();

                    Intent i = new Intent(this, typeof(WriteMessageActivity));
                    StartActivity(i);
                }
                else if (menuItemId == 1)
                {
                    var contactName = serverContent.Users.Where(row => row.Id == contactId).Select(row => row.Username).FirstOrDefault();
                    // The contact leaves the shared list before the server call, so the rebuild in
                    // the continuation already leaves it out.
                    SharedContentModel.serverContent.Contacts.Remove(contactId);
                    ProgressDialog progress = new ProgressDialog(this);
                    progress.Indeterminate = true;
                    progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progress.SetMessage(Android.Text.Html.FromHtml($"Removing <b>{contactName}</b> from your contacts.\r\nPlease wait..."));
                    progress.SetCancelable(false);
                    progress.Show();
                    // ContinueWith runs once the post task completes. View work is done inside
                    // RunOnUiThread, because the continuation may run on another thread.
                    var apiResponse = SecurityExtensions.postObject<WebApiResponseModel>(new WebApiAddRemoveContactModel() {
                        userId = serverContent.UserId,
                        contactUserId = contactId
                    }, EActionType.RemoveContact, "contacts").ContinueWith((Task<WebApiResponseModel> res) =>
                    {
                        RunOnUiThread(() =>
                        {
                            // The contacts rows are rebuilt, and a new adapter goes on the list in
                            // the focused page. The spinner is dismissed last.
                            createContactsContent(serverContent);
                            ((ListView)CurrentFocus.FindViewById(Resource.Id.lstViewData)).Adapter = new GenericCustomListAdaptor<ContactsListItem>(this, contactsList, (itemInstance, controller) =>
                            {
                                View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                                itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = itemInstance.ContactName;
                                itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = itemInstance.LastSeen;
                                itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(itemInstance.Image);
                                return itemView;
                            });
                            progress.Dismiss();
                        });
                    });
                }
            }
            else if (selectedTab == ESelectedTab.Messages)
            {
                // Recipient picked from the button's menu. menuItemId is a user id here, not a
                // message id.
                if (contextMenuFromButton)
                {
                    contextMenuFromButton = false;
                    SharedContentModel.viewMessageModel = null;
                    SharedContentModel.createMessageReceiver = serverContent.Users.Where(row => row.Id == menuItemId).FirstOrDefault();
                    Intent i = new Intent(this, typeof(WriteMessageActivity));
                    StartActivity(i);
                }
                else
                {
                    // Delete Message. The item id is the message id set in OnCreateContextMenu.
                    var message = this.serverContent.Messages.Where(row => row.Id == menuItemId).FirstOrDefault();
                    if (message != null)
                    {
                        ProgressDialog progress = new ProgressDialog(this);
                        progress.Indeterminate = true;
                        progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                        progress.SetMessage(Android.Text.Html.FromHtml($"Deleting message from server..."));
                        progress.SetCancelable(false);
                        progress.Show();
                        // Unlike contact removal, the message leaves the local list only after the
                        // post completes, inside the UI-thread callback.
                        var apiResponse = SecurityExtensions.postObject<WebApiResponseModel>(new WebApiAddRemoveMessageModel()
                        {
                            messageId = message.Id
                        }, EActionType.RemoveMessage, "messages").ContinueWith((Task<WebApiResponseModel> res) =>
                        {
                            RunOnUiThread(() =>
                            {
                                // The removal comes before the rebuild, so the rebuilt rows, and
                                // the positions that match them, leave the message out.
                                serverContent.Messages.Remove(message);
                                createMessageContent(serverContent);
                                ((ListView)CurrentFocus.FindViewById(Resource.Id.lstViewData)).Adapter = new GenericCustomListAdaptor<MessagesListItem>(this, messagesList, (itemInstance, controller) =>
                                {
                                    View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                                    itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = itemInstance.From;
                                    itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = itemInstance.MessageAge;
                                    itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(itemInstance.Image);
                                    return itemView;
                                });
                                progress.Dismiss();
                            });
                        });
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Stops the service from calling into this activity. FinishAffinity then closes this
        /// activity along with those below it in the task.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            SharedContentModel.serviceBinder.getPrivateMessagingService().unBindMainPageEvents(this);
            this.FinishAffinity();
        }
        /// <summary>
        /// Called by the service. The message is stored whatever tab is showing, so a later switch
        /// to Messages shows it. The notification sound plays in every case.
        /// </summary>
        public void newMessageArrived(tblMessage message)
        {
            this.serverContent.Messages.Add(message);
            // Re-sorting keeps Messages newest first, so list positions still match rows after the
            // append.
            this.serverContent.Messages = serverContent.Messages.OrderByDescending(row => row.Sent).ToList();
            if (selectedTab == ESelectedTab.Messages)
            {
                RunOnUiThread(() =>
                {
                    createMessageListViewContent();
                });
            }
            var uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            var ringtone = RingtoneManager.GetRingtone(this, uri);
            ringtone.Play();
        }
        /// <summary>
        /// Rebuilds the message rows and puts a new adapter on the list found under the focused
        /// view. It must run on the UI thread.
        /// </summary>
        private void createMessageListViewContent()
        {
            var lstView = this.CurrentFocus.FindViewById<ListView>(Resource.Id.lstViewData);
            createMessageContent(serverContent);
            lstView.Adapter = new GenericCustomListAdaptor<MessagesListItem>(this, messagesList, (itemInstance, controller) =>
            {
                View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = itemInstance.From;
                itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = itemInstance.MessageAge;
                itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(itemInstance.Image);
                return itemView;
            });
        }
        /// <summary>
        /// Called by the service when a user's life tick comes in. The tick is recorded only while
        /// Contacts is selected, and ticks that arrive on Messages are not stored.
        /// </summary>
        public void lifeTickArrived(int userId)
        {
            if (selectedTab == ESelectedTab.Contacts)
            {
                RunOnUiThread(() =>
                {
                    // Stamps the user with the current device time. The contacts list then shows
                    // them as online until a minute has passed.
                    var user = serverContent.Users.Where(row => row.Id == userId).FirstOrDefault();
                    user.LastLifeTick = DateTimeOffset.Now;
                    createContactListViewContent();
                });
            }
        }
        /// <summary>
        /// Rebuilds the contact rows and puts a new adapter on the list found under the focused
        /// view. It must run on the UI thread.
        /// </summary>
        private void createContactListViewContent()
        {
            createContactsContent(serverContent);
            ((ListView)CurrentFocus.FindViewById(Resource.Id.lstViewData)).Adapter = new GenericCustomListAdaptor<ContactsListItem>(this, contactsList, (itemInstance, controller) =>
            {
                View itemView = controller.LayoutInflater.Inflate(Resource.Layout.ListRowItem, null);
                itemView.FindViewById<TextView>(Resource.Id.listRowItemText).Text = itemInstance.ContactName;
                itemView.FindViewById<TextView>(Resource.Id.listRowItemSmallText).Text = itemInstance.LastSeen;
                itemView.FindViewById<ImageView>(Resource.Id.listRowItemAvatar).SetImageResource(itemInstance.Image);
                return itemView;
            });
        }

        /// <summary>
        /// Called by the service. It shows a notice and sends the user back to SplashActivity,
        /// running on the UI thread.
        /// </summary>
        public void connectionLost()
        {
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, "Connection was lost, reconnecting...", ToastLength.Long).Show();
                Intent i = new Intent(this, typeof(SplashActivity));
                StartActivity(i);
            });
        }
    }
}
