using ContextMenu.Views;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    /// <summary>
    /// The two item templates InitializeComponent names: a status chip, and a campaign row made
    /// of the campaign card with its actions (end, edit, delete, approve) beside it.
    /// </summary>
    public partial class CampaignsTemplate : ContentView
    {
        /// <summary>
        /// The campaign list InitializeComponent builds (the view is built in code, not XAML).
        /// </summary>
        private ListView CampaignsView;

        private object LoadStatusTemplate()
        {
            return CreateStatusTemplate().CreateContent();
        }

        /// <summary>
        /// Tapping the card views the campaign; the actions come from LoadDataTemplate.
        /// </summary>
        private object LoadCampaignTemplate()
        {
            var card = new Frame
            {
                Margin = new Thickness(10d, 5d),
                Padding = new Thickness(0d),
                CornerRadius = 4f,
                HasShadow = false,
                Content = CreateCampaignCard()
            };
            card.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var viewTap = new TapGestureRecognizer();
            viewTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CampaignsPageViewModel.CommandView),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
            viewTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            card.GestureRecognizers.Add(viewTap);

            var contextMenu = new SideContextMenuView
            {
                IsAutoCloseEnabled = true,
                View = card,
                ContextTemplate = new DataTemplate(LoadDataTemplate)
            };

            return new ViewCell { View = contextMenu };
        }
    }
}
