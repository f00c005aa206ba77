namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    /// <summary>
    /// The loaders InitializeComponent hands the plans list: phone and tablet rows are both the
    /// plan card (AMCPlanCellTemplate), which lays itself out by the idiom.
    /// </summary>
    public partial class AMCPlansPage
    {
        private sealed class MobileTemplateLoader
        {
            internal object[] parentValues;
            internal AMCPlansPage root;

            internal object LoadDataTemplate()
            {
                return new AMCPlanCellTemplate { parentValues = parentValues }.LoadDataTemplate();
            }
        }

        private sealed class TabletTemplateLoader
        {
            internal object[] parentValues;
            internal AMCPlansPage root;

            internal object LoadDataTemplate()
            {
                return new AMCPlanCellTemplate { parentValues = parentValues }.LoadDataTemplate();
            }
        }

        private sealed partial class AMCPlanCellTemplate
        {
            internal object[] parentValues;
        }
    }
}
