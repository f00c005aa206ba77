/*
 * Holds one selectable app module for a list: its key, display name, description and trial flag,
 * with IsChecked raising change notifications so a bound checkbox stays in sync.
 */
using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class AppModulesViewModel : BindableBase
    {
        #region Private Variables
        private bool _isChecked;
        #endregion
        #region Public Properties
        public bool IsChecked 
        { 
            get => _isChecked; 
            set => SetProperty(ref _isChecked, value); 
        }
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsAvailableOnTrial { get; set; }
        #endregion
    }
}
