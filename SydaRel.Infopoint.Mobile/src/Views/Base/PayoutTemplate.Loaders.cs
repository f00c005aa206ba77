using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class PayoutTemplate : ContentView
    {
        /// <summary>
        /// Loads one payout amount row (InitializeComponent's amounts list): the grid that
        /// CreatePayoutAmountTemplate builds.
        /// </summary>
        private sealed class PayoutAmountTemplateLoader
        {
            internal PayoutTemplate root;

            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return root.CreatePayoutAmountTemplate().CreateContent();
            }
        }
    }
}
