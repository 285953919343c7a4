// Stand-in for the licence web service (SOAP, the DorriNix.Welmevex proxy; address from the
// appSettings key WelmevexUrl). It always refuses: no user is found, no licence is known, no key
// is given and no SFL requirement is answered.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class LicenceServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    public LicenceServer(int port)
    {
        Url = "http://127.0.0.1:" + port + "/Welmevex.asmx";
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static int Main(string[] args)
    {
        using (var server = new LicenceServer(args.Length > 0 ? int.Parse(args[0]) : 8090))
        {
            Console.WriteLine("Licence stand-in (always refuses) at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }

    public void Dispose() { listener.Close(); }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); } catch { return; }
            new StreamReader(context.Request.InputStream).ReadToEnd();
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            string result = operation == "GetUserInfoWithPassword" ? "<infoError>USER_NO_FOUND_ERROR</infoError>"
                : operation == "GetLicenseInfoFull" ? "<finalUser></finalUser><license></license><infoError>USER_NO_FOUND_ERROR</infoError>"
                : operation == "RequireSFL" ? "-1" : "USER_NO_FOUND_ERROR";
            byte[] data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result>" + result + "</" + operation + "Result></" + operation + "Response></soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
