/*
 * Lays out the reservations page in code, not XAML: a title bar of three icon buttons, a day
 * scheduler fed from the Reservations list, and a time-block editor drawn over a 70% black
 * overlay. ShowTimeBlock drives both the overlay and the editor frame, so they always appear
 * together. Every interactive element binds by name to the page's binding context, so the view
 * model must expose those commands and properties. Map turns reservation members such as
 * CustomerName into appointment fields. Text and styles come from Translate and AppResource, and
 * CreateBlockedTimeCell builds each blocked-time row.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Net.Sockets;
using DevExpress.XamarinForms.Scheduler;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Prism.Mvvm;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.KeyboardHelper;
using ZXing.Rendering;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ReservationsPage : ContentPage
    {
        /// <summary>
        /// Builds the page in code: title buttons, the day scheduler, and a time block panel shown
        /// over a dimmed overlay when ShowTimeBlock is true.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#F1F3F5"), Color.FromHex("#F1F3F5"));

            var radioButtonTemplate = new ControlTemplate(LoadDataTemplate);
            Resources.Add("RadioButtonTemplate", radioButtonTemplate);
            var radioButtonStyle = new Style(typeof(RadioButton));
            radioButtonStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = radioButtonTemplate });
            Resources.Add(radioButtonStyle);

            // Title bar: refresh, time block and new reservation buttons
            var refreshIcon = new FontImageSource { Glyph = "\uF3B1", Size = 32, Color = Color.White };
            refreshIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var refreshButton = new Grid { Padding = new Thickness(15, 0) };
            var refreshTap = new TapGestureRecognizer();
            refreshTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandRefresh");
            refreshButton.GestureRecognizers.Add(refreshTap);
            refreshButton.Children.Add(new Image { Source = refreshIcon });

            var timeBlockIcon = new FontImageSource { Glyph = "\uF273", Size = 24, Color = Color.White };
            timeBlockIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
            var timeBlockButton = new Grid { Padding = new Thickness(15, 0), HorizontalOptions = LayoutOptions.End };
            var timeBlockTap = new TapGestureRecognizer();
            timeBlockTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandDisplayTimeBlock");
            timeBlockButton.GestureRecognizers.Add(timeBlockTap);
            timeBlockButton.Children.Add(new Image { Source = timeBlockIcon });

            var newReservationIcon = new FontImageSource { Glyph = "\uF217", Color = Color.White };
            newReservationIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var newReservationButton = new Grid { Padding = new Thickness(15, 0), HorizontalOptions = LayoutOptions.End };
            var newReservationTap = new TapGestureRecognizer();
            newReservationTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandNewReservation");
            newReservationButton.GestureRecognizers.Add(newReservationTap);
            newReservationButton.Children.Add(new Image { Source = newReservationIcon });

            var titleButtons = new StackLayout { HorizontalOptions = LayoutOptions.End, Orientation = StackOrientation.Horizontal };
            titleButtons.Children.Add(refreshButton);
            titleButtons.Children.Add(timeBlockButton);
            titleButtons.Children.Add(newReservationButton);

            var titleView = new Grid { VerticalOptions = LayoutOptions.Center };
            titleView.Children.Add(titleButtons);
            NavigationPage.SetTitleView(this, titleView);

            // Scheduler
            var mappings = new AppointmentMappings
            {
                Description = Map("Description"),
                End = Map("EndTime"),
                Id = Map("Id"),
                LabelId = Map("LabelId"),
                Location = Map("Location"),
                Start = Map("StartTime"),
                Subject = Map("CustomerName")
            };
            var dataSource = new DataSource();
            dataSource.SetBinding(DataSource.AppointmentsSourceProperty, "Reservations");
            dataSource.AppointmentMappings = mappings;

            var dayView = new DayView();
            dayView.LongPress += DayView_Longpress;
            dayView.SnapToCellsMode = SnapToCellsMode.Never;
            dayView.SetBinding(ViewBase.StartProperty, "SelectedDate");
            dayView.Tap += DayView_Tap;
            dayView.SetBinding(DayViewBase.WorkTimeProperty, "BranchWorkTime");
            dayView.DataStorage = new SchedulerDataStorage { DataSource = dataSource };

            var overlay = new Grid { BackgroundColor = Color.Black, Opacity = 0.7 };
            overlay.SetBinding(IsVisibleProperty, "ShowTimeBlock");

            // Time block level selection
            var levelTitle = new Label
            {
                FontSize = AppResource<double>("FontSize12"),
                Text = Translate("StringBlockTimeFor"),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var userLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            userLabel.SetBinding(Label.TextProperty, new Binding("UserName", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReservationsPageViewModel))));
            userLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            var userOption = new RadioButton { IsChecked = true, Value = "User", Content = userLabel };

            var branchLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = Translate("StringBranch"),
                VerticalTextAlignment = TextAlignment.Center
            };
            branchLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            var branchOption = new RadioButton { Value = "Branch", Content = branchLabel };

            var levelSelector = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            Grid.SetRow(levelSelector, 1);
            RadioButtonGroup.SetGroupName(levelSelector, "TimeBlockType");
            levelSelector.SetBinding(RadioButtonGroup.SelectedValueProperty, "SelectedTimeBlockType");
            levelSelector.Children.Add(userOption);
            levelSelector.Children.Add(branchOption);

            var levelGrid = new Grid { HeightRequest = 50 };
            levelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            levelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            levelGrid.Children.Add(levelTitle);
            levelGrid.Children.Add(levelSelector);

            var levelFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(5),
                HasShadow = false,
                Content = levelGrid
            };
            levelFrame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.FromHex("#1e2332"));
            levelFrame.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#1e2332"));
            levelFrame.SetBinding(IsVisibleProperty, "ShowTimeBlockLevels");

            // Time block input
            var descriptionEntry = new TextEntry { Title = Translate("StringDescription") };
            Grid.SetColumnSpan(descriptionEntry, 2);
            descriptionEntry.SetValue(TextEntry.FrameMarginProperty, new Thickness(0, 5));
            descriptionEntry.SetBinding(TextEntry.TextProperty, "Description");

            var startEntry = new DateTimeEntry { Title = Translate("StringStartDate") };
            Grid.SetRow(startEntry, 1);
            startEntry.SetBinding(DateTimeEntry.DateTimeValueProperty, "StartDT");
            startEntry.SetValue(DateTimeEntry.FrameMarginProperty, new Thickness(0, 5));

            var endEntry = new DateTimeEntry { Title = Translate("StringEndDate") };
            Grid.SetRow(endEntry, 1);
            Grid.SetColumn(endEntry, 1);
            endEntry.SetBinding(DateTimeEntry.DateTimeValueProperty, "EndDT");
            endEntry.SetValue(DateTimeEntry.FrameMarginProperty, new Thickness(0, 5));

            var addButton = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(addButton, 2);
            Grid.SetColumnSpan(addButton, 2);
            addButton.SetBinding(Button.CommandProperty, "CommandAddTimeBlock");
            addButton.Style = AppResource<Style>("DeleteButtonStyle");
            addButton.SetBinding(Button.TextProperty, "StringAdd");

            var separator = new BoxView
            {
                Margin = new Thickness(0, 5),
                BackgroundColor = Color.Black,
                HeightRequest = 1
            };
            Grid.SetRow(separator, 3);
            Grid.SetColumnSpan(separator, 2);

            var inputGrid = new Grid { Margin = new Thickness(0, 10) };
            Grid.SetRow(inputGrid, 1);
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition());
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition());
            inputGrid.Children.Add(descriptionEntry);
            inputGrid.Children.Add(startEntry);
            inputGrid.Children.Add(endEntry);
            inputGrid.Children.Add(addButton);
            inputGrid.Children.Add(separator);

            // Blocked times
            var blockedTimesList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(10, 0),
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(CreateBlockedTimeCell)
            };
            Grid.SetRow(blockedTimesList, 2);
            blockedTimesList.SetBinding(ListView.ItemsSourceProperty, "BlockedTimes");

            var timeBlockContent = new Grid { RowSpacing = 0 };
            timeBlockContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeBlockContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeBlockContent.RowDefinitions.Add(new RowDefinition());
            timeBlockContent.Children.Add(levelFrame);
            timeBlockContent.Children.Add(inputGrid);
            timeBlockContent.Children.Add(blockedTimesList);

            var timeBlockScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.Start,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = timeBlockContent
            };
            timeBlockScroll.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#1e2332"));

            // Close and save buttons
            var closeButton = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
            closeButton.SetBinding(Button.CommandProperty, "CommandDisplayTimeBlock");
            closeButton.Style = AppResource<Style>("CloseButtonStyle");
            closeButton.Text = Translate("StringClose");

            var saveButton = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumn(saveButton, 1);
            saveButton.SetBinding(Button.CommandProperty, "CommandSaveTimeBlock");
            saveButton.Style = AppResource<Style>("SaveButtonStyle");
            saveButton.Text = Translate("StringSave");

            var actionGrid = new Grid { Margin = new Thickness(5) };
            Grid.SetRow(actionGrid, 1);
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition());
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition());
            actionGrid.Children.Add(closeButton);
            actionGrid.Children.Add(saveButton);

            var timeBlockGrid = new Grid { RowSpacing = 0 };
            timeBlockGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeBlockGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            timeBlockGrid.Children.Add(timeBlockScroll);
            timeBlockGrid.Children.Add(actionGrid);

            var timeBlockFrame = new Frame
            {
                Margin = new Thickness(10, 20),
                Padding = new Thickness(10),
                CornerRadius = 10f,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = timeBlockGrid
            };
            timeBlockFrame.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#1e2332"));
            timeBlockFrame.SetBinding(IsVisibleProperty, "ShowTimeBlock");

            var rootGrid = new Grid();
            rootGrid.Children.Add(dayView);
            rootGrid.Children.Add(overlay);
            rootGrid.Children.Add(timeBlockFrame);

            Content = rootGrid;
        }

        private static Mapping Map(string member)
        {
            // Builds a scheduler mapping from a member name through the same converter XAML uses
            // for mapping strings.
            return (Mapping)new MappingConverter().ConvertFromInvariantString(member);
        }

        private static string Translate(string key)
        {
            // Resolves a localized string through the same markup extension XAML would use, with
            // null passed as the service provider.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T AppResource<T>(string key)
        {
            // Throws KeyNotFoundException if the key is missing from the application resources,
            // and InvalidCastException if the value is not T.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// A row of the blocked-times list: the delete mark, then the time range and description,
        /// which select the entry for editing.
        /// </summary>
        private static object CreateBlockedTimeCell()
        {
            // A cell's binding context is its list item, so the page's commands are reached by
            // walking up to the nearest ancestor whose binding context is a
            // ReservationsPageViewModel. Both taps in the row share this one source.
            var viewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReservationsPageViewModel));

            var deleteIcon = new FontImageSource { Glyph = "\uF128", Color = Color.Red };
            deleteIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(ReservationsPageViewModel.CommandDeleteTimeBlock), source: viewModel));
            // The "." path passes the tapped item itself as the command parameter, which tells the
            // delete command which blocked time to act on.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            var deleteButton = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            deleteButton.GestureRecognizers.Add(deleteTap);
            deleteButton.Children.Add(new Image { Source = deleteIcon });

            var timeframeLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = AppResource<double>("FontSize12") };
            // The row's labels bind to the item, which the binding paths take to be a
            // TimeframeViewModel.
            timeframeLabel.SetBinding(Label.TextProperty, nameof(TimeframeViewModel.TimeframeString));
            var descriptionLabel = new Label { FontSize = AppResource<double>("FontSize12"), TextColor = Color.Gray };
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.SetBinding(Label.TextProperty, nameof(TimeframeViewModel.Description));
            var selectTap = new TapGestureRecognizer();
            selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(ReservationsPageViewModel.CommandSelectTimeBlock), source: viewModel));
            selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            var details = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };
            Grid.SetColumn(details, 1);
            details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            details.RowDefinitions.Add(new RowDefinition());
            details.GestureRecognizers.Add(selectTap);
            details.Children.Add(timeframeLabel);
            details.Children.Add(descriptionLabel);

            var row = new Grid();
            // A fixed 30-unit column holds the delete mark and the details take the rest, so a tap
            // on the text selects the entry and never deletes it.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            row.ColumnDefinitions.Add(new ColumnDefinition());
            row.Children.Add(deleteButton);
            row.Children.Add(details);
            return new ViewCell { View = row };
        }
    }
}
