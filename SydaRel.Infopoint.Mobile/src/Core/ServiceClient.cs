/*
 * Wraps HTTP access to the app's backend service for GET, POST, PUT and DELETE calls, plus raw
 * downloads of media and images. Every public method turns a URI template into a full address by
 * inserting the service base URL, and builds a fresh HttpClient through CreateHttpClient. Most
 * calls then pass the reply through HandleResponse, which turns non-success status codes into
 * exceptions, before deserializing the body. PostAsync wraps the payload in a ServiceRequest
 * envelope filled with device, user and business details, and sends it gzip-compressed through
 * JsonContent. It also retries on HttpRequestException and folds server-sent configuration and
 * messages into shared app state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Polly;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Core
{
    public class ServiceClient : IServiceClient
    {
        /// <summary>
        /// Used by the GET, PUT and string-POST paths: camelCase property names, UTC dates, null
        /// members skipped, and enums read and written as their names. PostAsync does not use it;
        /// it reads the envelope with Newtonsoft's default settings.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;

        #region Constructor

        public ServiceClient()
        {
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore
            };
            _serializerSettings.Converters.Add(new StringEnumConverter());
        }

        #endregion

        #region Methods

        /// <summary>
        /// The uri is a format template whose {0} is replaced with the service base URL; for
        /// example, "{0}/api/items" becomes the base URL followed by "/api/items". Literal braces
        /// elsewhere in the template make string.Format throw. When offline outside debug builds,
        /// it returns default(TResult) without showing any alert.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, string token = "", string contentType = "application/json")
        {
            if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet) return default;

            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient(token, contentType);
            using var response = await httpClient.GetAsync(uri, CT);

            await HandleResponse(response);

            // The contentType chooses the decoder. "application/json" uses the shared Newtonsoft
            // settings, "application/xml" uses XmlSerializer, and any other value is passed as raw
            // bytes to Deserialize.
            if (contentType == "application/json") return JsonConvert.DeserializeObject<TResult>(await response.Content.ReadAsStringAsync(), _serializerSettings);

            if (contentType == "application/xml")
            {
                var serializer = new XmlSerializer(typeof(TResult));
                using (var stream = await response.Content.ReadAsStreamAsync()) return (TResult)serializer.Deserialize(stream);
            }

            var bytes = await response.Content.ReadAsByteArrayAsync();

            return Deserialize<TResult>(bytes);
        }

        /// <summary>
        /// A default CancellationToken, which can never be signalled, so requests passing it end
        /// only by completing, failing or hitting the client's 120-second timeout.
        /// </summary>
        public CancellationToken CT { get; } = new CancellationToken();

        /// <summary>
        /// Makes no connectivity check and does not call HandleResponse, so an error status still
        /// has its body returned as bytes. Asking for headers first lets the Content-Length be read
        /// before the body is streamed.
        /// </summary>
        public async Task<byte[]> GetMediaAsync(string uri, IProgress<double> progress)
        {
            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient("", "application/octet-stream");
            using var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, CT);
            var contentLength = response.Content.Headers.ContentLength;

            using var stream = await response.Content.ReadAsStreamAsync();

            // no progress... no contentLength... very sad
            if (progress == null || !contentLength.HasValue)
            {
                using var memoryStream = new MemoryStream();

                await stream.CopyToAsync(memoryStream, 81920, CT);

                return memoryStream.ToArray();
            }
            else
            {
                // The known length and an 8192-byte chunk size go to Utils.CopyToAsync together
                // with the progress sink. Report(1) afterwards marks completion even if the last
                // chunk reported less.
                var bytes = await Utils.CopyToAsync(stream, (int)contentLength.Value, 8192, progress, CT);
                progress.Report(1);

                return bytes;
            }
        }

        /// <summary>
        /// Also skips the connectivity check and HandleResponse. It returns null when the body
        /// stream is null or empty, and otherwise a byte array sized to the stream's Length.
        /// </summary>
        public async Task<byte[]> GetImageAsync(string uri, string token = "")
        {
            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient(token, "application/octet-stream");
            using var response = await httpClient.GetAsync(uri, CT);
            using var stream = await response.Content.ReadAsStreamAsync();

            if (stream != null && stream.Length > 0)
            {
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);

                return bytes;
            }

            return default;
        }


        /// <summary>
        /// Used by GetAsync for any content type other than JSON or XML; the byte array is read as
        /// a BinaryFormatter payload and cast to T.
        /// </summary>
        private T Deserialize<T>(byte[] param)
        {
            using var stream = new MemoryStream(param);

            var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            return (T)binaryFormatter.Deserialize(stream);
        }

        /// <summary>
        /// Posts a service request.
        /// </summary>
        /// <typeparam name="TInput">The type of the input.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="operation">The operation.</param>
        /// <param name="operationType">Type of the operation.</param>
        /// <param name="uri">The URI.</param>
        /// <param name="data">The data.</param>
        /// <param name="token">The token.</param>
        /// <param name="queryId">The query identifier.</param>
        /// <param name="queryParameters">The query parameters.</param>
        /// <param name="header">The header.</param>
        /// <param name="newRecord">if set to <c>true</c> [new record].</param>
        public async Task<TResult> PostAsync<TInput, TResult>(MethodOperations operation, string operationType, string uri, TInput data, string token, string queryId = "",
            List<string> queryParameters = null, string header = "", bool newRecord = false)
        {
            // Unlike GetAsync, being offline here shows an alert to the user before returning
            // default.
            if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return default;
            }

            var culture = CountryHelper.GetCulture(LocalSettings.CountryCode);

            // The culture for the stored country code is appended as a "?culture=" query to every
            // POST.
            uri = string.Format(uri, Utils.GetServiceUrl()) + "?culture=" + culture;

            using var httpClient = CreateHttpClient(token);
            
            // Removing the header first ensures the default request headers carry exactly one
            // "gzip" value.
            httpClient.DefaultRequestHeaders.Remove("Accept-Encoding");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip");

            // AddHeaderParameter runs once here, so every retry attempt below sends the same GUID
            // in this header.
            if (!string.IsNullOrEmpty(header)) AddHeaderParameter(httpClient, header);

            // The envelope is built once, outside the retry delegate, so retries resend identical
            // data. Empty strings and an empty list replace missing values, so the server always
            // receives these fields.
            var serviceRequest = new ServiceRequest<TInput>
            {
                AppVersion = AppInfo.VersionString,
                BranchId = App.Branch?.BranchId ?? LocalSettings.User?.BranchId ?? string.Empty,
                BusinessId = App.BusinessEntityConfiguration?.Id ?? string.Empty,
                BusinessLive = App.BusinessEntityConfiguration?.Live ?? false,
                Data = data,
                DeviceManufacturer = DeviceInfo.Manufacturer,
                DeviceModel = DeviceInfo.Model,
                DeviceName = DeviceInfo.Name,
                DevicePlatform = DeviceInfo.Platform.ToString(),
                DeviceVersion = DeviceInfo.VersionString,
                Notifications = Preferences.Get("NotificationsEnabled", true),
                Operation = operation,
                OperationType = operationType,
                PushNotificationTag = LocalSettings.NotificationTag ?? "",
                QueryId = queryId ?? string.Empty,
                QueryParameters = queryParameters ?? new List<string>(),
                SidecarId = Preferences.Get("SidecarId", string.Empty),
                TerminalId = Preferences.Get("TerminalId", string.Empty),
                UserId = LocalSettings.User?.Id ?? string.Empty,
                Username = LocalSettings.User?.UserName ?? string.Empty,
            };

            var maxRetryAttempts = 3;

            // Three retries are made after the first attempt, waiting 2^n seconds before retry n:
            // 2, 4 and then 8 seconds. Only HttpRequestException triggers a retry; any other
            // exception ends the call at once.
            var retryPolicy = Policy
                .Handle<HttpRequestException>()
                .WaitAndRetryAsync(maxRetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    (exception, timespan) => Console.WriteLine($"Something went wrong: {exception.Message}, retrying…"));

            return await retryPolicy.ExecuteAsync(async () =>
            {
                // A new JsonContent is created on each attempt, because a content object is
                // disposed once its request finishes.
                using var content = new JsonContent(serviceRequest);
                using var response = await httpClient.PostAsync(uri, content, CT);

                await HandleResponse(response);

                var responseString = await response.Content.ReadAsStringAsync();

                var serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<TResult>>(responseString);

                // Configuration sent by the server replaces the global App.AppConfiguration as a
                // side effect of any POST.
                if (serviceResponse.AppConfiguration != null) App.AppConfiguration = serviceResponse.AppConfiguration;

                // Only the first entry of Messages is read. TryAdd skips ids already stored, and
                // exists turns true as soon as one new message is added.
                if ((serviceResponse.Messages?.Any() ?? false))
                {
                    var exists = false;

                    foreach (var message in serviceResponse.Messages.First().Value)
                        if (LocalSettings.Messages.TryAdd(message.Id, message))
                            if (!exists) exists = true;

                    // A single notification is sent when at least one message was new. It carries
                    // the last message in the list, which may be one that was already stored.
                    if (exists) MessagingCenter.Send(LocalSettings.DummyObject, "MessageData", serviceResponse.Messages.First().Value.Last());
                }

                // A server-reported error does not throw: the loading indicator is hidden, the
                // message is shown, and Data is still returned, often as default.
                if (serviceResponse.Error)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(serviceResponse.ErrorMessage);
                }

                return serviceResponse.Data;
            });
        }

        /// <summary>
        /// Posts data exactly as given, as a form-urlencoded body. It does not wrap data in a
        /// ServiceRequest envelope, gzip it or retry.
        /// </summary>
        public async Task<TResult> PostStringAsync<TResult>(string uri, string data, string token, string header = "")
        {
            if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return default;
            }

            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient(token);

            if (!string.IsNullOrEmpty(header)) AddHeaderParameter(httpClient, header);

            using var content = new StringContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            using var response = await httpClient.PostAsync(uri, content, CT);

            await HandleResponse(response);

            return JsonConvert.DeserializeObject<TResult>(await response.Content.ReadAsStringAsync(), _serializerSettings);
        }

        /// <summary>
        /// The same type is sent and returned: data is serialized with JsonContent and the reply is
        /// deserialized back into TResult.
        /// </summary>
        public async Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "", string header = "")
        {
            if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return default;
            }

            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient(token);

            // Uses IsNullOrWhiteSpace, so a header made only of spaces is skipped here, while the
            // POST paths would still pass it to AddHeaderParameter.
            if (!string.IsNullOrWhiteSpace(header)) AddHeaderParameter(httpClient, header);
            using var content = new JsonContent(data);
            using var response = await httpClient.PutAsync(uri, content, CT);

            await HandleResponse(response);

            return JsonConvert.DeserializeObject<TResult>(await response.Content.ReadAsStringAsync(), _serializerSettings);
        }

        /// <summary>
        /// The response is neither inspected nor passed to HandleResponse, so a failed status code
        /// does not raise an exception here.
        /// </summary>
        public async Task DeleteAsync(string uri, string token = "")
        {
            if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return;
            }

            uri = string.Format(uri, Utils.GetServiceUrl());

            using var httpClient = CreateHttpClient(token);
            await httpClient.DeleteAsync(uri, CT);
        }

        /// <summary>
        /// Each call makes a new handler and client that decompress gzip and deflate replies.
        /// Accept is set from contentType, and a Bearer header is added only when token is not
        /// blank.
        /// </summary>
        private HttpClient CreateHttpClient(string token = "", string contentType = "application/json")
        {
            var _handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
            var httpClient = new HttpClient(_handler)
            {
                Timeout = TimeSpan.FromSeconds(120)
            };

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
            if (!string.IsNullOrWhiteSpace(token)) httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            return httpClient;
        }

        /// <summary>
        /// Adds a header named by parameter whose value is a new random GUID, so each client built
        /// this way sends a different value.
        /// </summary>
        private void AddHeaderParameter(HttpClient httpClient, string parameter)
        {
            if (httpClient == null) return;
            if (string.IsNullOrEmpty(parameter)) return;
            httpClient.DefaultRequestHeaders.Add(parameter, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Non-success codes read the body as the exception text. 401 and 403 become
        /// ServiceAuthenticationException, and every other code becomes HttpRequestExceptionEx
        /// carrying the status.
        /// </summary>
        private async Task HandleResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized) throw new ServiceAuthenticationException(content);

                throw new HttpRequestExceptionEx(response.StatusCode, content);

            }
        }

        #endregion
    }
    /// <summary>
    /// HttpContent that writes an object as gzip-compressed JSON at send time. Its own default
    /// JsonSerializer uses property names as declared, not camelCase.
    /// </summary>
    public class JsonContent : HttpContent
    {
        #region Private Properties

        private JsonSerializer Serializer { get; }

        private object Value { get; }

        #endregion

        #region Constructors

        public JsonContent(object value)
        {
            Serializer = new JsonSerializer();
            Value = value;
            Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // Content-Encoding tells the server that the body bytes are gzip-compressed JSON.
            Headers.ContentEncoding.Add("gzip");
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The compressed size is unknown until serialization runs, so no length is reported and
        /// the body is sent without a precomputed Content-Length.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1L;

            return false;
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return Task.Factory.StartNew(() =>
            {
                // leaveOpen is true so the transport stream survives disposal. The writer is
                // disposed first, flushing the JSON into the gzip stream, and then the gzip stream
                // is disposed, writing its footer.
                using var gZipStream = new GZipStream(stream, CompressionMode.Compress, true);
                using var streamWriter = new StreamWriter(gZipStream);
                Serializer.Serialize(streamWriter, Value);
            });
        }

        #endregion  
    }
}
