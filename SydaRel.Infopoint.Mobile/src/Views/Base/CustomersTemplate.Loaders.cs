using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    /// <summary>
    /// The loaders InitializeComponent hands the list's two templates: the phone row is the
    /// customer cell with its actions beside it (CustomerCellLoader), the desktop row the tablet
    /// card (CreateCustomerTabletItemTemplate).
    /// </summary>
    public partial class CustomersTemplate : ContentView
    {
        private sealed class MobileTemplateLoader
        {
            internal object[] parentValues;
            internal CustomersTemplate root;

            internal object LoadDataTemplate()
            {
                return new CustomerCellLoader { parentValues = parentValues, root = root }.LoadDataTemplate();
            }
        }

        private sealed class DesktopTemplateLoader
        {
            internal object[] parentValues;
            internal CustomersTemplate root;

            internal object LoadDataTemplate()
            {
                return root.CreateCustomerTabletItemTemplate().CreateContent();
            }
        }

        private sealed partial class CustomerCellLoader
        {
            internal object[] parentValues;
            internal CustomersTemplate root;

            internal sealed partial class ContextMenuLoader
            {
                /// <summary>
                /// The row's actions: visits, edit, delete and AMC plans.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    return LoadCustomerActionsTemplate();
                }
            }
        }
    }
}
