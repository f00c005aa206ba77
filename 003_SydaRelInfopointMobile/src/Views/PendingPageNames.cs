// The pages the dashboard and the pickers navigate to by nameof(Views.X) that are not in the build
// yet. Empty partial declarations: they only give those names to the compiler and join the real
// page classes once those come into the build; nothing is registered for navigation here. Remove a
// line when its page is in the build, and the file when none is left.

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage { }
    public partial class InsuranceReminderPage { }
    public partial class PayoutsPage { }
    public partial class PayoutsPageTablet { }
    public partial class QRCodePage { }
    public partial class ReservationsMonthPage { }
    public partial class VehiclesPage { }
    public partial class VisitsPage { }
}

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage { }
}

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class BirthDateDetailsPage { }
    public partial class ServiceReminderPage { }
}

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ExpenseManagementPage { }
}
