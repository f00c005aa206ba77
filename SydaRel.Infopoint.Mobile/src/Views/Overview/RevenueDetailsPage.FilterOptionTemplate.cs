/*
 * Builds the control template for a filter option inside the revenue details popup: a rounded,
 * shadowless frame around a fixed-width grid that hosts the option's own content. A visual state
 * group on the frame swaps its background between one fixed colour when checked and a light/dark
 * theme colour when unchecked. The theme colour is produced in code by calling the theme markup
 * extension with a small service provider that reports the setter as its target.
 */
using System;
using Prism.AppModel;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
    public partial class RevenueDetailsPage : PopupPage
    {
        private void __InitComponentRuntime()
        {
            // Populates this page instance from its compiled XAML resource, located by the page
            // type.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SydaRel.Infopoint.Mobile.Views.Overview.RevenueDetailsPage));
        }

        private static ControlTemplate CreateFilterOptionTemplate()
        {
            // The factory runs for each templated control, so every option gets its own frame,
            // state group and setters.
            return new ControlTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(1),
                    CornerRadius = 15,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    HasShadow = false
                };

                // These group and state names must match the names the templated control switches
                // to, or neither background is applied.
                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };

                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.FromHex("#ffedfe")
                });
                checkedStates.States.Add(checkedState);

                var uncheckedState = new VisualState { Name = "Unchecked" };
                var uncheckedSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
                var themeColor = new AppThemeBindingExtension
                {
                    Light = Color.FromHex("#f4f4f4"),
                    Dark = Color.FromHex("#000000")
                };
                // Asking for a binding keeps the unchecked background following theme changes
                // instead of freezing one colour.
                uncheckedSetter.Value = ((IMarkupExtension<BindingBase>)themeColor).ProvideValue(new SetterValueTarget(uncheckedSetter));
                uncheckedState.Setters.Add(uncheckedSetter);
                checkedStates.States.Add(uncheckedState);

                VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

                var grid = new Grid
                {
                    Margin = new Thickness(4),
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The presenter shows the templated control's own content.
                grid.Children.Add(new ContentPresenter());

                frame.Content = grid;
                return frame;
            });
        }

        private sealed class SetterValueTarget : IServiceProvider, IProvideValueTarget
        {
            public SetterValueTarget(Setter setter)
            {
                TargetObject = setter;
            }

            public object TargetObject { get; }

            public object TargetProperty => typeof(Setter).GetProperty(nameof(Setter.Value));

            public object GetService(Type serviceType)
            {
                // Other service requests get null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
