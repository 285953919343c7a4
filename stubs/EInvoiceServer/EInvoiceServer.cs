// Stand-in for the remote electronic-invoice services the providers call (Factura Fácil, The
// Factory HKA/EBI (SOAP Enviar, ConsultarRucDV), Alanube, WebPOS, Digifact, Satcom, The Factory
// HKA Venezuela, the Colombian UBL services and the DIAN SendBillSync): one HTTP server on
// 127.0.0.1. The program reaches it through the setting serviceBaseUrl, which puts the original
// host as first path segment, and through the WCF endpoint of Manager-Evbevio.exe.config
// (/wcf/Service.svc). It checks the fields each service requires and answers an error naming the
// one missing, numbers the documents, derives the CUFE and authorization from the document it
// got, and serves back the QR and XML it issued (/qr/<cufe>, /xml/<n>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

public class EInvoiceServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly JavaScriptSerializer json = new JavaScriptSerializer();
    readonly Dictionary<int, string> issuedXml = new Dictionary<int, string>();
    /// <summary>Digifact documents by type and number: CUFE, protocol, certification date.</summary>
    readonly Dictionary<string, string[]> certified = new Dictionary<string, string[]>();
    int counter;
    public readonly string BaseUrl;
    /// <summary>The body of the last request, as the service got it.</summary>
    public string LastRequest = "";

    public EInvoiceServer(int port)
    {
        BaseUrl = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static int Main(string[] args)
    {
        using (var server = new EInvoiceServer(args.Length > 0 ? int.Parse(args[0]) : 8089))
        {
            Console.WriteLine("E-invoice stand-in listening on " + server.BaseUrl);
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
            try { Handle(context); }
            catch (Exception ex) { Answer(context, 500, "text/plain", ex.Message); }
        }
    }

    static void Answer(HttpListenerContext context, int status, string type, string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = type + "; charset=utf-8";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    void Json(HttpListenerContext context, int status, object value) { Answer(context, status, "application/json", json.Serialize(value)); }

    int Next() { return Interlocked.Increment(ref counter); }

    /// <summary>A CUFE derived from the document: "FE" and the SHA-1 of what was sent.</summary>
    static string Cufe(string document)
    {
        // A real Colombian CUFE is a SHA-384 digest of set invoice fields, 96 hex digits. This one
        // is "FE" plus the first 38 of the 40 hex digits of a SHA-1 over the whole body, so it is
        // the same for the same body but carries none of the invoice fields.
        using (SHA1 sha = SHA1.Create())
            return "FE" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(document))).Replace("-", "").Substring(0, 38);
    }

    string Qr(string cufe) { return BaseUrl + "/qr/" + cufe; }

    /// <summary>The check digits the look-ups answer for a RUC: derived from it, two digits.</summary>
    static string Dv(string ruc) { return (Math.Abs(ruc.GetHashCode()) % 100).ToString("00"); }

    /// <summary>The first required field (a path of names through the JSON) that is missing or empty.</summary>
    static string Missing(object document, params string[] paths)
    {
        foreach (string path in paths)
        {
            object node = document;
            foreach (string name in path.Split('.'))
            {
                IDictionary<string, object> map = node as IDictionary<string, object>;
                node = map != null && map.ContainsKey(name) ? map[name] : null;
                if (node is ArrayList) node = ((ArrayList)node).Count > 0 ? ((ArrayList)node)[0] : null;
                if (node is object[]) node = ((object[])node).Length > 0 ? ((object[])node)[0] : null;
            }
            if (node == null || node as string == "") return path;
        }
        return null;
    }

    static string Field(XElement element, string name)
    {
        XElement found = element.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
        return found == null ? "" : found.Value;
    }

    void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath, body = LastRequest = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        string[] parts = path.Trim('/').Split('/');
        string host = parts[0], route = "/" + string.Join("/", parts.Skip(1));

        if (path.StartsWith("/qr/")) { Answer(context, 200, "text/plain", path.Substring(4)); return; }
        if (path.StartsWith("/xml/")) { Answer(context, 200, "application/xml", issuedXml[int.Parse(path.Substring(5))]); return; }
        if (path == "/wcf/Service.svc") { Soap(context, body); return; }
        if (route.EndsWith("WcfDianCustomerServices.svc")) { Dian(context, body); return; }

        object request = body.Trim().StartsWith("{") || body.Trim().StartsWith("[") ? json.DeserializeObject(body) : null;
        string missing;

        // RUC look-ups of Factura Fácil (/checkRUC/<password>/<ruc>/N), Digifact (GetInfoRuc?RUC=&TIPO=)
        // and Satcom (ConsultaRUCyDV?Ruc=&TipoRuc=): found for a well-formed cédula or RUC of the kind
        // asked for, natural ("1") when its first part is a province or letter code, else juridical ("2").
        if (route.Contains("/checkRUC/") || route.Contains("ConsultaRUCyDV") || route.Contains("GetInfoRuc"))
        {
            string ruc = context.Request.QueryString["Ruc"] ?? parts[parts.Length - 2];
            Match form = Regex.Match(ruc, @"^(?:(\d{1,2}|E|N|PE)|\d{3,10})-\d{1,4}-\d{1,6}$");
            string kind = form.Groups[1].Success ? "1" : "2", dv = Dv(ruc), name = "CONTRIBUYENTE " + ruc;
            // Any well-formed RUC of the kind asked for counts as found and gets the name
            // "CONTRIBUYENTE " plus the RUC, while the real look-ups answer only registered
            // taxpayers, with their registered name.
            bool found = form.Success && (context.Request.QueryString["TipoRuc"] ?? context.Request.QueryString["TIPO"] ?? kind) == kind;
            if (route.Contains("/checkRUC/"))
                Json(context, 200, new { valido = found, tipoRuc = kind, ruc = ruc, dv = dv, razonSocial = name });
            else if (route.Contains("GetInfoRuc"))
                Json(context, 200, new { Ok = found, TipoRuc = kind, Ruc = ruc, DV = dv, Nombre = name });
            else
                Json(context, 200, new { gResProcField = new[] { new { dMsgResField = found ? "CONTRIBUYENTE EXISTENTE" : "CONTRIBUYENTE NO EXISTENTE" } }, dRucField = ruc, dDVField = dv, dNombField = name });
            return;
        }
        // Alanube
        if (host.EndsWith("alanube.co"))
        {
            if ((missing = Missing(request, "receiver", "items", "totals")) != null) { Json(context, 400, new { message = "El campo " + missing + " es requerido" }); return; }
            int n = Next(); string cufe = Cufe(body);
            issuedXml[n] = "<rFE><dId>" + cufe + "</dId><gNoFirm><dQRCode>" + Qr(cufe) + "</dQRCode></gNoFirm></rFE>";
            Json(context, 200, new { document = new { cufe = cufe, xml = BaseUrl + "/xml/" + n } });
            return;
        }
        // WebPOS
        if (host.Contains("webposonline.com"))
        {
            if ((missing = Missing(request, "fiscalDoc.docNumber", "fiscalDoc.items", "fiscalDoc.payments")) != null)
            { Json(context, 200, new { authorized = false, dgiErrMsg = "Falta " + missing }); return; }
            string cufe = Cufe(body);
            Json(context, 200, new { authorized = true, cufe = cufe, qrContent = Qr(cufe), authNumber = Next().ToString(), authDate = DateTime.Now, dgiErrMsg = "" });
            return;
        }
        // Colombian UBL 2.1 services (FELCOLOMBIA, LORRINIX PROPIA, support documents)
        if (route.StartsWith("/api/ubl2.1/"))
        {
            if ((missing = Missing(request, "number", "customer", "legal_monetary_totals.payable_amount")) != null && (missing = Missing(request, "number", "seller", "legal_monetary_totals.payable_amount")) != null)
            { Json(context, 200, new { message = "error", ResponseDian = new { Envelope = new { Body = new { SendBillSyncResponse = new { SendBillSyncResult = new { StatusCode = "99", IsValid = "false", ErrorMessage = new { @string = new[] { "Regla: " + missing + " es requerido" } } } } } } } }); return; }
            string cufe = Cufe(body);
            Json(context, 200, new { message = "ok", cufe = cufe, cude = cufe, cuds = route.Contains("support") || route.Contains("sd-") ? cufe : null, ResponseDian = new { Envelope = new { Body = new { SendBillSyncResponse = new { SendBillSyncResult = new { StatusCode = "00", IsValid = "true", XmlDocumentKey = cufe, ErrorMessage = new { @string = new string[0] } } } } } } });
            return;
        }
        // Colombian emision.co service
        if (host.EndsWith("emision.co"))
        {
            if ((missing = Missing(request, "number", "customer", "legal_monetary_totals")) != null)
            { Json(context, 200, new { message = "error", document = new { errors = new[] { "Regla: " + missing + ", Rechazo: campo requerido." }, statusCode = 422 } }); return; }
            IDictionary<string, object> invoice = (IDictionary<string, object>)request;
            Json(context, 200, new { message = "ok", document = new { number = (invoice.ContainsKey("prefix") ? invoice["prefix"] : "") + "" + invoice["number"], uuid = Cufe(body), errors = new[] { "" }, statusCode = 200 } });
            return;
        }
        // Digifact (Dominican Republic and Panama)
        if (host.Contains("digifact.com"))
        {
            if (route.EndsWith("/login/get_token"))
            {
                if ((missing = Missing(request, "Username", "Password")) != null) { Json(context, 401, new { message = missing + " requerido" }); return; }
                // Username and Password only need to be present and non-empty. Their values are
                // not checked, unlike the real login, and the token is just a counter value.
                Json(context, 200, new { Token = "token-" + Next(), expira_en = DateTime.Now.AddDays(1).ToString("M/d/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture), otorgado_a = ((IDictionary<string, object>)request)["Username"] });
                return;
            }
            if (route.Contains("SHAREDINFO"))
            {
                // DATA2 = STAXID|<tax id>|NUMFACT|<number>|TIPODOC|<type>: a document certified before is served back.
                string[] data = (context.Request.QueryString["DATA2"] ?? "").Split('|');
                string[] found;
                if (data.Length > 5 && certified.TryGetValue(data[5] + "-" + data[3].TrimStart('0'), out found))
                {
                    string dte = "<rFE><gNoFirm><dQRCode><![CDATA[" + Qr(found[0]) + "]]></dQRCode></gNoFirm><gDGen><dProtAut>" + found[1] + "</dProtAut></gDGen></rFE>";
                    Json(context, 200, new { RESPONSE = new[] { new { CUFE = found[0], DTE = Convert.ToBase64String(Encoding.UTF8.GetBytes(dte)), FECHA_DE_CERTIFICACION = found[2] } } });
                    return;
                }
                Json(context, 200, new { RESPONSE = new[] { new { GUID = Cufe(context.Request.Url.Query), TRACKID = Next().ToString(), FECHA_DE_CERTIFICACION = DateTime.Now.ToString("M/d/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture), LINK_CONSULTA_DGII = Qr(Cufe(context.Request.Url.Query)) } } });
                return;
            }
            // Any Authorization header passes, whatever token it carries, whereas the real service
            // rejects a token it did not issue or one that has expired.
            if (context.Request.Headers["Authorization"] == null) { Json(context, 401, new { message = "Unauthenticated" }); return; }
            if (route.Contains("/Contingencia/"))
            {
                string taxId = context.Request.QueryString["TAXID"] ?? "";
                if (taxId == "") { Json(context, 400, new { message = "TAXID requerido" }); return; }
                Json(context, 200, new { RESPONSE = new[] { new { TAXID = taxId, USERNAME = context.Request.QueryString["USERNAME"], FECHA = DateTime.Now } } });
                return;
            }
            XElement document = XElement.Parse(body);
            foreach (string name in new[] { "Header", "Seller", "Buyer", "Items", "Totals" })
                if (document.Element(name) == null) { Json(context, 200, new { codigo = "400", descripcion = "Falta " + name, mensaje = "Documento rechazado" }); return; }
            XElement numberInfo = document.Descendants("Info").FirstOrDefault(e => (string)e.Attribute("Name") == "NumeroDF");
            string number = (string)document.Element("Header").Element("DocType") + "-" + (numberInfo == null ? "" : ((string)numberInfo.Attribute("Value")).TrimStart('0'));
            if (numberInfo != null && certified.ContainsKey(number))
            { Json(context, 200, new { authNumber = "", codigo = "400", descripcion = "Documento duplicado", mensaje = "Documento rechazado", infoDetails = new[] { new { dCodRes = "1513" } } }); return; }
            int n = Next(); string cufe = Cufe(body);
            issuedXml[n] = body;
            certified[number] = new[] { cufe, n.ToString("0000000000"), DateTime.Now.ToString("M/d/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) };
            Json(context, 200, new { suggestedFileName = (host.EndsWith(".do") || host.StartsWith("testnucdo") ? "E31" : "FE") + n.ToString("0000000000"), url = Qr(cufe), authNumber = cufe, issuedTimeStamp = DateTime.Now, enrolledTimeStamp = DateTime.Now, additionalInfo = new { ProtocoloAutorizacion = n.ToString("0000000000") }, codigo = "200", mensaje = "ok" });
            return;
        }
        // Satcom
        if (host.Contains("mysatcomla.com"))
        {
            if (route.EndsWith("/Procesar") && (context.Request.QueryString["comprobanteComprimido"] ?? "") == "") { Json(context, 200, new { EstadoComprobante = "RECHAZADO", MensajeError = "comprobanteComprimido es requerido" }); return; }
            string key = Cufe(context.Request.Url.Query);
            Json(context, 200, new { Autorizado = true, EstadoComprobante = "AUTORIZADO", ClaveAcceso = key, NumeroAutorizacion = Next().ToString(), FechaAutorizacion = DateTime.Now, InformacionAdicional = new { UrlQRCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(Qr(key))) } });
            return;
        }
        // The Factory HKA Venezuela
        if (host.Contains("thefactoryhka.com.ve"))
        {
            if (route.EndsWith("/Autenticacion"))
            {
                if ((missing = Missing(request, "usuario", "clave")) != null) { Json(context, 200, new { codigo = 403, mensaje = missing + " requerido" }); return; }
                Json(context, 200, new { codigo = 200, mensaje = "ok", token = "token-" + Next(), expiracion = DateTime.Now.AddDays(1) });
                return;
            }
            if ((missing = Missing(request, "documentoElectronico.encabezado.identificacionDocumento.numeroDocumento", "documentoElectronico.encabezado.totales.totalAPagar")) != null)
            { Json(context, 200, new { codigo = "203", mensaje = "Falta " + missing, validaciones = new[] { missing + " es requerido" } }); return; }
            int n = Next();
            Json(context, 200, new { codigo = "200", mensaje = "ok", resultado = new { numeroControl = "00-" + n.ToString("000000"), numeroDocumento = n.ToString(), urlConsulta = Qr(Cufe(body)), fechaAsignacionNumeroControl = DateTime.Now.ToString("dd/MM/yyyy"), horaAsignacion = DateTime.Now.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture).ToLower() } });
            return;
        }
        Answer(context, 404, "text/plain", "No service at " + path);
    }

    /// <summary>The WCF IService (The Factory HKA Panama / EBI): Enviar and ConsultarRucDV, SOAP 1.1.</summary>
    void Soap(HttpListenerContext context, string body)
    {
        XElement envelope = XElement.Parse(body);
        string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
        string result;
        if (action.EndsWith("ConsultarRucDV"))
        {
            string ruc = Field(envelope, "ruc"), kind = Field(envelope, "tipoRuc");
            result = "<ConsultarRucDVResponse xmlns=\"http://tempuri.org/\"><ConsultarRucDVResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Services.Response\">"
                + (ruc == "" ? "<a:codigo>400</a:codigo><a:mensaje>ruc es requerido</a:mensaje>"
                : "<a:codigo>200</a:codigo><a:infoRuc><a:tipoRuc>" + kind + "</a:tipoRuc><a:ruc>" + ruc + "</a:ruc><a:dv>" + Dv(ruc) + "</a:dv><a:razonSocial>CONTRIBUYENTE " + ruc + "</a:razonSocial></a:infoRuc><a:mensaje>ok</a:mensaje>")
                + "</ConsultarRucDVResult></ConsultarRucDVResponse>";
        }
        else
        {
            // Only a non-empty tokenEmpresa, a fiscal document number and at least one item
            // element are checked. The token's value is not verified, as the real service does,
            // and no other field of the document is validated.
            string missing = Field(envelope, "tokenEmpresa") == "" ? "tokenEmpresa" : Field(envelope, "numeroDocumentoFiscal") == "" ? "numeroDocumentoFiscal"
                : envelope.Descendants().Any(e => e.Name.LocalName == "item") ? null : "listaItems";
            string cufe = Cufe(body);
            result = "<EnviarResponse xmlns=\"http://tempuri.org/\"><EnviarResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Services.Response\">"
                + (missing != null ? "<a:codigo>400</a:codigo><a:mensaje>El campo " + missing + " es requerido</a:mensaje>"
                : "<a:codigo>200</a:codigo><a:cufe>" + cufe + "</a:cufe><a:fechaRecepcionDGI>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</a:fechaRecepcionDGI><a:mensaje>Autorizado</a:mensaje><a:nroProtocoloAutorizacion>" + Next().ToString("0000000000") + "</a:nroProtocoloAutorizacion><a:qr>" + Escape(Qr(cufe)) + "</a:qr>")
                + "</EnviarResult></EnviarResponse>";
        }
        Answer(context, 200, "text/xml", "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + result + "</s:Body></s:Envelope>");
    }

    static string Escape(string text) { return System.Security.SecurityElement.Escape(text); }

    /// <summary>DIAN SendBillSync (SOAP 1.2): the zip must hold the signed XML.</summary>
    void Dian(HttpListenerContext context, string body)
    {
        // The zip in contentFile is neither unpacked nor checked for a valid signature, and the
        // answered key is the SHA-1-based digest of the base64 text, not the SHA-384 CUFE that
        // DIAN computes and checks from the invoice itself.
        XElement envelope = XElement.Parse(body);
        string content = Field(envelope, "contentFile"), result;
        if (content == "")
            result = "<IsValid>false</IsValid><StatusCode>99</StatusCode><StatusDescription>contentFile es requerido</StatusDescription>";
        else
            result = "<IsValid>true</IsValid><StatusCode>00</StatusCode><StatusDescription>Procesado Correctamente.</StatusDescription><XmlDocumentKey>" + Cufe(content) + "</XmlDocumentKey><XmlFileName>" + Escape(Field(envelope, "fileName")) + "</XmlFileName>";
        Answer(context, 200, "application/soap+xml", "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><SendBillSyncResponse xmlns=\"http://wcf.dian.colombia\"><SendBillSyncResult>" + result + "</SendBillSyncResult></SendBillSyncResponse></s:Body></s:Envelope>");
    }
}
