using Rg.Plugins.Popup.Pages;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
    public partial class RevenueDetailsPage : PopupPage
    {
        /// <summary>
        /// Loads the filter option's control template (InitializeComponent's "RadioButtonTemplate"):
        /// the frame that CreateFilterOptionTemplate builds around the option's content.
        /// </summary>
        private sealed class RadioButtonTemplateLoader
        {
            internal RevenueDetailsPage root;

            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return CreateFilterOptionTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Loads one row of the revenue list: the cell the page's LoadDataTemplate builds.
        /// </summary>
        private sealed class RevenueDetailTemplateLoader
        {
            internal RevenueDetailsPage root;

            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return root.LoadDataTemplate().CreateContent();
            }
        }
    }
}
