/*
 * Provides an address entry that suggests places as the user types and reports the chosen one
 * through bindable properties. Each text change in the inner entry reaches OnTextChangedEvent.
 * That handler raises TextChangedEvent, re-applies the required-field colours and, unless the text
 * is suppressed, awaits AutoComplete. AutoComplete refills AutoFillList with up to three
 * predictions from the configured autocomplete URL. Picking a prediction in Handle_ItemSelected
 * writes its description into the entry and sets AddressLocality and AddressSelected. The
 * _processing and _selectingItem flags are shared between these handlers and keep a lookup from
 * starting while another runs or while a selection writes the text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Mobile.Core;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
// ReSharper disable NotResolvedInText
// ReSharper disable InvertIf

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    public partial class LocationEntry
    {
        #region -- Public Properties --

        /// <summary>
        /// The change callback copies the new value straight into the title label.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.CreateAttached("Title", typeof(string), typeof(TextEntry), null, BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => { ((LocationEntry)bindable).title.Text = (string)newValue; });

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Setting Address assigns entry.Text, which raises the entry's TextChanged and so runs
        /// OnTextChangedEvent; a value from the binding source can therefore start a lookup unless
        /// it is blank, unchanged or equal to OriginalAddress.
        /// </summary>
        public static readonly BindableProperty AddressProperty =
            BindableProperty.CreateAttached("Address", typeof(string), typeof(TextEntry), null, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (LocationEntry)bindable;
                control.entry.Text = (string)newValue;

                control.title.TextColor = Color.Gray;
                control.frame.BorderColor = Color.Silver;

                // Colours are reset to gray and silver first, so that a control which is not
                // required never keeps an earlier red state.
                if (!control.IsValueRequired) return;

                control.title.TextColor = string.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Gray;
                control.frame.BorderColor = string.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Silver;
            });

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        /// <summary>
        /// Only the control writes this value: Handle_ItemSelected pushes the chosen prediction's
        /// secondary text, or an empty string, to the bound source.
        /// </summary>
        public static readonly BindableProperty AddressLocalityProperty =
            BindableProperty.CreateAttached("AddressLocality", typeof(string), typeof(TextEntry), null, BindingMode.OneWayToSource);

        public string AddressLocality
        {
            get => (string)GetValue(AddressLocalityProperty);
            set => SetValue(AddressLocalityProperty, value);
        }

        public static readonly BindableProperty AddressStateProperty =
            BindableProperty.CreateAttached("AddressState", typeof(string), typeof(TextEntry), null, BindingMode.OneWayToSource);

        public string AddressState
        {
            get => (string)GetValue(AddressStateProperty);
            set => SetValue(AddressStateProperty, value);
        }

        /// <summary>
        /// When the entry text equals this non-blank value, OnTextChangedEvent hides the list
        /// instead of searching, so showing a stored address does not pop up suggestions.
        /// </summary>
        public static readonly BindableProperty OriginalAddressProperty =
            BindableProperty.CreateAttached("OriginalAddress", typeof(string), typeof(TextEntry), null, BindingMode.OneWay);

        public string OriginalAddress
        {
            get => (string)GetValue(OriginalAddressProperty);
            set => SetValue(OriginalAddressProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.CreateAttached("Placeholder", typeof(string), typeof(TextEntry), null,
                BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => { ((LocationEntry)bindable).entry.Placeholder = (string)newValue; });

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// Uses the same colouring as Address, judged against the entry's current text: red title
        /// and border only when required and the text is blank or whitespace.
        /// </summary>
        public static readonly BindableProperty IsValueRequiredProperty =
            BindableProperty.CreateAttached("IsValueRequired", typeof(bool), typeof(TextEntry), false,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var control = (LocationEntry)bindable;

                    control.title.TextColor = Color.Gray;
                    control.frame.BorderColor = Color.Silver;

                    if (!((bool)newValue)) return;

                    control.title.TextColor = string.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Gray;
                    control.frame.BorderColor = string.IsNullOrWhiteSpace(control.entry.Text) ? Color.Red : Color.Silver;
                });

        public bool IsValueRequired
        {
            get => (bool)GetValue(IsValueRequiredProperty);
            set => SetValue(IsValueRequiredProperty, value);
        }

        /// <summary>
        /// Latitude and Longitude bias the search only when both are nonzero; for example 48.2 and
        /// 16.37 append "&amp;location=48.2,16.37", while a zero in either one means no bias is
        /// added.
        /// </summary>
        public static readonly BindableProperty LatitudeProperty =
            BindableProperty.CreateAttached("Latitude", typeof(double), typeof(TextEntry), 0.0, BindingMode.OneWay);

        public double Latitude
        {
            get => (double)GetValue(LatitudeProperty);
            set => SetValue(LatitudeProperty, value);
        }

        public static readonly BindableProperty LongitudeProperty =
            BindableProperty.CreateAttached("Longitude", typeof(double), typeof(TextEntry), 0.0, BindingMode.OneWay);

        public double Longitude
        {
            get => (double)GetValue(LongitudeProperty);
            set => SetValue(LongitudeProperty, value);
        }

        /// <summary>
        /// Appended as "&amp;radius=" only when the location was appended and the value is above
        /// zero.
        /// </summary>
        public static readonly BindableProperty SearchRadiusProperty =
            BindableProperty.CreateAttached("SearchRadius", typeof(double), typeof(TextEntry), 0.0, BindingMode.OneWay);

        public double SearchRadius
        {
            get => (double)GetValue(SearchRadiusProperty);
            set => SetValue(SearchRadiusProperty, value);
        }

        /// <summary>
        /// Set to true when a prediction is picked and back to false after each completed lookup,
        /// so it stays true only until the text triggers a new search.
        /// </summary>
        public static readonly BindableProperty AddressSelectedProperty = BindableProperty.CreateAttached("AddressSelected", typeof(bool), typeof(TextEntry), false, BindingMode.OneWayToSource);

        public bool AddressSelected
        {
            get => (bool)GetValue(AddressSelectedProperty);
            set => SetValue(AddressSelectedProperty, value);
        }

        /// <summary>
        /// Raised at the start of each text change, before any colouring or lookup, with the old
        /// and new text of the inner entry.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChangedEvent;

        /// <summary>
        /// Holds at most three predictions; it is cleared at the start of every lookup that passes
        /// the connectivity and URL check.
        /// </summary>
        public ObservableCollection<Prediction> AutoFillList { get; } = new ObservableCollection<Prediction>();

        /// <summary>
        /// Each read builds a new Command, and clearing the text runs the text-changed handler,
        /// which hides the clear button and the suggestion list.
        /// </summary>
        public ICommand CommandClearText => new Command(ClearText);
        #endregion -- Public Properties --

        #region -- Constructor --

        /// <summary>
        /// Title and Address are copied in before the entry handlers are attached, so this seeding
        /// raises no TextChangedEvent and starts no lookup.
        /// </summary>
        public LocationEntry()
        {
            InitializeComponent();

            clear.IsVisible = false;

            title.Text = Title;
            entry.Text = Address;

            entry.TextChanged += OnTextChangedEvent;
            entry.Focused += Entry_Focused;
            entry.Unfocused += Entry_Unfocused;
        }

        #endregion -- Constructor --

        #region -- Private Helpers --

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // on unfocus hide the clear button
            clear.IsVisible = false;
        }

        /// <summary>
        /// The clear button is shown only while the entry has focus and holds non-blank text.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            // on focus show the clear button.
            // hide the clear button incase the text field is clear
            clear.IsVisible = false;

            if (e.IsFocused)
            {
                clear.IsVisible = !string.IsNullOrWhiteSpace(entry.Text);
            }
        }

        private void ClearText()
        {
            entry.Text = string.Empty;
        }

        /// <summary>
        /// Because this is async void, failures in the lookup are caught below rather than passed
        /// to the caller.
        /// </summary>
        private async void OnTextChangedEvent(object sender, TextChangedEventArgs args)
        {
            // Raise event first.
            TextChangedEvent?.Invoke(this, new TextChangedEventArgs(args.OldTextValue, args.NewTextValue));

            clear.IsVisible = !string.IsNullOrWhiteSpace(args.NewTextValue) && entry.IsFocused;

            frame.BorderColor = Color.Silver;
            title.TextColor = Color.Gray;

            if (IsValueRequired)
            {
                title.TextColor = string.IsNullOrWhiteSpace(entry.Text) ? Color.Red : Color.Gray;
                frame.BorderColor = string.IsNullOrWhiteSpace(entry.Text) ? Color.Red : Color.Silver;
            }

            try
            {
                // Handle the visibility of autofill.
                if (string.IsNullOrWhiteSpace(args.NewTextValue) ||
                    (!string.IsNullOrWhiteSpace(args.OldTextValue) && args.OldTextValue == args.NewTextValue) ||
                    (!string.IsNullOrWhiteSpace(OriginalAddress) && args.NewTextValue == OriginalAddress) ||
                    _processing || _selectingItem)
                {
                    AutoFillListView.IsVisible = false;
                    return;
                }

                // The flag is set before the await, so text changes that arrive during the request
                // return early instead of overlapping it.
                _processing = true;

                AutoFillListView.IsVisible = true;
                AutoFillListView.BeginRefresh();

                await AutoComplete(args.NewTextValue);

                AutoFillListView.EndRefresh();
                AutoFillListView.Focus();

                _processing = false;
                // The text now differs from any picked prediction, so the selection flag is
                // cleared.
                AddressSelected = false;
            }
            catch
            {
                // Stop the refresh and allow later lookups.
                AutoFillListView.EndRefresh();
                _processing = false;
            }
        }


        /// <summary>
        /// Does nothing without internet access or a configured URL, leaving AutoFillList as it
        /// was; the URL is a format string with the typed text as {0} and the ISO name for
        /// LocalSettings.CountryCode as {1}.
        /// </summary>
        private async Task AutoComplete(string place)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet && !string.IsNullOrWhiteSpace(App.AppConfiguration?.ServiceConfig?.GoogleMapsApiPlaceAutoCompleteURL))
            {
                var client = new RestClient();

                // Cleared before the request so that old suggestions disappear even if this
                // request fails or returns nothing.
                AutoFillList.Clear();

                // Get Results
                var url =
                    string.Format(App.AppConfiguration.ServiceConfig.GoogleMapsApiPlaceAutoCompleteURL, place,
                        CountryHelper.GetISOName(LocalSettings.CountryCode));

                if (Latitude != 0 && Longitude != 0)
                {
                    url = $"{url}&location={Latitude},{Longitude}";

                    if (SearchRadius > 0)
                        url = $"{url}&radius={SearchRadius}";
                }

                var request = new RestRequest(url);
                var response = await client.GetAsync<PlaceAutoComplete>(request);

                // A null response or a missing prediction list adds nothing; otherwise only the
                // first three predictions are kept.
                foreach (var item in response?.Predictions?.Take(3) ?? Enumerable.Empty<Prediction>())
                {
                    AutoFillList.Add(item);
                }
            }
        }

        /// <summary>
        /// A null selection is ignored, so clearing the list's selection changes nothing.
        /// </summary>
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem;

            if (selectedItem != null)
            {
                // Setting entry.Text raises TextChanged synchronously; while the flag is set,
                // OnTextChangedEvent hides the list and returns instead of searching for the
                // chosen description.
                _selectingItem = true;
                entry.Text = ((Prediction)selectedItem).Description;
                _selectingItem = false;
                AddressLocality = ((Prediction)selectedItem).StructuredFormatting?.SecondaryText ?? string.Empty;

                AutoFillListView.IsVisible = false;

                AddressSelected = true;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both flags are shared only by OnTextChangedEvent and Handle_ItemSelected and are read in
        /// the suppression check.
        /// </summary>
        private bool _processing;
        private bool _selectingItem;

        #endregion Fields
    }
}
