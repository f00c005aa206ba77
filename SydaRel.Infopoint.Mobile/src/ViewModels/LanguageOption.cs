namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// One language on the language page: its resource key, its name, and whether it is the
    /// chosen one.
    /// </summary>
    public class LanguageOption
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
