using XamForms.Controls;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsEmployeePage : ContentPage
    {
        /// <summary>
        /// The date-range calendar the view built in code names "daterange".
        /// </summary>
        private Calendar daterange;
    }
}
