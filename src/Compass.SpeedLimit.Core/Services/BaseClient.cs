/*
 * Wraps one HttpClient around a base address to exchange JSON with a web service. The constructor
 * sets the base address, a 60-second timeout, a JSON Accept header and a cookie container that the
 * handler draws on for every request. AddCookie stores a value there, so it has to run before the
 * calls that need it. Get, Post, Put and Delete turn a successful response body into the requested
 * type with Json.NET and return null for any non-success status, while GetImage returns raw bytes.
 * Post, Put and Delete send the request again to the Location of each 302 or 307 reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Compass.SpeedLimit.Core.Services
{
    public class BaseClient
    {
        /// <summary>
        /// Shared with the handler, so cookies added here or set by server responses go out on
        /// later requests to matching hosts.
        /// </summary>
        private readonly CookieContainer _cookieContainer;
        private string _token = string.Empty;
        private readonly Uri _baseUri;

        private readonly HttpClient _client;

        /// <summary>
        /// Holds the Location of the most recent redirect followed by Post, Put or Delete.
        /// </summary>
        private Uri RequestServer { get; set; }

        #region Constructor

        public BaseClient(string baseUrl)
        {
            _baseUri = new Uri(baseUrl);
            _cookieContainer = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler { CookieContainer = _cookieContainer };
            // Relative paths resolve against BaseAddress by standard URI rules: a base that has a
            // path must end in "/", or its last segment is replaced.
            _client = new HttpClient(handler) { BaseAddress = _baseUri };

            // When this time runs out, the request throws instead of returning null.
            _client.Timeout = TimeSpan.FromSeconds(60);
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        #endregion Constructor

        #region Public Methods

        public void AddCookie(string key, string value)
        {
            // Keeps the value in _token and also adds it as a cookie scoped to the base address's
            // host.
            _token = value;
            var cookie = new Cookie(key, value);
            _cookieContainer.Add(_baseUri, cookie);
        }

        public async Task<T> Get<T>(string url) where T : class
        {
            var response = await _client.GetAsync(url);
            // A non-success status gives null, which callers cannot tell apart from a JSON null
            // body; network failures and timeouts are thrown instead.
            if (response.IsSuccessStatusCode)
            {
                string responseMessageContent = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseMessageContent);
            }
            return null;
        }

        public async Task<byte[]> GetImage(string url)
        {
            var response = await _client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsByteArrayAsync();
            }
            return null;
        }

        public async Task<T> Post<T, TU>(string url, TU data) where T : class where TU : class
        {
            try
            {
                // The request is written with DataContractJsonSerializer, so data contract
                // attributes on TU shape it, while the reply is read with Json.NET.
                DataContractJsonSerializer jsonSer = new DataContractJsonSerializer(typeof(TU));
                MemoryStream memoryStream = new MemoryStream();
                jsonSer.WriteObject(memoryStream, data);
                // Rewinds the stream so ReadToEnd reads back the JSON just written; without it the
                // body would be empty.
                memoryStream.Position = 0;
                StreamReader streamReader = new StreamReader(memoryStream);
                var content = new StringContent(streamReader.ReadToEnd(), Encoding.UTF8, "application/json");
                HttpResponseMessage postResponse = await _client.PostAsync(url, content);

                // Some server will redirect HTTP Post/Put/Delete automatically to HTTPS somehow, here is a special handling.
                while (postResponse.StatusCode == HttpStatusCode.Found || postResponse.StatusCode == HttpStatusCode.RedirectKeepVerb)
                {
                    // Each 302 or 307 sends the same content again to the given Location with the
                    // same verb, until some other status comes back.
                    RequestServer = postResponse.Headers.Location;
                    postResponse = await _client.PostAsync(RequestServer, content);
                }

                if (!postResponse.IsSuccessStatusCode)
                {
                    return null;
                }

                string responseContent = await postResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception they would without the catch.
                throw;
            }
        }

        public async Task<T> Put<T, TU>(string url, TU data) where T : class where TU : class
        {
            try
            {
                // Serializes just as Post does; only the verb differs.
                DataContractJsonSerializer jsonSer = new DataContractJsonSerializer(typeof(TU));
                MemoryStream memoryStream = new MemoryStream();
                jsonSer.WriteObject(memoryStream, data);
                memoryStream.Position = 0;
                StreamReader streamReader = new StreamReader(memoryStream);
                var content = new StringContent(streamReader.ReadToEnd(), Encoding.UTF8, "application/json");
                HttpResponseMessage putResponse = await _client.PutAsync(url, content);

                // Some server will redirect HTTP Post/Put/Delete automatically to HTTPS somehow, here is a special handling.
                while (putResponse.StatusCode == HttpStatusCode.Found || putResponse.StatusCode == HttpStatusCode.RedirectKeepVerb)
                {
                    RequestServer = putResponse.Headers.Location;
                    putResponse = await _client.PutAsync(RequestServer, content);
                }

                if (!putResponse.IsSuccessStatusCode)
                {
                    return null;
                }

                string responseContent = await putResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<T> Delete<T>(string url) where T : class
        {
            try
            {
                // Sends no body, but a successful reply is still deserialized, so T must match
                // what the server returns for a delete.
                HttpResponseMessage deleteResponse = await _client.DeleteAsync(url);

                while (deleteResponse.StatusCode == HttpStatusCode.Found || deleteResponse.StatusCode == HttpStatusCode.RedirectKeepVerb)
                {
                    RequestServer = deleteResponse.Headers.Location;
                    deleteResponse = await _client.DeleteAsync(RequestServer);
                }

                if (!deleteResponse.IsSuccessStatusCode)
                {
                    return null;
                }

                string responseContent = await deleteResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Public Methods
    }
}
