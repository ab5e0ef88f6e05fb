// Stand-in for the Azure IoT Central devices REST API: device properties are updated and kept in memory.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

await Program.Start(args[0], args[1]).WaitForShutdownAsync();

public partial class Program
{
    public static WebApplication Start(string url, string token)
    {
        var devices = new ConcurrentDictionary<string, JsonObject>();
        var app = WebApplication.Create();
        app.Urls.Add(url);
        app.MapPut("/{appName}/api/preview/devices/{deviceId}/properties", (string appName, string deviceId, JsonObject body, HttpRequest request) =>
        {
            if (request.Headers.Authorization != "SharedAccessSignature " + token) { return Results.Unauthorized(); }
            var properties = devices.GetOrAdd(appName + "/" + deviceId, _ => new JsonObject());
            lock (properties)
            {
                foreach (var (name, value) in body) { properties[name] = value?.DeepClone(); }
                return Results.Text(properties.ToJsonString(), "application/json");
            }
        });
        app.StartAsync().Wait();
        return app;
    }
}
