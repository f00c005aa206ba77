/*
 * Content view that builds its layout from XAML when constructed.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{	
	public partial class MessagingTemplate : ContentView
	{
		public MessagingTemplate ()
		{
			// Named XAML elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
