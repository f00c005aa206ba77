namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Names of the navigation parameters pages hand to each other.
    /// </summary>
    public static class AppNavigationParameters
    {
        public const string NavToHome = "NavToHome";
        public const string Tier = "Tier";
    }
}
