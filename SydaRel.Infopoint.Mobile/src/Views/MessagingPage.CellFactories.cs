/*
 * Builds list cells for the messaging page: a deferred template for message items, and a text cell
 * showing a user's name above their mobile number.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views {
    public partial class MessagingPage : ContentPage {

        DataTemplate CreateMessagingTemplate() {
            // The method group is invoked each time the list needs a new cell, rather than once
            // here.
            return new DataTemplate(LoadDataTemplate);
        }

        static TextCell CreateUserCell() {
            TextCell cell = new TextCell();
            // nameof supplies only the property name, so the bindings resolve against whatever
            // BindingContext each cell receives at runtime.
            cell.SetBinding(TextCell.TextProperty, nameof(SelectUserViewModel.Name), BindingMode.Default);
            cell.SetBinding(TextCell.DetailProperty, nameof(SelectUserViewModel.MobileNumber), BindingMode.Default);
            return cell;
        }
    }
}
