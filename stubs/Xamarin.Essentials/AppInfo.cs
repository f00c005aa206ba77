// Stand-in for Xamarin.Essentials: AppInfo, the version of the app's assembly (PhoneSettings.AppAssembly).
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// Major, minor and build of the app assembly's version, e.g. "1.0.0".
        /// </summary>
        public static string VersionString => PhoneSettings.AppAssembly?.GetName().Version?.ToString(3) ?? "1.0.0";
    }
}
