/*
 * Calls a remote API whose base address comes from the ApiUri app setting, through one shared
 * instance that is created on first use. CheckVersionAsync sends a GET with the customer number
 * and version in the query string. It then passes the response to GetResultAsync, which reads the
 * body and deserializes it from JSON into the requested type. A failed response becomes an
 * ApiException carrying the Error member of a RemoteServiceErrorResponse parsed from the body.
 */
using MultiKeysFunction.CustomException;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

namespace MultiKeysFunction
{
    public sealed class ApiService : HttpClientHelper
    {
        private static ApiService instance;

        /// <summary>
        /// 查询版本
        /// </summary>
        /// <param name="custNo"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public async Task<VersionDto?> CheckVersionAsync(string custNo, string version)
        {
            // UrlEncode stops an & or = inside either argument from splitting the query. The
            // inherited GetAsync already throws ApiException on a non-success status.
            var result = await GetAsync("/api/Upgrade/check-version?custNo=" + HttpUtility.UrlEncode(custNo) + "&version=" + HttpUtility.UrlEncode(version));
            return await GetResultAsync<VersionDto>(result);

        }
        private ApiService()
        {
            // The setter parses the setting into a Uri, so a missing ApiUri key throws
            // ArgumentNullException and a relative or malformed one throws UriFormatException,
            // both on the first read of Instance.
            BaseAddress = ConfigurationManager.AppSettings["ApiUri"];
        }

        public static ApiService Instance
        {
            get
            {
                // The instance is built on first access and reused afterwards, so the
                // configuration is read only once.
                if (instance == null)
                {
                    instance = new ApiService();
                }

                return instance;
            }
        }

        private string ToResult<T>(T model)
        {
            return JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resp"></param>
        /// <returns></returns>
        private async Task<T> GetResultAsync<T>(HttpResponseMessage resp)
        {
            var model = default(T);
            var content = await resp.Content.ReadAsStringAsync();
            if (resp.IsSuccessStatusCode)
            {
                model = JsonConvert.DeserializeObject<T>(content);
            }
            else
            {
                // If the error body is JSON without an Error member, the message is null. Text
                // that is not JSON makes DeserializeObject throw its own exception instead of
                // ApiException.
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(content)?.Error);
            }
            return model;
        }

        private async Task<string> GetResultAsync(HttpResponseMessage resp)
        {
            var content = await resp.Content.ReadAsStringAsync();
            if (!resp.IsSuccessStatusCode)
            {
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(content)?.Error);
            }
            return content;
        }
        /// <summary>
        /// Returns the response body as a stream and maps failures to ApiException the same way the
        /// string variants do.
        /// </summary>
        private async Task<Stream> GetStreamAsync(HttpResponseMessage resp)
        {
            var content = await resp.Content.ReadAsStreamAsync();
            if (!resp.IsSuccessStatusCode)
            {
                throw new ApiException(JsonConvert.DeserializeObject<RemoteServiceErrorResponse>(await resp.Content.ReadAsStringAsync())?.Error);
            }
            return content;
        }
    }
}
