// Stand-in for Xamarin.Auth: OAuth2Request, a request to the provider made with a signed-in account's access token.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class OAuth2Request
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _method;
        private readonly Uri _url;
        private readonly IDictionary<string, string> _parameters;
        private readonly Account _account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            _method = method;
            _url = url;
            _parameters = parameters;
            _account = account;
        }

        /// <summary>
        /// Sends the request with the parameters in the query and the account's access token as a Bearer token.
        /// </summary>
        public async Task<Response> GetResponseAsync()
        {
            var url = _url;
            if (_parameters != null && _parameters.Count > 0)
            {
                var query = string.Join("&", _parameters.Select(parameter => $"{Uri.EscapeDataString(parameter.Key)}={Uri.EscapeDataString(parameter.Value ?? string.Empty)}"));
                url = new UriBuilder(_url) { Query = string.IsNullOrEmpty(_url.Query) ? query : _url.Query.TrimStart('?') + "&" + query }.Uri;
            }
            var request = new HttpRequestMessage(new HttpMethod(_method), url);
            if (_account != null && _account.Properties.TryGetValue("access_token", out var accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
            var response = await Client.SendAsync(request);
            return new Response(await response.Content.ReadAsStringAsync(), response);
        }
    }

    public class Response : IDisposable
    {
        private readonly string _text;
        private readonly HttpResponseMessage _message;

        internal Response(string text, HttpResponseMessage message)
        {
            _text = text;
            _message = message;
        }

        public string GetResponseText()
        {
            return _text;
        }

        public void Dispose()
        {
            _message.Dispose();
        }
    }
}
