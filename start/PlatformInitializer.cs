using Prism;
using Prism.Ioc;
using SydaRel.Infopoint.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// Registers the platform's implementations of the app's interfaces: in the container for the
    /// view models that take them, and in Xamarin.Forms' DependencyService for the code that asks
    /// it.
    /// </summary>
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IStripeTerminalService, StripeTerminalService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterSingleton<IPrintService, PrintService>();
            containerRegistry.RegisterSingleton<IRazorPay, RazorPayCheckout>();
            containerRegistry.RegisterSingleton<IAppleSignInService, AppleSignInService>();

            DependencyService.Register<IMediaService, MediaService>();
            DependencyService.Register<IPrintService, PrintService>();
            DependencyService.Register<IRazorPay, RazorPayCheckout>();
            DependencyService.Register<IAppleSignInService, AppleSignInService>();
        }
    }
}
