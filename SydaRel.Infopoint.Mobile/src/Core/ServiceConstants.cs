namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Controller and action names of the server's routes ("{0}/Controller/Action").
    /// </summary>
    public static class ServiceConstants
    {
        public const string Business = "Business";
        public const string SaveBusiness = "SaveBusiness";
        public const string Payout = "Payout";
        public const string SetupUPI = "SetupUPI";
    }
}
