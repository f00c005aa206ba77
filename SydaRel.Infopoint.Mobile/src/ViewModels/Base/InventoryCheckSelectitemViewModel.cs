/*
 * Inventory checklist row that adds a flag enabling comments and a free-text field to the basic
 * check-and-label row.
 */
using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class InventoryCheckSelectitemViewModel : CheckSelectItemViewModel
    {
        private bool _isCommentEnable;
        private string _additionalInfo;

        public bool IsCommentEnable
        {
            get => _isCommentEnable;
            set => SetProperty(ref _isCommentEnable, value);
        }

        public string AdditionalInfo
        {
            get => _additionalInfo;
            set => SetProperty(ref _additionalInfo, value);
        }
    }
}
