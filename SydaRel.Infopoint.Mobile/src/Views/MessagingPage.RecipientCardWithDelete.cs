/*
 * Builds, in code, the view for one recipient: a rounded, bordered frame with the bound Name above
 * the bound MobileNumber, wrapped in a grid that sizes to its content. Tapping the card runs
 * CommandDeleteUser from an enclosing MessagingPageViewModel and passes the recipient itself.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingPage : ContentPage
    {
        public MessagingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call builds a new view tree, and its bindings resolve against whatever item becomes
        /// its BindingContext.
        /// </summary>
        object LoadDataTemplate()
        {
            var nameLabel = new Label
            {
                FontSize = (double) Application.Current.Resources["FontSize13"],
                HorizontalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

            var mobileNumberLabel = new Label
            {
                FontSize = (double) Application.Current.Resources["FontSize9"],
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            mobileNumberLabel.SetBinding(Label.TextProperty, "MobileNumber");
            // Row 1 is the Auto-height second row, so the number sits under the name, which takes
            // the Star row 0.
            Grid.SetRow(mobileNumberLabel, 1);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The relative source climbs to the first ancestor whose BindingContext is a
            // MessagingPageViewModel, so the command comes from the page's view model and not from
            // the recipient item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding ("CommandDeleteUser", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof (MessagingPageViewModel))));
            // "." binds the whole recipient item as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var contentGrid = new Grid()
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                GestureRecognizers = { tapGestureRecognizer },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (0,GridUnitType.Auto) }
                },
                Children =
                {
                    nameLabel,
                    mobileNumberLabel
                }
            };

            var frame = new Frame {
                Margin = new Thickness(0, 5, 5, 0),
                Padding = new Thickness(5,0),
                CornerRadius = 5,
                HasShadow = false,
                HeightRequest = 35,
                Content = contentGrid
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
            frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);

            // Auto row and column keep the outer grid only as large as the frame.
            return new Grid
            { 
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) },
                },
                Children =
                {
                    frame
                }
            };
        }
    }
}
