/*
 * Each bound property of the automobile check-in view model gets a group of static helpers: a
 * getter that returns the value paired with a flag, a setter that writes a value back, and a
 * source method that returns the view model itself. The getter's flag tells "no view model"
 * (false, with a defaulted value) apart from a real value, even when that real value is null, zero
 * or false. Setters do nothing when the view model is null, so a write before a binding context
 * exists is dropped. Groups with numeric suffixes read or write the same property as an earlier
 * group, so one property can back several bindings. The helpers keep no state; the only object
 * they share is the view model passed in.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[Xamarin.Forms.Xaml.XamlFilePath("Views\\CheckIn\\AutomobileCheckInPage.xaml")]
	public partial class AutomobileCheckInPage : ContentPage
	{
		/// <summary>
		/// Returns (VehicleColor, true) when a view model is given and (null, false) when it is
		/// null. Because of the flag, a view model whose colour is still null gives (null, true),
		/// which differs from the no-view-model case.
		/// </summary>
		private static (string, bool) GetVehicleColor(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.VehicleColor, true); }
		/// <summary>
		/// A null view model makes this a no-op, so nothing is thrown and the value is lost.
		/// Otherwise the string is assigned as given, including null or empty text.
		/// </summary>
		private static void SetVehicleColor(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.VehicleColor = b; }
		/// <summary>
		/// Returns the view model unchanged as the object to observe for this binding. It is null
		/// when the view model is null.
		/// </summary>
		private static object VehicleColorSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// For a bool, the defaulted result on a null view model is (false, false). This keeps "not
		/// mandatory" (false, true) distinct from "no view model yet".
		/// </summary>
		private static (bool, bool) GetIsOdometerMandatory(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((bool, bool)); return (c.IsOdometerMandatory, true); }
		/// <summary>
		/// Writes the mandatory flag back only when a view model exists. A null view model ignores
		/// the call.
		/// </summary>
		private static void SetIsOdometerMandatory(AutomobileCheckInPageViewModel a, bool b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.IsOdometerMandatory = b; }
		private static object IsOdometerMandatorySource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// KmDriven is held as a string, so any text reaches the view model without numeric parsing
		/// here. A null view model yields (null, false).
		/// </summary>
		private static (string, bool) GetKmDriven(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.KmDriven, true); }
		/// <summary>
		/// Stores the raw text, such as "12500" or an empty string, on the view model. A null view
		/// model ignores the write.
		/// </summary>
		private static void SetKmDriven(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.KmDriven = b; }
		private static object KmDrivenSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Follows the same pattern as KmDriven but reads KmDrivenOut. With a view model whose
		/// KmDrivenOut is "13000", the result is ("13000", true).
		/// </summary>
		private static (string, bool) GetKmDrivenOut(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.KmDrivenOut, true); }
		private static void SetKmDrivenOut(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.KmDrivenOut = b; }
		private static object KmDrivenOutSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Returns the FuelTypes list reference itself, so later changes made inside that list are
		/// seen through the same reference. A null view model gives (null, false).
		/// </summary>
		private static (System.Collections.Generic.List<string>, bool) GetFuelTypes(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((System.Collections.Generic.List<string>, bool)); return (c.FuelTypes, true); }
		/// <summary>
		/// Replaces the whole FuelTypes list on the view model rather than editing its contents. A
		/// null view model ignores the call.
		/// </summary>
		private static void SetFuelTypes(AutomobileCheckInPageViewModel a, System.Collections.Generic.List<string> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.FuelTypes = b; }
		private static object FuelTypesSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the single chosen fuel type as a string, separate from the FuelTypes list above. A
		/// null view model gives (null, false).
		/// </summary>
		private static (string, bool) GetFuelType(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.FuelType, true); }
		private static void SetFuelType(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.FuelType = b; }
		private static object FuelTypeSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// AverageMileage is text, so a value such as "14.5" passes through with no number
		/// conversion here.
		/// </summary>
		private static (string, bool) GetAverageMileage(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.AverageMileage, true); }
		private static void SetAverageMileage(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.AverageMileage = b; }
		private static object AverageMileageSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads TyreCondition as a string. A null view model gives (null, false).
		/// </summary>
		private static (string, bool) GetTyreCondition(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.TyreCondition, true); }
		private static void SetTyreCondition(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.TyreCondition = b; }
		private static object TyreConditionSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads ChassisNumber as a string. A null view model gives (null, false).
		/// </summary>
		private static (string, bool) GetChassisNumber(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.ChassisNumber, true); }
		private static void SetChassisNumber(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.ChassisNumber = b; }
		private static object ChassisNumberSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads EngineNumber as a string. A null view model gives (null, false).
		/// </summary>
		private static (string, bool) GetEngineNumber(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((string, bool)); return (c.EngineNumber, true); }
		private static void SetEngineNumber(AutomobileCheckInPageViewModel a, string b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.EngineNumber = b; }
		private static object EngineNumberSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// For an int, the null view model case gives (0, false). A view model holding 30 gives
		/// (30, true), and one holding 0 gives (0, true), which stays distinct from having no view
		/// model.
		/// </summary>
		private static (int, bool) GetNextServiceInDays(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((int, bool)); return (c.NextServiceInDays, true); }
		/// <summary>
		/// Assigns any int, including negative values, since no range check is made here. A null
		/// view model ignores the call.
		/// </summary>
		private static void SetNextServiceInDays(AutomobileCheckInPageViewModel a, int b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.NextServiceInDays = b; }
		private static object NextServiceInDaysSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// A null view model gives (default(DateTime), false), so a real date is never confused
		/// with "no view model" as long as the flag is checked.
		/// </summary>
		private static (System.DateTime, bool) GetNextServiceDate(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((System.DateTime, bool)); return (c.NextServiceDate, true); }
		/// <summary>
		/// Writes the date as given, with no range check. A null view model ignores the call.
		/// </summary>
		private static void SetNextServiceDate(AutomobileCheckInPageViewModel a, System.DateTime b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.NextServiceDate = b; }
		private static object NextServiceDateSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Returns the command object the page invokes. A null view model gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand<VisualElement>, bool) GetCommandToggleElementVisibility(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand<VisualElement>, bool)); return (c.CommandToggleElementVisibility, true); }
		/// <summary>
		/// Replaces the command instance on the view model. A null view model ignores the call.
		/// </summary>
		private static void SetCommandToggleElementVisibility(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand<VisualElement> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandToggleElementVisibility = b; }
		private static object CommandToggleElementVisibilitySource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Returns the JobTypes observable collection reference, so item changes inside it remain
		/// visible through that reference. A null view model gives (null, false).
		/// </summary>
		private static (System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.CheckSelectItemViewModel>, bool) GetJobTypes(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.CheckSelectItemViewModel>, bool)); return (c.JobTypes, true); }
		private static void SetJobTypes(AutomobileCheckInPageViewModel a, System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.CheckSelectItemViewModel> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.JobTypes = b; }
		private static object JobTypesSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the same CommandToggleElementVisibility property as the first toggle group, so a
		/// second binding can use the same command.
		/// </summary>
		private static (Prism.Commands.DelegateCommand<VisualElement>, bool) GetCommandToggleElementVisibility2(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand<VisualElement>, bool)); return (c.CommandToggleElementVisibility, true); }
		/// <summary>
		/// Writes to the same property as SetCommandToggleElementVisibility, so an assignment
		/// through either group replaces the command for both.
		/// </summary>
		private static void SetCommandToggleElementVisibility2(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand<VisualElement> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandToggleElementVisibility = b; }
		private static object CommandToggleElementVisibilitySource2(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads FuelLevel as an int. A null view model gives (0, false).
		/// </summary>
		private static (int, bool) GetFuelLevel(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((int, bool)); return (c.FuelLevel, true); }
		private static void SetFuelLevel(AutomobileCheckInPageViewModel a, int b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.FuelLevel = b; }
		private static object FuelLevelSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the same FuelLevel property as the group above, so two bindings see one value. A
		/// level of 3 gives (3, true) through both getters.
		/// </summary>
		private static (int, bool) GetFuelLevel2(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((int, bool)); return (c.FuelLevel, true); }
		/// <summary>
		/// Writes the same FuelLevel property as SetFuelLevel, so a change from either binding is
		/// visible through both getters.
		/// </summary>
		private static void SetFuelLevel2(AutomobileCheckInPageViewModel a, int b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.FuelLevel = b; }
		private static object FuelLevelSource2(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Returns the InventoryItems collection reference itself. A null view model gives (null,
		/// false).
		/// </summary>
		private static (System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.InventoryCheckSelectitemViewModel>, bool) GetInventoryItems(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.InventoryCheckSelectitemViewModel>, bool)); return (c.InventoryItems, true); }
		private static void SetInventoryItems(AutomobileCheckInPageViewModel a, System.Collections.ObjectModel.ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.InventoryCheckSelectitemViewModel> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.InventoryItems = b; }
		private static object InventoryItemsSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Third group for CommandToggleElementVisibility. All three toggle groups read and write
		/// that one property.
		/// </summary>
		private static (Prism.Commands.DelegateCommand<VisualElement>, bool) GetCommandToggleElementVisibility3(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand<VisualElement>, bool)); return (c.CommandToggleElementVisibility, true); }
		private static void SetCommandToggleElementVisibility3(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand<VisualElement> b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandToggleElementVisibility = b; }
		private static object CommandToggleElementVisibilitySource3(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the parameterless lookup command. A null view model gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand, bool) GetCommandLookup(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand, bool)); return (c.CommandLookup, true); }
		private static void SetCommandLookup(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandLookup = b; }
		private static object CommandLookupSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads CommandAnonymousProduct. A null view model gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand, bool) GetCommandAnonymousProduct(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand, bool)); return (c.CommandAnonymousProduct, true); }
		private static void SetCommandAnonymousProduct(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandAnonymousProduct = b; }
		private static object CommandAnonymousProductSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads CommandScan. A null view model gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand, bool) GetCommandScan(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand, bool)); return (c.CommandScan, true); }
		private static void SetCommandScan(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandScan = b; }
		private static object CommandScanSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the ServicesOnly flag. A null view model gives (false, false), which stays
		/// distinct from a real false, (false, true).
		/// </summary>
		private static (bool, bool) GetServicesOnly(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((bool, bool)); return (c.ServicesOnly, true); }
		private static void SetServicesOnly(AutomobileCheckInPageViewModel a, bool b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.ServicesOnly = b; }
		private static object ServicesOnlySource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the filter-changed command. A null view model gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand, bool) GetCommandFilterChanged(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand, bool)); return (c.CommandFilterChanged, true); }
		private static void SetCommandFilterChanged(AutomobileCheckInPageViewModel a, Prism.Commands.DelegateCommand b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.CommandFilterChanged = b; }
		private static object CommandFilterChangedSource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// ProductsOnly is read with the same flagged pattern as ServicesOnly. These getters never
		/// reconcile the two bools, so both can be true at once as far as these accessors go.
		/// </summary>
		private static (bool, bool) GetProductsOnly(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((bool, bool)); return (c.ProductsOnly, true); }
		private static void SetProductsOnly(AutomobileCheckInPageViewModel a, bool b) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return; a.ProductsOnly = b; }
		private static object ProductsOnlySource(AutomobileCheckInPageViewModel a) => a;

		/// <summary>
		/// Reads the same CommandFilterChanged property as the earlier getter. A null view model
		/// gives (null, false).
		/// </summary>
		private static (Prism.Commands.DelegateCommand, bool) GetCommandFilterChanged2(AutomobileCheckInPageViewModel a) { AutomobileCheckInPageViewModel c = (a); if (object.ReferenceEquals((a), null)) return default((Prism.Commands.DelegateCommand, bool)); return (c.CommandFilterChanged, true); }
	}
}
