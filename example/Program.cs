using System.Net.Http;
using System.Text;
using System.Threading;
using AzureIoTCentralRestAPI;

// dotnet run --project example -- <appName> <accessToken> <deviceId> <propertiesJson> [baseUrl]
var api = AzureIoTCentralAPI.GetInstatnce();
api.SetAppName(args[0]);
api.SetAccessToken(args[1]);
// The base URL is optional; without a fifth argument the instance keeps its own.
if (args.Length > 4) { api.SetBaseUrl(args[4]); }
await api.PutUpdatePropertiesAsync(args[2], new StringContent(args[3], Encoding.UTF8, "application/json"), CancellationToken.None);
