/*
 * Content view that loads its XAML, then sets the item template for the bound layout named media.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagingTemplate : ContentView
    {
        public MessagingTemplate()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates media; each item built calls
            // LoadDataTemplate on this one MediaMessageTemplate instance.
            BindableLayout.SetItemTemplate(media, new DataTemplate(new MediaMessageTemplate().LoadDataTemplate));
        }
    }
}
