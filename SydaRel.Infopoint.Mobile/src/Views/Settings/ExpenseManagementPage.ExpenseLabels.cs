/*
 * Builds in code the item template for a list of expenses: each item is a vertical stack of four
 * labels bound to the expense's date, category, description and amount, and tapping it runs the
 * page view model's edit command for that expense.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.Views.Settings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ExpenseManagementPage : ContentPage
{
    private static DataTemplate CreateExpenseTemplate()
    {
        // The factory lambda runs each time the template creates an item view, so every item gets
        // its own labels and tap recognizer.
        return new DataTemplate(() =>
        {
            var dateLabel = new Label();
            dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(Expense.ExpenseDateUtc)));

            var categoryLabel = new Label();
            categoryLabel.SetBinding(Label.TextProperty, new Binding(nameof(Expense.Category)));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(Expense.Description)));

            var amountLabel = new Label();
            amountLabel.SetBinding(Label.TextProperty, new Binding(nameof(Expense.Amount)));

            var tap = new TapGestureRecognizer();
            // The item's binding context is the expense, so the command is looked up on the
            // nearest ancestor whose binding context is an ExpenseManagementPageViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandEditExpense",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ExpenseManagementPageViewModel))));
            // "." passes the whole bound expense as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var layout = new StackLayout
            {
                Children = { dateLabel, categoryLabel, descriptionLabel, amountLabel }
            };
            // Attaching the tap to the stack makes a tap anywhere in the item trigger the edit.
            layout.GestureRecognizers.Add(tap);
            return layout;
        });
    }
}
