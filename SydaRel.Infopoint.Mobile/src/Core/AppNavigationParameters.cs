/*
 * Declares string keys for the values pages pass to each other while navigating. Each key's text
 * matches its constant's name, so a page storing a value and the page reading it must use the same
 * key.
 */
namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Names of the navigation parameters pages hand to each other.
    /// </summary>
    public static class AppNavigationParameters
    {
        public const string NavToHome = "NavToHome";
        public const string Tier = "Tier";
        public const string ReadOnly = "ReadOnly";
        public const string AMCPlanBenefit = "AMCPlanBenefit";
        public const string NewBenefit = "NewBenefit";
        public const string ProductList = "ProductList";
        public const string AMCServiceItemType = "AMCServiceItemType";
        public const string ClassificationType = "ClassificationType";
    }
}
