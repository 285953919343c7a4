using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Hera
{
	/// <summary>
	/// Zips, signs and sends the DIAN document for WebServiceBridge: Invoke runs the named operation
	/// (zipXml, signXml, sendDocument), AsBytes and AsText hand its result back as bytes or text.
	/// </summary>
	internal static class ServiceGateway
	{
		internal static object Invoke(string method, object[] args)
		{
			switch (method)
			{
				case "zipXml":
					return Zip((string)args[0], (string)args[1]);
				case "signXml":
					return Sign((string)args[0], (string)args[1], (string)args[2], (DateTime)args[3]);
				case "sendDocument":
					return Send((byte[])args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4]);
			}
			throw new ArgumentException("Operación desconocida: " + method);
		}

		internal static byte[] AsBytes(object result)
		{
			return (byte[])result;
		}

		internal static string AsText(object result)
		{
			return (string)result;
		}

		/// <summary>A zip that holds the XML text as its one entry, fileName.</summary>
		private static byte[] Zip(string xml, string fileName)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create))
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry(fileName).Open(), new UTF8Encoding(false)))
					writer.Write(xml);
				return output.ToArray();
			}
		}

		/// <summary>
		/// Enveloped XML signature (RSA-SHA256) with the certificate of the PKCS#12 file; the
		/// signing time goes into the Signature's Id.
		/// </summary>
		private static string Sign(string xml, string certificatePath, string password, DateTime signingDate)
		{
			X509Certificate2 certificate = new X509Certificate2(certificatePath, password, X509KeyStorageFlags.Exportable);
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.LoadXml(xml);
			SignedXml signed = new SignedXml(document);
			signed.SigningKey = certificate.PrivateKey;
			signed.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			signed.Signature.Id = "Signature-" + signingDate.ToString("yyyyMMddHHmmss");
			Reference reference = new Reference("");
			reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			signed.AddReference(reference);
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(certificate));
			signed.KeyInfo = keyInfo;
			signed.ComputeSignature();
			document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
			return document.OuterXml;
		}

		/// <summary>
		/// SendBillSync of the zip to the DIAN service at target (or at the serviceBaseUrl setting).
		/// A valid document gives "&lt;status code&gt;{CUTTER}&lt;document key (CUFE)&gt;"; otherwise the status
		/// description and the error messages of the answer.
		/// </summary>
		private static string Send(byte[] content, string fileName, string certificatePath, string password, string target)
		{
			string body = "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wcf=\"http://wcf.dian.colombia\"><soap:Header/><soap:Body>"
				+ "<wcf:SendBillSync><wcf:fileName>" + System.Security.SecurityElement.Escape(fileName) + "</wcf:fileName><wcf:contentFile>" + Convert.ToBase64String(content) + "</wcf:contentFile></wcf:SendBillSync>"
				+ "</soap:Body></soap:Envelope>";
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(FenviNia.AppHelper.ServiceUrl(target));
			request.Method = "POST";
			request.ContentType = "application/soap+xml; charset=utf-8; action=\"http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync\"";
			if (File.Exists(certificatePath))
				request.ClientCertificates.Add(new X509Certificate2(certificatePath, password));
			byte[] data = Encoding.UTF8.GetBytes(body);
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);
			string answer;
			try
			{
				using (WebResponse response = request.GetResponse())
					answer = FenviNia.AppHelper.ReadStreamText(response.GetResponseStream());
			}
			catch (WebException ex)
			{
				if (ex.Response == null)
					throw;
				answer = FenviNia.AppHelper.ReadStreamText(ex.Response.GetResponseStream());
			}
			XmlDocument reply = new XmlDocument();
			reply.LoadXml(answer);
			if (Field(reply, "IsValid") == "true")
				return Field(reply, "StatusCode") + "{CUTTER}" + Field(reply, "XmlDocumentKey");
			StringBuilder error = new StringBuilder(Field(reply, "StatusDescription"));
			foreach (XmlNode node in reply.GetElementsByTagName("string", "*"))
				error.Append(" ").Append(node.InnerText);
			return error.ToString().Trim();
		}

		private static string Field(XmlDocument document, string name)
		{
			XmlNodeList nodes = document.GetElementsByTagName(name, "*");
			return nodes.Count == 0 ? "" : nodes[0].InnerText;
		}
	}
}
