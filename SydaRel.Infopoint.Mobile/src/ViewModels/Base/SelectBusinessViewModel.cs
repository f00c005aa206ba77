/*
 * Wraps a business for a selection list by copying its data, then builds one unselected
 * SelectBranchViewModel per branch location, each tagged with the business id.
 */
using System.Collections.ObjectModel;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class SelectBusinessViewModel : BusinessEntity
    {
        public ObservableCollection<SelectBranchViewModel> Branches { get; set; } = new ObservableCollection<SelectBranchViewModel>();

        public SelectBusinessViewModel(BusinessEntity businessEntity)
        {
            Utils.Copy(businessEntity, this);
            // Branches keep the order of BranchLocations. A null BranchLocations throws in this
            // foreach.
            foreach (var branch in businessEntity.BranchLocations)
            {
                Branches.Add(new SelectBranchViewModel(businessEntity.Id, branch, false));
            }
        }
    }
}
