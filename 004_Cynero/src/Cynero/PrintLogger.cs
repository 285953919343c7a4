using System;
using System.IO;
using KApplication3;

namespace Cynero
{
	class PrintLogger : ReceiptPrinter
	{

		StreamWriter		writer;

		internal PrintLogger() {
			
		}

		internal override bool	InitializePrinter()
		{

			// File.CreateText replaces any earlier log. This must run before PrintLine or HasTaxId,
			// which use writer.
			writer	= File.CreateText(AppDomain.CurrentDomain.BaseDirectory + "Cynero.Print.txt");

			return true;

		}

		internal override bool HasTaxId()
		{

			writer.Close();

			return true;

		}

		internal override void	PrintLine(string text)
		{

			writer.WriteLine(text);

		}

	}
}
