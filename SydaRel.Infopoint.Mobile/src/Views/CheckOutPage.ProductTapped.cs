/*
 * Adds a tapped grid product to the shopping cart, first asking for and storing a new price when
 * the product uses variable pricing.
 */
using System;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base.Classes;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage : ContentPage
    {
        #region Overiddes
        #endregion // Overiddes

        #region Events


        #region Temp
        async void ProductGrid_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ProductViewModel product)
            {
                if (!product.IsVariablePricing)
                {
                    product.ShortDesc = product.ShortDesc;
                }
                else
                {
                    // Numeric prompt capped at 10 characters, prefilled with the product's short
                    // description.
                    var newPrice = await UserDialogs.Instance.PromptAsync(new PromptConfig
                    {
                        InputType = InputType.Number,
                        OkText = Strings.OK,
                        CancelText = Strings.Cancel,
                        Title = "New Price",
                        Text = $"{product.ShortDesc}",
                        Placeholder = $"Enter {product.ShortDesc}",
                        MaxLength = 10
                    });;

                    // Cancelling or a blank entry abandons the tap, so nothing reaches the cart.
                    if (!newPrice.Ok || string.IsNullOrWhiteSpace(newPrice.Text)) return;

                    // Unparsable text likewise leaves price and cart unchanged; parsing follows
                    // the current culture.
                    if (!decimal.TryParse(newPrice.Text, out var parsedPrice)) return;
                    product.Price = parsedPrice;
            }

                // Reached by fixed-price products and by variable-priced ones once a valid price
                // was set.
                AddToShoppingCart(product?.PosProduct);
            }
        }
        #endregion // Temp

        #endregion // Events

        #region Utility
        #endregion // Utility
    }
}
