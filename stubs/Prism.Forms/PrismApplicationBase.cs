// Stand-in for Prism.Forms' PrismApplicationBase and IPlatformInitializer: the application that sets up the container and navigation.
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prism
{
    /// <summary>Registers the platform's implementations of the app's services.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// The application: on construction it creates the container, registers the navigation and dialog
    /// services, the platform's types (<see cref="IPlatformInitializer"/>, then the callback) and the app's own
    /// (<see cref="RegisterTypes"/>), makes view models through the container, and calls <see cref="OnInitialized"/>.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer platformInitializer;
        private readonly Action<IContainerRegistry> registerPlatformTypes;
        private readonly bool setFormsDependencyResolver;

        protected PrismApplicationBase()
            : this(null)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
            : this(platformInitializer, null, false)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer, bool setFormsDependencyResolver)
            : this(platformInitializer, null, setFormsDependencyResolver)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer, Action<IContainerRegistry> registerPlatformTypes, bool setFormsDependencyResolver)
        {
            this.platformInitializer = platformInitializer;
            this.registerPlatformTypes = registerPlatformTypes;
            this.setFormsDependencyResolver = setFormsDependencyResolver;
            InitializeInternal();
        }

        /// <summary>The container, for resolving.</summary>
        public IContainerProvider Container => ContainerExtension;

        protected IContainerExtension ContainerExtension { get; private set; }

        /// <summary>The application's navigation service: it navigates from the page shown.</summary>
        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        /// <summary>
        /// Fewer services are registered than in Prism's own base class, which also registers
        /// others such as IEventAggregator, IDeviceService and the module catalog and manager, and
        /// sets up modules after RegisterTypes. Here those services exist only if the platform or
        /// the app's RegisterTypes adds them.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(typeof(IContainerExtension), ContainerExtension);
            containerRegistry.RegisterInstance(typeof(IContainerProvider), ContainerExtension);
            containerRegistry.RegisterInstance(typeof(IContainerRegistry), ContainerExtension);
            containerRegistry.Register(typeof(INavigationService), typeof(PageNavigationService));
            containerRegistry.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            containerRegistry.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
        }

        /// <summary>A navigation service that navigates from <paramref name="page"/>.</summary>
        protected INavigationService CreateNavigationService(Page page)
        {
            var navigationService = Container.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
            }
            return navigationService;
        }

        private void InitializeInternal()
        {
            PageNavigationRegistry.Reset();
            ViewModelLocationProvider.Reset();
            ContainerExtension = CreateContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory(CreateViewModel);
            RegisterRequiredTypes(ContainerExtension);
            platformInitializer?.RegisterTypes(ContainerExtension);
            registerPlatformTypes?.Invoke(ContainerExtension);
            RegisterTypes(ContainerExtension);
            if (setFormsDependencyResolver)
            {
                DependencyResolver.ResolveUsing(type => ContainerExtension.IsRegistered(type) ? ContainerExtension.Resolve(type) : null);
            }
            NavigationService = CreateNavigationService(null);
            ModalPopped += (sender, args) => SystemGoBack.OnModalPopped(args.Modal);
            OnInitialized();
        }

        private object CreateViewModel(object view, Type viewModelType)
        {
            var parameters = new List<(Type Type, object Instance)>();
            if (view is Page page)
            {
                parameters.Add((typeof(INavigationService), CreateNavigationService(page)));
            }
            return ContainerExtension.Resolve(viewModelType, parameters.ToArray());
        }
    }
}
