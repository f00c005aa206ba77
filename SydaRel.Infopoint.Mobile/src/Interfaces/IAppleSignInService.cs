/*
 * Contract for platform Apple sign-in, returning the signed-in account asynchronously.
 */
using System.Threading.Tasks;
using SydaRel.Infopoint.Base.AppleSignIn;

namespace SydaRel.Infopoint.Mobile.Interfaces
{
    public interface IAppleSignInService
    {
        bool Callback(string url);

        Task<AppleAccount> SignInAsync();
    }
}
