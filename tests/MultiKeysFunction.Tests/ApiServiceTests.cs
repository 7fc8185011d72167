/*
 * Checks that ApiService builds each HTTP request as expected and turns a failed reply into
 * ApiException. It does this by pointing ApiUri at an HttpListener on the loopback address. The
 * static constructor starts the listener and writes the app config before any test reads
 * ApiService.Instance. ServeAsync records each request, and each test compares the record after
 * its awaited call.
 */
using MultiKeysFunction.CustomException;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MultiKeysFunction.Tests;

/// <summary>
/// ApiService against a listener on this machine; a query holding "unknown" gets an error body.
/// </summary>
public class ApiServiceTests
{
    private static readonly HttpListener Listener = new();

    /// <summary>
    /// Only the latest request is kept, which is enough because the assembly turns off parallel
    /// test runs.
    /// </summary>
    private static string lastRequest;

    static ApiServiceTests()
    {
        // Port 0 lets the system pick a free port; the TCP listener is only used to learn that
        // port and is stopped so the HttpListener can bind it.
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var baseUri = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
        tcp.Stop();
        Listener.Prefixes.Add(baseUri);
        Listener.Start();
        // The serve loop runs in the background for the life of the test process and is never
        // awaited.
        _ = Task.Run(ServeAsync);

        // ApiService reads "ApiUri" from the app config the first time Instance is read.
        var configFile = Path.Combine(Path.GetTempPath(), $"MultiKeysFunction.Tests.{Guid.NewGuid()}.config");
        File.WriteAllText(configFile, $"<configuration><appSettings><add key=\"ApiUri\" value=\"{baseUri}\" /></appSettings></configuration>");
        // Points this process's app config at the temporary file, so ApiUri resolves to the
        // listener.
        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile);
    }

    private static async Task ServeAsync()
    {
        while (true)
        {
            var context = await Listener.GetContextAsync();
            var request = context.Request;
            // Method, path with query, content type and body, joined by single spaces; a GET or
            // DELETE has no content type and an empty body, hence the two trailing spaces the
            // tests expect.
            lastRequest = $"{request.HttpMethod} {request.Url.PathAndQuery} {request.ContentType} {new StreamReader(request.InputStream).ReadToEnd()}";
            // Any query containing unknown gets status 400 and a JSON body with an Error field.
            var failed = request.Url.Query.Contains("unknown");
            context.Response.StatusCode = failed ? 400 : 200;
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(failed ? "{\"Error\":\"未知客户\"}" : "{}"));
            context.Response.Close();
        }
    }

    [Fact]
    public async Task CheckVersionAsync_AsksTheServer_AndTurnsAnErrorBodyIntoApiException()
    {
        var version = await ApiService.Instance.CheckVersionAsync("C001", "1.2.0");

        Assert.NotNull(version);
        Assert.Equal("GET /api/Upgrade/check-version?custNo=C001&version=1.2.0  ", lastRequest);
        // The Error text of the 400 body becomes the exception message.
        var error = await Assert.ThrowsAsync<ApiException>(() => ApiService.Instance.CheckVersionAsync("unknown", "1.2.0"));
        Assert.Equal("未知客户", error.Message);
    }

    [Fact]
    public async Task OtherVerbs_ReachTheServer_AndTurnAnErrorBodyIntoApiException()
    {
        var api = ApiService.Instance;

        // A string body goes out as UTF-8 JSON, while a StringContent keeps its own media type.
        await api.PostAsync("/api/items", "{\"a\":1}");
        Assert.Equal("POST /api/items application/json; charset=utf-8 {\"a\":1}", lastRequest);
        await api.PostAsync("/api/items", new StringContent("b=2", Encoding.UTF8, "application/x-www-form-urlencoded"));
        Assert.Equal("POST /api/items application/x-www-form-urlencoded; charset=utf-8 b=2", lastRequest);
        await api.PutAsync("/api/items/1", "{\"a\":3}");
        Assert.Equal("PUT /api/items/1 application/json; charset=utf-8 {\"a\":3}", lastRequest);
        await api.DeleteAsync("/api/items/1");
        Assert.Equal("DELETE /api/items/1  ", lastRequest);

        // Every verb and both body kinds must throw on a 400 reply.
        await Assert.ThrowsAsync<ApiException>(() => api.PostAsync("/api/items?unknown", "{}"));
        await Assert.ThrowsAsync<ApiException>(() => api.PostAsync("/api/items?unknown", new StringContent("")));
        await Assert.ThrowsAsync<ApiException>(() => api.PutAsync("/api/items/1?unknown", "{}"));
        await Assert.ThrowsAsync<ApiException>(() => api.DeleteAsync("/api/items/1?unknown"));
    }
}
