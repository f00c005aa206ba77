using Prism;
using Prism.Ioc;
using SydaRel.Infopoint.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// Registers the platform's implementations of the app's interfaces.
    /// </summary>
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IStripeTerminalService, StripeTerminalService>();
        }
    }
}
