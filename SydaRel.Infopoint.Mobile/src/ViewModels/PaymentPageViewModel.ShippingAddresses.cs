/*
 * Turns the shipping addresses on the payment page into ShippingAddress objects and drives the
 * complimentary-discount ("comp") entry. AddFromAddress and AddToAddress each pick the default or
 * newly typed address, geocode it through GoogleMapsHelper and fill ShippingFromAddress or
 * ShippingToAddress, or show an invalid-address alert. For comps, EditComp opens the keypad,
 * KeypadAction and CashKeypadAction build up the typed value until "OK" stores it in
 * SelectedCompValue, and AddComp turns that value into a Discount. The Discount applies to the
 * whole order or to the one item in _compServiceItem, and totals are then refreshed.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Octane.Xamarin.Forms.VideoPlayer;
using Plugin.Media.Abstractions;
using Prism.Mvvm;
using Prism.Plugin.Popups;
using RestSharp;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DiscountType = SydaRel.Infopoint.Base.OfferTypes;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Geocodes the sender's address; ShippingToAddress is filled the same way by AddToAddress
        /// below, so changes to one usually belong in both.
        /// </summary>
        private async Task AddFromAddress()
        {
            var strAddress = this.ShippingFromNewAddress;

            // The default-address toggle wins over any typed text, even when new text has been
            // entered.
            if (ShippingFromDefault)
            {
                strAddress = ShippingFromDefaultAddress;
            }

            // A blank or whitespace address skips everything, leaving ShippingFromAddress holding
            // whatever it had before.
            if (!string.IsNullOrWhiteSpace(strAddress))
            {
                string strStreetNumber = string.Empty;
                string strStreet = string.Empty;
                string strCity = string.Empty;
                string strState = string.Empty;
                string strStateCode = string.Empty;
                string strCountry = string.Empty;
                string strCountryCode = string.Empty;
                string strPostCode = string.Empty;
                string strAdresss1 = string.Empty;

                // The new empty object is assigned before the network call, so a failed geocode
                // leaves ShippingFromAddress blank rather than holding the previous address.
                ShippingFromAddress = new ShippingAddress();

                var strResult = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, strAddress);

                // ToLower makes the status check case-insensitive; a null result or null status
                // compares unequal and falls to the invalid-address branch.
                if (strResult?.Status?.ToLower() == "ok")
                {
                    //Get the formatted address from the result
                    strAdresss1 = strResult.Results[0].FormattedAddress;

                    // If the user select default address then just assign the default address
                    if (ShippingFromDefault)
                    {
                        // For the default address the stored text is kept exactly as saved, and
                        // only the geocoded components are taken from the result.
                        strAdresss1 = strAddress;
                    }

                    //The address is located at:
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("street_number"))
                    {
                        // Each lookup first checks the flattened type list of every component,
                        // then takes the first component carrying that type; a component that is
                        // absent leaves its local as an empty string.
                        AddressComponent strStreetNumberType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("street_number"));
                        if (strStreetNumberType != null)
                        {
                            strStreetNumber = strStreetNumberType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("route"))
                    {
                        AddressComponent strStreetType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("route"));
                        if (strStreetType != null)
                        {
                            strStreet = strStreetType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                    {
                        AddressComponent strLocalityTYpe = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                        if (strLocalityTYpe != null)
                        {
                            strCity = strLocalityTYpe.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                    {
                        AddressComponent strLevel1AreaType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                        if (strLevel1AreaType != null)
                        {
                            strState = strLevel1AreaType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_2"))
                    {
                        var strLevel2AreaType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_2"));

                        if (strLevel2AreaType != null)
                        {
                            // The second-level administrative area's long name is what lands in
                            // strStateCode.
                            strStateCode = strLevel2AreaType.LongName ?? string.Empty;
                        }
                    }

                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                    {
                        AddressComponent strCountryType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                        if (strCountryType != null)
                        {
                            // For the country the ShortName, the abbreviated form, is taken
                            // instead of the long name.
                            strCountryCode = strCountryType.ShortName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                    {
                        AddressComponent strPostalCodeType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                        if (strPostalCodeType != null)
                        {
                            strPostCode = strPostalCodeType.LongName ?? string.Empty;
                        }
                    }


                    // Only Address, contact details, State and StateCode are written onto the
                    // object; email and phone come straight from the page's bound fields.
                    ShippingFromAddress.Address = strAdresss1;
                    ShippingFromAddress.EmailId = ShippingFromEmailId;
                    ShippingFromAddress.PhoneNumber = ShippingFromPhoneNumber;
                    ShippingFromAddress.State = strState;
                    // StateCode is copied from the ShippingFromStateCode property, not from the
                    // geocoded components.
                    ShippingFromAddress.StateCode = ShippingFromStateCode;
                }
                else
                {
                    // The loading indicator is hidden first so the alert is not drawn underneath
                    // it.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, AppResources.StringError, AppResources.StringOK);
                    return;
                }


            }
        }
        /// <summary>
        /// Recipient counterpart of AddFromAddress, reading the ShippingTo* fields and filling
        /// ShippingToAddress.
        /// </summary>
        private async Task AddToAddress()
        {
            var strAddress = this.ShippingToNewAddress;

            if (ShippingToDefault)
            {
                strAddress = ShippingToDefaultAddress;
            }

            // Blank input leaves ShippingToAddress untouched.
            if (!string.IsNullOrWhiteSpace(strAddress))
            {
                string strStreetNumber = string.Empty;
                string strStreet = string.Empty;
                string strCity = string.Empty;
                string strState = string.Empty;
                string strStateCode = string.Empty;
                string strCountry = string.Empty;
                string strCountryCode = string.Empty;
                string strPostCode = string.Empty;
                string strAdresss1 = string.Empty;

                // Replaced before geocoding, so on failure the recipient address stays an empty
                // ShippingAddress.
                ShippingToAddress = new ShippingAddress();

                var strResult = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, strAddress);

                // Same null-tolerant, case-insensitive status check as for the sender.
                if (strResult?.Status?.ToLower() == "ok")
                {
                    //Get the formatted address from the result
                    strAdresss1 = strResult.Results[0].FormattedAddress;

                    // If the user select default address then just assign the default address
                    if (ShippingToDefault)
                    {
                        // Default recipient address keeps its saved text instead of Google's
                        // formatted form.
                        strAdresss1 = strAddress;
                    }

                    //The address is located at:
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("street_number"))
                    {
                        AddressComponent strStreetNumberType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("street_number"));
                        if (strStreetNumberType != null)
                        {
                            strStreetNumber = strStreetNumberType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("route"))
                    {
                        AddressComponent strStreetType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("route"));
                        if (strStreetType != null)
                        {
                            strStreet = strStreetType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                    {
                        AddressComponent strLocalityTYpe = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                        if (strLocalityTYpe != null)
                        {
                            strCity = strLocalityTYpe.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                    {
                        AddressComponent strLevel1AreaType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                        if (strLevel1AreaType != null)
                        {
                            strState = strLevel1AreaType.LongName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_2"))
                    {
                        var strLevel2AreaType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_2"));

                        if (strLevel2AreaType != null)
                        {
                            strStateCode = strLevel2AreaType.LongName ?? string.Empty;
                        }
                    }

                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                    {
                        AddressComponent strCountryType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                        if (strCountryType != null)
                        {
                            strCountryCode = strCountryType.ShortName ?? string.Empty;
                        }
                    }
                    if (strResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                    {
                        AddressComponent strPostalCodeType = strResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                        if (strPostalCodeType != null)
                        {
                            strPostCode = strPostalCodeType.LongName ?? string.Empty;
                        }
                    }


                    ShippingToAddress.Address = strAdresss1;
                    ShippingToAddress.EmailId = ShippingToEmailId;
                    ShippingToAddress.PhoneNumber = ShippingToPhoneNumber;
                    ShippingToAddress.State = strState;
                    // StateCode again comes from the bound ShippingToStateCode property.
                    ShippingToAddress.StateCode = ShippingToStateCode;
                }
                else
                {
                    // Alert and return leave the blank ShippingToAddress in place.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, AppResources.StringError, AppResources.StringOK);
                    return;
                }


            }
        }
        /// <summary>
        /// CanNavigate is cleared while keypad state changes and restored at the end.
        /// </summary>
        private void EditComp()
        {
            CanNavigate = false;
            // Each open or close starts the entry from "0".
            KeypadValue = "0";
            ShowKeypad = !ShowKeypad;
            // Shortcut buttons are shown only when the chosen comp type is a cash amount.
            ShowShortCut = SelectedCompType == DiscountType.Cash;
            CanNavigate = true;
        }
        /// <summary>
        /// Handles one key press from the comp keypad; KeypadValue holds the text typed so far and
        /// is only turned into a number on "OK".
        /// </summary>
        private void KeypadAction(string action)
        {
            if (action.Equals("OK"))
            {
                // Unparsable text becomes 0, which keeps IsAddCompEnabled false so AddComp is not
                // offered for an empty entry.
                SelectedCompValue = decimal.TryParse(KeypadValue, out var num) ? num : 0;
                IsAddCompEnabled = SelectedCompValue > 0;
                ShowKeypad = false;
                KeypadValue = "0";
                return;
            }
            if (action.Equals("Clear"))
            {
                KeypadValue = "0";
                return;
            }
            try
            {
                // Keys not starting with "B" are appended as typed characters; "B" keys are
                // shortcut amounts added to the current value.
                if (!action.StartsWith("B", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A lone "0" is replaced rather than extended, so "0" then "5" gives "5",
                    // while "5" then "0" gives "50".
                    var val = KeypadValue == "0" ? action : KeypadValue + action;
                    var result = double.TryParse(val, out double d);
                    // A key that makes the text unparsable resets the whole entry to "0" rather
                    // than dropping just that key.
                    KeypadValue = !result ? "0" : val;
                }
                else
                {
                    // Shortcut example: KeypadValue "10" and action "B20" give 10 + 20 = 30;
                    // either side that fails to parse counts as 0.
                    var num = (decimal.TryParse(KeypadValue, out var num2) ? num2 : 0) + (decimal.TryParse(action.Replace("B", ""), out var num3) ? num3 : 0);
                    KeypadValue = num.ToString();
                }
            }
            catch
            {
                // Any exception during the key handling resets the entry to "0".
                KeypadValue = "0";
            }
        }
        /// <summary>
        /// Cash-keypad variant: builds CashKeypadValue and, after every key, recomputes the
        /// remaining balance against PaymentAmount.
        /// </summary>
        private void CashKeypadAction(string action)
        {
            if (action.Equals("OK"))
            {
                // "OK" reads SelectedCompValue from KeypadValue, the comp keypad's text, and
                // resets only CashKeypadValue.
                SelectedCompValue = decimal.TryParse(KeypadValue, out var num) ? num : 0;
                IsAddCompEnabled = SelectedCompValue > 0;
                ShowKeypad = false;
                CashKeypadValue = "0";
            }
            else if (action.Equals("Clear"))
            {
                CashKeypadValue = "0";
            }
            else
            {
                try
                {
                    if (!action.StartsWith("B", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var val = CashKeypadValue == "0" ? action : CashKeypadValue + action;
                        // Validation here uses decimal parsing; as with the comp keypad, an
                        // invalid result resets the entry to "0".
                        CashKeypadValue = !decimal.TryParse(val, out _) ? "0" : val;
                    }
                    else
                    {
                        // Same shortcut arithmetic as KeypadAction, applied to CashKeypadValue.
                        var num = (decimal.TryParse(CashKeypadValue, out var num2) ? num2 : 0) + (decimal.TryParse(action.Replace("B", ""), out var num3) ? num3 : 0);
                        CashKeypadValue = num.ToString();
                    }
                }
                catch
                {
                    CashKeypadValue = "0";
                }
            }

            // Runs after every branch, including "OK" and "Clear", so the balance always matches
            // the current entry.
            var result22 = decimal.TryParse(CashKeypadValue, out var num22);
            // Example: PaymentAmount 50 with "20" entered gives 30 in two-decimal currency format;
            // entering more than the amount gives a negative balance, and unparsable text counts
            // as 0.
            CashKeypadBalance = (PaymentAmount - (result22 ? num22 : 0)).ToString("C2");
        }
        /// <summary>
        /// Builds a complimentary Discount from SelectedCompType and SelectedCompValue; with no
        /// _compServiceItem it applies to the whole order, otherwise to the matching item.
        /// </summary>
        private void AddComp()
        {
            CanNavigate = false;
            if (this._compServiceItem == null)
            {
                // A value of 0 or less adds nothing, but totals are still refreshed below.
                if (SelectedCompValue > 0)
                {
                    // Percent comps show SelectedCompValue/100 in percent format, so 10 appears as
                    // 10%; cash comps are formatted as currency without decimals. DiscountTotal
                    // for percent is the order's net sum (TotalPrice minus DiscountTotal per item)
                    // times the value, over 100, rounded to 2 places: nets of 80 and 20 at 10 give
                    // 10.00.
                    Comps.Add(new Discount
                    {
                        Complimentary = true,
                        Description = "Order Complimentary",
                        DescriptionDetail =
                            $"{((SelectedCompType == DiscountType.PercentDiscount) ? AppResources.StringPercentDiscount : AppResources.StringCashDiscount)} {((SelectedCompType == DiscountType.PercentDiscount) ? (SelectedCompValue / 100).ToString("P2") : SelectedCompValue.ToString("C0"))}",
                        DiscountTotal = (SelectedCompType == DiscountType.PercentDiscount) ? Math.Round((_serviceItemList.Sum(c => c.TotalPrice - c.DiscountTotal) * SelectedCompValue) / 100, 2) : Math.Round(SelectedCompValue, 2), DiscountType = SelectedCompType, DiscountValue = SelectedCompValue
                    });
                    // _orderComps is a separate list copied from Comps at this point, used later
                    // to recompute percent order comps when item discounts change.
                    _orderComps = Comps.ToList();
                }
            }
            else if (SelectedCompValue > 0)
            {
                // The item is matched by ProductId; if none is found, nothing is added.
                var serviceItem =
                    _serviceItemList.FirstOrDefault(c => c.ProductId == _compServiceItem.ProductId);
                if (serviceItem != null)
                {
                    // For a percent comp the base is this item's own net price, e.g. TotalPrice 40
                    // with DiscountTotal 10 at 50 gives 15.00.
                    var discount = new Discount
                    {
                        Code = serviceItem.ProductId,
                        Complimentary = true,
                        Description = "Item Complimentary",
                        DescriptionDetail =
                            $"{((SelectedCompType == DiscountType.PercentDiscount) ? AppResources.StringPercentDiscount : AppResources.StringCashDiscount)} {((SelectedCompType == DiscountType.PercentDiscount) ? (SelectedCompValue / 100).ToString("P2") : SelectedCompValue.ToString("C0"))}",
                        DiscountTotal = (SelectedCompType == DiscountType.PercentDiscount) ? Math.Round(((serviceItem.TotalPrice - serviceItem.DiscountTotal) * SelectedCompValue) / 100, 2) : Math.Round(SelectedCompValue, 2), DiscountType = SelectedCompType, DiscountValue = SelectedCompValue
                    };
                    Comps.Add(discount);
                    // The discount goes both into Comps and onto the item, and the item's
                    // DiscountTotal is re-summed from all its discounts.
                    serviceItem.Discounts.Add(discount);
                    serviceItem.DiscountTotal = serviceItem.Discounts.Sum(c => c.DiscountTotal);
                    // Percent order comps depend on the items' net total, so they are recomputed
                    // after the item discount: a 10 percent order comp on a net 100 is 10, and
                    // after a 20 item comp the net is 80 and it becomes 8. Cash order comps keep
                    // their fixed amount.
                    foreach (var orderComp in _orderComps.Where(c => c.DiscountType == DiscountType.PercentDiscount))
                    {
                        orderComp.DiscountTotal = Math.Round((_serviceItemList.Sum(c => c.TotalPrice - c.DiscountTotal) * orderComp.DiscountValue) / 100, 2);
                    }
                }
            }
            // IsCompsAdded is recomputed from Comps after either path, so it is also false when
            // nothing has been added yet.
            IsCompsAdded = Comps.Any();
            // SetTotals and UpdateServiceItems run after Comps and the item discounts have
            // changed, so they read the new values.
            SetTotals();
            UpdateServiceItems();
            CanNavigate = true;
        }
    }
}
