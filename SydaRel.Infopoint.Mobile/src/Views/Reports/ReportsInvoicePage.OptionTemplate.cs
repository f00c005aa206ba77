/*
 * Builds, in code, a shared control template for option controls on the reports invoice page. It
 * produces a rounded, shadowless frame around a grid that shows the control's content. The frame's
 * background is a fixed color in the "Checked" state and a light/dark theme color in "Unchecked".
 * The theme color comes from a markup extension evaluated outside XAML, so a small service
 * provider names the setter as its target.
 */
using SydaRel.Infopoint.Mobile.Views.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	public partial class ReportsInvoicePage : ContentPage
	{
		/// <summary>
		/// The template is shared, and it calls the factory each time it is applied to a control.
		/// </summary>
		private static readonly ControlTemplate OptionTemplate = new ControlTemplate(CreateOptionFrame);

		private static object CreateOptionFrame()
		{
			var checkedSetter = new Setter
			{
				Property = VisualElement.BackgroundColorProperty,
				Value = Color.FromHex("#ffedfe")
			};
			var checkedState = new VisualState { Name = "Checked" };
			checkedState.Setters.Add(checkedSetter);

			var uncheckedSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
			var themeBackground = new AppThemeBindingExtension
			{
				Light = Color.FromHex("#f4f4f4"),
				Dark = Color.FromHex("#000000")
			};
			// ProvideValue gets its target through the service provider, so the returned theme
			// binding is tied to this setter's Value.
			uncheckedSetter.Value = ((IMarkupExtension<BindingBase>)themeBackground).ProvideValue(new SetterValueTarget(uncheckedSetter));
			var uncheckedState = new VisualState { Name = "Unchecked" };
			uncheckedState.Setters.Add(uncheckedSetter);

			var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
			checkedStates.States.Add(checkedState);
			checkedStates.States.Add(uncheckedState);

			var frame = new Frame
			{
				Padding = new Thickness(1),
				CornerRadius = 15f,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				HasShadow = false
			};
			// The state names must match those the templated control enters.
			VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

			var grid = new Grid
			{
				Margin = new Thickness(4),
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			// The ContentPresenter shows the templated control's own content inside the 100-wide
			// grid.
			grid.Children.Add(new ContentPresenter());

			frame.Content = grid;
			return frame;
		}

		private sealed class SetterValueTarget : IServiceProvider, IProvideValueTarget
		{
			public SetterValueTarget(Setter setter)
			{
				TargetObject = setter;
			}

			public object TargetObject { get; }

			public object TargetProperty => typeof(Setter).GetRuntimeProperty(nameof(Setter.Value));

			public object GetService(Type serviceType)
			{
				// Only the target service is offered, and any other request gets null.
				return serviceType == typeof(IProvideValueTarget) ? this : null;
			}
		}
	}
}
