/*
 * Lets a device either sign in to an existing account or register a new one, from a username, a
 * numeric PIN and, for registration, a time-based token. Both paths validate the fields, open the
 * local database, post the username and PIN to the server, and treat a UserId of 0 in the reply as
 * failure. On success the account is saved locally with the server's user id and loaded into the
 * service's Controllers.user. The reply is then stored in SharedContentModel.serverContent and
 * MainActivity is started. Only the sign-in path also starts PrivateMessagingService, and the
 * keyboard's Next key moves focus from username to PIN to token.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Content;
using PrivateMessaging.Models.WebApi;
using PrivateMessaging.Controllers;
using System;
using PrivateMessaging.Models;
using Android.Support.V4.App;
using Android.Content.PM;
using PrivateMessaging.Models.Enums;
using PrivateMessaging.Controllers.Extensions;
namespace PrivateMessaging
{
    [Activity(Label = "Authentication", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IdentifyRegisterActivity : Activity
    {
        EditText txtUsername;
        EditText txtRegistrationToken;
        EditText txtPin;
        Button btnRegister;
        Button btnAuthenticate;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.IdentifyRegister);
            txtUsername = FindViewById<EditText>(Resource.Id.txtUsernameOnRegisterPage);
            txtPin = FindViewById<EditText>(Resource.Id.txtPinOnRegisterPage);
            txtRegistrationToken = FindViewById<EditText>(Resource.Id.txtRegistrationTokenOnRegisterPage);
            txtPin.EditorAction += TxtPin_EditorAction;
            txtUsername.EditorAction += TxtUsername_EditorAction;
            txtRegistrationToken.EditorAction += TxtRegistrationToken_EditorAction;

            btnRegister = FindViewById<Button>(Resource.Id.btnRegisterOnRegisterPage);
            btnAuthenticate = FindViewById<Button>(Resource.Id.btnAuthenticateOnRegisterPage);
            btnRegister.Click += BtnRegister_Click;
            btnAuthenticate.Click += BtnAuthenticate_Click;
        }
        /// <summary>
        /// The token is the last field of the form, so Done or Next only hides the keyboard, as
        /// there is no further field to move to.
        /// </summary>
        private void TxtRegistrationToken_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(txtRegistrationToken.WindowToken, 0);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Next moves focus to the PIN field; other actions keep their default handling.
        /// </summary>
        private void TxtUsername_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == ImeAction.Next)
            {
                e.Handled = true;
                txtPin.RequestFocus();
            }
        }
        /// <summary>
        /// Next moves focus on to the registration token field.
        /// </summary>
        private void TxtPin_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == ImeAction.Next)
            {
                e.Handled = true;
                txtRegistrationToken.RequestFocus();
            }
        }
        /// <summary>
        /// Signs in to an existing account; the registration token is not checked on this path. The
        /// spinner stays until the request finishes or fails.
        /// </summary>
        private async void BtnAuthenticate_Click(object sender, EventArgs e)
        {
            if (validateControls())
            {
                ProgressDialog progress = new ProgressDialog(this);
                progress.Indeterminate = true;
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage("Authentication in progress.\r\nPlease wait...");
                progress.SetCancelable(false);
                progress.Show();

                DatabaseController dbCtrl = new DatabaseController();
                // The local database is initialized before createUserAccount and getConfiguredUser
                // use it below.
                await dbCtrl.initialize();

                WebApiAuthRegisterModel apiRegistration = new WebApiAuthRegisterModel();
                apiRegistration.Username = txtUsername.Text;
                try {
                    // Inside the try so that non-numeric text, or a value beyond the int range
                    // such as "9999999999", is reported by the catch as a toast.
                    apiRegistration.Pin = Convert.ToInt32(txtPin.Text);
                    WebApiAuthRegisterResponseModel response = await apiRegistration.postObject<WebApiAuthRegisterResponseModel>(EActionType.Authentication, "auth");
                    // A UserId of 0 means the server matched no account with this username and
                    // PIN. The early return hides the dialog itself.
                    if (response.UserId == 0)
                    {
                        txtUsername.Error = "Failed to find account.";
                        Toast.MakeText(this, "Failed to find existing account.", ToastLength.Long).Show();
                        progress.Hide();
                        return;
                    }
                    // The account is saved with the server's id before getConfiguredUser is read
                    // into the service's Controllers.user.
                    dbCtrl.createUserAccount(apiRegistration, response.UserId);
                    SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user = dbCtrl.getConfiguredUser();
                    ServiceController servCtrl = new ServiceController();
                    servCtrl.startService<Service.PrivateMessagingService>(this, "com.privatemessaging.privatemessaging");

                    Intent intentMain = new Intent(Android.App.Application.Context, typeof(MainActivity));
                    SharedContentModel.serverContent = response;
                    StartActivity(intentMain);
                    Toast.MakeText(this, "Authentication succeeded.", ToastLength.Long).Show();
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                }
                progress.Hide();
            }
        }
        /// <summary>
        /// Checks every field instead of stopping at the first error, so all invalid fields show
        /// their errors at once. The PIN must be non-blank and at least 8 characters: "1234567"
        /// fails and "12345678" passes. The username must be non-blank and at least 2 characters.
        /// Blankness is tested on trimmed text but length on the raw text. Digits are not checked
        /// here; that happens when the PIN is converted.
        /// </summary>
        private bool validateControls()
        {
            bool valid = true;
            if (txtPin.Text.Trim() == "")
            {
                txtPin.Error = "Pin can not be empty.";
                valid = false;
            }
            else if (txtPin.Text.Length < 8)
            {
                txtPin.Error = "Pin needs to be 8 characters long.";
                valid = false;
            }
            if (txtUsername.Text.Trim() == "")
            {
                txtUsername.Error = "txtUsername can not be empty.";
                valid = false;
            }
            else if (txtUsername.Text.Length < 2)
            {
                txtUsername.Error = "txtUsername needs to be minmum 2 characters long.";
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Only valid fields reach registration; the token is checked inside registerNewUser.
        /// </summary>
        private void BtnRegister_Click(object sender, EventArgs e)
        {
            if (validateControls())
            {
                registerNewUser();
            }
        }
        private async void registerNewUser()
        {
            // The token is accepted only if it equals a string built from the device's current
            // hour and minute, without zero padding, joined with fixed digits. The typed value
            // therefore matches only within the same clock minute on this device.
            if (txtRegistrationToken.Text == (DateTime.Now.Hour.ToString() + "5" + DateTime.Now.Minute.ToString() + "10"))
            {
                ProgressDialog progress = new ProgressDialog(this);
                progress.Indeterminate = true;
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage("Registration in progress.\r\nPlease wait...");
                progress.SetCancelable(false);
                progress.Show();

                DatabaseController dbCtrl = new DatabaseController();
                await dbCtrl.initialize();

                WebApiAuthRegisterModel apiRegistration = new WebApiAuthRegisterModel();
                apiRegistration.Username = txtUsername.Text;
                try
                {
                    apiRegistration.Pin = Convert.ToInt32(txtPin.Text);
                    WebApiAuthRegisterResponseModel response = await apiRegistration.postObject<WebApiAuthRegisterResponseModel>(EActionType.Registration, "register");

                    // Here UserId 0 means the server refused the name as already taken.
                    if (response.UserId == 0)
                    {
                        txtUsername.Error = "Username is already in use.";
                        Toast.MakeText(this, "Username is already in use.", ToastLength.Long).Show();
                        progress.Hide();
                        return;
                    }
                    dbCtrl.createUserAccount(apiRegistration, response.UserId);

                    // Unlike the sign-in path, the service is not started here; only the
                    // configured user is set on it.
                    SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user = dbCtrl.getConfiguredUser();

                    Intent intentMain = new Intent(Android.App.Application.Context, typeof(MainActivity));
                    SharedContentModel.serverContent = response;
                    StartActivity(intentMain);
                    Toast.MakeText(this, "Registration succeeded.", ToastLength.Long).Show();
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                }
                // Hidden after success or a caught exception; the taken-name branch hides it
                // before returning.
                progress.Hide();
            }
            else
            {
                // A wrong token shows an error without any server call or progress dialog.
                txtRegistrationToken.Error = "Invalid Registration Token.";
                Toast.MakeText(this, "Invalid Registration Token.", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// FinishAffinity closes the task's activities, so Back leaves the app instead of returning
        /// to a previous screen.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            FinishAffinity();
        }
    }
}
