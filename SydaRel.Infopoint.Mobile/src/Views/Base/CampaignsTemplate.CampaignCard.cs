/*
 * Builds, entirely in code, the visual card for one campaign inside the CampaignsTemplate view,
 * whose markup lives in the named XAML file. Each element binds by property name to the inherited
 * BindingContext, which is expected to be a CampaignViewModel; nameof only supplies the path
 * string, and the match is made at runtime. Text fields are stacked first, then the creative is
 * shown as HTML, an image or banner pictures, and finally one of two line layouts chosen by
 * IsMultiProductX. The static factory holds no state, so each call returns a new, independent
 * element tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.Converters;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlFilePath("Views\\Base\\CampaignsTemplate.xaml")]
    public partial class CampaignsTemplate : ContentView
    {
        /// <summary>
        /// Takes no arguments and sets no BindingContext itself, so the returned tree shows nothing
        /// until a parent, such as an item template host, assigns a campaign view model to it or to
        /// an ancestor.
        /// </summary>
        private static View CreateCampaignCard()
        {
            var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
            // Paths are plain property names with no Source, so renaming a CampaignViewModel
            // property through refactoring keeps these bindings in step, while a removed property
            // simply leaves the label empty.
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Name), BindingMode.TwoWay));

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Status)));

            var durationLabel = new Label();
            durationLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Duration), BindingMode.TwoWay));

            var segmentLabel = new Label();
            segmentLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.SegmentDesc), BindingMode.TwoWay));

            var invitedLabel = new Label();
            invitedLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Invited)));

            var participantsLabel = new Label();
            participantsLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Participants)));

            var revenueLabel = new Label();
            revenueLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Revenue)));

            var profitLabel = new Label();
            profitLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Profit)));

            var creativeLabel = new Label();
            creativeLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.Creative), BindingMode.TwoWay));

            // The HTML string is bound on the source object and not on the web view; the fixed 200
            // height request gives the web view a definite size within the vertical stack.
            var htmlSource = new HtmlWebViewSource();
            htmlSource.SetBinding(HtmlWebViewSource.HtmlProperty, new Binding(nameof(CampaignViewModel.CreativeContent), BindingMode.TwoWay));
            var creativeWebView = new WebView { Source = htmlSource, HeightRequest = 200 };
            // This visibility flag and CreativeIsImage below decide whether the creative shows as
            // HTML or as an image; each is bound on its own, so the view model must keep them
            // consistent.
            creativeWebView.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.CreativeIsHtml)));

            var creativeImage = new Image { Aspect = Aspect.AspectFit };
            creativeImage.SetBinding(Image.SourceProperty, new Binding(nameof(CampaignViewModel.Creative)));
            var creativeFrame = new Frame { Padding = 0, HasShadow = false, Content = creativeImage };
            creativeFrame.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.CreativeIsImage)));
            creativeFrame.SetBinding(BackgroundColorProperty, new Binding(nameof(CampaignViewModel.CreativeBGColor)));
            // The same Creative value serves as label text, image source and this frame's
            // automation id.
            creativeFrame.SetBinding(AutomationIdProperty, new Binding(nameof(CampaignViewModel.Creative)));

            // The banner, the offer image and the thumbnail all show OfferImage, scaled
            // differently: fill for the banner, fit for the other two, and the thumbnail is held
            // to a 60 height request.
            var bannerImage = new Image { Aspect = Aspect.AspectFill };
            bannerImage.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.BannerContent)));
            bannerImage.SetBinding(Image.SourceProperty, new Binding(nameof(CampaignViewModel.OfferImage)));

            var offerImage = new Image { Aspect = Aspect.AspectFit };
            offerImage.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.BannerContent)));
            offerImage.SetBinding(Image.SourceProperty, new Binding(nameof(CampaignViewModel.OfferImage)));

            var offerThumbnail = new Image { Aspect = Aspect.AspectFit, HeightRequest = 60 };
            offerThumbnail.SetBinding(Image.SourceProperty, new Binding(nameof(CampaignViewModel.OfferImage)));

            var singleLine = new Label();
            singleLine.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.CreativeLine1)));
            singleLine.SetBinding(Label.TextColorProperty, new Binding(nameof(CampaignViewModel.CreativeLine1Color)));
            var singleLineLayout = new StackLayout { Children = { singleLine } };
            // InvertedBoolConverter flips the flag, so with IsMultiProductX false only this
            // single-line layout is visible, and with true only the multi-line layout below is
            // visible.
            singleLineLayout.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.IsMultiProductX), converter: new InvertedBoolConverter()));

            var multiLine1 = new Label();
            multiLine1.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.CreativeLine1)));
            multiLine1.SetBinding(Label.TextColorProperty, new Binding(nameof(CampaignViewModel.CreativeLine1Color)));

            var linkLabel = new Label { TextDecorations = TextDecorations.Underline };
            linkLabel.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.CreativeLine1Link)));
            linkLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(CampaignViewModel.CreativeLine1Color)));

            var multiLine2 = new Label();
            multiLine2.SetBinding(Label.TextProperty, new Binding(nameof(CampaignViewModel.CreativeLine2)));

            var multiLineLayout = new StackLayout { Children = { multiLine1, linkLabel, multiLine2 } };
            multiLineLayout.SetBinding(IsVisibleProperty, new Binding(nameof(CampaignViewModel.IsMultiProductX)));

            // The order of this children list is the top-to-bottom order on screen; the 10-unit
            // padding applies to all four sides.
            return new StackLayout
            {
                Padding = new Thickness(10),
                Children =
                {
                    nameLabel,
                    statusLabel,
                    durationLabel,
                    segmentLabel,
                    invitedLabel,
                    participantsLabel,
                    revenueLabel,
                    profitLabel,
                    creativeLabel,
                    creativeWebView,
                    creativeFrame,
                    bannerImage,
                    offerImage,
                    offerThumbnail,
                    singleLineLayout,
                    multiLineLayout
                }
            };
        }
    }
}
