/*
 * Decides at login whether the Desktop module is available. Only desktop devices are checked,
 * against the subscription of the current business or, for enterprise admins, of every business in
 * the enterprise.
 */
using SydaRel.Infopoint.Base.Struct;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    public static class LoginHelper
    {
        public static string BuildLoginId(this string id)
        {
            return id;
        }

        public static bool IsDesktopModuleEnabled(UserProfile user, BusinessEntity currentBusiness, List<BusinessEntity> businessEntitiesUnderThisEnterprise)
        {
            var isDesktopAvailable = true;

            // Check if the user is already authenticated, This is to block the process if the business was changed from Admin.
            if (DeviceInfo.Idiom != DeviceIdiom.Desktop || (user == null && App.Admin))
            {
                return isDesktopAvailable;
            }

            if (user == null)
            {
                return false;
            }

            // An enterprise admin needs Desktop on every listed business, and All is true for an
            // empty list, so an empty list allows access. An admin with a null list, or a
            // non-admin with no current business, falls through to true.
            if (user.IsEnterpriseAdmin && businessEntitiesUnderThisEnterprise != null)
            {
                if (businessEntitiesUnderThisEnterprise.All(business => SubscriptionHelper.IsModuleAvailable(business, "Desktop")))
                {
                    return isDesktopAvailable;
                }
                else
                {
                    return false;
                }
            }
            else if (!user.IsEnterpriseAdmin && currentBusiness != null)
            {
                if (!SubscriptionHelper.IsModuleAvailable(currentBusiness, "Desktop"))
                {
                    return false;
                }
            }

            return isDesktopAvailable;
        }
    }
}
