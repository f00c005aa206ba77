namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    /// <summary>
    /// The rows InitializeComponent hands the plans list: on a phone the plan row with its tap
    /// (LoadDataTemplate), elsewhere the plan card (PlanCellTemplate).
    /// </summary>
    public partial class CustomerAMCPlansPage
    {
        private object LoadMobileTemplate()
        {
            return LoadDataTemplate();
        }

        private object LoadTabletTemplate()
        {
            return new PlanCellTemplate().LoadDataTemplate();
        }
    }
}
