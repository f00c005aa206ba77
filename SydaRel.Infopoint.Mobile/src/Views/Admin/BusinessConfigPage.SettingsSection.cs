/*
 * Builds, entirely in code, the admin page's settings section: payment and fee options, account
 * flags, trial and subscription dates, app modules and the branch limit. Each control is bound by
 * property name only, with no explicit source, so every binding resolves at runtime against the
 * BindingContext the section inherits from the page. If that context lacks a named property, the
 * control simply stays unbound. Action buttons bind to view-model commands, so the section only
 * gathers values and the commands act on them.
 */
using System.Net.NetworkInformation;

using Acr.UserDialogs;
using DevExpress.XamarinForms.Scheduler;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Admin;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin {
  public partial class BusinessConfigPage : ContentPage {

    private View CreateBusinessSettingsSection() {
      var paymentMethodPicker = new Picker();
      paymentMethodPicker.SetBinding(Picker.ItemsSourceProperty, nameof(BusinessConfigPageViewModel.PaymentMethods));
      paymentMethodPicker.SetBinding(Picker.SelectedItemProperty, nameof(BusinessConfigPageViewModel.SelectedPaymentMethod));

      var selectedFeeTypeLabel = new Label();
      selectedFeeTypeLabel.SetBinding(Label.TextProperty, nameof(BusinessConfigPageViewModel.SelectedFeeType));

      // The three fee-type buttons get no GroupName and share one parent layout, which is what
      // makes them mutually exclusive. Each still binds to its own flag rather than to one shared
      // value.
      var feeTypeFixedRadio = new RadioButton { Content = "Fixed" };
      feeTypeFixedRadio.SetBinding(RadioButton.IsCheckedProperty, nameof(BusinessConfigPageViewModel.FeeTypeFixed));

      var feeTypeFreeRadio = new RadioButton { Content = "Free" };
      feeTypeFreeRadio.SetBinding(RadioButton.IsCheckedProperty, nameof(BusinessConfigPageViewModel.FeeTypeFree));

      var feeTypePercentRadio = new RadioButton { Content = "Percent" };
      feeTypePercentRadio.SetBinding(RadioButton.IsCheckedProperty, nameof(BusinessConfigPageViewModel.FeeTypePercent));

      // A numeric keyboard only changes the on-screen keys; the text can still hold any
      // characters. The string-to-property conversion happens in the binding.
      var feeValueEntry = new Entry { Keyboard = Keyboard.Numeric };
      feeValueEntry.SetBinding(Entry.TextProperty, nameof(BusinessConfigPageViewModel.FeeValue));

      var feeConstantEntry = new Entry { Keyboard = Keyboard.Numeric };
      feeConstantEntry.SetBinding(Entry.TextProperty, nameof(BusinessConfigPageViewModel.FeeConstant));

      var feesPaidByCustomerSwitch = new Switch();
      feesPaidByCustomerSwitch.SetBinding(Switch.IsToggledProperty, nameof(BusinessConfigPageViewModel.FeesPaidByCustomer));

      var liveSwitch = new Switch();
      liveSwitch.SetBinding(Switch.IsToggledProperty, nameof(BusinessConfigPageViewModel.Live));

      var lockedSwitch = new Switch();
      lockedSwitch.SetBinding(Switch.IsToggledProperty, nameof(BusinessConfigPageViewModel.Locked));

      var loyaltySwitch = new Switch();
      loyaltySwitch.SetBinding(Switch.IsToggledProperty, nameof(BusinessConfigPageViewModel.Loyalty));

      var updatePaymentMethodButton = new Button { Text = "Update" };
      updatePaymentMethodButton.SetBinding(Button.CommandProperty, nameof(BusinessConfigPageViewModel.CommandUpdatePaymentMethod));

      var trialStartPicker = new DatePicker();
      trialStartPicker.SetBinding(DatePicker.DateProperty, nameof(BusinessConfigPageViewModel.TrialStart));

      var trialEndPicker = new DatePicker();
      trialEndPicker.SetBinding(DatePicker.DateProperty, nameof(BusinessConfigPageViewModel.TrialEnd));
      // The end date's lower limit follows TrialStart. If TrialStart moves past the current end,
      // say start 10th and end 5th, the picker raises its date to the 10th.
      trialEndPicker.SetBinding(DatePicker.MinimumDateProperty, nameof(BusinessConfigPageViewModel.TrialStart));

      var extendTrialButton = new Button { Text = "Extend" };
      extendTrialButton.SetBinding(Button.CommandProperty, nameof(BusinessConfigPageViewModel.CommandExtendTrialPeriod));

      var subscriptionStartPicker = new DatePicker();
      subscriptionStartPicker.SetBinding(DatePicker.DateProperty, nameof(BusinessConfigPageViewModel.SubscriptionStart));
      // Subscription start is limited by the trial start, not the trial end, so it can fall inside
      // the trial period.
      subscriptionStartPicker.SetBinding(DatePicker.MinimumDateProperty, nameof(BusinessConfigPageViewModel.TrialStart));

      var subscriptionEndPicker = new DatePicker();
      subscriptionEndPicker.SetBinding(DatePicker.DateProperty, nameof(BusinessConfigPageViewModel.SubscriptionEnd));
      // The subscription end cannot be picked earlier than CurrentDate, even when
      // SubscriptionStart is later.
      subscriptionEndPicker.SetBinding(DatePicker.MinimumDateProperty, nameof(BusinessConfigPageViewModel.CurrentDate));

      var changeSubscriptionButton = new Button { Text = "Change" };
      changeSubscriptionButton.SetBinding(Button.CommandProperty, nameof(BusinessConfigPageViewModel.CommandChangeSubscription));

      // No ItemTemplate is set, so each module is shown by its ToString text.
      var appModulesView = new CollectionView();
      appModulesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(BusinessConfigPageViewModel.AppModules));

      var updateAppModulesButton = new Button { Text = "Update" };
      updateAppModulesButton.SetBinding(Button.CommandProperty, nameof(BusinessConfigPageViewModel.CommandUpdateAppModules));

      // The branch limit arrives as entry text and is only applied when
      // CommandUpdateBranchSetupLimit runs.
      var maximumAllowedBranchesEntry = new Entry { Keyboard = Keyboard.Numeric };
      maximumAllowedBranchesEntry.SetBinding(Entry.TextProperty, nameof(BusinessConfigPageViewModel.MaximumAllowedBranches));

      var updateBranchSetupLimitButton = new Button { Text = "Update" };
      updateBranchSetupLimitButton.SetBinding(Button.CommandProperty, nameof(BusinessConfigPageViewModel.CommandUpdateBranchSetupLimit));

      // Children stack vertically in this order, so each Update, Extend or Change button sits
      // directly below the inputs it applies. None of the pickers, switches or entries carries its
      // own caption.
      return new StackLayout {
        Children = {
          paymentMethodPicker,
          selectedFeeTypeLabel,
          feeTypeFixedRadio,
          feeTypeFreeRadio,
          feeTypePercentRadio,
          feeValueEntry,
          feeConstantEntry,
          feesPaidByCustomerSwitch,
          liveSwitch,
          lockedSwitch,
          loyaltySwitch,
          updatePaymentMethodButton,
          trialStartPicker,
          trialEndPicker,
          extendTrialButton,
          subscriptionStartPicker,
          subscriptionEndPicker,
          changeSubscriptionButton,
          appModulesView,
          updateAppModulesButton,
          maximumAllowedBranchesEntry,
          updateBranchSetupLimitButton
        }
      };
    }
  }
}
