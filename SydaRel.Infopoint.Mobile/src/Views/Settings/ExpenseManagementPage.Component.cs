namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ExpenseManagementPage
    {
        /// <summary>
        /// The expense row's loader (InitializeComponent's list): the page it belongs to, and the
        /// elements whose resources it looks in first.
        /// </summary>
        private sealed partial class ExpenseItemTemplate
        {
            internal ExpenseManagementPage root;

            internal object[] parentValues;
        }
    }
}
