namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Pages navigated to by the member's name (the name each is registered under).
    /// </summary>
    public enum AppPages
    {
        TierSetupPage,
        AMCItemsLookupPage
    }
}
