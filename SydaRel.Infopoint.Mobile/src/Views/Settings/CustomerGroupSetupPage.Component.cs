using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class CustomerGroupSetupPage : ContentPage
    {
        /// <summary>
        /// The member list's scroll view, which InitializeComponent creates and names.
        /// </summary>
        private ScrollView customers;

        /// <summary>
        /// The page has no XAML: its view is the one InitializeComponent builds in code.
        /// </summary>
        public CustomerGroupSetupPage()
        {
            InitializeComponent();
        }

        private sealed partial class CustomerCardTemplate
        {
            /// <summary>
            /// The elements whose resources the customer row looks in first, nearest first.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// The page the rows are drawn on.
            /// </summary>
            internal CustomerGroupSetupPage root;
        }
    }
}
