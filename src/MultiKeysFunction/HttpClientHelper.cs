/*
 * Wraps HttpClient for REST calls against a single base address. Each verb method creates and
 * disposes its own HttpClient and configures it through InitHttp. It sends the request and, on a
 * non-success status, parses the body as RemoteServiceErrorResponse and throws ApiException with
 * its Error. Otherwise it returns the response unread. BaseAddress must be set before any call,
 * because relative request URIs are resolved against it. GetQueryString flattens an object, via
 * its JSON form, into path=value pairs.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Net.Http.Headers;
using System.Web;
using MultiKeysFunction.CustomException;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MultiKeysFunction
{
    /// <summary>
    /// 抽象类
    /// </summary>
    public abstract class HttpClientHelper
    {
        /// <summary>
        /// Set only through BaseAddress. While it is null, requests with relative URIs fail inside
        /// HttpClient.
        /// </summary>
        private Uri _baseAddress;

        /// <summary>
        /// 基础路由
        /// </summary>
        public string BaseAddress
        {
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                // new Uri accepts only an absolute URI, so a relative value fails here rather than
                // at request time.
                _baseAddress = new Uri(value);
            }
        }

        /// <summary>
        /// Http Get
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> GetAsync(string uri)
        {
            using HttpClient client = new();
            InitHttp(client);
            // HttpClient combines uri with the base address. A leading slash discards any path
            // segments of the base.
            var result = await client.GetAsync(uri);
            if (!result.IsSuccessStatusCode)
            {
                var content = await result.Content.ReadAsStringAsync();
                // An error body that is not JSON makes DeserializeObject throw, so callers can see
                // that exception instead of ApiException.
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(content)?.Error);
            }
            // The response is returned undisposed, so the caller owns it. Its content is buffered
            // by this GetAsync overload and stays readable after the client is disposed.
            return result;
        }

        /// <summary>
        /// Http Post
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> PostAsync(string uri, string json)
        {
            using HttpClient client = new();
            InitHttp(client);
            // A null json sends an empty body, still labelled application/json with UTF-8.
            var content = new StringContent(json ?? "", Encoding.UTF8, "application/json");
            var result = await client.PostAsync(uri, content);
            if (!result.IsSuccessStatusCode)
            {
                var err = await result.Content.ReadAsStringAsync();
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(err)?.Error);
            }
            return result;
        }

        /// <summary>
        /// Http Post
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> PostAsync(string uri, HttpContent content)
        {
            using HttpClient client = new();
            InitHttp(client);

            // The content is sent exactly as the caller built it, with its own headers and
            // encoding, such as multipart form data.
            var response = await client.PostAsync(uri, content);
            if (!response.IsSuccessStatusCode)
            {
                var err = await response.Content.ReadAsStringAsync();
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(err)?.Error);
            }
            return response;
        }

        /// <summary>
        /// Http Put
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> PutAsync(string uri, string json)
        {
            using HttpClient client = new();
            InitHttp(client);
            var content = new StringContent(json ?? "", Encoding.UTF8, "application/json");
            var result = await client.PutAsync(uri, content);
            if (!result.IsSuccessStatusCode)
            {
                var err = await result.Content.ReadAsStringAsync();
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(err)?.Error);
            }
            return result;
        }

        /// <summary>
        /// Http Delete
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> DeleteAsync(string uri)
        {
            using HttpClient client = new();
            InitHttp(client);
            var result = await client.DeleteAsync(uri);
            if (!result.IsSuccessStatusCode)
            {
                var err = await result.Content.ReadAsStringAsync();
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(err)?.Error);
            }
            return result;
        }

        /// <summary>
        /// http设置 
        /// </summary>
        /// <param name="client"></param>
        private void InitHttp(HttpClient client)
        {
            client.BaseAddress = _baseAddress;
            // Five hours replaces HttpClient's 100-second default.
            client.Timeout = TimeSpan.FromHours(5);
            // Each call builds a fresh HttpClient, so adding this header here never duplicates it.
            client.DefaultRequestHeaders.Add("accept-language", "zh-Hans");
        }

        /// <summary>
        /// Resolves url against the base address only to read its query string. ParseQueryString
        /// decodes each value, and each non-empty value is then re-encoded with UrlEncode, while
        /// keys keep their parsed form. The text after the first ? in url is replaced by the
        /// rebuilt list. Example: ?name=a b becomes ?name=a+b, because UrlEncode writes a space as
        /// +.
        /// </summary>
        private string EncodeUri(string url)
        {
            Uri uri = new(_baseAddress, url);
            NameValueCollection nvc = HttpUtility.ParseQueryString(uri.Query);
            if (nvc.Count == 0)
            {
                return url;
            }
            StringBuilder sb = new();
            foreach (string key in nvc)
            {
                string value = nvc[key];
                if (!string.IsNullOrEmpty(value))
                {
                    value = HttpUtility.UrlEncode(value);
                }
                sb.Append($"{key}={value}&");
            }
            string qs = string.Empty;
            int index = url.IndexOf("?");
            if (index > -1)
            {
                qs = url[(index + 1)..];
            }
            if (sb.Length > 0)
            {
                // Drops the trailing & left after the last pair.
                sb.Remove(sb.Length - 1, 1);
            }
            return url.Replace(qs, sb.ToString());
        }

        /// <summary>
        /// Serializes obj to a JToken, collects the leaf pairs and joins them with &amp;. Example:
        /// new { Page = 1, Tags = new[] { "a", "b" } } yields Page=1&amp;Tags[0]=a&amp;Tags[1]=b.
        /// </summary>
        internal string GetQueryString<T>(T obj) where T : class
        {
            List<string> fieldList = new();
            JToken jToken = JToken.FromObject(obj);
            SetQueryStringList(jToken, fieldList);

            return string.Join("&", fieldList);
        }

        private void SetQueryStringList(JToken jToken, List<string> queryStrList)
        {
            // Objects, arrays and properties are walked recursively in document order. A nested
            // value therefore gets its full JSON path as its key, such as Filter.Name=x.
            if (jToken.Type == JTokenType.Object || (jToken.Type == JTokenType.Array) || (jToken.Type == JTokenType.Property))
            {
                foreach (JToken child in jToken)
                {
                    SetQueryStringList(child, queryStrList);
                }
            }
            else if (jToken.Type != JTokenType.Null && jToken.Type != JTokenType.None)
            {
                // Reached only for leaf values that are not null. A null property adds no pair at
                // all.
                var jTokenValue = jToken.ToString();
                if (jToken.Type == JTokenType.Date)
                {
                    // Dates are written as yyyy-MM-dd HH:mm:ss, without fractions or offset.
                    jTokenValue = jToken.Value<DateTime>().ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Only the value is escaped, with EscapeDataString, where a space becomes %20. The
                // path key is added as it stands, dots and brackets included.
                queryStrList.Add(jToken.Path + "=" + Uri.EscapeDataString(jTokenValue));
            }
        }
    }
}
