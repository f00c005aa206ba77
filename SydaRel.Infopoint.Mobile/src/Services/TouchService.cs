namespace SydaRel.Infopoint.Mobile.Services
{
    /// <summary>
    /// The app's touch service, handed to the shared touch manager when the app starts.
    /// </summary>
    public class TouchService
    {
    }
}
