// Stand-in for the phone: starts the app's MainLauncher activity and reads device commands (see README).
Android.Device.Run(typeof(PrivateMessaging.SplashActivity).Assembly);
