/*
 * Drives the client against the stub server, checking that successive property updates merge and
 * that a wrong access token is refused; PutAsync configures the client for the stub before each
 * call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AzureIoTCentralRestAPI;
using Microsoft.AspNetCore.Builder;
using Xunit;

public class AzureIoTCentralAPITests : IDisposable
{
    /// <summary>
    /// Port 0 picks a free port; xUnit makes one instance per test, so each test starts with an
    /// empty stub.
    /// </summary>
    private readonly WebApplication Stub = Program.Start("http://127.0.0.1:0", "token");

    public void Dispose() => Stub.DisposeAsync().AsTask().Wait();

    private Task<bool> PutAsync(string token, string json)
    {
        var api = AzureIoTCentralAPI.GetInstatnce();
        api.SetBaseUrl(Stub.Urls.First() + "/{0}");
        api.SetAppName("myapp");
        api.SetAccessToken(token);
        return api.PutUpdatePropertiesAsync("dev1", new StringContent(json, Encoding.UTF8, "application/json"), CancellationToken.None);
    }

    [Fact]
    public async Task UpdatesKeepEarlierProperties()
    {
        Assert.True(await PutAsync("token", "{\"fanSpeed\":3}"));
        var output = new StringWriter();
        // Output is captured only from here, so the merged reply from the second call shows
        // fanSpeed was kept from the first.
        Console.SetOut(output);
        Assert.True(await PutAsync("token", "{\"mode\":\"eco\"}"));
        Assert.Contains("{\"fanSpeed\":3,\"mode\":\"eco\"}", output.ToString());
    }

    [Fact]
    public async Task WrongTokenIsRefused()
    {
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => PutAsync("wrong", "{\"fanSpeed\":3}"));
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }
}
