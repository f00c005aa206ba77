/*
 * Builds, in code, the list cell for each customer: a ViewCell holding a side context menu whose
 * main view is a themed Frame around a CustomerTemplate. Tapping the frame runs the nearest
 * CustomersPageViewModel's check-out command, and the menu's context template is loaded later by a
 * nested loader that gets this cell's ancestor values and the root.
 */
using System.Linq;
using ContextMenu;
using ContextMenu.Views;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
	public partial class CustomersTemplate : ContentView
	{
		private sealed partial class CustomerCellLoader
		{
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				// Gives each cell its own name scope, apart from the root's.
				NameScope.SetNameScope(cell, new NameScope());

				var contextMenu = new SideContextMenuView();
				contextMenu.SetValue(BaseContextMenuView.IsAutoCloseEnabledProperty, true);

				var frame = new Frame
				{
					Margin = new Thickness(10d, 5d),
					Padding = new Thickness(0d, 0d, 0d, 0d),
					CornerRadius = 4f,
					HasShadow = false
				};
				frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

				object converter;
				// Looks in the root's resources first, then falls back to the application's; the
				// indexer throws if the key is in neither.
				if (!root.Resources.TryGetValue("MenuFitWidthConverter", out converter))
					converter = Application.Current.Resources["MenuFitWidthConverter"];
				frame.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width",
					converter: (IValueConverter)converter,
					converterParameter: "20",
					source: root.FindByName("CustomersView")));

				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandCheckOut",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomersPageViewModel))));
				// "." passes the cell's binding context, the customer item itself, as the command
				// parameter.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tapGestureRecognizer);

				frame.Content = new CustomerTemplate();
				contextMenu.SetValue(BaseContextMenuView.ViewProperty, frame);

				var contextTemplate = new DataTemplate();
				// The new template, menu and cell go before the inherited parent values, so the
				// nearest ancestors come first.
				var contextMenuLoader = new ContextMenuLoader
				{
					parentValues = new object[] { contextTemplate, contextMenu, cell }.Concat(parentValues).ToArray(),
					root = root
				};
				((IDataTemplate)contextTemplate).LoadTemplate = contextMenuLoader.LoadDataTemplate;
				contextMenu.SetValue(BaseContextMenuView.ContextTemplateProperty, contextTemplate);

				cell.View = contextMenu;
				return cell;
			}

			internal sealed partial class ContextMenuLoader
			{
				/// <summary>
				/// Ancestor objects, nearest first, handed down from the enclosing loader.
				/// </summary>
				internal object[] parentValues;
				internal CustomersTemplate root;
			}
		}
	}
}
