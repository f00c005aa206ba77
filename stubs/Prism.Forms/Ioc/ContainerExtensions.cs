// Stand-in for Prism's generic registration and resolution helpers, RegisterForNavigation (also by idiom) and RegisterDialog.
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.Register(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry containerRegistry, T instance)
        {
            return containerRegistry.RegisterInstance(typeof(T), instance);
        }

        public static bool IsRegistered<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.IsRegistered(typeof(T));
        }

        /// <summary>Makes the page reachable by <paramref name="name"/> (by default its class name) in navigation addresses.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            // No constraint holds TView to a Page in this stub, unlike Prism, whose
            // RegisterForNavigation requires TView : Page. Another type registers here and fails
            // only when CreatePage casts it to Page, which NavigateAsync reports as a failed
            // result.
            RegisterForNavigation(containerRegistry, typeof(TView), name);
        }

        /// <summary>As <see cref="RegisterForNavigation{TView}"/>, with <typeparamref name="TViewModel"/> as the page's view model.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            RegisterForNavigation(containerRegistry, typeof(TView), name);
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
        }

        /// <summary>
        /// As <see cref="RegisterForNavigation{TView, TViewModel}"/>, but on a desktop or a tablet the name opens
        /// <paramref name="desktopView"/> or <paramref name="tabletView"/> when one is given.
        /// </summary>
        public static void RegisterForNavigationOnIdiom<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null, Type desktopView = null, Type tabletView = null)
        {
            var viewType = Device.Idiom == TargetIdiom.Desktop && desktopView != null ? desktopView
                : Device.Idiom == TargetIdiom.Tablet && tabletView != null ? tabletView
                : typeof(TView);
            RegisterForNavigation(containerRegistry, viewType, string.IsNullOrEmpty(name) ? typeof(TView).Name : name);
            ViewModelLocationProvider.Register(viewType.ToString(), typeof(TViewModel));
        }

        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type viewType, string name)
        {
            name = string.IsNullOrEmpty(name) ? viewType.Name : name;
            containerRegistry.Register(typeof(object), viewType, name);
            PageNavigationRegistry.Register(name, viewType);
        }

        /// <summary>Makes the view shown by <c>IDialogService.ShowDialog(name)</c>; its view model must be an <c>IDialogAware</c>.</summary>
        public static void RegisterDialog<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            containerRegistry.Register(typeof(object), typeof(TView), string.IsNullOrEmpty(name) ? typeof(TView).Name : name);
        }

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            RegisterDialog<TView>(containerRegistry, name);
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider containerProvider)
        {
            return (T)containerProvider.Resolve(typeof(T));
        }

        public static T Resolve<T>(this IContainerProvider containerProvider, string name)
        {
            return (T)containerProvider.Resolve(typeof(T), name);
        }
    }
}
