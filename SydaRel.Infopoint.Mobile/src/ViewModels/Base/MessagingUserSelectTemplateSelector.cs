/*
 * Picks the entry template for SelectUserViewModel items whose Entry flag is set, and the label
 * template for all others.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using Xamarin.Forms;

    public class MessagingUserSelectTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MessagingLabelTemplate
        {
            get;
            set;
        }

        public DataTemplate MessagingEntryTemplate
        {
            get;
            set;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var viewModel = item as SelectUserViewModel;
            return !viewModel.Entry ?
                this.MessagingLabelTemplate :
                this.MessagingEntryTemplate;
        }
    }
}
