// Stand-in for Prism's INavigationService extension GoBackToRootAsync.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public static class INavigationServiceExtensions
    {
        /// <summary>Goes back to the first page of the navigation page that holds the service's page.</summary>
        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null)
        {
            if (navigationService is PageNavigationService pageNavigationService)
            {
                return pageNavigationService.GoBackToRootAsync(parameters);
            }
            return Task.FromResult<INavigationResult>(new NavigationResult { Success = false });
        }
    }
}
