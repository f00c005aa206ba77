using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// What the signed-in user may do with products, from the rights on their profile.
    /// </summary>
    public static class UserControlHelper
    {
        public static bool UserHasAccessToAdd() => LocalSettings.User?.CanAddProduct ?? false;

        public static bool UserHasAccessToEdit() => LocalSettings.User?.CanEditProduct ?? false;

        public static bool UserHasAccessToDelete() => LocalSettings.User?.CanDeleteProduct ?? false;
    }
}
