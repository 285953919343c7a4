/*
 * Forwards the zipping, signing and sending of XML documents to ServiceGateway.Invoke by operation
 * name. Each method passes its arguments in order and converts the result with AsBytes or AsText.
 */
using System;

namespace Hera
{
	internal static class WebServiceBridge
	{
		internal static byte[] ZipXml(string xml, string fileName)
		{
			return ServiceGateway.AsBytes(ServiceGateway.Invoke("zipXml", new object[]
			{
				xml,
				fileName
			}));
		}

		internal static string SignXml(string xml, string certificate, string password, DateTime signingDate)
		{
			return ServiceGateway.AsText(ServiceGateway.Invoke("signXml", new object[]
			{
				xml,
				certificate,
				password,
				signingDate
			}));
		}

		internal static string SendDocument(byte[] content, string fileName, string user, string password, string target)
		{
			return ServiceGateway.AsText(ServiceGateway.Invoke("sendDocument", new object[]
			{
				content,
				fileName,
				user,
				password,
				target
			}));
		}
	}
}
