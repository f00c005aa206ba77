// Stand-in for Xamarin.Auth: OAuth2Request, a request to the provider made with a signed-in account's access token.
// The provider is outside this machine and the stand-in phone reaches nothing there, so no request is sent.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class OAuth2Request
    {
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
        }

        /// <summary>
        /// The provider can't be reached from the stand-in phone: there is no response (null), which the caller
        /// reports as the server being unavailable.
        /// </summary>
        public Task<Response> GetResponseAsync()
        {
            return Task.FromResult<Response>(null);
        }
    }

    /// <summary>
    /// The provider's answer; the stand-in phone never gets one (see <see cref="OAuth2Request.GetResponseAsync"/>).
    /// </summary>
    public class Response : IDisposable
    {
        private Response()
        {
        }

        public string GetResponseText()
        {
            return string.Empty;
        }

        public void Dispose()
        {
        }
    }
}
