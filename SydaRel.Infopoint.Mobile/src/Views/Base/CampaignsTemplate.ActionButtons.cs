/*
 * Builds the per-item view for the campaigns list: an outer frame holding a vertical stack of four
 * bordered text buttons for ending, editing, deleting and approving a campaign. Each button is
 * shown or hidden by a flag on the item's view model. A tap runs the matching command on the
 * page-level CampaignsPageViewModel and passes the item's CampaignViewModel as the parameter. The
 * four buttons are built identically, differing only in the flag, command and text key.
 */
using System.Collections.Generic;

using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class CampaignsTemplate : ContentView
    {

        /// <summary>
        /// Load foreach item in Items List
        /// </summary>
        internal object LoadDataTemplate()
        {
            // The fixed WidthRequest of 75 gives every button the same width whatever its
            // translated text, so the stacked buttons line up as a column.
            var endFrame = new Frame() { Margin = new Thickness(0), Padding = new Thickness(5), BackgroundColor = Color.Transparent, BorderColor = Color.Gray, CornerRadius = 5, HasShadow = false, WidthRequest = 75 };
            // A plain path with no source resolves against the inherited BindingContext, so this
            // relies on the item's CampaignViewModel flowing down from the list; when CanEnd is
            // false the frame is hidden and the StackLayout gives it no space.
            endFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(CampaignViewModel.CanEnd));
            var endTap = new TapGestureRecognizer();
            // The command lives on the page view model rather than on the item, so the binding
            // walks up the visual tree to the first ancestor whose BindingContext is a
            // CampaignsPageViewModel; it has no value until the frame is attached under such an
            // ancestor.
            endTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CampaignsPageViewModel.CommandEnd), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
            // Path "." binds to the source itself, so the parameter is the item's
            // CampaignViewModel and the shared page command knows which campaign was tapped.
            endTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignViewModel))));
            endFrame.GestureRecognizers.Add(endTap);
            // The translation is resolved once here with a null service provider and assigned as a
            // plain string, not a binding, so the text does not follow later changes until the
            // template is built again.
            var endLabel = new Label() { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, Text = (string)((IMarkupExtension)new TranslateExtension() { Text = "StringEnd" }).ProvideValue(null) };
            // Black text in the light theme and white in the dark theme keep the label readable on
            // the frame's transparent background.
            endLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            endFrame.Content = endLabel;

            // Same structure as the End button; only the visibility flag, the page command and the
            // text key differ.
            var editFrame = new Frame() { Margin = new Thickness(0), Padding = new Thickness(5), BackgroundColor = Color.Transparent, BorderColor = Color.Gray, CornerRadius = 5, HasShadow = false, WidthRequest = 75 };
            editFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(CampaignViewModel.CanEdit));
            var editTap = new TapGestureRecognizer();
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CampaignsPageViewModel.CommandEdit), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignViewModel))));
            editFrame.GestureRecognizers.Add(editTap);
            var editLabel = new Label() { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, Text = (string)((IMarkupExtension)new TranslateExtension() { Text = "StringEdit" }).ProvideValue(null) };
            editLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            editFrame.Content = editLabel;

            // Same structure again, driven by CanDelete and CommandDelete.
            var deleteFrame = new Frame() { Margin = new Thickness(0), Padding = new Thickness(5), BackgroundColor = Color.Transparent, BorderColor = Color.Gray, CornerRadius = 5, HasShadow = false, WidthRequest = 75 };
            deleteFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(CampaignViewModel.CanDelete));
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CampaignsPageViewModel.CommandDelete), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignViewModel))));
            deleteFrame.GestureRecognizers.Add(deleteTap);
            var deleteLabel = new Label() { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, Text = (string)((IMarkupExtension)new TranslateExtension() { Text = "StringDelete" }).ProvideValue(null) };
            deleteLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            deleteFrame.Content = deleteLabel;

            // Same structure again, driven by CanApprove and CommandApprove.
            var approveFrame = new Frame() { Margin = new Thickness(0), Padding = new Thickness(5), BackgroundColor = Color.Transparent, BorderColor = Color.Gray, CornerRadius = 5, HasShadow = false, WidthRequest = 75 };
            approveFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(CampaignViewModel.CanApprove));
            var approveTap = new TapGestureRecognizer();
            approveTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CampaignsPageViewModel.CommandApprove), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
            approveTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignViewModel))));
            approveFrame.GestureRecognizers.Add(approveTap);
            var approveLabel = new Label() { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, Text = (string)((IMarkupExtension)new TranslateExtension() { Text = "StringApprove" }).ProvideValue(null) };
            approveLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            approveFrame.Content = approveLabel;

            // The outer margin of 0 horizontally and 5 vertically leaves 10 units between
            // neighbouring items. Hidden buttons are skipped by the stack, so with only Edit and
            // Approve visible the column holds two buttons with a gap of 10 between them.
            return new Frame()
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(10),
                BackgroundColor = Color.Transparent,
                Content = new StackLayout()
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { endFrame, editFrame, deleteFrame, approveFrame }
                }
            };
        }
    }
}
