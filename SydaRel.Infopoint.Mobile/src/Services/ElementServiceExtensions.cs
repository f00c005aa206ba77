using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Services
{
    public static class ElementServiceExtensions
    {
        /// <summary>
        /// The platform's implementation of <typeparamref name="T"/>, as registered with the
        /// DependencyService; null when the platform registers none.
        /// </summary>
        public static T GetServices<T>(this Element element) where T : class
        {
            return DependencyService.Get<T>();
        }
    }
}
