using System.Threading.Tasks;
using SydaRel.Infopoint.Base.AppleSignIn;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Phone;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The platform's sign-in with Apple on the stand-in phone: the phone has no Apple account, so
    /// every sign-in ends as cancelled (no account).
    /// </summary>
    public class AppleSignInService : IAppleSignInService
    {
        public bool Callback(string url)
        {
            return false;
        }

        public Task<AppleAccount> SignInAsync()
        {
            StandInPhone.Current?.Print("[apple] sign-in cancelled: no Apple account on this phone");
            return Task.FromResult<AppleAccount>(null);
        }
    }
}
