namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CreativePage
    {
        public CreativePage()
        {
            // Builds the XAML title and content binding; call before touching elements.
            InitializeComponent();
        }
    }
}
