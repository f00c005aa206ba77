/*
 * Code-behind for a XAML resource dictionary whose resources load at construction.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Styles
{
    public partial class Global : ResourceDictionary
    {
        public Global()
        {
            // Loads the XAML-declared resources; otherwise the dictionary stays empty.
            InitializeComponent();
        }
    }
}
