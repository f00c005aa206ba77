/*
 * Builds the list cell for a visit: a rounded frame coloured by app theme, holding a
 * CustomerVisitTemplate and wrapped in a side context menu whose items come from
 * LoadVisitContextMenu. Tapping the frame runs CommandSelected on the page's view model, passing
 * the cell's own item. The frame's width tracks the VisitsView width through a converter looked up
 * with FindResource.
 */
using System;

using ContextMenu;
using ContextMenu.Views;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Views.Base;
using SydaRel.Infopoint.Mobile.Views.Controls;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage : ContentPage
    {
        private ViewCell CreateVisitCell()
        {
            var cell = new ViewCell();
            var menu = new SideContextMenuView();
            menu.SetValue(BaseContextMenuView.IsAutoCloseEnabledProperty, true);

            var frame = new Frame
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(10),
                CornerRadius = 10f
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
            frame.SetBinding(VisualElement.WidthRequestProperty, new Binding
            {
                Source = VisitsView,
                Path = "Width",
                Converter = (IValueConverter)FindResource("MenuFitWidthConverter"),
                ConverterParameter = "20"
            });

            var tap = new TapGestureRecognizer();
            // The cell's own binding context is the visit item, so the command is found by walking
            // up to the ancestor whose binding context is a VisitsPageViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
            {
                Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(VisitsPageViewModel)),
                Path = "CommandSelected"
            });
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            frame.Content = new CustomerVisitTemplate();
            menu.SetValue(BaseContextMenuView.ViewProperty, frame);
            menu.SetValue(BaseContextMenuView.ContextTemplateProperty, new DataTemplate(LoadVisitContextMenu));

            cell.View = menu;
            return cell;
        }

        private object FindResource(string key)
        {
            // Page resources win over application resources with the same key; null is returned
            // when neither holds it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
