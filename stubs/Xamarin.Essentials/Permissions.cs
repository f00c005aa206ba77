// Stand-in for Xamarin.Essentials: Permissions. The stand-in phone grants every permission, so a request asks nobody.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public static Task RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return Task.CompletedTask;
        }
    }
}
