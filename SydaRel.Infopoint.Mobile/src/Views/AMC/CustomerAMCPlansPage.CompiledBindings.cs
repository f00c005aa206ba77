/*
 * Connects the page to two properties of its view model, CommandGoHome and CustomerAMCPlans,
 * through static getter, setter and source methods, and loads the page's XAML at run time. Each
 * getter returns the property's value paired with a flag that says whether a view model was
 * present. Each setter writes only when a view model is present. Each source method hands back the
 * view model itself. BindingScope holds the page and an array of parent values.
 */
namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Customer AMC plans page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerAMCPlansPage : ContentPage
    {
        private void __InitComponentRuntime() 
        {
            // Loads the XAML markup tied to the CustomerAMCPlansPage type into this instance.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SydaRel.Infopoint.Mobile.Views.AMC.CustomerAMCPlansPage));
        }

		private static System.ValueTuple<global::Prism.Commands.DelegateCommand,bool> GetCommandGoHome(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel propertyHolder)
		{
			global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel viewModel = propertyHolder;
			// A null view model gives a default tuple, (null, false). Callers can then tell a
			// missing view model apart from a command that is itself null, which comes back as
			// (null, true).
			if (viewModel == null)
				return new System.ValueTuple<global::Prism.Commands.DelegateCommand,bool>();
			return new System.ValueTuple<global::Prism.Commands.DelegateCommand,bool>(viewModel.CommandGoHome, true);
		}

		private static void SetCommandGoHome(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel propertyHolder, global::Prism.Commands.DelegateCommand value)
		{
			global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel viewModel = propertyHolder;
			// With no view model the assignment is dropped quietly rather than throwing.
			if (viewModel == null) return;
			viewModel.CommandGoHome = value;
		}

		private static object GetCommandGoHomeSource(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel source)
		{
			// Returns the view model unchanged, including when it is null.
			return source;
		}

		private static System.ValueTuple<global::System.Collections.ObjectModel.ObservableCollection<global::SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerAMCPlanViewModel>,bool> GetCustomerAMCPlans(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel propertyHolder)
		{
			global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel viewModel = propertyHolder;
			// Same pattern as GetCommandGoHome: a null view model yields (null, false), while a
			// null collection on a live view model yields (null, true).
			if (viewModel == null)
				return new System.ValueTuple<global::System.Collections.ObjectModel.ObservableCollection<global::SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerAMCPlanViewModel>,bool>();
			return new System.ValueTuple<global::System.Collections.ObjectModel.ObservableCollection<global::SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerAMCPlanViewModel>,bool>(viewModel.CustomerAMCPlans, true);
		}

		private static void SetCustomerAMCPlans(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel propertyHolder, global::System.Collections.ObjectModel.ObservableCollection<global::SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerAMCPlanViewModel> value)
		{
			global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel viewModel = propertyHolder;
			// With no view model the new collection is discarded.
			if (viewModel == null) return;
			viewModel.CustomerAMCPlans = value;
		}

		private static object GetCustomerAMCPlansSource(global::SydaRel.Infopoint.Mobile.ViewModels.AMC.CustomerAMCPlansPageViewModel source)
		{
			return source;
		}

		private sealed partial class BindingScope
		{
			internal object[] parentValues;

			internal global::SydaRel.Infopoint.Mobile.Views.AMC.CustomerAMCPlansPage root;

			public BindingScope() {
			}
		}
    }
}
