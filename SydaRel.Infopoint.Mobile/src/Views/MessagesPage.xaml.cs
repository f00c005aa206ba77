/*
 * Sends a "MoveTaskToBack" message instead of navigating back, and reinitializes its bound view
 * model each time the page appears.
 */
namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class MessagesPage : Xamarin.Forms.ContentPage
	{
		public MessagesPage ()
		{
			InitializeComponent ();
		}
        protected override bool OnBackButtonPressed()
        {
            Xamarin.Forms.MessagingCenter.Send(Core.LocalSettings.DummyObject, "MoveTaskToBack");

            // Returning true marks the back press as handled.
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null context is skipped, but another context type makes the cast throw.
            var c = (ViewModels.MessagesPageViewModel)this.BindingContext;
            c?.Initialize();
        }
    }
}
