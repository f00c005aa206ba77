/*
 * Decides whether a customer and a branch are in different states. Each side's state is the first
 * two characters of its RegistrationId when that is set, and otherwise its StateCode. Returns true
 * only when both states are known and differ, for example a registration starting "12" against
 * StateCode "34".
 */
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Core
{
    public static class IGSTHelper
    {
        public static bool IsIGST(Customer customer, BranchLocation branch)
        {
            var branchState = string.IsNullOrWhiteSpace(branch?.RegistrationId) ? branch?.StateCode ?? string.Empty : branch?.RegistrationId?.Substring(0, 2);
            var customerState = string.IsNullOrWhiteSpace(customer?.RegistrationId) ? customer?.StateCode ?? string.Empty : customer?.RegistrationId?.Substring(0, 2);

            if(!string.IsNullOrWhiteSpace(customerState) && !string.IsNullOrWhiteSpace(branchState) && customerState != branchState)
            {
                return true;
            }

            return false;
        }
    }
}
