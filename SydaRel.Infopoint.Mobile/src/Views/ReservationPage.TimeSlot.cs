/*
 * Builds the item template for the reservation page's time-slot list. Each item becomes a rounded
 * frame holding a label with the slot's Time. Tapping it sends the item to the page view model's
 * CommandTimeSelected. Triggers on the item's Selected value switch the frame and label colors and
 * the label's weight.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class ReservationPage : ContentPage
	{
		/// <summary>
		/// Returns dark only when the app's requested theme is dark; a null Application.Current
		/// gives light.
		/// </summary>
		static Color ThemeColor(Color light, Color dark)
		{
			return Application.Current?.RequestedTheme == OSAppTheme.Dark ? dark : light;
		}
		DataTemplate LoadDataTemplate()
		{
			// The factory runs for every item view created, so each slot gets its own frame,
			// gesture and triggers.
			return new DataTemplate(() =>
			{
				Frame frameTime = new Frame()
				{
					BorderColor = Color.Gainsboro,
					CornerRadius = 5, HasShadow = false, WidthRequest = 50, Margin = 5, Padding = 5
				};
				frameTime.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
				TapGestureRecognizer tapTime = new TapGestureRecognizer();
				// Looks up the nearest ancestor whose binding context is a
				// ReservationPageViewModel, so the tap reaches the page's command instead of the
				// item.
				tapTime.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandTimeSelected",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReservationPageViewModel))));
				// "." passes the tapped item itself as the parameter.
				tapTime.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frameTime.GestureRecognizers.Add(tapTime);
				frameTime.Triggers.Add(new DataTrigger(typeof(Frame)){Binding = new Binding("Selected"), Value = "True", 
				Setters = { new Setter{ Property = Frame.BackgroundColorProperty, Value = Color.MediumVioletRed }, 
					new Setter{ Property = Frame.BorderColorProperty, Value = Color.MediumVioletRed } 
				}});
				// These unselected colors come from ThemeColor when the item view is built,
				// matching the theme at that moment.
				frameTime.Triggers.Add(new DataTrigger(typeof(Frame)){Binding = new Binding("Selected"), Value = "False", 
				Setters = { new Setter { Property = Frame.BackgroundColorProperty, Value = ThemeColor(Color.FromHex("#FFFFFF"), Color.FromHex("#000000")) }, 
					new Setter { Property = Frame.BorderColorProperty, Value = ThemeColor(Color.Gainsboro, Color.FromHex("#161b28")) } 
				}});
				// The indexer throws if the FontSize12 resource is missing.
				Label labelTime = new Label { FontSize = (double)Application.Current.Resources["FontSize12"], 
					HorizontalTextAlignment = TextAlignment.Center };
				// 12-hour format with designator: 14:05 shows as 02:05 PM.
				labelTime.SetBinding(Label.TextProperty, new Binding("Time", stringFormat: "{0:hh:mm tt}"));
				labelTime.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
				labelTime.VerticalTextAlignment = TextAlignment.Center;
				labelTime.Triggers.Add(new DataTrigger(typeof(Label)) {Binding = new Binding("Selected"), Value = "True", 
				Setters = {new Setter{Property = Label.TextColorProperty, Value = Color.White}, 
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold}} });
				labelTime.Triggers.Add(new DataTrigger(typeof(Label)) {Binding = new Binding("Selected"), Value = "False", 
				Setters = {new Setter{Property = Label.TextColorProperty, Value = ThemeColor(Color.FromHex("#000000"), Color.FromHex("#FFFFFF"))}, 
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None}} });
				frameTime.Content = labelTime;
				return frameTime;
			});
		}
	}
}
