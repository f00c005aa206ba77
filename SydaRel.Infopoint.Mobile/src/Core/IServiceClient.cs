/*
 * Contract for a client that sends requests to a URI and returns results of a type the caller
 * chooses. Each call takes its own token and optional header, so credentials are supplied per
 * request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;

namespace SydaRel.Infopoint.Mobile.Core
{
    public interface IServiceClient
    {
        Task<TResult> GetAsync<TResult>(string uri, string token = "", string contentType = "application/json");

        /// <summary>
        /// Unlike the other calls, this one takes an operation kind, a query id with parameters and
        /// a new-record flag. Its token has no default, so callers must always pass one.
        /// </summary>
        Task<TResult> PostAsync<TInput, TResult>(MethodOperations operation, string operationType, string uri,
            TInput data, string token, string queryId = "",
            List<string> queryParameters = null, string header = "", bool newRecord = false);

        Task<TResult> PostStringAsync<TResult>(string uri, string data, string token, string header = "");

        /// <summary>
        /// The payload and the result share one type parameter, so the type of the data sent fixes
        /// the type returned.
        /// </summary>
        Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "", string header = "");

        Task DeleteAsync(string uri, string token = "");

        Task<byte[]> GetImageAsync(string uri, string token = "");
    }
}
