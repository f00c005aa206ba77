using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    /// <summary>
    /// One conversation of the Messages list (a MessageViewModel): the other members, the last
    /// message with its ticks, its time and the unread count; tapping it opens the conversation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageTemplate : ContentView
    {
        public MessageTemplate()
        {
            InitializeComponent();
        }
    }
}
