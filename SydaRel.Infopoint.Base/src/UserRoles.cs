/*
 * Lists user roles that JSON carries by name through StringEnumConverter, while their numbers are
 * implicit positions counting from zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    /// <summary>
    /// JSON carries role names, so renaming a role breaks stored or exchanged values.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserRoles
    {
        /// <summary>
        /// GlobalAdmin is 0, so an unset role field reads as GlobalAdmin rather than None, which is
        /// 17.
        /// </summary>
        GlobalAdmin,
        BranchAdmin,
        Operator,
        Technician,
        Admin,
        AccountManager,
        JobcardApprover,
        Staff,
        FTAdmin,
        DataEntryOperator,
        Reception,
        SuperDealer,
        Dealer,
        User,
        Employee,
        Business,
        Manager,
        None,
        Owner,
        Franchisee,
        Principle,
        SuperAdmin,
        ProviderAdministrator,
        BusinessAdmin,
        RestaurantStaff,
        /// <summary>
        /// Lowercase and underscored names serialize exactly as written.
        /// </summary>
        jobcard,
        jobcard_with_csr,
        unknown
    }
}
