// Stand-in for Prism's ViewModelLocationProvider (Prism.Core): finds and creates the view model of a view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Mvvm
{
    /// <summary>
    /// Finds a view's view model: the one registered for the view type, else by convention
    /// (<c>…Views.XPage</c> → <c>…ViewModels.XPageViewModel</c>), else a type named <c>XPageViewModel</c> in the
    /// view's assembly when there is exactly one; and creates it through the factory the application sets.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> registeredViewModelTypes = new Dictionary<string, Type>();

        private static Func<object, Type, object> defaultViewModelFactory = (view, viewModelType) => Activator.CreateInstance(viewModelType);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public static void Register<TView, TViewModel>()
        {
            Register(typeof(TView).ToString(), typeof(TViewModel));
        }

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (registeredViewModelTypes)
            {
                registeredViewModelTypes[viewTypeName] = viewModelType;
            }
        }

        /// <summary>Forgets every registration (a new application starts from none).</summary>
        public static void Reset()
        {
            lock (registeredViewModelTypes)
            {
                registeredViewModelTypes.Clear();
            }
        }

        /// <summary>
        /// Creates the view model of <paramref name="view"/> and hands it to <paramref name="setDataContextCallback"/>;
        /// does nothing when the view has no view model.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }
            var viewModel = defaultViewModelFactory(view, viewModelType);
            setDataContextCallback(view, viewModel);
        }

        public static Type GetViewModelType(Type viewType)
        {
            lock (registeredViewModelTypes)
            {
                if (registeredViewModelTypes.TryGetValue(viewType.ToString(), out var registered))
                {
                    return registered;
                }
            }
            var viewModelName = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? viewType.Name + "Model" : viewType.Name + "ViewModel";
            var viewNamespace = viewType.Namespace ?? string.Empty;
            var conventionNamespace = (viewNamespace + ".").Replace(".Views.", ".ViewModels.").TrimEnd('.');
            var byConvention = viewType.Assembly.GetType(conventionNamespace + "." + viewModelName);
            if (byConvention != null)
            {
                return byConvention;
            }
            if (viewType.Assembly == typeof(ViewModelLocationProvider).Assembly || viewType.Namespace?.StartsWith("Xamarin.", StringComparison.Ordinal) == true)
            {
                return null;
            }
            var sameName = SafeGetTypes(viewType.Assembly).Where(type => type.Name == viewModelName && !type.IsAbstract).Take(2).ToList();
            return sameName.Count == 1 ? sameName[0] : null;
        }

        private static IEnumerable<Type> SafeGetTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }
    }
}
