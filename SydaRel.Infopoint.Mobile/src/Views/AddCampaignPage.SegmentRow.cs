/*
 * Builds, in code, the row template for a list of segments: a 30-high grid with a fixed 30-wide
 * checkbox column and a text area showing the name and a bracketed count side by side. Bindings
 * give only property names, so they resolve against each row's BindingContext item.
 */
using System;
using System.Linq;

using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Campaigns;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCampaignPage : ContentPage
    {
        private static DataTemplate CreateSegmentTemplate()
        {
            // The factory overload builds a fresh view tree for each row, so rows never share
            // controls.
            return new DataTemplate(CreateSegmentView);
        }

        private static object CreateSegmentView()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                HeightRequest = 30
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            // Star-sized by default, so the text area takes the remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var selectedCheckBox = new CheckBox();
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SegmentViewModel.Selected));
            // No column is set, so the checkbox sits in column 0.
            grid.Children.Add(selectedCheckBox);

            var textGrid = new Grid();
            Grid.SetColumn(textGrid, 1);
            // Two auto columns put the count right after the name, not at the right edge.
            textGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            textGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(SegmentViewModel.Name));
            // Black text on the light theme, white on the dark one.
            nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            textGrid.Children.Add(nameLabel);

            var countLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(countLabel, 1);
            // N0 adds group separators and drops decimals, e.g. 12345 shows as [12,345] in an
            // English culture.
            countLabel.SetBinding(Label.TextProperty, nameof(SegmentViewModel.Count), stringFormat: "[{0:N0}]");
            countLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            textGrid.Children.Add(countLabel);

            grid.Children.Add(textGrid);

            return grid;
        }
    }
}
