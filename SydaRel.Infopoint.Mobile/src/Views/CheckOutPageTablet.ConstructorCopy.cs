/*
 * Supplies the tablet check-out page's parameterless constructor, which only loads the page's
 * XAML-defined layout.
 */
using System.ComponentModel.Design;
using SydaRel.Infopoint.Base.Extensions;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.Extensions;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPageTablet : ContentPage
    {

        #region Constructor
        public CheckOutPageTablet()
        {
            // This must run before any code uses named controls, since their fields stay null
            // until this call creates them.
            InitializeComponent();
        }
        #endregion

    }
}
