/*
 * Builds the view for one customer-group row in the service setup list: a ViewCell holding a
 * two-column grid with the group name and an icon marked as selected. Tapping the row runs the
 * page view model's group-selection command, passing the row's own item. Static resources used
 * while building are looked up first in parentValues and then in the application's resources.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ServiceSetupPage
    {
        private sealed partial class GroupRowTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid();
                grid.Padding = new Thickness(10, 5);
                grid.AutomationId = "ServiceSetup_SelectGroup";

                var tapGesture = new TapGestureRecognizer();
                // The cell's own binding context is the group item, so the command is taken from
                // the nearest ancestor whose binding context is a ServiceSetupPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandSelectGroup",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceSetupPageViewModel))));
                // The path "." passes the row's whole binding context, the group item, as the
                // command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var nameLabel = new Label();
                // The cast throws if the resource found is not a double, and FindStaticResource
                // throws if the key is missing.
                nameLabel.FontSize = (double)FindStaticResource("FontSize14");
                nameLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                nameLabel.LineBreakMode = LineBreakMode.WordWrap;
                nameLabel.SetBinding(Label.TextProperty, nameof(CustomerGroupViewModel.Name));
                // Black text under the light theme, white under the dark theme.
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                grid.Children.Add(nameLabel);

                var selectedLabel = new Label();
                // Column 1 has Auto width, so the icon takes only its own width and the name fills
                // the Star column.
                Grid.SetColumn(selectedLabel, 1);
                selectedLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                selectedLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                selectedLabel.HorizontalOptions = LayoutOptions.End;
                // The icon shows only while Selected is true.
                selectedLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerGroupViewModel.Selected));
                selectedLabel.Text = "\uF120";
                selectedLabel.TextColor = Color.LimeGreen;
                selectedLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(selectedLabel);

                cell.View = grid;

                return cell;
            }

            private object FindStaticResource(string key)
            {
                // Entries are checked in order and the first VisualElement holding the key wins.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Application resources are the fallback and are skipped when Application.Current
                // is null.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
