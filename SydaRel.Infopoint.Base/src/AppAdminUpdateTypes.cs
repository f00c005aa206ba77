/*
 * Names the kinds of update an app admin action can perform.
 */
namespace SydaRel.Infopoint.Base
{
    public enum AppAdminUpdateTypes
    {
        UpdatePaymentMethod,
        ExtendTrial,
        UpdateSubscription,
        UpdateModules,
        UpdateBranchSetupLimit
    }
}
