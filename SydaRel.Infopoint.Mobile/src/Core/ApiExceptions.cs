/*
 * Defines two exception types for failed service calls. ServiceAuthenticationException can carry a
 * content string, which stays null when the parameterless constructor is used.
 * HttpRequestExceptionEx adds the HTTP status code to HttpRequestException, and its shorter
 * constructors chain to the three-argument one, passing null for the missing message and inner
 * exception.
 */
using System;
using System.Net;
using System.Net.Http;

namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Exception thrown when an unauthorized request is made
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Exception provides additional HttpStatusCode
    /// </summary>
    public class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpStatusCode HttpCode { get; }

        public HttpRequestExceptionEx(HttpStatusCode code) : this(code, null, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message) : this(code, message, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message, Exception inner) : base(message, inner)
        {
            HttpCode = code;
        }
    }
}
