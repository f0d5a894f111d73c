/*
 * Builds JSON requests to the configured API, sends them, and turns every outcome into a response
 * object of type T instead of throwing. SendAsync runs only through the connectivity service. It
 * asks the overridable CreateUserRequest for the message and sends it on the shared HttpClient. It
 * then either hands the body to a success callback or maps the status code to Error or
 * ModelErrors. Subclasses add headers by overriding CreateUserRequest, and build query strings
 * with CreateQuery.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalbeRio.Services
{
    public abstract class ApiServiceBase
    {
        /// <summary>
        /// Static verb objects for PATCH and COPY, so subclasses can pass them to SendAsync without
        /// creating new ones per call.
        /// </summary>
        protected static readonly HttpMethod httpMethodPatch = new HttpMethod("PATCH");

        protected static readonly HttpMethod httpMethodCopy = new HttpMethod("COPY");

        private readonly IConnectivityService connectivityService;

        private readonly HttpClient httpClient;

        private readonly string apiUri;

        public ApiServiceBase(IConfigOptions config, IConnectivityService connectivityService, HttpClient httpClient)
        {
            this.apiUri = config.ApiUri;

            this.connectivityService = connectivityService;

            this.httpClient = httpClient;
        }

        protected virtual Task<HttpRequestMessage> CreateUserRequest(string uri, HttpMethod method, object content)
        {
            var request = new HttpRequestMessage();

            request.Method = method;

            // Trailing slashes are trimmed from the base so the join adds exactly one: base
            // "host/v1/" and uri "positions" give "host/v1/positions".
            request.RequestUri = new Uri(string.Format("{0}/{1}", this.apiUri.TrimEnd('/'), uri));

            // With null content the request has no body and no Content-Type header.
            if (content != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(content));

                request.Content.Headers.ContentType = new global::System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            }

            // Returns an already completed task so overrides can await the base and then add
            // headers.
            return Task.FromResult(request);
        }

        /// <summary>
        /// Only values are escaped; keys are used as given. Pairs ("q","a b") and ("n","1") give
        /// "?q=a%20b&amp;n=1". With no pairs it returns null, not an empty string.
        /// </summary>
        protected string CreateQuery(params KeyValuePair<string, string>[] kvps)
        {
            if (kvps.Length > 0)
            {
                var pairs = kvps.Select(kvp => $"{kvp.Key}={Uri.EscapeDataString(kvp.Value)}");
                return $"?{String.Join("&", pairs)}";
            }

            return null;
        }

        /// <summary>
        /// Returns default(T), so null, when offline, because ExecuteIfConnected skips the
        /// delegate. Otherwise it returns a T whose Error or ModelErrors mark failure.
        /// successAction gets the raw body and the new T so the caller can fill it. errorAction
        /// sees the body and the response before the status mapping below runs.
        /// </summary>
        protected async Task<T> SendAsync<T>(string uri, HttpMethod method, object content = null, Action<string, T> successAction = null, Action<string, HttpResponseMessage> errorAction = null) where T : HttpResponse, new()
        {
            return await this.connectivityService.ExecuteIfConnected(async () =>
            {
                var appResp = new T();

                try
                {
                    var message = await CreateUserRequest(uri, method, content);

                    HttpResponseMessage response;

                    try
                    {
                        response = await this.httpClient.SendAsync(message);
                    }
                    catch (Exception ex)
                    {
                        // A transport failure, with no response at all, becomes COMM_ERROR, and no
                        // body is read.
                        appResp.Error = new Error { Code = "COMM_ERROR", Message = "An error occurred while communicating with the server." };
                        return appResp;
                    }

                    var json = await response.Content.ReadAsStringAsync();

                    // On success the T stays empty unless successAction fills it.
                    if (response.IsSuccessStatusCode)
                    {
                        successAction?.Invoke(json, appResp);
                    }
                    else
                    {
                        errorAction?.Invoke(json, response);

                        if (response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            // A 500 body is expected to be an Error in JSON. If it is not, the
                            // parse throws and the outer catch sets API_ERROR.
                            var errorResponseObject = JsonConvert.DeserializeObject<Error>(json);

                            appResp.Error = errorResponseObject;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            // Do Not Localize
                            appResp.Error = Error.CreateNotFound();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            try
                            {
                                // A 400 body is read as a map from field name to a list of
                                // messages. Only the first message per field is kept, and fields
                                // with null or empty lists are dropped.
                                // {"Email":["Required","Invalid"]} gives
                                // ModelErrors["Email"].Message = "Required".
                                var values = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(json);

                                var messages = new Dictionary<string, Error>();

                                if (values != null)
                                {
                                    foreach (var value in values)
                                    {
                                        if (value.Value != null && value.Value.Count > 0)
                                        {
                                            messages.Add(value.Key, new Error { Message = value.Value[0]?.ToString() });
                                        }
                                    }
                                }

                                appResp.ModelErrors = messages;
                            }
                            catch (Exception ex)
                            {
                                appResp.Error = new Error { Code = "APPLICATION_ERROR", Message = ex.ToString() };
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Conflict)
                        {
                            // A 409 passes the raw body through as the message.
                            appResp.Error = new Error { Code = "CONFLICT", Message = json };
                        }
                        else
                        {
                            // Do Not Localize
                            appResp.Error = new Error { Code = "APPLICATION_ERROR", Message = $"({response.StatusCode}) - {response.ReasonPhrase}" };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception, including one from CreateUserRequest or from reading
                    // the body, becomes API_ERROR.
                    appResp.Error = new Error { Code = "API_ERROR", Message = "An error occurred while communicating with the server." };
                }

                return appResp;
            });
        }
    }
}
