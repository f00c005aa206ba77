namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Keys of the navigation parameters pages hand each other.
    /// </summary>
    public static class AppNavigationParameters
    {
        public const string Tier = "Tier";
        public const string NavToHome = "NavToHome";
    }
}
