/*
 * Popup page whose content comes entirely from its XAML markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.CSharp;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class SelectBusinessPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		public SelectBusinessPage()
		{
			// Builds the XAML-defined controls, so it must run before they are used.
			InitializeComponent();
		}
	}
}
