/*
 * Sends JSON requests to one base address through a single HttpClient that shares a cookie
 * container. Get and Post take relative URLs, require a success status and deserialize the body
 * with Json.NET. Init builds the client and container together.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Compass.Pms.Authentication.Helpers;

namespace Compass.Pms.Authentication.Services
{
    public class BaseClient
    {
        private HttpClient _client;
        private CookieContainer _cookieContainer;
        private Uri _baseUri;

        private Uri RequestServer { get; set; }
        private string _token = string.Empty;

        #region Constructors
        public BaseClient(string baseUrl)
        {
            Init(baseUrl);
        }

        /// <summary>
        /// With this constructor, SetUrl must run before AddCookie, Get or Post, because only Init
        /// assigns the client and container they use.
        /// </summary>
        public BaseClient()
        {

        }
        #endregion

        public void SetUrl(string url)
        {
            Init(url);
        }

        /// <summary>
        /// Every call replaces both objects, so cookies added earlier are dropped after SetUrl.
        /// Requests carry the container's cookies through the handler.
        /// </summary>
        private void Init(string url)
        {
            _baseUri = new Uri(url);
            _cookieContainer = new CookieContainer();

            HttpClientHandler handler = new HttpClientHandler()
            {
                CookieContainer = _cookieContainer
            };

            _client = new HttpClient(handler) { BaseAddress = _baseUri };

            _client.Timeout = TimeSpan.FromSeconds(60);  // Maximum 60 sec delay in receiving a response to a request
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public void AddCookie(string key, string value)
        {
            _token = value;
            Cookie newCookie = new Cookie(key, value);
            // The cookie is registered for _baseUri, so requests are sent with it only when they
            // match that address.
            _cookieContainer.Add(_baseUri, newCookie);
        }

        public async Task<T> Get<T>(string url) where T : class
        {
            var webResponse = await _client.GetAsync(url);
            // Any non-2xx status throws here, so the caller gets an exception rather than a null
            // result.
            webResponse.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<T>(await webResponse.Content.ReadAsStringAsync());
        }

        public async Task<T> Post<T, TU>(string url, TU data)
            where T : class
            where TU : class
        {
            try
            {
                var dataString = JsonConvert.SerializeObject(data);
                var content = new StringContent(dataString, Encoding.UTF8, "application/json");

                var webResponse = await _client.PostAsync(url, content);

                // Each 302 (Found) or 307 (RedirectKeepVerb) reply makes Post send the same
                // content to the Location header. This repeats until some other status comes back.
                while (webResponse.StatusCode == HttpStatusCode.Found
                    || webResponse.StatusCode == HttpStatusCode.RedirectKeepVerb)
                {
                    RequestServer = webResponse.Headers.Location;
                    webResponse = await _client.PostAsync(RequestServer, content);
                }

                if (!webResponse.IsSuccessStatusCode)
                {
                    // The exception message is the response's text form, which includes the status
                    // code and headers.
                    throw new Exception(webResponse.ToString());
                }

                return JsonConvert.DeserializeObject<T>
                    (await webResponse.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
