/*
 * Builds, in code, the item template for the tablet reservation page's list of time slots. Each
 * item is a small rounded frame holding a label that shows the item's Time, with colours that
 * change with the item's Selected value and with the app's light or dark theme. Tapping a frame
 * sends the item to the CommandTimeSelected command of the nearest ancestor whose binding context
 * is a ReservationPageViewModel. Theme colours inside trigger setters come from running
 * AppThemeBindingExtension by hand through a small service provider that names the setter as its
 * target.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Reflection;
using Image = Xamarin.Forms.Image;
using Point = Xamarin.Forms.Point;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationPageTablet : ContentPage
    {
        private DataTemplate CreateReservationTimeTemplate()
        {
            // The factory runs for each item the list creates, so every item gets its own frame,
            // triggers and tap gesture.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    CornerRadius = 5f,
                    HasShadow = false,
                    WidthRequest = 50
                };
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
                frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.Black);

                // Fires when the bound item's Selected matches "True" and paints the frame medium
                // violet red.
                var frameSelectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                frameSelectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.MediumVioletRed
                });
                frame.Triggers.Add(frameSelectedTrigger);

                // The unselected colours (white, or black in dark theme) differ from the base
                // background set above, so the look changes once Selected reports false.
                var frameUnselectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                var frameUnselectedSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
                // A Setter cannot take SetAppThemeColor, so its value is built as a theme binding
                // through CreateThemeValue.
                frameUnselectedSetter.Value = CreateThemeValue(frameUnselectedSetter, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));
                frameUnselectedTrigger.Setters.Add(frameUnselectedSetter);
                frame.Triggers.Add(frameUnselectedTrigger);

                var tapGesture = new TapGestureRecognizer();
                // The frame's own binding context is the slot item, so the command is found by
                // walking up to the first ancestor whose binding context is a
                // ReservationPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandTimeSelected",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReservationPageViewModel))));
                // "." passes the whole slot item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var timeLabel = new Label
                {
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Shows the time with a two-digit 12-hour clock and an AM/PM designator.
                timeLabel.SetBinding(Label.TextProperty, new Binding("Time", stringFormat: "{0:hh:mm tt}"));
                timeLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

                var labelSelectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                // White text stays readable on the violet selected background.
                labelSelectedTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = Color.White
                });
                timeLabel.Triggers.Add(labelSelectedTrigger);

                var labelUnselectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                var labelUnselectedSetter = new Setter { Property = Label.TextColorProperty };
                labelUnselectedSetter.Value = CreateThemeValue(labelUnselectedSetter, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                labelUnselectedTrigger.Setters.Add(labelUnselectedSetter);
                timeLabel.Triggers.Add(labelUnselectedTrigger);

                frame.Content = timeLabel;
                return frame;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application-wide
        /// dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static BindingBase CreateThemeValue(Setter setter, Color light, Color dark)
        {
            var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
            // ProvideValue needs an IProvideValueTarget to know which object and property the
            // theme binding will be applied to.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new SetterValueTarget(setter));
        }

        /// <summary>
        /// A minimal service provider that gives the markup extension only the target setter.
        /// </summary>
        private sealed class SetterValueTarget : IServiceProvider, IProvideValueTarget
        {
            public SetterValueTarget(Setter setter)
            {
                TargetObject = setter;
            }

            public object TargetObject { get; }

            /// <summary>
            /// Reports the Setter.Value property, looked up by reflection, as the property being
            /// set.
            /// </summary>
            public object TargetProperty => typeof(Setter).GetRuntimeProperty("Value");

            public object GetService(Type serviceType)
            {
                // Any other requested service gets null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
