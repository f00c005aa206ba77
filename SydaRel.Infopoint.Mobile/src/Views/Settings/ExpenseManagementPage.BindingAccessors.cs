/*
 * Static helpers read and write the properties of an ExpenseManagementPageViewModel for this
 * page's XAML bindings. Each bound property has three helpers: a getter that returns a (value,
 * found) tuple, a setter, and a Source method that returns the view model that owns the property.
 * All getters and setters accept a null view model without throwing: getters then report not
 * found, and setters do nothing. __InitComponentRuntime builds the page from its XAML at runtime,
 * and BindingScope holds state shared across a binding: parent values and the root page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlFilePath("Views\\Settings\\ExpenseManagementPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseManagementPage : ContentPage
    {
        /// <summary>
        /// With a null view model this returns default, which is (null, false). A caller must
        /// therefore test found instead of treating a null command as a missing source, because a
        /// view model whose CommandGoHome is null returns (null, true).
        /// </summary>
        private static (Prism.Commands.DelegateCommand value, bool found) GetCommandGoHome(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.CommandGoHome, true) : default;
        }

        /// <summary>
        /// A null view model is ignored silently, so a write made before the binding context exists
        /// is dropped with no exception.
        /// </summary>
        private static void SetCommandGoHome(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, Prism.Commands.DelegateCommand value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.CommandGoHome = value;
        }

        /// <summary>
        /// Returns the owning instance unchanged, including null, so a caller gets the object to
        /// watch for the property rather than the property value.
        /// </summary>
        private static object GetCommandGoHomeSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        private static (Prism.Commands.DelegateCommand value, bool found) GetCommandAddExpense(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.CommandAddExpense, true) : default;
        }

        private static void SetCommandAddExpense(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, Prism.Commands.DelegateCommand value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.CommandAddExpense = value;
        }

        private static object GetCommandAddExpenseSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// For a DateTime the default tuple is (DateTime.MinValue, false). A missing view model and
        /// a FromDate really set to MinValue differ only in found.
        /// </summary>
        private static (System.DateTime value, bool found) GetFromDate(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.FromDate, true) : default;
        }

        /// <summary>
        /// Assigns through the FromDate setter, so any logic in the view model's setter runs on
        /// every write from the binding.
        /// </summary>
        private static void SetFromDate(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, System.DateTime value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.FromDate = value;
        }

        private static object GetFromDateSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        private static (System.DateTime value, bool found) GetToDate(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.ToDate, true) : default;
        }

        private static void SetToDate(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, System.DateTime value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.ToDate = value;
        }

        private static object GetToDateSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        private static (Prism.Commands.DelegateCommand value, bool found) GetCommandSubmit(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.CommandSubmit, true) : default;
        }

        private static void SetCommandSubmit(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, Prism.Commands.DelegateCommand value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.CommandSubmit = value;
        }

        private static object GetCommandSubmitSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Returns whatever collection object the property currently holds. The matching setter
        /// replaces that whole object rather than changing its items, so anything holding the old
        /// collection keeps the old one.
        /// </summary>
        private static (System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Base.Struct.Expense> value, bool found) GetExpenselist(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.Expenselist, true) : default;
        }

        private static void SetExpenselist(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Base.Struct.Expense> value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.Expenselist = value;
        }

        private static object GetExpenselistSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// An int total gives (0, false) when the view model is null, while a real total of zero
        /// gives (0, true). Only found separates the two cases.
        /// </summary>
        private static (int value, bool found) GetTotalExpenseAmount(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            var tmp = viewModel;
            return tmp != null ? (tmp.TotalExpenseAmount, true) : default;
        }

        private static void SetTotalExpenseAmount(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel, int value)
        {
            var tmp = viewModel;
            if (tmp != null)
                tmp.TotalExpenseAmount = value;
        }

        private static object GetTotalExpenseAmountSource(SydaRel.Infopoint.Mobile.ViewModels.Settings.ExpenseManagementPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Parses the XAML tied to the ExpenseManagementPage type through the LoadFromXaml
        /// extension and applies it to this instance. It builds the page's elements and bindings
        /// from the markup at runtime.
        /// </summary>
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(ExpenseManagementPage));
        }

        private sealed partial class BindingScope
        {
            /// <summary>
            /// Untyped array of values passed down from enclosing binding levels. Entries are
            /// objects, so anyone reading them must cast them to the expected types.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Reference back to the page instance that owns this binding scope.
            /// </summary>
            internal SydaRel.Infopoint.Mobile.Views.Settings.ExpenseManagementPage root;
        }
    }
}
