/*
 * Lets the user type a message to the contact in SharedContentModel and post it to the server
 * behind a spinner, then opens MainActivity. While open it is the service's bound page, so a lost
 * connection sends the user to SplashActivity. It keeps the service's runningInBackground flag
 * current: cleared while the screen is in front and set when it leaves by any way but Back. A
 * return from the background restarts at SplashActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views.InputMethods;
using Android.Widget;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Service;
using System;

namespace PrivateMessaging
{
    /// <summary>
    /// Writes a message to SharedContentModel.createMessageReceiver; when viewMessageModel is set,
    /// it shows that message first and the reply goes to its sender.
    /// </summary>
    [Activity(Label = "Message", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WriteMessageActivity : Activity, IAppMainPageBinder
    {
        TextView lblReceiverName;
        TextView txtMessageContent;
        EditText txtMessage;
        Button btnSend;

        /// <summary>
        /// Back sets this so that the OnPause which follows does not mark the app as in the
        /// background.
        /// </summary>
        bool fromBack = false;
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
            fromBack = true;
        }
        protected override void OnPause()
        {
            // Any other pause counts as leaving the app, including the pause caused by starting
            // MainActivity after a send.
            if (!fromBack)
            {
                SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = true;
            }
            base.OnPause();
        }
        protected override void OnResume()
        {
            base.OnResume();
            // The first resume after OnCreate sees false, because OnCreate cleared the flag. True
            // here means the app was left and has come back, so it restarts at SplashActivity.
            if (SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground)
            {
                SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
                Intent intent = new Intent(this, typeof(SplashActivity));
                StartActivity(intent);
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SharedContentModel.serviceBinder.getPrivateMessagingService().runningInBackground = false;
            SetContentView(Resource.Layout.CreateMessageView);

            lblReceiverName = FindViewById<TextView>(Resource.Id.lblReceiverName);
            txtMessageContent = FindViewById<TextView>(Resource.Id.txtViewReplyMessageContent);
            txtMessage = FindViewById<EditText>(Resource.Id.txtSendMessageTxt);
            btnSend = FindViewById<Button>(Resource.Id.btnSendMessage);

            // createMessageReceiver must be set before this activity starts; if it is null, this
            // line throws.
            lblReceiverName.Text = SharedContentModel.createMessageReceiver.Username;
            if (SharedContentModel.viewMessageModel != null)
            {
                // The text is shown only when a message is being answered. Otherwise the view
                // keeps its layout text.
                txtMessageContent.Text = SharedContentModel.viewMessageModel.Message;
            }
            btnSend.Click += BtnSend_Click;

            // This activity never calls unBindMainPageEvents, so it stays bound until another page
            // binds.
            SharedContentModel.serviceBinder.getPrivateMessagingService().bindMainPageEvents(this);
        }
        private async void BtnSend_Click(object sender, EventArgs e)
        {
            // Text that is only whitespace counts as empty: the error shows on the field and
            // nothing is sent.
            if (txtMessage.Text.Trim() == "")
            {
                txtMessage.Error = "Message can not be empty.";
                return;
            }
            InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            imm.HideSoftInputFromWindow(txtMessage.WindowToken, 0);

            tblMessage message = new tblMessage();
            // From is the configured user's ServerId, while To is the receiver's Id.
            message.From = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user.ServerId;
            message.To = SharedContentModel.createMessageReceiver.Id;
            // The text is sent untrimmed, exactly as typed.
            message.Message = txtMessage.Text;

            ProgressDialog progress = new ProgressDialog(this);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetMessage("Sending message.\r\nPlease wait...");
            // The dialog cannot be cancelled, so the user waits until the post finishes or fails.
            progress.SetCancelable(false);
            progress.Show();

            try
            {
                await message.postObject<WebApiResponseModel>(EActionType.SendMessage, "messages");
            }
            catch (Exception ex)
            {
                // The message was not sent: the user stays on this screen with the text.
                progress.Hide();
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                return;
            }
            progress.Hide();

            Toast.MakeText(this, "Message sent.", ToastLength.Short).Show();
            // This activity is not finished, so it stays on the back stack behind MainActivity.
            StartActivity(new Intent(this, typeof(MainActivity)));
        }
        /// <summary>
        /// A message that arrives while writing is not shown on this screen.
        /// </summary>
        public void newMessageArrived(tblMessage message)
        {
        }

        public void lifeTickArrived(int userId)
        {
        }

        public void connectionLost()
        {
            // The service calls this straight from its SignalR callback, which may be off the main
            // thread, so the work goes through RunOnUiThread.
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, "Connection was lost, reconnecting...", ToastLength.Long).Show();
                var intent = new Intent(this, typeof(SplashActivity));
                StartActivity(intent);
            });
        }
    }
}
