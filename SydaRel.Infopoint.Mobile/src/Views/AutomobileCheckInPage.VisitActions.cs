/*
 * Builds the page's keypad and visit action buttons in code, wiring each one to the view model
 * only through binding paths. Commands, enabled state and visibility all resolve against whatever
 * BindingContext the buttons inherit. CreateVisitActions stacks three horizontal button rows
 * vertically, and view model flags show, hide or enable each row or button.
 */
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Mobile.ViewModels;
using Polly;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class AutomobileCheckInPage : ContentPage
	{
		private static Button CreateKeypadButton(string key)
		{
			// The key doubles as CommandParameter, so one shared CommandKeypad receives which key
			// was pressed.
			var button = new Button { Text = key, CommandParameter = key };
			button.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandKeypad));
			return button;
		}

		private static Button CreateVisitActionButton(string commandPath)
		{
			var button = new Button();
			button.SetBinding(Button.CommandProperty, commandPath);
			// Every button made here stays disabled until IsDetailsFilled is true.
			button.SetBinding(VisualElement.IsEnabledProperty, nameof(AutomobileCheckInPageViewModel.IsDetailsFilled));
			return button;
		}

		private View CreateVisitActions()
		{
			var editActions = new StackLayout { Orientation = StackOrientation.Horizontal };
			editActions.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.IsVisitEdit));
			editActions.Children.Add(CreateVisitActionButton(nameof(AutomobileCheckInPageViewModel.CommandSaveVisit)));
			editActions.Children.Add(CreateVisitActionButton(nameof(AutomobileCheckInPageViewModel.CommandCheckout)));

			var jobActions = new StackLayout { Orientation = StackOrientation.Horizontal };
			jobActions.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.IsJobCompleted));
			// Built directly rather than through CreateVisitActionButton, so sharing the estimate
			// does not depend on IsDetailsFilled.
			var shareEstimate = new Button();
			shareEstimate.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.IsJobCompleted));
			shareEstimate.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandShareEstimate));
			jobActions.Children.Add(CreateVisitActionButton(nameof(AutomobileCheckInPageViewModel.CommandShowJobCard)));
			jobActions.Children.Add(shareEstimate);

			// This row has no visibility binding, so it shows regardless of IsVisitEdit or
			// IsJobCompleted.
			var visitActions = new StackLayout { Orientation = StackOrientation.Horizontal };
			visitActions.Children.Add(CreateVisitActionButton(nameof(AutomobileCheckInPageViewModel.CommandSaveVisit)));
			visitActions.Children.Add(CreateVisitActionButton(nameof(AutomobileCheckInPageViewModel.CommandCheckout)));

			var actions = new StackLayout();
			actions.Children.Add(editActions);
			actions.Children.Add(jobActions);
			actions.Children.Add(visitActions);
			return actions;
		}
	}
}
