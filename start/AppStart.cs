using System;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Phone;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// Creates the app on the phone and sends it the life-cycle events a platform sends.
    /// </summary>
    public static class AppStart
    {
        /// <summary>
        /// Creates the app with the platform's services, points it at the given server when one is
        /// given, and starts it.
        /// </summary>
        public static App Launch(StandInPhone phone, string serviceUrl = null)
        {
            // The app reports its own version (AppInfo), as a platform reads it from the app's package.
            PhoneSettings.AppAssembly = typeof(App).Assembly;
            App app = null;
            phone.Run(() =>
            {
                if (serviceUrl != null)
                {
                    LocalSettings.ServiceUrl = serviceUrl;
                }

                app = new App(new PlatformInitializer());
                app.SendStart();
            });

            phone.SleepHandler = () =>
            {
                MessagingCenter.Send<object>(LocalSettings.DummyObject, "Sleep");
                app.SendSleep();
            };
            phone.ResumeHandler = app.SendResume;
            phone.LinkHandler = link => app.SendOnAppLinkRequestReceived(new Uri(link));

            return app;
        }
    }
}
