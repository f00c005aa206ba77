/*
 * Builds display values for one AMC plan in its constructor: whether the current user may approve
 * it, its approval state and colour, the benefit count, a branch-count text and a duration phrase.
 * The constructor reads the stored user, App.Admin and the configured branch locations from
 * app-wide state. App.BusinessEntityConfiguration and its BranchLocations are dereferenced
 * directly, so they must be present before a plan view model is created. Every property raises
 * PropertyChanged on each set.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using System.ComponentModel;
using System.Drawing;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class AMCPlanViewModel : AMCPlan, INotifyPropertyChanged
    {
        private bool _canApprove;
        public bool CanApprove
        {
            get { return _canApprove; }
            set
            {
                _canApprove = value;
                NotifyPropertyChanged(nameof(CanApprove));
            }
        }

        private bool _approved;
        public bool Approved
        {
            get { return _approved; }
            set
            {
                _approved = value;
                NotifyPropertyChanged(nameof(Approved));
            }
        }

        private Color _statusColor;
        public Color StatusColor
        {
            get { return _statusColor; }
            set
            {
                _statusColor = value;
                NotifyPropertyChanged(nameof(StatusColor));
            }
        }

        private int _benefitsCount;
        public int BenefitsCount
        {
            get { return _benefitsCount; }
            set
            {
                _benefitsCount = value;
                NotifyPropertyChanged(nameof(BenefitsCount));
            }
        }

        private string _branchesCountText;
        public string BranchesCountText
        {
            get { return _branchesCountText; }
            set
            {
                _branchesCountText = value;
                NotifyPropertyChanged(nameof(BranchesCountText));
            }
        }

        private string _duration;
        public string Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                NotifyPropertyChanged(nameof(Duration));
            }
        }


        public AMCPlanViewModel(AMCPlan plan)
        {
            Utils.Copy(plan, this);

            // Approval is allowed for a stored user with the FTAdmin role, or whenever App.Admin
            // is set, even when no user is stored.
            CanApprove = (LocalSettings.User != null && LocalSettings.User.Role == UserRoles.FTAdmin) || App.Admin;
            Approved = plan.Status == AMCPlanStatus.Approved;
            // Any status other than Approved shows orange.
            StatusColor = plan.Status == AMCPlanStatus.Approved ? Color.Green : Color.Orange;

            BenefitsCount = plan.Benefits?.Count ?? 0;
            int count = plan.ApplicableBranches?.Count ?? 0;
            // A plan whose branch count equals the number of configured locations is shown as all
            // branches. The comparison is by count only, not by which branches they are. Otherwise
            // 3 gives "3 " plus the plural word, and 1 or 0 gives the singular word.
            if (count == App.BusinessEntityConfiguration.BranchLocations.Count )
                BranchesCountText = AppResources.StringAll + " " + AppResources.StringBranches;
            else
            {
                string classification = count > 1 ? AppResources.StringBranches : AppResources.StringBranch;
                BranchesCountText = $"{count} {classification}";
            }

            // Above one, the enum name is printed directly, so three months reads "3 Months". One
            // or less, including 0, uses the singular resource word, and a duration type outside
            // the three cases leaves Duration unset.
            if (plan.PlanDuration > 1)
                Duration = $"{plan.PlanDuration} {plan.DurationType}";
            else
            {
                switch (plan.DurationType)
                {
                    case AMCDurationType.Days:
                        Duration = $"{plan.PlanDuration} {AppResources.StringDay}";
                        break;
                    case AMCDurationType.Months:
                        Duration = $"{plan.PlanDuration} {AppResources.StringMonth}";
                        break;
                    case AMCDurationType.Years:
                        Duration = $"{plan.PlanDuration} {AppResources.StringYear}";
                        break;
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires on every assignment, even when the value is unchanged.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
