/*
 * Asks a user whose account is already stored for their PIN, checks it against the server's "auth"
 * endpoint, and on success stores the server response in SharedContentModel.serverContent and
 * opens MainActivity. The username comes from the service's Controllers.user, so only the PIN is
 * typed. A message id passed in the "id" extra is handed on to MainActivity unchanged. Back closes
 * the whole task instead of returning to an earlier screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Views.InputMethods;
using PrivateMessaging.Models.Database;
using System;
using Android.Support.V4.App;
using PrivateMessaging.Models;
using PrivateMessaging.RSA.Controllers;
using System.Threading.Tasks;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Controllers.Extensions;
using PrivateMessaging.Controllers;

namespace PrivateMessaging
{
    [Activity(Label = "Enter PIN", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateVisible)]
    public class IdentifyPinActivity : Android.App.Activity
    {
        TextView txtPin;
        TextView txtPinInformationText;
        bool fromNotification;
        int notificationMessageId;

        DatabaseController dbCtrl;
        Key configuredKeys;
        SecurityController secCtrl;

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.IdentifyPin);
            txtPin = this.FindViewById<TextView>(Resource.Id.txtPinOnPinPage);
            txtPinInformationText = this.FindViewById<TextView>(Resource.Id.txtPinOnPinPageInfo);
            txtPin.EditorAction += TxtPin_EditorAction;

            IntentExtraController extraCtrl = new IntentExtraController();
            // A value of 0 is treated as no message id, meaning the screen was not opened from a
            // notification.
            notificationMessageId = extraCtrl.getInt(Intent, "id");
            if (notificationMessageId != 0)
            {
                fromNotification = true;
            }

            configuredKeys = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.keys;
            secCtrl = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.secController;
        }
        private async void TxtPin_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other editor actions stay unhandled so their default behaviour runs. Only Done hides
            // the keyboard, waits 200 ms and starts authentication.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(txtPin.WindowToken, 0);
                await Task.Delay(200);

                e.Handled = true;
                AuthenticateUser();
            }
        }
        /// <summary>
        /// Shows a blocking spinner for the whole check. Convert.ToInt32 throws on non-digit text
        /// or on a number beyond the int range, and the catch shows that exception as a toast, like
        /// a failed post.
        /// </summary>
        private async void AuthenticateUser()
        {
            
            ProgressDialog progress = new ProgressDialog(this);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetMessage("Checking PIN.\r\nPlease wait...");
            progress.SetCancelable(false);
            progress.Show();

            WebApiAuthRegisterModel apiRegistration = new WebApiAuthRegisterModel();
            apiRegistration.Username = SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user.Username;
            try
            {
                apiRegistration.Pin = Convert.ToInt32(txtPin.Text);
                WebApiAuthRegisterResponseModel response = await apiRegistration.postObject<WebApiAuthRegisterResponseModel>( EActionType.Authentication, "auth");
                // The server reports a wrong PIN with UserId 0 rather than an exception. The
                // dialog is hidden here because this return skips the final Hide.
                if (response.UserId == 0)
                {
                    txtPin.Error = "Invalid PIN.";
                    Toast.MakeText(this, "Invalid PIN.", ToastLength.Long).Show();
                    progress.Hide();
                    return;
                }
                Intent intentMain = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // Stored before MainActivity starts; other screens read the user list and contacts
                // from this shared response.
                SharedContentModel.serverContent = response;
                if (fromNotification)
                {
                    intentMain.PutExtra("id", notificationMessageId);
                }
                StartActivity(intentMain);
                Toast.MakeText(this, "PIN Validated.", ToastLength.Long).Show();
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
            // Runs after both success and a caught exception.
            progress.Hide();
        }
        /// <summary>
        /// FinishAffinity closes this activity and those below it in the task, so Back leaves the
        /// app.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            FinishAffinity();
        }
    }
}
