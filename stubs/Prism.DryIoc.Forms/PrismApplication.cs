// Stand-in for Prism.DryIoc.Forms' PrismApplication: the Prism application on this assembly's own container.
using System;
using Prism.Ioc;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.DryIoc")]

namespace Prism.DryIoc
{
    /// <summary>The application base class the app derives from (XAML root <c>prism:PrismApplication</c>).</summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication()
            : base(null)
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer, bool setFormsDependencyResolver)
            : base(platformInitializer, setFormsDependencyResolver)
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer, Action<IContainerRegistry> registerPlatformTypes, bool setFormsDependencyResolver)
            : base(platformInitializer, registerPlatformTypes, setFormsDependencyResolver)
        {
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            // Unlike Prism.DryIoc, which creates a container extension backed by DryIoc, this stub
            // gives Prism a ConstructorInjectionContainer.
            return new ConstructorInjectionContainer();
        }
    }
}
