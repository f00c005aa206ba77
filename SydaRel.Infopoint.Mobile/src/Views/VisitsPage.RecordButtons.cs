/*
 * Wires the page's tap events to two record-button controls, each offering record, cancel and play
 * actions. The page also forwards its own disappearance to both controls so they are notified when
 * it leaves view.
 */
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VisitsPage : ContentPage
	{
		#region Constructors

		public VisitsPage ()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Calls the base handler first, then notifies RecordButton1 and RecordButton2 in turn.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			this.RecordButton1.OnDisappearing();
			this.RecordButton2.OnDisappearing();
		}

		#endregion

		/// <summary>
		/// The async void form lets the tap event await the control's task, though nothing awaits
		/// the handler itself.
		/// </summary>
		private async void RecordButton_Tapped(object sender, EventArgs e) => await this.RecordButton1.RecordAudioAsync();

		private async void RecordButtonCancel_Tapped(object sender, EventArgs e) => await this.RecordButton1.CancelAudioAsync();

		private async void RecordButtonPlay_Tapped(object sender, EventArgs e) => await this.RecordButton1.PlayAudioAsync();

		/// <summary>
		/// The same three actions go to RecordButton2, and its handlers never touch RecordButton1.
		/// </summary>
		private async void RecordButton2_Tapped(object sender, EventArgs e) => await this.RecordButton2.RecordAudioAsync();

		private async void RecordButton2Cancel_Tapped(object sender, EventArgs e) => await this.RecordButton2.CancelAudioAsync();

		private async void RecordButton2Play_Tapped(object sender, EventArgs e) => await this.RecordButton2.PlayAudioAsync();
	}
}
