/*
 * Bindable list row holding a check state and a label. Prism's SetProperty raises a change only
 * when the new value differs.
 */
using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CheckSelectItemViewModel : BindableBase
    {
        private bool _isChecked;
        private string _description;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
    }
}
