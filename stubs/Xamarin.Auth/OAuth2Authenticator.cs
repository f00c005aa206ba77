// Stand-in for Xamarin.Auth: OAuth2Authenticator and the results of a sign-in. The outside sign-in pages cannot
// be reached from the stand-in phone, so the presenter reports every sign-in as cancelled (Completed with
// IsAuthenticated false).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    /// <summary>
    /// A signed-in user's account: the tokens and values the provider returned.
    /// </summary>
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        /// <summary>
        /// Null when the user cancelled.
        /// </summary>
        public Account Account { get; }

        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class OAuth2Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, null, scope, authorizeUrl, redirectUrl, null, getUsernameAsync, isUsingNativeUI)
        {
        }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            AuthorizeUrl = authorizeUrl;
        }

        /// <summary>
        /// The provider's sign-in page, which the presenter names in its line.
        /// </summary>
        internal Uri AuthorizeUrl { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        /// <summary>
        /// Ends the sign-in with the given account, or as cancelled when it is null.
        /// </summary>
        internal void OnCompleted(Account account)
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        /// <summary>
        /// Would show the provider's sign-in page; the stand-in phone prints it and reports the sign-in as cancelled.
        /// </summary>
        public void Login(OAuth2Authenticator authenticator)
        {
            Console.WriteLine($"[sign-in] {authenticator.AuthorizeUrl} (cancelled)");
            authenticator.OnCompleted(null);
        }
    }
}
