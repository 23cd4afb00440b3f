// Stand-in for Xamarin.Forms' Android activity base (it can't run here): it loads the Application,
// shows its MainPage on the headless screen, and passes Back, app links and resume to it.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application _application;
        private Platform _platform;
        private bool _paused;

        /// <summary>
        /// The two layout ids are only stored here; no tab bar or toolbar is inflated from them, as
        /// the Xamarin.Forms activity does.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            _platform = _platform ?? new Platform(this);
            application.SendStart();
            CheckForAppLink(Intent);
            _platform.Attach(application);
        }

        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!_paused)
                return;
            _paused = false;
            _application?.SendResume();
        }

        private void CheckForAppLink(Intent intent)
        {
            if (intent?.Action != Intent.ActionView || string.IsNullOrWhiteSpace(intent.DataString))
                return;
            _application?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }
    }
}
