namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CreativePage
    {
        /// <summary>
        /// The navigation key under which the page gets and hands back the creative's content.
        /// </summary>
        public const string Creative = nameof(Creative);

        public CreativePage()
        {
            // Builds the XAML title and content binding; call before touching elements.
            InitializeComponent();
        }
    }
}
