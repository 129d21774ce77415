/*
 * Runs the app's network helpers against HTTP servers on the local machine. Serve starts an
 * HttpListener and answers each request on a background task with the given function; servers are
 * kept so Dispose can close them and restore sServerUrl. Coroutine requests go through Send, which
 * runs them on engine loop frames, while async ApiClient calls are awaited directly. Downloads run
 * off the loop and are watched through globals flags with SpinWait.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The outside-call helpers: ApiClient (J27); HttpClientRequest, FileDownloadWithProgress, ClipboardHelper and
// GamingServices (J28), against the stand-in server or a small server on 127.0.0.1 made for the case.
public class OutsideCallTests : IDisposable
{
    readonly List<HttpListener> servers = new();
    /// <summary>
    /// Captured as the instance is built, before any test changes it, so Dispose can put the same
    /// URL back.
    /// </summary>
    readonly string sServerWas = globals.sServerUrl;

    public OutsideCallTests()
    {
        EngineLoop.Reset();
        // async answers must not wait for xunit's context, which this thread's frames keep busy
        SynchronizationContext.SetSynchronizationContext(null);
    }

    public void Dispose()
    {
        foreach (var l in servers) l.Close();
        globals.sServerUrl = sServerWas;
        EngineLoop.Reset();
    }

    // a server on 127.0.0.1 that answers each request with answer(request, body); returns its address
    string Serve(Func<HttpListenerRequest, string, (int, string)> answer)
    {
        string url = AppRun.Closed();
        var l = new HttpListener();
        // HttpListener prefixes must end in a slash, so one is added to the address.
        l.Prefixes.Add(url + "/");
        l.Start();
        servers.Add(l);
        Task.Run(async () =>
        {
            // Requests are served one at a time, in order, until the listener is closed.
            while (l.IsListening)
            {
                var c = await l.GetContextAsync();
                // The request body is read in full first so the answer function gets it as a
                // string; the length header counts UTF-8 bytes, not characters.
                var (code, text) = answer(c.Request, new StreamReader(c.Request.InputStream).ReadToEnd());
                c.Response.StatusCode = code;
                c.Response.ContentLength64 = Encoding.UTF8.GetByteCount(text);
                await c.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(text));
                c.Response.Close();
            }
        });
        return url;
    }

    /// <summary>
    /// Empty behaviour that only hosts the coroutine.
    /// </summary>
    class Runner : MonoBehaviour { }

    // the request's coroutine on the engine loop, to its end
    static void Send(HttpClientRequest req)
    {
        bool bDone = false;
        // bDone turns true only after SendWebRequest's enumerator has finished, retries included.
        IEnumerator Run() { yield return req.SendWebRequest(); bDone = true; }
        new GameObject().AddComponent<Runner>().StartCoroutine(Run());
        Assert.True(EngineLoop.RunUntil(() => bDone, 600));
    }

    [Fact]
    public async Task ApiCallsAreSignedAndAnswered()
    {
        globals.sServerUrl = AppRun.Server();
        var api = new ApiClient();
        const string sRefused = "\"message\":\"no licence\"";
        // Without a licence, each licensed call returns the server's refusal text rather than
        // throwing; departments and account deletion answer in their own formats.
        Assert.Contains(sRefused, await api.RegisterAsync("Anna@Company.example", "4.3.0", "Linux", "u1", "pc"));
        Assert.Contains(sRefused, await api.VerifyPinAsync("anna@company.example", "1234"));
        Assert.Contains(sRefused, await api.SendSmsAsync("anna@company.example", "+358401234567"));
        Assert.Contains(sRefused, await api.RefreshLicenseAsync("EXAMPLECUSTOMER00001", "anna@company.example"));
        Assert.Contains(sRefused, await api.SubscribeAsync("EXAMPLECUSTOMER00001", "trx1", true));
        Assert.StartsWith("{\"departments\":\"", await api.GetDepartmentsAsync("EXAMPLECUSTOMER00001"));
        Assert.Equal("rc:0 no such account", await api.DeleteAccountAsync("nobody@company.example"));
    }

    [Fact]
    public async Task ApiTakesTheNextServerAndFailsWhenNoneAnswers()
    {
        // Hosts starting with "api1." answer 503, so the client moves on to the next server, which
        // echoes the body; the echo shows the email was lowercased before sending.
        globals.sServerUrl = Serve((r, body) => r.RawUrl.StartsWith("/api1.") ? (503, "down") : (200, body));
        Assert.Equal("{\"email\":\"anna@company.example\",\"pin\":\"1234\"}", await new ApiClient().VerifyPinAsync("Anna@Company.example", "1234"));

        globals.sServerUrl = AppRun.Closed();
        // With nothing listening on the address, every server fails and a plain Exception names
        // the endpoint.
        var e = await Assert.ThrowsAsync<Exception>(() => new ApiClient().SendSmsAsync("anna@company.example", "1"));
        Assert.Equal("ApiClient: all servers failed for endpoint 'send_sms'", e.Message);
    }

    [Fact]
    public void HttpClientRequestGetsAndPostsFormsAndFiles()
    {
        string url = Serve((r, body) => (200, r.HttpMethod + " " + r.ContentType + " " + body));
        var get = HttpClientRequest.Get(url + "/a");
        Send(get);
        Assert.Equal(UnityWebRequest.Result.Success, get.result);
        // A GET has no content type and no body, so the echo is the method followed by two spaces.
        Assert.Equal("GET  ", get.downloadHandler.text);

        var form = new WWWForm();
        form.AddField("name", "a b");
        var post = HttpClientRequest.Post(url, form);
        Send(post);
        // The form encodes the space in "a b" as '+'.
        Assert.Equal("POST application/x-www-form-urlencoded name=a+b", post.downloadHandler.text);

        var file = HttpClientRequest.Post(url, new List<IMultipartFormSection> { new MultipartFormFileSection("file", Encoding.UTF8.GetBytes("DATA"), "a.txt", "text/plain") });
        Send(file);
        Assert.StartsWith("POST multipart/form-data", file.downloadHandler.text);
        Assert.Contains("filename=a.txt", file.downloadHandler.text);
        // The file bytes sit between the blank line that ends the part headers and the CRLF that
        // closes the part.
        Assert.Contains("\r\n\r\nDATA\r\n", file.downloadHandler.text);
        Assert.Equal(200, file.responseCode);
    }

    [Fact]
    public void HttpClientRequestRetriesAndTimesOut()
    {
        int iHits = 0;
        // The server fails twice and then succeeds, so the request retries after each 500 and ends
        // on the third hit.
        string url = Serve((r, body) => ++iHits < 3 ? (500, "busy") : (200, "ok"));
        var req = HttpClientRequest.Get(url);
        Send(req);
        Assert.Equal(3, iHits);
        Assert.Equal(UnityWebRequest.Result.Success, req.result);
        Assert.Equal("ok", req.downloadHandler.text);

        // Starting at -10 keeps every answer in the next run below 3, so all fail; three hits
        // raise it to -7, the default number of tries.
        iHits = -10;
        var refused = HttpClientRequest.Get(url);
        Send(refused);
        Assert.Equal(-7, iHits);   // three tries
        Assert.Equal(UnityWebRequest.Result.ProtocolError, refused.result);
        Assert.StartsWith("HTTP Error: 500", refused.error);

        // The answer sleeps 2.5 seconds, past the 1-second timeout, so the request ends as a
        // network error reading "Request timeout".
        var late = HttpClientRequest.Get(Serve((r, body) => { Thread.Sleep(2500); return (200, "late"); }));
        late.timeout = 1;
        late.retryCount = 1;
        Send(late);
        Assert.True(late.isNetworkError);
        Assert.Equal("Request timeout", late.error);
    }

    [Fact]
    public void FileIsDownloadedWithProgress()
    {
        string url = Serve((r, body) => (200, new string('x', 300000)));
        string sFile = Path.Combine(AppRun.NewDir(), "ex101.mp4");
        globals.iDownloadStatus = 0;
        int iChanges = globals.iExIconChanges;
        new GameObject("App").AddComponent<FileDownloadWithProgress>().DownloadFile(url + "/mediabucket.example/data/4.3/ex101.mp4", sFile);
        // iDownloadStatus turns 1 when the download succeeds; afterwards the file has all 300000
        // bytes, progress is 100 and the icon change counter has moved once.
        Assert.True(SpinWait.SpinUntil(() => globals.iDownloadStatus == 1, 30000));
        Assert.Equal(300000, new FileInfo(sFile).Length);
        Assert.Equal(100, globals.iDownloadProgress);
        Assert.Equal(iChanges + 1, globals.iExIconChanges);
    }

    [Fact]
    public void BrokenDownloadIsReportedAndItsPartDeleted()
    {
        // the connection closes after 4 of the 1000 bytes announced
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        Task.Run(() =>
        {
            // Reads the request once, sends headers announcing 1000 bytes with only four of them,
            // then the using closes the socket.
            using var so = tcp.AcceptSocket();
            so.Receive(new byte[4096]);
            so.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1000\r\n\r\npart"));
        });
        string sFile = Path.Combine(AppRun.NewDir(), "ex101.mp4");
        globals.iDownloadStatus = 0;
        new GameObject("App").AddComponent<FileDownloadWithProgress>().DownloadFile("http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/ex101.mp4", sFile);
        // Status 2 reports the failure, and the partial file is removed.
        Assert.True(SpinWait.SpinUntil(() => globals.iDownloadStatus == 2, 30000));
        Assert.False(File.Exists(sFile));
        tcp.Stop();
    }

    [Fact]
    public void ClipboardIsReadAndWritten()
    {
        // Writing clipBoard sets the system copy buffer, and reading it returns whatever the
        // buffer holds.
        ClipboardHelper.clipBoard = "0W040O00G00000800000000G0W0020C";
        Assert.Equal("0W040O00G00000800000000G0W0020C", GUIUtility.systemCopyBuffer);
        GUIUtility.systemCopyBuffer = "pasted";
        Assert.Equal("pasted", ClipboardHelper.clipBoard);
    }

    [Fact]
    public void GamingServicesStartWithTheirEnvironment()
    {
        // Logged captures log output of the action; one frame lets GamingServices start and log
        // its environment.
        Assert.Contains("environment production", AppRun.Logged(() =>
        {
            new GameObject("App").AddComponent<GamingServices>();
            EngineLoop.Frame();
        }));
    }
}
