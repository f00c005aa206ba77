// The pages the dashboard, the pickers and the service reminder navigate to by nameof(Views.X) that are not in the build
// yet. Empty partial declarations: they only give those names to the compiler and join the real
// page classes once those come into the build; nothing is registered for navigation here. Remove a
// line when its page is in the build, and the file when none is left.

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage { }
}

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage { }
}
