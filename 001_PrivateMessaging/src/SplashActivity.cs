using Android.App;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using PrivateMessaging.Controllers;
using PrivateMessaging.Models;
using PrivateMessaging.Service;
using System;
using System.Threading.Tasks;
using Android.Views.Animations;
using Android.Content.PM;
using Microsoft.AspNet.SignalR.Client;
using Android.Graphics;

namespace PrivateMessaging
{
    [Activity(Label = "Private Messaging", MainLauncher = true, Icon = "@drawable/logo", Theme = "@android:style/Theme.Light.NoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        public PrivateMessagingServiceBinder binder { get; set; }
        private ImageView splashScreenLogo;
        private TextView txtSplashscreen;
        private bool blinkTextActive = false;
        private bool fromNotification = false;
        private int notificationMessageId = 0;
        public bool isBound { get; set; }
        private BroadCastController br;

        protected override void OnResume()
        {
            base.OnResume();
        }

        // This is the Start of the whole App
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Register for Broadcast Event
            br = new BroadCastController();
            // The receiver is registered on every create and unregistered on destroy, so it lives
            // only as long as this activity.
            RegisterReceiver(br, new Android.Content.IntentFilter(Android.Content.Intent.ActionBootCompleted));
            RegisterReceiver(br, new Android.Content.IntentFilter(Android.Content.Intent.ActionAirplaneModeChanged));

            // start or startup in the opening view activity; once, not again on each resume
            startup();
        }

        protected override void OnDestroy()
        {
            UnregisterReceiver(br);
            base.OnDestroy();
        }

        // Startup Droid Application
        private async void startup()
        {
            // load opening splashscreen with animation
            // This is the starting point of the entire single instance of the application
            SetContentView(Resource.Layout.SplashView);
            IntentExtraController iec = new IntentExtraController();
            // A missing "id" extra is treated as zero, which below means the screen was not opened
            // from a notification.
            notificationMessageId = iec.getInt(this.Intent, "id");

            try
            {
                // Define Fade Animation
                AlphaAnimation logoFadeInAnimation = new AlphaAnimation(0.0f, 1.0f);
                logoFadeInAnimation.Duration = 1000;

                // Run Fade Animation as it Completes LogoFadeInAnimation
                logoFadeInAnimation.AnimationEnd += async (sender, e) =>
                {
                    try
                    {
                        // Start slowly showing top word 'Private Messaging'
                        AlphaAnimation blinkOutAnimationStarter = new AlphaAnimation(0.0f, 1.0f);
                        blinkOutAnimationStarter.Duration = 500;
                        // The text was hidden with Alpha 0 before the logo fade; it must be made
                        // visible again or the fade-in animation shows nothing.
                        txtSplashscreen.Alpha = 1;
                        txtSplashscreen.StartAnimation(blinkOutAnimationStarter);
                        // start the Startup Sequence of the application!
                        StartupSequence();
                    }
                    catch(Exception ex)
                    {
                        RunOnUiThread(() => { txtSplashscreen.Text = ex.ToString(); });
                    }
                };

                // Get references to UI elements
                splashScreenLogo = FindViewById<ImageView>(Resource.Id.imgSplashscreen);
                txtSplashscreen = FindViewById<TextView>(Resource.Id.txtSplashscreen);

                // determine if we were in a notification
                if (notificationMessageId != 0)
                {
                    fromNotification = true;
                }
                // Hide the top word private messaging on application startup, until fade in animation starts later
                txtSplashscreen.Alpha = 0;
                // Start logo showing animation
                splashScreenLogo.StartAnimation(logoFadeInAnimation);
            }
            catch (Exception ex)
            {
                RunOnUiThread(() => { txtSplashscreen.Text = ex.ToString(); });
            }
        }

        // handles all activity to be performed by a background thread in asynchronous manner
        private async void StartupSequence()
        {
            try
            {
                // start blinking text on main splashscreen activity
                blinkTextActive = true;
                // Runs on a pool thread and stops by itself once blinkTextActive is cleared after
                // the keys arrive.
                Task.Run(() => { blinkTextHandler(); });
                RunOnUiThread(() => { txtSplashscreen.Text = "Starting Service..."; });

                // start the background messaging service
                ServiceController sc = new ServiceController();
                sc.startService<PrivateMessagingService>(this, "com.privatemessaging.privatemessaging");

                RunOnUiThread(() => { txtSplashscreen.Text = "Binding Service..."; });

                // Bind Service if not pressent
                if (SharedContentModel.serviceBinder == null)
                {
                    var intent = new Android.Content.Intent(this, typeof(PrivateMessagingService));
                    // A new connection object is stored even when a binder already exists
                    // elsewhere; this branch runs only while SharedContentModel.serviceBinder is
                    // null.
                    SharedContentModel.serviceBinderConnection = new PrivateMessagingServiceConnection(this);
                    if (BindService(intent, SharedContentModel.serviceBinderConnection, Android.Content.Bind.AutoCreate))
                    {
                        // Polls every 100 ms until the connection callback sets isBound; there is
                        // no timeout, so a bind that never completes leaves the splash screen
                        // waiting here.
                        await Task.Run(async () => { do { await Task.Delay(100); } while (isBound == false); });
                    }
                }
                RunOnUiThread(() => { txtSplashscreen.Text = "Connecting Service..."; });

                // Check for correct service connection
                if (SharedContentModel.serviceBinder != null || isBound == true)
                {
                    // so far so good
                    await Task.Run(async () =>
                    {
                        // Waits without a limit until the service reports Connected, so the else
                        // branch below is reached only if the state changes between this loop
                        // ending and the check.
                        do
                        {
                            await Task.Delay(100);
                            // Reads serviceBinder again on every tick; if only isBound was set and
                            // serviceBinder is still null, this throws and the outer catch prints
                            // the exception on screen.
                            RunOnUiThread(() => { txtSplashscreen.Text = "Connecting Service : " + SharedContentModel.serviceBinder.getPrivateMessagingService().ConnectionStatus.ToString(); });
                        } while (SharedContentModel.serviceBinder.getPrivateMessagingService().ConnectionStatus != ConnectionState.Connected);
                    });

                    // Keys must be present before a user screen opens, hence the second 100 ms
                    // poll on Controllers.keys after the connection is up.
                    if (SharedContentModel.serviceBinder.getPrivateMessagingService().ConnectionStatus == ConnectionState.Connected)
                    {
                        // Continue and define Received public Keys
                        await Task.Run(async () => { do { await Task.Delay(100); } while (SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.keys == null); });

                        // Stop the blinking text effect
                        blinkTextActive = false;

                        //Start Main activity if PIN already provided
                        if (SharedContentModel.serviceBinder.getPrivateMessagingService().Controllers.user == null)
                        {
                            // With no stored user the app goes to registration; the notification
                            // id is not passed on in this case.
                            RunOnUiThread(() => { StartActivity(new Android.Content.Intent(Application.Context, typeof(IdentifyRegisterActivity))); });
                        }
                        else
                        {
                            RunOnUiThread(() => { Android.Content.Intent intent = new Android.Content.Intent(Application.Context, typeof(IdentifyPinActivity));
                                // The message id from the notification is handed on only when it
                                // was non-zero, so PIN entry can open that message afterwards.
                                if (fromNotification == true) { intent.PutExtra("id", notificationMessageId); }
                                StartActivity(intent); });
                        }
                        // end the startup service in the background thread
                    }
                    else
                    {
                        // the service is not connected, output its status
                        RunOnUiThread(() => { txtSplashscreen.Text = "Status " + SharedContentModel.serviceBinder.getPrivateMessagingService().ConnectionStatus.ToString(); });
                    }
                }
                else
                {
                    // something failed in the Backgorund Task for Service initialize, output message as such
                    RunOnUiThread(() => { txtSplashscreen.Text = "Failed Service Binding..."; });
                }

            }
            catch (Exception ex)
            {
                RunOnUiThread(() => { txtSplashscreen.Text = ex.ToString(); });
            }
        }

        // set text to display internal exception text on a failed Startup Activity
        private void setFailedText(string text)
        {
            this.RunOnUiThread(() =>
            {
                txtSplashscreen.Text = text;
                txtSplashscreen.SetTextColor(Android.Graphics.Color.Red);
                txtSplashscreen.Alpha = 1;
            });
        }

        // run animation on background thread
        private async void blinkTextHandler()
        {
            try
            {
                AlphaAnimation blinkOutAnimation = new AlphaAnimation(1.0f, 0.0f);
                blinkOutAnimation.Duration = 500;

                AlphaAnimation blinkInAnimation = new AlphaAnimation(0.0f, 1.0f);
                blinkInAnimation.Duration = 1000;

                do
                {
                    // The flag is checked before each half of the cycle, so a stop request takes
                    // effect within at most one 500 ms or 1000 ms step.
                    if (blinkTextActive)
                    {
                        RunOnUiThread(() => { txtSplashscreen.StartAnimation(blinkOutAnimation); });
                        // The delays match the animation durations, so one full blink lasts 1.5
                        // seconds.
                        await Task.Delay(500);
                    }
                    if (blinkTextActive)
                    {
                        RunOnUiThread(() => { txtSplashscreen.StartAnimation(blinkInAnimation); });
                        await Task.Delay(1000);
                    }
                }
                while (blinkTextActive == true);
            }
            catch (Exception ex)
            {
                RunOnUiThread(() => { txtSplashscreen.Text = ex.ToString(); }); 
            }            
        }

        // Exit the app as one on the back button
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Closes every activity in this task, so back exits the app instead of returning to an
            // earlier screen.
            this.FinishAffinity();
        }
    }
}
