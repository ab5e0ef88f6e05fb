/*
 * Sends device property updates to an Azure IoT Central REST endpoint through one shared instance
 * that holds the access token, app name and base URL template. Callers set these values first,
 * since the URL and authorization header are built from them when each request is made. The update
 * method builds the device URL and passes it to a private helper. That helper creates an
 * HttpClient for each call and returns the response body, or throws when the status is not a
 * success.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace AzureIoTCentralRestAPI
{
    /// <summary>
    /// Azure IoT Central Access Sample (C#).
    /// </summary>
    ///<remarks>
    /// https://learn.microsoft.com/ja-jp/rest/api/iotcentral/devices/update-properties?view=rest-iotcentral-devices-2022-10-31-preview#code-try-0
    /// </remarks>  
    public class AzureIoTCentralAPI
    {
        public static AzureIoTCentralAPI GetInstatnce() 
        { 
            return Instatnce; 
        }
        public void SetAccessToken(string token) 
        {
            if(AccessToken != token) { AccessToken = token; }
        }
        public void SetAppName(string name)
        {
            if (IoTCentralAppName != name) { IoTCentralAppName = name; }
        }
        public void SetBaseUrl(string url)
        {
            if (BaseUrl != url) { BaseUrl = url; }
        }


        public async Task<bool> PutUpdatePropertiesAsync(string deviceId, HttpContent jsonContent, CancellationToken cancellationToken)
        {
            var url = $"{string.Format(BaseUrl, IoTCentralAppName)}/api/preview/devices/{deviceId}/properties";
            var ret = await MethodAsync(url, Method.PUT, jsonContent, cancellationToken);
            Console.WriteLine("PutUpdatePropertiesAsync()");
            Console.WriteLine(ret);
            // A failed request throws from MethodAsync instead of producing false.
            return true;
        }

        private async Task<string> MethodAsync(string requestUrl, Method method, HttpContent content, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("SharedAccessSignature", AccessToken);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                var url = new Uri(requestUrl);

                // PUT and POST send the given content, while GET and every other value send a GET
                // without content.
                using (var response = method switch
                {
                    Method.GET => await client.GetAsync(url, cancellationToken),
                    Method.PUT =>
                        await client.PutAsync(url, content, cancellationToken),
                    Method.POST =>
                        await client.PostAsync(url, content, cancellationToken),
                    _ =>
                        await client.GetAsync(url, cancellationToken)
                })
                {
                    // This throws HttpRequestException on a non-2xx status, so only success bodies
                    // are read.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        #region Member Variables

        private string AccessToken = "";
        private string IoTCentralAppName = "";
        /// <summary>
        /// The {0} placeholder is filled with IoTCentralAppName by string.Format.
        /// </summary>
        private string BaseUrl = "https://{0}.azureiotcentral.com";

        public enum Method {
            GET,
            PUT,
            POST,
            DELETE
        }
        /// <summary>
        /// The instance is created eagerly, and all callers of GetInstatnce share its token and URL
        /// settings.
        /// </summary>
        private static AzureIoTCentralAPI Instatnce = new AzureIoTCentralAPI();
        #endregion
    }
}
