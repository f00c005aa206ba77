/*
 * Builds the visits page's context menu of tappable visit actions in code rather than XAML.
 * LoadVisitContextMenu stacks one small tile per action, each made by CreateActionFrame, inside an
 * outer frame colored from a theme resource. Most tiles show or hide through bindings against the
 * binding context they inherit. Each tile's tap runs a command found on the nearest ancestor
 * VisitsPageViewModel and passes the enclosing CustomerVisitViewModel as the parameter. Labels
 * come from Translate, except the Status label, which is a literal.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage : ContentPage
    {
        private object LoadVisitContextMenu()
        {
            // Looks in the page's own resources first and falls back to the application's
            // dictionary, so a page-level entry overrides an app-wide one with the same key.
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out object value))
                    return value;
                return Application.Current.Resources[key];
            }

            StackLayout stackLayout = new StackLayout
            {
                Margin = new Thickness(0d),
                Padding = new Thickness(0d),
                Spacing = 5d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Visibility paths such as ShowStatusButton have no explicit source, so they resolve
            // against the tile's inherited binding context, not the ancestor view models used for
            // the commands.
            Frame statusFrame = CreateActionFrame("CommandStatus", "Status");
            statusFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowStatusButton"));
            stackLayout.Children.Add(statusFrame);

            Frame receiptFrame = CreateActionFrame("CommandReceipt", Translate("StringReceipt"));
            // Receipt has no visibility binding, so this tile is always shown.
            stackLayout.Children.Add(receiptFrame);

            Frame invoiceFrame = CreateActionFrame("CommandInvoice", Translate("StringInvoice"));
            // Invoice and Void both read CanVoid, Invoice through the InvertBoolConverter resource
            // and Void directly, so one flag drives both tiles.
            invoiceFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanVoid", converter: (IValueConverter)FindResource("InvertBoolConverter")));
            stackLayout.Children.Add(invoiceFrame);

            Frame refundFrame = CreateActionFrame("CommandRefund", Translate("StringRefund"));
            refundFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanRefund"));
            stackLayout.Children.Add(refundFrame);

            Frame voidFrame = CreateActionFrame("CommandVoid", Translate("StringVoid"));
            voidFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanVoid"));
            stackLayout.Children.Add(voidFrame);

            Frame resendFrame = CreateActionFrame("CommandResend", Translate("StringResendInvoice"));
            resendFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowResend"));
            stackLayout.Children.Add(resendFrame);

            Frame payLaterFrame = CreateActionFrame("CommandPayLater", Translate("StringPayLater"));
            payLaterFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanPayLater"));
            stackLayout.Children.Add(payLaterFrame);

            Frame frame = new Frame
            {
                Margin = new Thickness(0d, 5d),
                Padding = new Thickness(10d),
                BackgroundColor = (Color)FindResource("ThemeIconColor"),
                BorderColor = Color.Transparent,
                Content = stackLayout
            };
            return frame;
        }

        private static Frame CreateActionFrame(string commandPath, string text)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // FindAncestorBindingContext walks up the visual tree to the first element whose
            // BindingContext is a VisitsPageViewModel, and the command path is read there.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(commandPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(VisitsPageViewModel))));
            // The "." path passes the whole CustomerVisitViewModel, so one page-level command can
            // tell which visit was tapped.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerVisitViewModel))));

            Label label = new Label
            {
                FontSize = 12d,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = Color.Black
            };

            Frame frame = new Frame
            {
                Margin = new Thickness(0d),
                Padding = new Thickness(5d),
                BackgroundColor = Color.White,
                BorderColor = Color.Transparent,
                CornerRadius = 5f,
                HasShadow = false,
                WidthRequest = 75d,
                Content = label
            };
            // The recognizer sits on the frame rather than the label, so a tap anywhere in the
            // 75-wide padded tile fires the command.
            frame.GestureRecognizers.Add(tapGestureRecognizer);
            return frame;
        }

        private static string Translate(string key)
        {
            TranslateExtension translateExtension = new TranslateExtension();
            translateExtension.Text = key;
            // The markup extension is invoked directly with no service provider, and its result is
            // used as a plain string, so the text is fixed when the menu is built.
            return (string)((Xamarin.Forms.Xaml.IMarkupExtension)translateExtension).ProvideValue(null);
        }
    }
}
