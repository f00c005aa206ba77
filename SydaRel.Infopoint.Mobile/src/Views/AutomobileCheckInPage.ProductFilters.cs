/*
 * Sets up the check-in page so that, whenever a view model is bound, its filter command re-filters
 * by the remembered category and the add-item form defaults to a material product with the product
 * tab highlighted. FilterItems stores the chosen category index and reloads the list.
 * ResetAddProductData rebuilds FilteredItems and TotalAmount from ProfileItems, then resets the
 * product form.
 */
namespace SydaRel.Infopoint.Mobile.Views
{
    #region Usings
    using SydaRel.Infopoint.Mobile.ViewModels;
    using Prism.Commands;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;
    #endregion

    public partial class AutomobileCheckInPage : ContentPage
    {
        /// <summary>
        /// Category index last passed to FilterItems, from 0 to 3. It starts at 0 and is reused by
        /// the view model's filter command.
        /// </summary>
        int selectedCategoryIndex = 0;

        #region Constructor
        public AutomobileCheckInPage()
        {
            InitializeComponent();

            // Runs again on every rebind, so each new view model gets its own command and default
            // selection.
            BindingContextChanged += delegate
            {
                if (BindingContext is AutomobileCheckInPageViewModel viewModel)
                {
                    if (viewModel != null)
                    {
                        #region Commands
                        // The command takes no argument and re-applies the last category.
                        viewModel.CommandFilterChanged = new DelegateCommand(() =>
                        {
                            FilterItems(selectedCategoryIndex);
                        });

                        viewModel.AnonymousProduct.IsProduct = true;

                        // Set Default Selection for Product
                        tabProduct.StyleId = "true";
                        // Both the tab text and the frame background take the app-wide Primary
                        // colour to mark Product as selected.
                        tabProduct.TextColor = (Color)Application.Current.Resources["Primary"];
                        frmProduct.BackgroundColor = (Color)Application.Current.Resources["Primary"];

                        viewModel.AnonymousProduct.IsProduct = true;
                        viewModel.AnonymousProduct.IsService = false;
                        viewModel.AnonymousProduct.IsLabour = false;
                        viewModel.AnonymousProduct.IsMaterial = true;
                        viewModel.ShowCustomProductEntry = false;

                        #endregion
                    }
                }
            };

        }
        #endregion

        #region Private Method 

        /// <summary>
        /// The index is stored before the switch runs. An index outside 0 to 3 is still stored but
        /// reloads nothing.
        /// </summary>
        void FilterItems(int selectedIndex, bool isFromSearch = false)
        {
            try
            {
                selectedCategoryIndex = selectedIndex;

                switch (selectedIndex)
                {
                    case 0:
                        ReloadList(isFromSearch); // Product
                        break;
                    case 1:
                        ReloadList(isFromSearch); // Service
                        break;
                    case 2:
                        ReloadList(isFromSearch); // Labour
                        break;
                    case 3:
                        ReloadList(isFromSearch);  // All
                        break;
                }
            }
            catch(Exception ex) { }
        }

        /// <summary>
        /// An item is kept if MaterialsOnly is true, it is material-visible and its three type
        /// flags match the form's flags. It is also kept if AllItems is true and its Quantity is
        /// "(Out)" or "(In)", whatever its type. For example, a service item with Quantity "(In)"
        /// passes when AllItems is true. An empty result gives a total of 0.
        /// </summary>
        public void ResetAddProductData()
        {
            // Rebuilds the filtered list and total straight away, then resets the product form.
            {
                (BindingContext as AutomobileCheckInPageViewModel).FilteredItems = new ObservableCollection<JobCardItemViewModel>((BindingContext as AutomobileCheckInPageViewModel).ProfileItems
                    .Where(x =>
                    (
                        ((BindingContext as AutomobileCheckInPageViewModel).MaterialsOnly == true)
                        && (x.IsMaterialVisible == true)
                        && (x.IsProduct == (BindingContext as AutomobileCheckInPageViewModel).AnonymousProduct.IsProduct)
                        && (x.IsService == (BindingContext as AutomobileCheckInPageViewModel).AnonymousProduct.IsService)
                        && (x.IsLabour == (BindingContext as AutomobileCheckInPageViewModel).AnonymousProduct.IsLabour)
                    )
                         ||
                    (
                        (BindingContext as AutomobileCheckInPageViewModel).AllItems == true)
                        && ((x.Quantity == "(Out)")
                        || (x.Quantity == "(In)")
                    )
                    ));

                (this.BindingContext as AutomobileCheckInPageViewModel).TotalAmount =
                                (BindingContext as AutomobileCheckInPageViewModel).FilteredItems.Sum(x => x.TotalAmount);

                // Runs only after the list and the total have been rebuilt.
                ResetProductViewModel();
            }
        }
        #endregion
    }
}
