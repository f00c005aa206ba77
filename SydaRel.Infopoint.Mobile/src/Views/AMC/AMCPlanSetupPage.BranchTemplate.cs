/*
 * Builds in code the item template for choosing branches on the AMC plan setup page. Each item is
 * a rounded, shadowed frame holding the branch name, and tapping it passes the item to the page
 * view model's toggle command. Data triggers on the item's Selected value switch the colors and
 * font weight. Unselected colors follow the light or dark app theme, while the selected background
 * comes from a resource. A small service provider lets an app-theme binding be built outside XAML
 * so it can serve as a setter value.
 */
using System;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanSetupPage : ContentPage
    {
        private DataTemplate CreateBranchSelectionTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The template's own binding context is the branch item, so the command is found
                // by walking up to the nearest AMCPlanSetupPageViewModel context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandToggleBranchSelection",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanSetupPageViewModel))));
                // The "." path makes the tapped BranchSelection item itself the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BranchSelection))));

                var frame = new Frame
                {
                    Padding = new Thickness(5),
                    HasShadow = true,
                    CornerRadius = 5
                };
                frame.GestureRecognizers.Add(tapGesture);

                // Only the values true and false have triggers, so if Selected is neither, the
                // frame keeps its default background.
                var unselectedFrameTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("Selected"), Value = false };
                unselectedFrameTrigger.Setters.Add(CreateThemeSetter(VisualElement.BackgroundColorProperty, Color.FromHex("#f4f4f4"), Color.FromHex("#1e2332")));
                frame.Triggers.Add(unselectedFrameTrigger);

                var selectedFrameTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("Selected"), Value = true };
                // The resource is looked up each time an item is created, and the value is null
                // when the key is found nowhere.
                selectedFrameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("ThemeColor") });
                frame.Triggers.Add(selectedFrameTrigger);

                var branchLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 16
                };
                branchLabel.SetBinding(Label.TextProperty, new Binding("BranchName"));

                var unselectedLabelTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Selected"), Value = false };
                unselectedLabelTrigger.Setters.Add(CreateThemeSetter(Label.TextColorProperty, Color.Black, Color.White));
                unselectedLabelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
                branchLabel.Triggers.Add(unselectedLabelTrigger);

                var selectedLabelTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Selected"), Value = true };
                selectedLabelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
                selectedLabelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                branchLabel.Triggers.Add(selectedLabelTrigger);

                frame.Content = branchLabel;
                return frame;
            });
        }

        /// <summary>
        /// Checks the page's resources first and then the application's, returning null when
        /// neither holds the key or no application exists.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static Setter CreateThemeSetter(BindableProperty property, Color light, Color dark)
        {
            var setter = new Setter { Property = property };
            var themeBinding = new AppThemeBindingExtension { Light = light, Dark = dark };
            // ProvideValue needs an IProvideValueTarget. The provider names this setter and its
            // Value property as the target, so the extension returns a binding the setter can
            // hold.
            setter.Value = ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(new SetterTargetProvider(setter));
            return setter;
        }

        private sealed class SetterTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public SetterTargetProvider(Setter setter)
            {
                TargetObject = setter;
            }

            public object TargetObject { get; }

            /// <summary>
            /// Gives the reflected PropertyInfo for Setter.Value rather than a BindableProperty.
            /// </summary>
            public object TargetProperty => typeof(Setter).GetProperty(nameof(Setter.Value));

            public object GetService(Type serviceType)
            {
                // Any other requested service gets null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
