/*
 * Checks three parts of the service core: ConfigForm reading its settings file, AppHelper running
 * child processes without stalling on their pipes, and AppHelper.SendRequest sending JSON or raw
 * text to a local HttpListener in place of the remote service. The assembly attribute below turns
 * off parallel runs for every test in the assembly, since these tests rewrite one settings file
 * and read process-wide state such as AppHelper.LastCommandOutput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FenviNia;
using Norletia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes the service's settings file (ConfigForm.SettingsFileName) in the program folder and
/// loads it, as the service does at its start.
/// </summary>
static class Settings
{
    internal static void Load(params string[] lines)
    {
        // Each call overwrites the whole file, CRLF-separated with a final CRLF, before
        // LoadSettings reads it.
        File.WriteAllText(Path.Combine(AppHelper.AppDirectory, ConfigForm.SettingsFileName), string.Join("\r\n", lines) + "\r\n");
        ConfigForm.LoadSettings();
    }
}

public class SettingsTests
{
    [Fact]
    public void SettingsFileIsReadAndUnknownKeysReadEmpty()
    {
        // serialValue=ABC=1 shows that the value is everything after the first = sign.
        Settings.Load("configPrinter=FORMA LIBRE", "useDatabase=1", "configDeactDec=0", "serialValue=ABC=1");

        Assert.Equal("FORMA LIBRE", ConfigForm.GetSetting(ConfigForm.configPrinterKey));
        Assert.Equal("ABC=1", ConfigForm.GetSetting(ConfigForm.serialValueKey));
        Assert.Equal("", ConfigForm.GetSetting("noSuchKey"));
        Assert.Equal("10", ConfigForm.GetSettingOrDefault("noSuchKey", "10"));
        // useDatabase=1 reads as true and configDeactDec=0 as unset, and ABC=1 does not pass as a
        // valid serial.
        Assert.True(ConfigForm.UseDatabase);
        Assert.False(ConfigForm.IsFlagSet("configDeactDec"));
        Assert.False(ConfigForm.ValidateSerial());
    }
}

public class ChildProcessTests
{
    [Fact]
    public void ChildThatFillsItsErrorPipeOrReadsItsInputEnds()
    {
        // The child writes 200000 bytes to its error pipe before any output, so the call can only
        // return if that pipe is drained, since a full pipe blocks the writer; Wait(30000) turns a
        // stall into a failure.
        Task<int> captured = Task.Run(() => AppHelper.RunAndCapture("/bin", "sh", "-c \"head -c 200000 /dev/zero >&2; echo done\""));
        Assert.True(captured.Wait(30000));
        // LastCommandOutput holds standard output only, without the error bytes.
        Assert.Equal("done\n", AppHelper.LastCommandOutput);

        // cat ends only when its input reaches end of file, and the error bytes must then be read
        // too.
        Task<int> logged = Task.Run(() => AppHelper.RunProcessLogged("/bin/", "sh", "-c \"cat; head -c 200000 /dev/zero >&2\""));
        Assert.True(logged.Wait(30000));
    }
}

/// <summary>
/// USEJSON_number goes out and comes back under the JSON name number, as the checks on the request
/// body and on the result show.
/// </summary>
public class PromptAnswer
{
    public string USEJSON_number { get; set; }
    public string status { get; set; }
}

public class SendRequestTests : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string baseUrl;
    readonly List<string> requests = new List<string>();

    public SendRequestTests()
    {
        int port = new Random().Next(20000, 40000);
        baseUrl = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(baseUrl + "/");
        listener.Start();
        Task.Run(() => Serve());
        Settings.Load("serviceBaseUrl=" + baseUrl);
    }

    public void Dispose() { listener.Close(); }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContext throws once Dispose closes the listener, which ends the loop.
            try { context = listener.GetContext(); } catch { return; }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            // The list is locked because this loop runs on a pool thread while the test reads it.
            lock (requests) requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + context.Request.Headers["Authorization"] + " " + body);
            // Any URL containing fail gets 400 with an error body; every other URL gets 200 with
            // number 77 and status ok.
            bool fail = context.Request.RawUrl.Contains("fail");
            byte[] answer = Encoding.UTF8.GetBytes(fail ? "{\"error\":\"bad\"}" : "{\"number\":\"77\",\"status\":\"ok\"}");
            context.Response.StatusCode = fail ? 400 : 200;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    [Fact]
    public void PostsJsonWithoutPrefixAndReadsTheAnswerBack()
    {
        string error;
        PromptAnswer result = AppHelper.SendRequest<PromptAnswer>("https://api.example.test/v1/send", new PromptAnswer { USEJSON_number = "5", status = "new" }, "Bearer T", false, out error);

        Assert.Equal("", error);
        Assert.Equal("77", result.USEJSON_number);
        Assert.Equal("ok", result.status);
        Assert.Equal("POST /api.example.test/v1/send Bearer T {\"number\":\"5\",\"status\":\"new\"}", requests[0]);
    }

    [Fact]
    public void GetPrefixReadsAndAnErrorStatusGivesNullWithTheAnswer()
    {
        string error;
        Assert.NotNull(AppHelper.SendRequest<PromptAnswer>("get://api.example.test/ruc/8-1-2", null, "", false, out error));
        Assert.StartsWith("GET /api.example.test/ruc/8-1-2", requests[0]);

        // A string body goes out as it is, and a 400 gives null with the answer body in error.
        Assert.Null(AppHelper.SendRequest<PromptAnswer>("https://api.example.test/fail", "<xml/>", "", false, out error));
        Assert.Equal("{\"error\":\"bad\"}", error);
        Assert.EndsWith(" <xml/>", requests[1]);
    }
}
