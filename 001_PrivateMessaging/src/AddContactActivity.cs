/*
 * Shows a filterable list of user names from the starting intent. After the user confirms one, it
 * adds that user as a contact on the server and goes to MainActivity. The contact id is put into
 * the shared SharedContentModel.serverContent.Contacts list before the request and is taken out
 * again if the request throws. The lifecycle overrides keep the service's runningInBackground flag
 * in step with this screen, and a resume after the app went to the background sends the user back
 * through SplashActivity. The activity also registers itself with the service for its main-page
 * callbacks.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using System.Linq;
using System;
using Android.Text;
using Android.Support.V4.App;
using PrivateMessaging.Models;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Controllers;
using PrivateMessaging.Service;
using PrivateMessaging.Models.Database;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.RSA.Controllers;
using PrivateMessaging.Models.Enums;
using Android.Views;

namespace PrivateMessaging
{
    [Activity(Label = "Search Contacts" , ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddContactActivity : Activity, IAppMainPageBinder
    {
        EditText txtSearch;
        ListView _lv;
        ArrayAdapter<string> _adapter;

        /// <summary>
        /// Set by OnBackPressed so that the OnPause that follows a Back press does not mark the app
        /// as running in the background.
        /// </summary>
        bool fromBack = false;
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
            fromBack = true;
        }
        /// <summary>
        /// Any pause not caused by Back sets runningInBackground, and OnResume acts on that flag.
        /// </summary>
        protected override void OnPause()
        {
            if (!fromBack)
            {
                SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = true;
            }
            base.OnPause();
        }
        /// <summary>
        /// A true flag means the app left the foreground while this screen was shown, so the flag
        /// is cleared and SplashActivity is started to go through the entry flow again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground)
            {
                SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
                Intent intent = new Intent(this, typeof(SplashActivity));
                StartActivity(intent);
            }
        }
        IList<string> choices;
        /// <summary>
        /// Clears runningInBackground first, so OnResume, which runs after OnCreate, does not treat
        /// a fresh start of this screen as a return from the background.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
            SetContentView(Resource.Layout.AddContact);

            IntentExtraController ctrl = new IntentExtraController();
            // The names shown come from the "possibleChoicesValue" string array extra, and the
            // adapter below is built over this list.
            choices = ctrl.getStringArray(Intent, "possibleChoicesValue").ToList();
            _lv = FindViewById<ListView>(Resource.Id.AddContactListView);
            txtSearch = FindViewById<EditText>(Resource.Id.AddContactSearchText);

            _lv.ItemClick += _lv_ItemClick;
            _adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, choices);
            _lv.Adapter = _adapter;
            // Each edit re-filters the adapter, so the list shows only the names matching the
            // typed text.
            txtSearch.TextChanged += InputSearchOnTextChanged;

            // Registers this activity for the service callbacks implemented at the bottom of this
            // class.
            SharedContentModel.serviceBinder.getPrivateMessagingService().bindMainPageEvents(this);
        }
        private void _lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The name is read from the adapter, not from choices, because after filtering the
            // clicked position indexes the filtered rows. For example, with choices [ann, bob] and
            // the filter "b", position 0 is bob.
            string username = _adapter.GetItem(e.Position);
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(Html.FromHtml("Do you want to add <b>" + username + "</b> to your contacts ?"));
            builder.SetPositiveButton("Yes", delegate { addContactClicked(username); });
            builder.SetNegativeButton("No", delegate { });
            builder.Create().Show();
        }
        /// <summary>
        /// Runs only after the user confirms in the dialog. The keyboard is hidden, the user id is
        /// found by exact username in the cached server users and added to Contacts at once, then
        /// the request is posted while a non-cancelable spinner blocks the screen.
        /// </summary>
        private async void addContactClicked(string username)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            imm.HideSoftInputFromWindow(txtSearch.WindowToken, 0);

            tblUser userToAdd = SharedContentModel.serverContent.Users.Where(row => row.Username == username).FirstOrDefault();
            SharedContentModel.serverContent.Contacts.Add(userToAdd.Id);

            // Raised before the request and lowered again in the catch, so it stays true only when
            // the add succeeded and MainActivity is started.
            SharedContentModel.navigatedFromAddContact = true;

            WebApiAddRemoveContactModel apiModel = new WebApiAddRemoveContactModel();
            apiModel.userId = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user.ServerId;
            apiModel.contactUserId = userToAdd.Id;

            ProgressDialog progress = new ProgressDialog(this);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetMessage(Html.FromHtml("Adding <b>" + username + "</b> to your contacts.\r\nPlease wait..."));
            progress.SetCancelable(false);
            progress.Show();

            try
            {
                // Any exception from the post ends in the catch below; the response body itself is
                // not checked.
                await apiModel.postObject<WebApiResponseModel>(EActionType.AddContact,"contacts");
            }
            catch (Exception ex)
            {
                // The contact was not added: it is taken back and the user stays on this screen.
                SharedContentModel.serverContent.Contacts.Remove(userToAdd.Id);
                SharedContentModel.navigatedFromAddContact = false;
                progress.Hide();
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                return;
            }
            progress.Hide();

            // Reached only on success, after the progress dialog has been hidden.
            StartActivity(new Intent(this, typeof(MainActivity)));
        }
        private void InputSearchOnTextChanged(object sender, TextChangedEventArgs args)
        {
            _adapter.Filter.InvokeFilter(txtSearch.Text);
        }
        /// <summary>
        /// Callbacks from the service binding; new messages and life ticks are ignored on this
        /// screen.
        /// </summary>
        public void newMessageArrived(tblMessage message)
        {
        }

        public void lifeTickArrived(int userId)
        {
        }

        public void connectionLost()
        {
            // Runs on the UI thread because the toast and StartActivity must run there, whatever
            // thread the caller is on.
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, "Connection was lost, reconnecting...", ToastLength.Long).Show();
                var intent = new Intent(this, typeof(SplashActivity));
                StartActivity(intent);
            });
        }
    }
}
