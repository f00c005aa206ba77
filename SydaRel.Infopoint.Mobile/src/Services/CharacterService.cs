namespace SydaRel.Infopoint.Mobile.Services
{
    /// <summary>
    /// The app's character service, handed to the shared character manager when the app starts.
    /// </summary>
    public class CharacterService
    {
    }
}
