// Stand-in for Plugin.Fingerprint: CrossFingerprint. Whether the phone has a fingerprint and whether the next scan
// matches come from PhoneSettings.FingerprintAvailable and FingerprintMatches (by default: not available).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }

        public string FallbackTitle { get; set; }

        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResult(bool authenticated)
        {
            Authenticated = authenticated;
        }

        public bool Authenticated { get; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new PhoneFingerprint();
    }

    internal sealed class PhoneFingerprint : IFingerprint
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(PhoneSettings.FingerprintAvailable);
        }

        /// <summary>
        /// Succeeds only when the phone has a fingerprint and the scan matches; the prompt is printed as one line.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var authenticated = PhoneSettings.FingerprintAvailable && PhoneSettings.FingerprintMatches;
            Console.WriteLine($"[fingerprint] {authRequestConfig.Title}: {(authenticated ? "matched" : "not matched")}");
            return Task.FromResult(new FingerprintAuthenticationResult(authenticated));
        }
    }
}
